/*
 * Wizard page that lists Oracle packages, either those of one chosen user or all visible ones, and
 * records the selected package's owner and name in the wizard's ProjectSettings. OnActivate opens
 * the wizard's connection, fills the user list and the current schema, loads the packages through
 * FillNames and reselects the package chosen earlier. FillNames runs its query only when the
 * wizard's cached name list is empty, so switching the user clears that cache first. The Next
 * button follows whether a package is selected.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Data.Oracle;
using Devart.Common;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
	#region PackWizStep2Page

	/// <summary>
	/// Wizard page to choose an Oracle package
	/// </summary>
	internal class PackageChoosePage : InteriorPage
	{
		#region Fields

		// data members
		string m_defaultSchemaName = "";

		// design structures 
		private ListBox lbxPackages;
		private Label label2;
		private Label label3;
		private RadioButton rbAll;
		private RadioButton rbUser;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Opened in OnActivate and used by the queries in FillNames.
		/// </summary>
		private OracleConnection m_openConnection;
		private PictureBox pictureBox1;
		private ComboBox cbUsers;
		#endregion

		#region Struct PackageItem

		private struct PackageItem
		{
			public string Owner;
			public string ObjectName;

			/// <summary>
			/// Shown in the list as owner.name, or as the bare name when no owner is set.
			/// </summary>
			public override string ToString()
			{
				if(Owner == null || Owner == "")
					return ObjectName;
				else
					return Owner + "." + ObjectName;
			}
		}

		#endregion

		#region Contructors & destructor

		public PackageChoosePage(Wizard wizard) : base(wizard)
		{
			InitializeComponent();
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

		protected override bool OnDeactivate(bool forward)
		{
			try
			{
				ProjectSettings oracleCommand = ((OracleWizard)Wizard).GetOracleCommand();
				if(lbxPackages.SelectedIndex >= 0)
				{
					// The schema goes into CommandText; an item without an owner falls back to the
					// connection's current schema.
					PackageItem item = (PackageItem)lbxPackages.Items[lbxPackages.SelectedIndex];
					if(item.Owner == null || item.Owner == "")
						oracleCommand.CommandText = m_defaultSchemaName;
					else
						oracleCommand.CommandText = item.Owner;
					oracleCommand.ObjectName = item.ObjectName;
				}
			}
			catch(Exception e)
			{
				Wizard.ShowErrorMessage(e.Message);
				return false;
			}

			return base.OnDeactivate(forward);
		}

		#endregion

		#region Methods

		#region Load & Show

		protected override bool OnActivate(bool forward)
		{
			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				m_openConnection = ((OracleWizard)Wizard).GetOracleConnection();
				m_openConnection.Open();
				// The exception reaches the catch block below, which shows it and keeps the wizard
				// on this page.
				if (m_openConnection.ServerType == OracleServerType.OracleTimesTen)
					throw new NotSupportedException("Oracle TimesTen is not supported.");

				// Each user entry is the first column of a row in the "users" schema collection.
				DataTable metaData = m_openConnection.GetSchema("users");
				cbUsers.Items.Clear();
				for (int i = 0; i < metaData.Rows.Count; i++)
					cbUsers.Items.Add(metaData.Rows[i][0]);

				// The connection's current schema becomes the preselected user and the owner used
				// for unowned items.
				OracleCommand cmdGetDefaultSchemaName = new OracleCommand("SELECT USER FROM DUAL", m_openConnection);
				m_defaultSchemaName = (string)cmdGetDefaultSchemaName.ExecuteScalar();
				cbUsers.Text = m_defaultSchemaName;

				// The designer checks rbUser before hooking its handler, so the first listing is
				// loaded by calling the handler directly. The call does nothing when All is
				// selected.
				rbUser_CheckedChanged(rbUser, new EventArgs());

				ProjectSettings oracleCommand = ((OracleWizard)Wizard).GetOracleCommand();
				for (int i = 0; i < lbxPackages.Items.Count; i++)
				{
					PackageItem item = (PackageItem)lbxPackages.Items[i];
					bool b = false;
					// A package matches the stored choice when the names agree and its owner
					// equals the stored CommandText; for an unowned item the default schema is
					// used as the owner.
					if (oracleCommand.ObjectName == item.ObjectName)
					{
						if (item.Owner == null || item.Owner == "")
							b = (oracleCommand.CommandText == m_defaultSchemaName);
						else
							b = (oracleCommand.CommandText == item.Owner);
					}
					if (b)
					{
						lbxPackages.SelectedIndex = i;
						break;
					}
				}
			}
			catch(Exception e)
			{
				Wizard.ShowErrorMessage(e.Message);
				return false;
			}
			finally
			{
				Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		
			return base.OnActivate(forward);
		}

		private void rbUser_CheckedChanged(object sender, EventArgs e)
		{
			if(rbUser.Checked)
			{
				string userName = cbUsers.Text;
				string sqltext =
					"SELECT DISTINCT object_name, owner"  +
					" FROM sys.all_objects"   +
					" WHERE object_type = 'PACKAGE' and owner = :owner"  +
					" ORDER BY owner || '.' || object_name";
				FillNames(sqltext, userName, ((OracleWizard)Wizard).GetOwnedObjNamesList());
			}
		}

		private void rbAll_CheckedChanged(object sender, EventArgs e)
		{
			if (rbAll.Checked)
			{
				string sqltext = 
					"SELECT DISTINCT object_name, owner"  +
					" FROM sys.all_objects"   +
					" WHERE object_type = 'PACKAGE'" +
					" ORDER BY owner || '.' || object_name";
				FillNames(sqltext, null, ((OracleWizard)Wizard).GetObjNamesList());
			}
		}

		private void FillNames(string sqltext, string owner, ArrayList nameList)
		{
			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				lbxPackages.Items.Clear();
				// A non-empty list is reused as it is, so the query runs again only after a caller
				// clears the cache.
				if(nameList.Count == 0)
				{
					((OracleWizard)Wizard).OraUser = m_openConnection.UserId;
					((OracleWizard)Wizard).OraServer = m_openConnection.Server;

					using (OracleCommand cmd = new OracleCommand(sqltext, m_openConnection))
					{
						// Only the per-user query has the :owner placeholder; the All query passes
						// null and binds no parameter.
						if (owner != null)
							cmd.Parameters.Add(new OracleParameter("owner", owner));
						using (OracleDataReader rdr = cmd.ExecuteReader())
						{
							nameList.Clear();
							while(rdr.Read())
							{
								PackageItem name;
								// Names are stored in their QuoteIfNeed form, which is the form
								// OnDeactivate writes to the settings and OnActivate compares
								// against.
								name.Owner = OracleUtils.QuoteIfNeed(rdr.GetString(1));
								name.ObjectName = OracleUtils.QuoteIfNeed(rdr.GetString(0));
								nameList.Add(name);
							}
						}
					}
				}
				for(int i = 0; i < nameList.Count; i++)
				{
					lbxPackages.Items.Add(nameList[i]);
				}
				if(lbxPackages.Items.Count > 0)
				{
					lbxPackages.SelectedIndex = 0;
				}
				else
				{
					// An empty list leaves nothing to choose, so Next is disabled.
					Wizard.ButtonNext.Enabled = false;
				}
			}
			catch (Exception e)
			{
				// The error is shown but not rethrown, so the page stays active.
				Wizard.ShowErrorMessage(e.Message);
			}
			finally
			{
				Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageChoosePage));
			this.lbxPackages = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.rbAll = new System.Windows.Forms.RadioButton();
			this.rbUser = new System.Windows.Forms.RadioButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.cbUsers = new System.Windows.Forms.ComboBox();
			this.pnHeader.SuspendLayout();
			this.pnPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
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
			this.pnPage.Controls.Add(this.cbUsers);
			this.pnPage.Controls.Add(this.label3);
			this.pnPage.Controls.Add(this.label2);
			this.pnPage.Controls.Add(this.rbAll);
			this.pnPage.Controls.Add(this.rbUser);
			this.pnPage.Controls.Add(this.lbxPackages);
			this.lbHeaderTitle.Size = new System.Drawing.Size(138, 13);
			this.lbHeaderTitle.Text = "Choose Oracle package";
			this.lbHeaderSubtitle.Size = new System.Drawing.Size(352, 32);
			this.lbHeaderSubtitle.Text = "From list below choose Oracle package to create wrapper class for.";
			// 
			// lbxPackages
			// 
			this.lbxPackages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lbxPackages.Location = new System.Drawing.Point(16, 24);
			this.lbxPackages.Name = "lbxPackages";
			this.lbxPackages.Size = new System.Drawing.Size(258, 225);
			this.lbxPackages.TabIndex = 4;
			this.lbxPackages.SelectedIndexChanged += new System.EventHandler(this.lbxPackages_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(103, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "&Available packages:";
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label3.Location = new System.Drawing.Point(288, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(147, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "What packages to show?";
			// 
			// rbAll
			// 
			this.rbAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.rbAll.Location = new System.Drawing.Point(291, 53);
			this.rbAll.Name = "rbAll";
			this.rbAll.Size = new System.Drawing.Size(104, 16);
			this.rbAll.TabIndex = 7;
			this.rbAll.Text = "&All";
			this.rbAll.CheckedChanged += new System.EventHandler(this.rbAll_CheckedChanged);
			// 
			// rbUser
			// 
			this.rbUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.rbUser.Checked = true;
			this.rbUser.Location = new System.Drawing.Point(291, 75);
			this.rbUser.Name = "rbUser";
			this.rbUser.Size = new System.Drawing.Size(104, 16);
			this.rbUser.TabIndex = 6;
			this.rbUser.TabStop = true;
			this.rbUser.Text = "&User";
			this.rbUser.CheckedChanged += new System.EventHandler(this.rbUser_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("WizardChoose")));
			this.pictureBox1.Location = new System.Drawing.Point(404, 3);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(85, 52);
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// cbUsers
			// 
			this.cbUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbUsers.Location = new System.Drawing.Point(304, 97);
			this.cbUsers.Name = "cbUsers";
			this.cbUsers.Size = new System.Drawing.Size(121, 21);
			this.cbUsers.TabIndex = 9;
			this.cbUsers.SelectionChangeCommitted += new System.EventHandler(this.cbUsers_SelectionChangeCommitted);
			// 
			// PackageChoosePage
			// 
			this.Name = "PackWizStep2Page";
			this.pnHeader.ResumeLayout(false);
			this.pnHeader.PerformLayout();
			this.pnPage.ResumeLayout(false);
			this.pnPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		/// <summary>
		/// Clearing the owned-name cache makes FillNames query again for the newly selected user;
		/// the list is refilled only while User is selected.
		/// </summary>
		private void cbUsers_SelectionChangeCommitted(object sender, EventArgs e)
		{			
			((OracleWizard)Wizard).GetOwnedObjNamesList().Clear();
			rbUser_CheckedChanged(rbUser, new EventArgs());
		}

		private void lbxPackages_SelectedIndexChanged(object sender, EventArgs e)
		{
			Wizard.ButtonNext.Enabled = lbxPackages.SelectedIndex >= 0;
		}
	}

	#endregion
}
