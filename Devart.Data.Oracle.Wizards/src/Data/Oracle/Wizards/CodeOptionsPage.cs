/*
 * Wizard page where the user sets the generated wrapper class's type name, namespace, name case,
 * underscore removal, nullable types and target language. OnActivate copies these from the
 * wizard's ProjectSettings into the controls, and InitData copies them back, which OnDeactivate
 * does when moving forward. The changed flag records whether the user has typed into the name
 * boxes. Until then, changing the case or underscore options saves the settings and regenerates
 * the suggested type name from them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Data.Oracle;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
	#region PackWizStep3Page

	/// <summary>
	/// Wizard page to set up code generation options of the wrapper class.
	/// </summary>
	internal class CodeOptionsPage : InteriorPage
	{
		#region Fields

		// data members
		private ProjectSettings m_oracleWizard;

		// design structures
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.TextBox edTypeName;
		private System.Windows.Forms.TextBox edNamespace;
		private System.Windows.Forms.RadioButton rbUpper;
		private System.Windows.Forms.RadioButton rbLower;
		private System.Windows.Forms.RadioButton rbCapitalized;
		private System.Windows.Forms.RadioButton rbUnchanged;
		private System.Windows.Forms.CheckBox chkUnderscores;
		private System.Windows.Forms.PictureBox pictureBox1;
		private CheckBox chkUseNullable;
		private Panel pLanguage;
		private ComboBox cbLanguage;
		private Label label4;
		/// <summary>
		/// Set by any text change in the type-name or namespace box, and cleared after the page
		/// itself rewrites the type name.
		/// </summary>
		private bool changed = false;
		private System.ComponentModel.IContainer components;

		#endregion

		#region Contructors & destructor

		public CodeOptionsPage (Wizard wizard) : base(wizard)
		{
			InitializeComponent();
			// The combo's item order defines the language index: 0 is CS, 1 is VB, and Pascal is
			// added as index 2 only here. ShowLanguage therefore tests the item count to know
			// whether Pascal is offered.
			if (((OracleWizard)Wizard).GetCLRPackageType() != typeof(object))
			{
				cbLanguage.Items.Add("Pascal");
			}
		}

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
		
		#endregion

		#region Overrided methods

		#region Activate & Deactivate

		protected override bool OnActivate(bool forward)
		{
			try
			{
				m_oracleWizard = ((OracleWizard)Wizard).GetOracleCommand();
				// Initialize values
				edTypeName.Text = m_oracleWizard.GetNameForClass(m_oracleWizard.ObjectName, true);
				// An empty namespace is replaced by the project's default namespace and stored
				// back in the settings.
				if (m_oracleWizard.NameSpace == "")
					m_oracleWizard.NameSpace = ((OracleWizard)Wizard).Project.DefaultNamespace;
				edNamespace.Text = m_oracleWizard.NameSpace;
				chkUnderscores.Checked = m_oracleWizard.RemoveUnderscores;
				chkUseNullable.Checked = m_oracleWizard.UseNullableTypes;

				if (m_oracleWizard.CaseDefinition == NameCase.Lowercase)
					rbLower.Checked = true;
				else if (m_oracleWizard.CaseDefinition == NameCase.Uppercase)
					rbUpper.Checked = true;
				else if (m_oracleWizard.CaseDefinition == NameCase.Capitalized)
					rbCapitalized.Checked = true;
				else
					rbUnchanged.Checked = true;

				ShowLanguage();
				// Setting the controls above can raise TextChanged and set changed, so the flag is
				// cleared last; otherwise later option changes would stop regenerating the type
				// name.
				changed = false;
			}
			catch(Exception e)
			{
				Wizard.ShowErrorMessage(e.Message);
				return false;
			}
			return base.OnActivate(forward);
		}

		protected override bool OnDeactivate(bool forward)
		{
			if(forward)
			{
				try
				{
					// Next stays disabled while the settings are saved and checked, and the
					// finally block re-enables it on every exit path. Returning false keeps the
					// wizard on this page.
					Wizard.ButtonNext.Enabled = false;
					try
					{
						InitData();
					}
					catch(Exception e)
					{
						Wizard.ShowErrorMessage(e.Message);
						return false;
					}
					if(!((OracleWizard)Wizard).CheckDefNamespaceAndUserControls())
					{
						return false;
					}
				}
				finally
				{
					Wizard.ButtonNext.Enabled = true;
				}
			}
			else
			{
				// Going back restores the Next caption.
				Wizard.ButtonNext.Text = "Next >";
			}
			return base.OnDeactivate(forward);
		}

		#endregion

		private void InitData()
		{
			m_oracleWizard.TypeName = edTypeName.Text;
			m_oracleWizard.NameSpace = edNamespace.Text;
			m_oracleWizard.RemoveUnderscores = chkUnderscores.Checked;
			m_oracleWizard.UseNullableTypes = chkUseNullable.Checked;

			if (rbCapitalized.Checked)
				m_oracleWizard.CaseDefinition = NameCase.Capitalized;
			else if (rbLower.Checked)
				m_oracleWizard.CaseDefinition = NameCase.Lowercase;
			else if (rbUpper.Checked)
				m_oracleWizard.CaseDefinition = NameCase.Uppercase;
			else
				m_oracleWizard.CaseDefinition = NameCase.Unchanged;

			// With no selection (index -1) the language falls through to C#.
			switch (cbLanguage.SelectedIndex)
			{
				case 1:
				{
					m_oracleWizard.Language = DotNetLanguage.VBNet;
					break;
				}
				case 2:
				{
					m_oracleWizard.Language = DotNetLanguage.Pascal;
					break;
				}
				default:
				{
					m_oracleWizard.Language = DotNetLanguage.CSharp;
					break;
				}
			}
		}

		private void ShowLanguage()
		{
			DotNetLanguage language = ((OracleWizard)Wizard).Project.Language;
			switch	(language)
			{
				case DotNetLanguage.CSharp:
				case DotNetLanguage.VBNet:
					pLanguage.Visible = false;
					break;
				case DotNetLanguage.Pascal:
					// Without the Pascal item (no Pascal provider) the generator does not emit it.
					pLanguage.Visible = cbLanguage.Items.Count < 3;
					break;
				default:
						pLanguage.Visible = true;
						break;
			}

			// A Pascal project selects index 2 only when the Pascal item exists. For example, a
			// Pascal project without that item shows the panel with CS selected.
			cbLanguage.SelectedIndex = language == DotNetLanguage.Pascal && cbLanguage.Items.Count > 2 ? 2 : (language == DotNetLanguage.VBNet ? 1 : 0);
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeOptionsPage));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.edTypeName = new System.Windows.Forms.TextBox();
			this.edNamespace = new System.Windows.Forms.TextBox();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.rbUpper = new System.Windows.Forms.RadioButton();
			this.rbLower = new System.Windows.Forms.RadioButton();
			this.rbCapitalized = new System.Windows.Forms.RadioButton();
			this.rbUnchanged = new System.Windows.Forms.RadioButton();
			this.chkUnderscores = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.chkUseNullable = new System.Windows.Forms.CheckBox();
			this.pLanguage = new System.Windows.Forms.Panel();
			this.cbLanguage = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.pnHeader.SuspendLayout();
			this.pnPage.SuspendLayout();
			this.groupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.pLanguage.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnHeader
			// 
			this.pnHeader.Controls.Add(this.pictureBox1);
			this.pnHeader.Controls.SetChildIndex(this.pictureBox1, 0);
			this.pnHeader.Controls.SetChildIndex(this.lbHeaderTitle, 0);
			this.pnHeader.Controls.SetChildIndex(this.lbHeaderSubtitle, 0);
			// 
			// pnPage
			// 
			this.pnPage.Controls.Add(this.pLanguage);
			this.pnPage.Controls.Add(this.chkUseNullable);
			this.pnPage.Controls.Add(this.chkUnderscores);
			this.pnPage.Controls.Add(this.groupBox);
			this.pnPage.Controls.Add(this.edNamespace);
			this.pnPage.Controls.Add(this.edTypeName);
			this.pnPage.Controls.Add(this.label3);
			this.pnPage.Controls.Add(this.label2);
			this.pnPage.Controls.Add(this.label1);
			this.lbHeaderTitle.Size = new System.Drawing.Size(180, 13);
			this.lbHeaderTitle.Text = "Setup code generation options";
			this.lbHeaderSubtitle.Size = new System.Drawing.Size(360, 32);
			this.lbHeaderSubtitle.Text = "Code generation options directly affect code style of the produced compile unit.";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(16, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(320, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "What is the type name of the generated wrapper class?";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label2.Location = new System.Drawing.Point(16, 59);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(232, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "What namespace it should be placed in?";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label3.Location = new System.Drawing.Point(16, 113);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(262, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "Choose method and parameter naming style.";
			// 
			// edTypeName
			// 
			this.edTypeName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edTypeName.Location = new System.Drawing.Point(24, 24);
			this.edTypeName.Name = "edTypeName";
			this.edTypeName.Size = new System.Drawing.Size(444, 20);
			this.edTypeName.TabIndex = 4;
			this.edTypeName.TextChanged += new System.EventHandler(this.changed_TextChanged);
			// 
			// edNamespace
			// 
			this.edNamespace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edNamespace.Location = new System.Drawing.Point(24, 77);
			this.edNamespace.Name = "edNamespace";
			this.edNamespace.Size = new System.Drawing.Size(444, 20);
			this.edNamespace.TabIndex = 6;
			this.edNamespace.TextChanged += new System.EventHandler(this.changed_TextChanged);
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.rbUpper);
			this.groupBox.Controls.Add(this.rbLower);
			this.groupBox.Controls.Add(this.rbCapitalized);
			this.groupBox.Controls.Add(this.rbUnchanged);
			this.groupBox.Location = new System.Drawing.Point(24, 133);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(184, 120);
			this.groupBox.TabIndex = 8;
			this.groupBox.TabStop = false;
			this.groupBox.Text = " Case ";
			// 
			// rbUpper
			// 
			this.rbUpper.Location = new System.Drawing.Point(16, 88);
			this.rbUpper.Name = "rbUpper";
			this.rbUpper.Size = new System.Drawing.Size(104, 24);
			this.rbUpper.TabIndex = 3;
			this.rbUpper.Text = "U&pper";
			this.rbUpper.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
			// 
			// rbLower
			// 
			this.rbLower.Location = new System.Drawing.Point(16, 64);
			this.rbLower.Name = "rbLower";
			this.rbLower.Size = new System.Drawing.Size(104, 24);
			this.rbLower.TabIndex = 2;
			this.rbLower.Text = "&Lower";
			this.rbLower.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
			// 
			// rbCapitalized
			// 
			this.rbCapitalized.Location = new System.Drawing.Point(16, 40);
			this.rbCapitalized.Name = "rbCapitalized";
			this.rbCapitalized.Size = new System.Drawing.Size(104, 24);
			this.rbCapitalized.TabIndex = 1;
			this.rbCapitalized.Text = "&Capitalized";
			this.rbCapitalized.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
			// 
			// rbUnchanged
			// 
			this.rbUnchanged.Location = new System.Drawing.Point(16, 16);
			this.rbUnchanged.Name = "rbUnchanged";
			this.rbUnchanged.Size = new System.Drawing.Size(104, 24);
			this.rbUnchanged.TabIndex = 0;
			this.rbUnchanged.Text = "&Unchanged";
			this.rbUnchanged.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
			// 
			// chkUnderscores
			// 
			this.chkUnderscores.Location = new System.Drawing.Point(232, 141);
			this.chkUnderscores.Name = "chkUnderscores";
			this.chkUnderscores.Size = new System.Drawing.Size(176, 24);
			this.chkUnderscores.TabIndex = 9;
			this.chkUnderscores.Text = "&Remove underscores";
			this.chkUnderscores.CheckedChanged += new System.EventHandler(this.chkUnderscores_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("WizardArrows")));
			this.pictureBox1.Location = new System.Drawing.Point(403, 3);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(85, 52);
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// chkUseNullable
			// 
			this.chkUseNullable.Location = new System.Drawing.Point(232, 167);
			this.chkUseNullable.Name = "chkUseNullable";
			this.chkUseNullable.Size = new System.Drawing.Size(176, 24);
			this.chkUseNullable.TabIndex = 10;
			this.chkUseNullable.Text = "Use &Nullable types";
			// 
			// pLanguage
			// 
			this.pLanguage.Controls.Add(this.cbLanguage);
			this.pLanguage.Controls.Add(this.label4);
			this.pLanguage.Location = new System.Drawing.Point(215, 189);
			this.pLanguage.Name = "pLanguage";
			this.pLanguage.Size = new System.Drawing.Size(183, 72);
			this.pLanguage.TabIndex = 12;
			this.pLanguage.Visible = false;
			// 
			// cbLanguage
			// 
			this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLanguage.FormattingEnabled = true;
			this.cbLanguage.Items.AddRange(new object[] {
            "CS",
            "VB"});
			this.cbLanguage.Location = new System.Drawing.Point(18, 24);
			this.cbLanguage.Name = "cbLanguage";
			this.cbLanguage.Size = new System.Drawing.Size(71, 21);
			this.cbLanguage.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(19, 8);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(55, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Language";
			// 
			// CodeOptionsPage
			// 
			this.Name = "PackWizStep3Page";
			this.pnHeader.ResumeLayout(false);
			this.pnHeader.PerformLayout();
			this.pnPage.ResumeLayout(false);
			this.pnPage.PerformLayout();
			this.groupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.pLanguage.ResumeLayout(false);
			this.pLanguage.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Events handlers

		private void changed_TextChanged(object sender, EventArgs e)
		{
			changed = true;
		}

		private void chkUnderscores_CheckedChanged(object sender, EventArgs e)
		{
			if (!changed)
			{
				InitData();
				// Regenerates the suggested name from the options just saved; assigning the text
				// raises TextChanged, so changed is reset afterwards.
				edTypeName.Text = m_oracleWizard.GetNameForClass(m_oracleWizard.ObjectName, true);
				changed = false;
			}
		}

		private void rb_CheckedChanged(object sender, EventArgs e)
		{
			// Acts only for the button becoming checked, since the button being unchecked raises
			// the same event, and only while the name has not been edited by hand.
			if (((RadioButton)sender).Checked && !changed)
			{
				InitData();
				edTypeName.Text = m_oracleWizard.GetNameForClass(m_oracleWizard.ObjectName, true);
				changed = false;
			}
		}
		#endregion
	}
	#endregion
}
