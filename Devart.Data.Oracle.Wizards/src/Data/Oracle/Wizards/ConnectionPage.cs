using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Data.Oracle.Wizards
{
	/// <summary>
	/// First page of the Oracle wizards: the connection string of the server to read from. Going on
	/// opens the connection and hands it to the wizard; a connection that fails keeps the page.
	/// </summary>
	internal class ConnectionPage : InteriorPage
	{
		/// <summary>
		/// The connection string used last, offered again.
		/// </summary>
		internal static string LastConnectionString = "";

		private readonly TextBox edConnectionString;
		private readonly Action<OracleConnection> connected;

		public ConnectionPage(Wizard wizard, Action<OracleConnection> connected)
			: base(wizard)
		{
			this.connected = connected;
			lbHeaderTitle.Text = "Connect to Oracle";
			lbHeaderSubtitle.Size = new Size(360, 32);
			lbHeaderSubtitle.Text = "Enter the connection string of the Oracle server to read objects from.";
			Label label = new Label { AutoSize = true, Location = new Point(16, 8), Text = "&Connection string:" };
			edConnectionString = new TextBox { Location = new Point(24, 24), Size = new Size(444, 20), Text = LastConnectionString };
			edConnectionString.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			pnPage.Controls.Add(label);
			pnPage.Controls.Add(edConnectionString);
		}

		protected override bool OnDeactivate(bool forward)
		{
			if (forward)
			{
				OracleConnection connection = new OracleConnection(edConnectionString.Text);
				try
				{
					connection.Open();
				}
				catch (Exception ex)
				{
					Wizard.ShowErrorMessage(ex.Message);
					return false;
				}
				LastConnectionString = edConnectionString.Text;
				connected(connection);
			}
			return base.OnDeactivate(forward);
		}
	}
}
