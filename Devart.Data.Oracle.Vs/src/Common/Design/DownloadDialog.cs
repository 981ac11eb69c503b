/*
 * Shows the database-tools offer with Download and More information links, and keeps two per-user
 * registry values named from dontShowKey: that name itself, set to "1" when the user turns the
 * offer off, and that name plus "Shown", holding the time of the last close. Callers ask
 * IsSuppressed and IsReminderDue, and GetCondition for whether the tools are installed, before
 * showing the form. OnClosed runs on every close, so each showing restarts the seven-day wait.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Devart.Common.Design
{
  /// <summary>
  /// Offers the database tools for download. It is not shown again once the user says so, nor
  /// within a week of the last offer.
  /// </summary>
  internal class DownloadDialog : Form
  {
    /// <summary>
    /// Per-user key holding both values. It is created on first close and only read elsewhere.
    /// </summary>
    private const string SettingsKey = @"Software\Devart\DbTools";
    private readonly string dontShowKey;
    private readonly CheckBox cbDontShow;

    public DownloadDialog(string url, string description, string providerDescription, string dontShowKey, string condition, string helpUrl,
      EnvDTE._DTE dte, bool hasDeveloperEdition)
    {
      this.dontShowKey = dontShowKey;
      Text = "Database Tools";
      ClientSize = new Size(420, 170);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      Label text = new Label { Location = new Point(12, 12), Size = new Size(396, 64),
        Text = description + "\n" + providerDescription + (hasDeveloperEdition ? " developer edition users get them free." : "") };
      LinkLabel more = new LinkLabel { Location = new Point(12, 80), AutoSize = true, Text = "More information" };
      more.LinkClicked += delegate { Process.Start(helpUrl); };
      cbDontShow = new CheckBox { Location = new Point(12, 104), AutoSize = true, Text = "Do not show this again" };
      // Download opens the address and also closes the dialog with OK, so its close is recorded
      // like any other.
      Button download = new Button { Text = "Download", Location = new Point(252, 134), DialogResult = DialogResult.OK };
      download.Click += delegate { Process.Start(url); };
      Button close = new Button { Text = "Close", Location = new Point(333, 134), DialogResult = DialogResult.Cancel };
      Controls.AddRange(new Control[] { text, more, cbDontShow, download, close });
      CancelButton = close;
    }

    public bool IsSuppressed()
    {
      // Only the exact string "1" suppresses. A missing key or value gives null, which does not
      // match.
      return (string)ReadSetting(dontShowKey) == "1";
    }

    public bool IsReminderDue()
    {
      DateTime shown;
      // Due when no time was stored or it does not parse; otherwise due only after seven days.
      // Shown three days ago gives not due, eight days ago gives due.
      return !DateTime.TryParse(ReadSetting(dontShowKey + "Shown") as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out shown)
        || DateTime.Now - shown >= TimeSpan.FromDays(7);
    }

    /// <summary>
    /// Whether the tools are installed: their setup writes the given machine key.
    /// </summary>
    public static bool GetCondition(string condition)
    {
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(condition))
        return key != null;
    }

    protected override void OnClosed(EventArgs e)
    {
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
      {
        // Invariant culture on both write and read, so the stored time parses back whatever the
        // user's locale.
        key.SetValue(dontShowKey + "Shown", DateTime.Now.ToString(CultureInfo.InvariantCulture));
        // The value is only ever set here, never cleared, so once checked the offer stays off.
        if (cbDontShow.Checked)
          key.SetValue(dontShowKey, "1");
      }
      base.OnClosed(e);
    }

    private static object ReadSetting(string name)
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
        return key == null ? null : key.GetValue(name);
    }
  }
}
