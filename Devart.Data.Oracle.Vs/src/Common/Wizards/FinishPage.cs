/*
 * Shows the last page of a migration wizard, taking its data from the MigrationWizardBase that
 * hosts it. Each time the page is activated, Next becomes Finish, Cancel is disabled, and the
 * comment label is filled with the converted-file and error counts. The ViewReport check box is
 * synced both ways: activation copies the wizard's flag into the box, and each toggle writes it
 * back to the wizard.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Design.WizardBase;
using Microsoft.VisualStudio.Data;

namespace Devart.Common.Wizards
{
  internal class FinishPage : StartEndPage
  {
    private CheckBox cbViewReport;
    internal Label WelcomeLabel;
    internal Label CommentLabel;
    private Label lbFinish;
    private Label lbComment2;
  	/// <summary> 
  	/// Required designer variable.
  	/// </summary>
  	private System.ComponentModel.IContainer components;
    private string commentFormat;

    public FinishPage(Devart.Common.Design.WizardBase.Wizard aWizard)
      : base(aWizard)
    {
      InitializeComponent();
      // OnActivate overwrites this label, so the designer text with its {0}/{1} placeholders is
      // kept here as the template, letting every activation format from the original text.
      commentFormat = lbComment2.Text;
      pbImage.Image = ((System.Drawing.Image)(resources.GetObject("MigrationWizardTitle")));
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
  	  if(disposing)
  	  {
  		if(components != null)
  		{
  		  components.Dispose();
  		}
  	  }

  	  base.Dispose(disposing);
  	}

  	#region Component Designer generated code
  	/// <summary>
  	/// Required method for Designer support - do not modify 
  	/// the contents of this method with the code editor.
  	/// </summary>
  	private void InitializeComponent()
  	{
      this.cbViewReport = new System.Windows.Forms.CheckBox();
      this.WelcomeLabel = new System.Windows.Forms.Label();
      this.CommentLabel = new System.Windows.Forms.Label();
      this.lbFinish = new System.Windows.Forms.Label();
      this.lbComment2 = new System.Windows.Forms.Label();
      this.pnPage.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnPage
      // 
      this.pnPage.Controls.Add(this.lbComment2);
      this.pnPage.Controls.Add(this.lbFinish);
      this.pnPage.Controls.Add(this.CommentLabel);
      this.pnPage.Controls.Add(this.WelcomeLabel);
      this.pnPage.Controls.Add(this.cbViewReport);
      this.pnPage.Controls.SetChildIndex(this.cbViewReport, 0);
      this.pnPage.Controls.SetChildIndex(this.WelcomeLabel, 0);
      this.pnPage.Controls.SetChildIndex(this.CommentLabel, 0);
      this.pnPage.Controls.SetChildIndex(this.lbFinish, 0);
      this.pnPage.Controls.SetChildIndex(this.lbComment2, 0);
      // 
      // cbViewReport
      // 
      this.cbViewReport.Location = new System.Drawing.Point(186, 200);
      this.cbViewReport.Name = "cbViewReport";
      this.cbViewReport.Size = new System.Drawing.Size(206, 24);
      this.cbViewReport.TabIndex = 5;
      this.cbViewReport.Text = "View report";
      this.cbViewReport.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
      // 
      // WelcomeLabel
      // 
      this.WelcomeLabel.AutoSize = true;
      this.WelcomeLabel.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.WelcomeLabel.Location = new System.Drawing.Point(184, 24);
      this.WelcomeLabel.Name = "lbWelcome";
      this.WelcomeLabel.Size = new System.Drawing.Size(256, 18);
      this.WelcomeLabel.TabIndex = 6;
      this.WelcomeLabel.Text = "Wizard finished successfully ";
      // 
      // CommentLabel
      // 
      this.CommentLabel.AutoSize = true;
      this.CommentLabel.Location = new System.Drawing.Point(184, 136);
      this.CommentLabel.Name = "lbComment";
      this.CommentLabel.Size = new System.Drawing.Size(215, 13);
      this.CommentLabel.TabIndex = 8;
      this.CommentLabel.Text = "Upgrade Wizard performed required actions.";
      // 
      // lbFinish
      // 
      this.lbFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.lbFinish.AutoSize = true;
      this.lbFinish.Location = new System.Drawing.Point(184, 288);
      this.lbFinish.Name = "lbFinish";
      this.lbFinish.Size = new System.Drawing.Size(164, 13);
      this.lbFinish.TabIndex = 9;
      this.lbFinish.Text = "Click \"Finish\" to close the wizard.";
      // 
      // lbComment2
      // 
      this.lbComment2.Location = new System.Drawing.Point(184, 150);
      this.lbComment2.Name = "lbComment2";
      this.lbComment2.Size = new System.Drawing.Size(282, 48);
      this.lbComment2.TabIndex = 10;
      this.lbComment2.Text = "{0} files were successfully converted.\r\n{1} errors encountered.\r\n";
      // 
      // FinishPage
      // 
      this.Name = "MigWizFinishPage";
      this.pnPage.ResumeLayout(false);
      this.pnPage.PerformLayout();
      this.ResumeLayout(false);

    }
  	#endregion

  	protected override bool OnActivate(bool b)
    {
      // The cast throws if the hosting wizard is not a MigrationWizardBase.
      MigrationWizardBase wizard = (MigrationWizardBase)Wizard;

      Wizard.ButtonNext.Text = "Finish";
      Wizard.ButtonNext.Select();
      Wizard.ButtonCancel.Enabled = false;
      
      // The label's text from InitializeComponent holds {0} and {1} placeholders; the
      // converted-file count fills {0} and the error count fills {1}, on every activation.
      lbComment2.Text = string.Format(commentFormat, wizard.ConvertedFilesCount.ToString(), wizard.ErrorsCount.ToString());
      // If the value differs, assigning Checked raises CheckedChanged, and OnCheckedChanged writes
      // that same value back to the wizard.
      cbViewReport.Checked = wizard.ViewReport;

      return base.OnActivate(b);
    }

    private void OnCheckedChanged(object sender, EventArgs e)
    {
      ((MigrationWizardBase)Wizard).ViewReport = cbViewReport.Checked;
    }
  }
}
