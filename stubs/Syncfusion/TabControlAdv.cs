// Stand-in for the tab control of the Syncfusion WinForms tools (paid, not used here):
// the ordinary tab control with the extra properties the designer code sets.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	public class TabControlAdv : TabControl, ISupportInitialize
	{
		private BorderStyle borderStyle;
		private bool rotateTextWhenVertical;
		private Type tabStyle = typeof(TabRenderer2D);

		public BorderStyle BorderStyle
		{
			get { return borderStyle; }
			set { borderStyle = value; }
		}

		public bool RotateTextWhenVertical
		{
			get { return rotateTextWhenVertical; }
			set { rotateTextWhenVertical = value; }
		}

		// The renderer type picks the look of the tabs; this stand-in has one look.
		public Type TabStyle
		{
			get { return tabStyle; }
			set { tabStyle = value; }
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}
	}

	public class TabPageAdv : TabPage
	{
		private bool themesEnabled;

		public bool ThemesEnabled
		{
			get { return themesEnabled; }
			set { themesEnabled = value; }
		}
	}

	public class TabRenderer2D
	{
	}
}
