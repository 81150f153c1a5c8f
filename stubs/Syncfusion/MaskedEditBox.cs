// Stand-in for the masked edit box and numeric up-down of the Syncfusion WinForms tools
// (paid, not used here): a text box that in numeric mode takes digits only, and the
// ordinary numeric up-down with the extra properties the designer code sets.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	public enum MaskedUsageMode
	{
		None,
		Numeric
	}

	public enum SpecialCultureValues
	{
		None
	}

	public class MaskedEditBox : TextBox, ISupportInitialize
	{
		private CultureInfo culture = CultureInfo.CurrentCulture;
		private decimal maxValue;
		private SpecialCultureValues specialCultureValue;
		private MaskedUsageMode usageMode;
		private bool useLocaleDefault = true;

		public CultureInfo Culture
		{
			get { return culture; }
			set { culture = value; }
		}

		public decimal MaxValue
		{
			get { return maxValue; }
			set { maxValue = value; }
		}

		public SpecialCultureValues SpecialCultureValue
		{
			get { return specialCultureValue; }
			set { specialCultureValue = value; }
		}

		public MaskedUsageMode UsageMode
		{
			get { return usageMode; }
			set { usageMode = value; }
		}

		public bool UseLocaleDefault
		{
			get { return useLocaleDefault; }
			set { useLocaleDefault = value; }
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (usageMode == MaskedUsageMode.Numeric && !Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
			{
				e.Handled = true;
			}
			base.OnKeyPress(e);
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}
	}

	public class NumericUpDownExt : NumericUpDown
	{
		private Color borderColor;
		private bool themesEnabled;

		public Color BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; }
		}

		public bool ThemesEnabled
		{
			get { return themesEnabled; }
			set { themesEnabled = value; }
		}
	}
}
