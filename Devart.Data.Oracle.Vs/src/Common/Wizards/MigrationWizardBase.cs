/*
 * Runs a three-page wizard whose work happens when the provider page is left forward: Convert
 * finds the current project's folder, creates one subclass page for each checked provider flag,
 * and passes every C# and VB source outside bin and obj through all those pages. It counts
 * converted and failed files, builds a text report and adds the target reference. The finish step
 * shows that report only when ViewReport is set. The subclass must set dj before Convert runs.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
  /// <summary>
  /// Moves the current project from other data providers to this one: a welcome page, the choice
  /// of source providers, then, on leaving that choice, the conversion of the project's C# and VB
  /// sources by each chosen provider's page and the reference to the target assembly, and the
  /// finish page with the counts.
  /// </summary>
  internal abstract class MigrationWizardBase : Wizard
  {
    protected string providerName;
    /// <summary>
    /// The IDE automation object used to find the current project.
    /// </summary>
    protected EnvDTE._DTE dj;
    /// <summary>
    /// Cleared at the start of each Convert and shown by OnFinish.
    /// </summary>
    private readonly StringBuilder report = new StringBuilder();

    protected MigrationWizardBase()
    {
      // Page order is welcome, providers, finish; conversion happens between the last two.
      AddPage(new WelcomePage(this));
      AddPage(new ProvidersPage(this));
      AddPage(new FinishPage(this));
    }

    /// <summary>
    /// A flag set of source providers. ProvidersPage pre-checks its list from it and rewrites it
    /// when the page is left.
    /// </summary>
    public WizardProviderKinds CurrentProvider { get; set; }

    public int ConvertedFilesCount { get; private set; }

    public int ErrorsCount { get; private set; }

    public bool ViewReport { get; set; }

    /// <summary>
    /// Keys are WizardProviderKinds flags and values are the names shown in the list.
    /// </summary>
    public abstract Hashtable GetProviderNames();

    public abstract string GetWizardName();

    public abstract string GetWelcomeText();

    public abstract string GetWelcomeMessage();

    protected abstract string GetNamespaceName();

    protected abstract MigrationWizardPage CreatePage(WizardProviderKinds provider);

    protected override void OnLoad(EventArgs e)
    {
      Text = GetWizardName();
      base.OnLoad(e);
    }

    /// <summary>
    /// Each chosen provider's page converts every source file in turn; a file counts once however
    /// many pages change it, and a file that fails is counted as an error.
    /// </summary>
    internal void Convert()
    {
      IDesignerHost host;
      IIdeProject project;
      string projectName;
      VsIdeProject.GetCurrentProject(dj, out host, out project, out projectName);
      if (project == null)
        throw new InvalidOperationException("No project selected.");
      // The project's folder, where the recursive file search starts.
      string folder = (string)project.Project.Properties.Item("FullPath").Value;

      // Counts and report are reset so that going Back and Next again starts fresh.
      ConvertedFilesCount = 0;
      ErrorsCount = 0;
      report.Length = 0;
      ArrayList pages = new ArrayList();
      // One page per chosen flag. With two flags set two pages are made, in the table's key order.
      foreach (WizardProviderKinds provider in GetProviderNames().Keys)
        if ((CurrentProvider & provider) != 0)
          pages.Add(CreatePage(provider));
      foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories))
      {
        // TrimStart copes with a folder path with or without a trailing separator. For folder
        // C:\P\ and file C:\P\obj\a.cs this gives obj\a.cs, which is skipped.
        string relative = file.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar);
        // The extension test is case-sensitive, so only lower-case .cs and .vb endings are taken.
        if (!(file.EndsWith(".cs") || file.EndsWith(".vb")) || relative.StartsWith("bin" + Path.DirectorySeparatorChar) || relative.StartsWith("obj" + Path.DirectorySeparatorChar))
          continue;
        try
        {
          bool converted = false;
          // |= does not short-circuit, so every page sees the file even after an earlier one
          // changed it.
          foreach (MigrationWizardPage page in pages)
            converted |= page.ConvertFile(file);
          if (converted)
          {
            ConvertedFilesCount++;
            report.AppendLine("Converted: " + relative);
          }
        }
        catch (Exception ex)
        {
          // An exception from any page counts the file as one error, and it is not counted as
          // converted even if an earlier page changed it.
          ErrorsCount++;
          report.AppendLine("Failed: " + relative + ": " + ex.Message);
        }
      }
      // Runs after the loop whether or not files failed. An exception here or above reaches
      // ProvidersPage, which shows it and stays on the page.
      project.AddReference(GetNamespaceName());
    }

    protected override void OnFinish()
    {
      if (!ViewReport)
        return;
      // A read-only text box filling a modal form holds the report built by the last Convert.
      using (Form form = new Form { Text = GetWizardName() + " Report", ClientSize = new Size(520, 300), StartPosition = FormStartPosition.CenterParent })
      {
        form.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = report.ToString() });
        form.ShowDialog(this);
      }
    }

    private class WelcomePage : StartEndPage
    {
      private readonly Label lbWelcome;
      private readonly Label lbMessage;

      public WelcomePage(Wizard wizard)
        : base(wizard)
      {
        lbWelcome = new Label { Location = new Point(184, 24), Size = new Size(300, 40), Font = new Font("Verdana", 12F, FontStyle.Bold) };
        lbMessage = new Label { Location = new Point(184, 80), Size = new Size(300, 120) };
        pnPage.Controls.Add(lbWelcome);
        pnPage.Controls.Add(lbMessage);
      }

      protected override bool OnActivate(bool forward)
      {
        // The texts are read at each activation.
        lbWelcome.Text = ((MigrationWizardBase)Wizard).GetWelcomeText();
        lbMessage.Text = ((MigrationWizardBase)Wizard).GetWelcomeMessage();
        return base.OnActivate(forward);
      }
    }

    /// <summary>
    /// The source providers to move from; going on converts the project.
    /// </summary>
    private class ProvidersPage : InteriorPage
    {
      private readonly CheckedListBox lbProviders;

      public ProvidersPage(Wizard wizard)
        : base(wizard)
      {
        lbHeaderTitle.Text = "Choose providers";
        lbHeaderSubtitle.Size = new Size(360, 32);
        lbHeaderSubtitle.Text = "The project's code that uses the checked providers is converted when you click Next.";
        lbProviders = new CheckedListBox { Location = new Point(16, 16), Size = new Size(300, 120), CheckOnClick = true };
        pnPage.Controls.Add(lbProviders);
      }

      protected override bool OnActivate(bool forward)
      {
        MigrationWizardBase wizard = (MigrationWizardBase)Wizard;
        // Rebuilt at each activation and checked from CurrentProvider, so choices survive Back and
        // return.
        lbProviders.Items.Clear();
        foreach (DictionaryEntry provider in wizard.GetProviderNames())
          lbProviders.Items.Add(new ProviderItem((WizardProviderKinds)provider.Key, (string)provider.Value), (wizard.CurrentProvider & (WizardProviderKinds)provider.Key) != 0);
        return base.OnActivate(forward);
      }

      protected override bool OnDeactivate(bool forward)
      {
        MigrationWizardBase wizard = (MigrationWizardBase)Wizard;
        // Choices are saved before the direction test, so going Back keeps them too.
        wizard.CurrentProvider = 0;
        foreach (ProviderItem item in lbProviders.CheckedItems)
          wizard.CurrentProvider |= item.Kind;
        // Going Back neither checks the choice nor converts.
        if (!forward)
          return base.OnDeactivate(forward);
        if (wizard.CurrentProvider == 0)
        {
          wizard.ShowErrorMessage("Please select at least one provider.");
          // Returning false keeps the wizard on this page.
          return false;
        }
        try
        {
          wizard.Convert();
        }
        catch (Exception ex)
        {
          wizard.ShowErrorMessage(ex.Message);
          // Conversion errors are shown and the wizard stays here, so the user can change the
          // choice and retry.
          return false;
        }
        return base.OnDeactivate(forward);
      }
    }

    /// <summary>
    /// A list entry pairing a provider flag with its name; ToString gives the text the list shows.
    /// </summary>
    private class ProviderItem
    {
      public ProviderItem(WizardProviderKinds kind, string name)
      {
        Kind = kind;
        Name = name;
      }

      public WizardProviderKinds Kind { get; private set; }

      public string Name { get; private set; }

      public override string ToString()
      {
        return Name;
      }
    }
  }
}
