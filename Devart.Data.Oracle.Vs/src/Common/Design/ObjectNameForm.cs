/*
 * Runs a modal rename dialog. The constructor fills the title and subheader placeholders. The
 * caller seeds the original and proposed names and reads the edited name back with GetNewName. OK
 * is enabled only while the text differs from the original name.
 */
namespace Devart.Common.Design
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;

	/// <summary>
	/// Summary description for ObjectNameForm.
	/// </summary>
	internal class ObjectNameForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbBottomBorder;
		private System.Windows.Forms.Panel pnHeader;
		protected System.Windows.Forms.Button DismissButton;
		protected System.Windows.Forms.Button OkButton;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Label lbSubheader;
		private System.Windows.Forms.Label lbTopBorder;
		private System.Windows.Forms.Label lbNewName;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The edit is compared against this value. It stays null until SetOriginalName runs, so
		/// until then any text counts as changed.
		/// </summary>
		private string objectName;

		public ObjectNameForm(string inDBObjectName, string inDBObjectNameContext)
		{
		    InitializeComponent();

        // The designer texts hold a {0} placeholder, so this must follow InitializeComponent. For
        // example, "Select name for {0}" with "X" becomes "Select name for X".
        Text = string.Format(Text, inDBObjectName);
        lbSubheader.Text = string.Format(lbSubheader.Text, inDBObjectNameContext);
    }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.lbBottomBorder = new System.Windows.Forms.Label();
      this.pnHeader = new System.Windows.Forms.Panel();
      this.lbSubheader = new System.Windows.Forms.Label();
      this.lbTopBorder = new System.Windows.Forms.Label();
      this.OkButton = new System.Windows.Forms.Button();
      this.DismissButton = new System.Windows.Forms.Button();
      this.lbNewName = new System.Windows.Forms.Label();
      this.tbName = new System.Windows.Forms.TextBox();
      this.pnHeader.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbBottomBorder
      // 
      this.lbBottomBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
      this.lbBottomBorder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lbBottomBorder.Location = new System.Drawing.Point(0, 135);
      this.lbBottomBorder.Name = "lbBottomBorder";
      this.lbBottomBorder.Size = new System.Drawing.Size(324, 2);
      this.lbBottomBorder.TabIndex = 0;
      // 
      // pnHeader
      // 
      this.pnHeader.BackColor = System.Drawing.Color.White;
      this.pnHeader.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                           this.lbSubheader,
                                                                           this.lbTopBorder});
      this.pnHeader.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnHeader.Name = "pnHeader";
      this.pnHeader.Size = new System.Drawing.Size(319, 59);
      this.pnHeader.TabIndex = 1;
      // 
      // lbSubheader
      // 
      this.lbSubheader.Location = new System.Drawing.Point(10, 9);
      this.lbSubheader.Name = "lbSubheader";
      this.lbSubheader.Size = new System.Drawing.Size(306, 42);
      this.lbSubheader.TabIndex = 2;
      this.lbSubheader.Text = "This dialog allows you to change name of selected object. This name must be uniqu" +
        "e in the context of \"{0}\".";
      // 
      // lbTopBorder
      // 
      this.lbTopBorder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lbTopBorder.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.lbTopBorder.Location = new System.Drawing.Point(0, 57);
      this.lbTopBorder.Name = "lbTopBorder";
      this.lbTopBorder.Size = new System.Drawing.Size(319, 2);
      this.lbTopBorder.TabIndex = 1;
      // 
      // OkButton
      // 
      this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
      this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.OkButton.Location = new System.Drawing.Point(148, 148);
      this.OkButton.Name = "btOK";
      this.OkButton.TabIndex = 1;
      this.OkButton.Text = "OK";
      // 
      // DismissButton
      // 
      this.DismissButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
      this.DismissButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.DismissButton.Location = new System.Drawing.Point(232, 148);
      this.DismissButton.Name = "btCancel";
      this.DismissButton.TabIndex = 2;
      this.DismissButton.Text = "Cancel";
      // 
      // lbNewName
      // 
      this.lbNewName.AutoSize = true;
      this.lbNewName.Location = new System.Drawing.Point(16, 72);
      this.lbNewName.Name = "lbNewName";
      this.lbNewName.Size = new System.Drawing.Size(58, 13);
      this.lbNewName.TabIndex = 7;
      this.lbNewName.Text = "New name";
      // 
      // tbName
      // 
      this.tbName.Location = new System.Drawing.Point(16, 96);
      this.tbName.Name = "tbName";
      this.tbName.Size = new System.Drawing.Size(288, 20);
      this.tbName.TabIndex = 0;
      this.tbName.Text = "";
      this.tbName.TextChanged += new System.EventHandler(this.OnTbNameTextChanged);
      // 
      // ObjectNameForm
      // 
      this.AcceptButton = this.OkButton;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.DismissButton;
      this.ClientSize = new System.Drawing.Size(319, 180);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                  this.tbName,
                                                                  this.lbNewName,
                                                                  this.OkButton,
                                                                  this.DismissButton,
                                                                  this.pnHeader,
                                                                  this.lbBottomBorder});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ObjectNameForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select name for {0}";
      this.pnHeader.ResumeLayout(false);
      this.ResumeLayout(false);

    }
		#endregion

		public string GetNewName()
		{
			return tbName.Text;
		}

		/// <summary>
		/// Setting Text raises TextChanged, so call SetOriginalName first or OK's state is computed
		/// against the old original.
		/// </summary>
		public void SetNewName(string value)
		{
			tbName.Text = value;
		}

		public void SetOriginalName(string value)
		{
			objectName = value;
		}

		private void OnTbNameTextChanged(object sender, System.EventArgs e)
		{
			// The comparison is ordinal and case-sensitive, so changing only the case of the name
			// (for example "abc" to "ABC") still enables OK.
			OkButton.Enabled = (objectName != tbName.Text);
		}

  }

}
