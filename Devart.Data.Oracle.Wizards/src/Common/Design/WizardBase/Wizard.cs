using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design.WizardBase
{
	/// <summary>
	/// A dialog that shows its pages one at a time, with Back, Next (Finish on the last page) and
	/// Cancel. Leaving a page asks it first (OnDeactivate) and entering one asks it too
	/// (OnActivate); the wizard stays where it is when either answers false.
	/// </summary>
	public class Wizard : Form
	{
		private readonly List<WizardPage> pages = new List<WizardPage>();
		private readonly Panel pnPages;
		private int current = -1;

		public Button ButtonBack { get; private set; }

		public Button ButtonNext { get; private set; }

		public Button ButtonCancel { get; private set; }

		public Wizard()
		{
			pnPages = new Panel { Dock = DockStyle.Fill };
			Panel pnButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
			ButtonBack = new Button { Text = "< Back", Location = new Point(246, 10), Size = new Size(75, 23) };
			ButtonNext = new Button { Text = "Next >", Location = new Point(322, 10), Size = new Size(75, 23) };
			ButtonCancel = new Button { Text = "Cancel", Location = new Point(412, 10), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			ButtonBack.Click += delegate { MoveTo(current - 1, false); };
			ButtonNext.Click += delegate { Next(); };
			pnButtons.Controls.AddRange(new Control[] { ButtonBack, ButtonNext, ButtonCancel });
			Controls.Add(pnPages);
			Controls.Add(pnButtons);
			CancelButton = ButtonCancel;
			ClientSize = new Size(497, 364);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
		}

		public WizardPage CurrentPage
		{
			get { return current < 0 ? null : pages[current]; }
		}

		protected void AddPage(WizardPage page)
		{
			pages.Add(page);
		}

		public void ShowErrorMessage(string message)
		{
			MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Called when Finish is pressed on the last page and that page let go; the dialog then
		/// closes with OK unless this throws.
		/// </summary>
		protected virtual void OnFinish()
		{
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			MoveTo(0, true);
		}

		private void Next()
		{
			if (current < pages.Count - 1)
			{
				MoveTo(current + 1, true);
				return;
			}
			if (!pages[current].Deactivate(true))
				return;
			try
			{
				OnFinish();
			}
			catch (Exception ex)
			{
				ShowErrorMessage(ex.Message);
				return;
			}
			DialogResult = DialogResult.OK;
		}

		private void MoveTo(int index, bool forward)
		{
			if (index < 0 || index >= pages.Count)
				return;
			if (current >= 0 && !pages[current].Deactivate(forward))
				return;
			ButtonNext.Enabled = true;
			ButtonNext.Text = index == pages.Count - 1 ? "Finish" : "Next >";
			WizardPage page = pages[index];
			page.Dock = DockStyle.Fill;
			if (!pnPages.Controls.Contains(page))
				pnPages.Controls.Add(page);
			if (!page.Activate(forward) && current >= 0)
			{
				ButtonNext.Text = current == pages.Count - 1 ? "Finish" : "Next >";
				return;
			}
			current = index;
			page.BringToFront();
			ButtonBack.Enabled = current > 0;
		}
	}

	/// <summary>
	/// A page of a wizard.
	/// </summary>
	public class WizardPage : UserControl
	{
		private readonly Wizard wizard;

		protected WizardPage(Wizard wizard)
		{
			this.wizard = wizard;
			Size = new Size(497, 320);
		}

		public Wizard Wizard
		{
			get { return wizard; }
		}

		protected virtual bool OnActivate(bool forward)
		{
			return true;
		}

		protected virtual bool OnDeactivate(bool forward)
		{
			return true;
		}

		internal bool Activate(bool forward)
		{
			return OnActivate(forward);
		}

		internal bool Deactivate(bool forward)
		{
			return OnDeactivate(forward);
		}
	}

	/// <summary>
	/// An inner page: a header with a title and a subtitle above the page's own controls.
	/// </summary>
	public class InteriorPage : WizardPage
	{
		protected Panel pnHeader;
		protected Panel pnPage;
		protected Label lbHeaderTitle;
		protected Label lbHeaderSubtitle;

		public InteriorPage(Wizard wizard)
			: base(wizard)
		{
			pnHeader = new Panel { Dock = DockStyle.Top, Height = 56, BackColor = SystemColors.Window };
			pnPage = new Panel { Dock = DockStyle.Fill };
			lbHeaderTitle = new Label { AutoSize = true, Location = new Point(16, 8), Font = new Font(Font, FontStyle.Bold) };
			lbHeaderSubtitle = new Label { Location = new Point(32, 24) };
			pnHeader.Controls.Add(lbHeaderTitle);
			pnHeader.Controls.Add(lbHeaderSubtitle);
			Controls.Add(pnPage);
			Controls.Add(pnHeader);
		}
	}

	/// <summary>
	/// A first or last page: an image on the left of the page's own controls. Its images come from
	/// the resources of the page's own class.
	/// </summary>
	public class StartEndPage : WizardPage
	{
		protected Panel pnPage;
		protected PictureBox pbImage;
		protected System.ComponentModel.ComponentResourceManager resources;

		public StartEndPage(Wizard wizard)
			: base(wizard)
		{
			resources = new System.ComponentModel.ComponentResourceManager(GetType());
			pnPage = new Panel { Dock = DockStyle.Fill, BackColor = SystemColors.Window };
			pbImage = new PictureBox { Dock = DockStyle.Left, Width = 164, SizeMode = PictureBoxSizeMode.StretchImage };
			pnPage.Controls.Add(pbImage);
			Controls.Add(pnPage);
		}
	}
}
