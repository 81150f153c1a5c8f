// Stand-in for the wizard of the Syncfusion WinForms tools (paid, not used here): a control
// that shows one page of its container at a time, steps through its pages with Back and Next,
// shows each page's title and description in the banner, and closes the form with Finish or
// Cancel (the form takes the DialogResult set on those buttons).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	public class WizardControl : ContainerControl, ISupportInitialize
	{
		private Button backButton = new Button();
		private Button nextButton = new Button();
		private Button finishButton = new Button();
		private WizardCancelButton cancelButton = new WizardCancelButton();
		private Button helpButton = new Button();
		private Control banner;
		private Control bannerPanel;
		private Label title;
		private Label description;
		private GridBagLayout gridBagLayout = new GridBagLayout();
		private WizardContainer container;
		private WizardControlPage[] pages = new WizardControlPage[0];
		private WizardControlPage selected;
		private Form form;
		private bool cancelling;
		private bool cancelRaised;

		public event EventHandler Help;
		public event EventHandler Cancel;

		public WizardControl()
		{
			backButton.Click += new EventHandler(Back_Click);
			nextButton.Click += new EventHandler(Next_Click);
			cancelButton.Click += new EventHandler(Cancel_Click);
			helpButton.Click += new EventHandler(Help_Click);
		}

		public Button BackButton
		{
			get { return backButton; }
		}

		public Button NextButton
		{
			get { return nextButton; }
		}

		public Button FinishButton
		{
			get { return finishButton; }
		}

		public Button CancelButton
		{
			get { return cancelButton; }
		}

		public Button HelpButton
		{
			get { return helpButton; }
		}

		public Control Banner
		{
			get { return banner; }
			set { banner = value; }
		}

		public Control BannerPanel
		{
			get { return bannerPanel; }
			set { bannerPanel = value; }
		}

		// The banner labels that show the selected page's Title and Description, sized to
		// their text.
		public Label Title
		{
			get { return title; }
			set { title = value; title.AutoSize = true; }
		}

		public Label Description
		{
			get { return description; }
			set { description = value; description.AutoSize = true; }
		}

		public GridBagLayout GridBagLayout
		{
			get { return gridBagLayout; }
		}

		public WizardContainer WizardPageContainer
		{
			get { return container; }
			set { container = value; }
		}

		public WizardControlPage[] WizardPages
		{
			get { return pages; }
			set
			{
				pages = value;
				foreach (WizardControlPage page in pages)
				{
					page.Wizard = this;
					page.Dock = DockStyle.Fill;
				}
			}
		}

		public WizardControlPage SelectedWizardPage
		{
			get { return selected; }
			set { ShowPage(value); }
		}

		public WizardControlPage SelectedPage
		{
			get { return selected; }
			set { ShowPage(value); }
		}

		void ISupportInitialize.BeginInit()
		{
		}

		// As with the real control, the wizard starts on the page that was selected while the
		// form was being designed, and on its first page when none was.
		void ISupportInitialize.EndInit()
		{
			if (Array.IndexOf(pages, selected) > -1)
			{
				ShowPage(selected);
			}
			else if (pages.Length > 0)
			{
				ShowPage(pages[0]);
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (form == null && FindForm() != null)
			{
				form = FindForm();
				form.FormClosing += new FormClosingEventHandler(Form_Closing);
			}
			if (selected != null)
			{
				selected.RaisePageLoad();
			}
		}

		private WizardControlPage GetNextPage()
		{
			if (selected == null) return null;
			if (selected.NextPage != null) return selected.NextPage;
			int index = Array.IndexOf(pages, selected);
			return (index > -1 && index < pages.Length - 1) ? pages[index + 1] : null;
		}

		private WizardControlPage GetPreviousPage()
		{
			if (selected == null) return null;
			if (selected.PreviousPage != null) return selected.PreviousPage;
			int index = Array.IndexOf(pages, selected);
			return (index > 0) ? pages[index - 1] : null;
		}

		private void ShowPage(WizardControlPage page)
		{
			if (page == null || Array.IndexOf(pages, page) < 0)
			{
				// Chosen before the pages are known (design order); EndInit shows it then.
				selected = page;
				return;
			}
			selected = page;
			foreach (WizardControlPage p in pages)
			{
				p.Visible = (p == page);
			}

			// A full page covers the banner as well.
			if (container != null)
			{
				int bottom = container.Bottom;
				int top = page.FullPage ? 0 : ((bannerPanel != null) ? bannerPanel.Bottom : container.Top);
				container.Bounds = new Rectangle(container.Left, top, container.Width, bottom - top);
			}
			if (bannerPanel != null)
			{
				bannerPanel.Visible = !page.FullPage;
			}
			if (title != null)
			{
				title.Text = page.Title;
			}
			if (description != null)
			{
				description.Text = page.Description;
			}
			UpdateButtons();
			if (Created)
			{
				page.RaisePageLoad();
			}
		}

		internal void UpdateButtons()
		{
			if (selected == null || Array.IndexOf(pages, selected) < 0) return;
			backButton.Visible = selected.BackVisible;
			backButton.Enabled = GetPreviousPage() != null;
			nextButton.Visible = selected.NextVisible;
			nextButton.Enabled = selected.NextEnabled && GetNextPage() != null;
			// Finish and Cancel share one place; the page says which of them is shown.
			finishButton.Visible = !selected.CancelOverFinish;
			cancelButton.Visible = selected.CancelOverFinish;
		}

		private void Back_Click(object sender, EventArgs e)
		{
			WizardControlPage page = GetPreviousPage();
			if (page != null)
			{
				ShowPage(page);
			}
		}

		private void Next_Click(object sender, EventArgs e)
		{
			WizardControlPage page = GetNextPage();
			if (page != null && selected.NextEnabled)
			{
				ShowPage(page);
			}
		}

		// The Cancel handlers run once the button has put its DialogResult on the form; one that
		// sets the form's DialogResult back to None keeps the wizard open. On Windows the form
		// closes after the click; Mono closes it as soon as the result is set, so there the
		// handlers are asked while the form is closing.
		private void Cancel_Click(object sender, EventArgs e)
		{
			RaiseCancel();
		}

		private void Form_Closing(object sender, FormClosingEventArgs e)
		{
			if (cancelling)
			{
				RaiseCancel();
				e.Cancel = (form.DialogResult == DialogResult.None);
			}
		}

		private void RaiseCancel()
		{
			if (cancelRaised) return;
			cancelRaised = true;
			if (Cancel != null)
			{
				Cancel(this, EventArgs.Empty);
			}
		}

		private class WizardCancelButton : Button
		{
			protected override void OnClick(EventArgs e)
			{
				WizardControl wizard = (WizardControl)Parent;
				wizard.cancelRaised = false;
				wizard.cancelling = true;
				try
				{
					base.OnClick(e);
				}
				finally
				{
					wizard.cancelling = false;
				}
			}
		}

		private void Help_Click(object sender, EventArgs e)
		{
			if (Help != null)
			{
				Help(this, e);
			}
		}
	}

	public class WizardContainer : Panel
	{
	}

	public class WizardControlPage : Panel
	{
		private bool backVisible = true;
		private bool nextVisible = true;
		private bool nextEnabled = true;
		private bool cancelOverFinish = true;
		private bool fullPage;
		private string layoutName = "";
		private string title = "";
		private string description = "";
		private Color borderColor;
		private WizardControlPage nextPage;
		private WizardControlPage previousPage;
		internal WizardControl Wizard;

		public event EventHandler PageLoad;

		public WizardControlPage(IContainer container)
		{
			container.Add(this);
		}

		public bool BackVisible
		{
			get { return backVisible; }
			set { backVisible = value; Changed(); }
		}

		public bool NextVisible
		{
			get { return nextVisible; }
			set { nextVisible = value; Changed(); }
		}

		public bool NextEnabled
		{
			get { return nextEnabled; }
			set { nextEnabled = value; Changed(); }
		}

		// True shows Cancel in the place shared with Finish; false shows Finish there.
		public bool CancelOverFinish
		{
			get { return cancelOverFinish; }
			set { cancelOverFinish = value; Changed(); }
		}

		public bool FullPage
		{
			get { return fullPage; }
			set { fullPage = value; }
		}

		public string LayoutName
		{
			get { return layoutName; }
			set { layoutName = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public Color BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; }
		}

		public WizardControlPage NextPage
		{
			get { return nextPage; }
			set { nextPage = value; }
		}

		public WizardControlPage PreviousPage
		{
			get { return previousPage; }
			set { previousPage = value; }
		}

		internal void RaisePageLoad()
		{
			if (PageLoad != null)
			{
				PageLoad(this, EventArgs.Empty);
			}
		}

		private void Changed()
		{
			if (Wizard != null && Wizard.SelectedWizardPage == this)
			{
				Wizard.UpdateButtons();
			}
		}
	}

	// The designer code only initialises the layout and names its container; the wizard lays
	// itself out.
	public class GridBagLayout : Component, ISupportInitialize
	{
		private Control containerControl;

		public Control ContainerControl
		{
			get { return containerControl; }
			set { containerControl = value; }
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}
	}
}
