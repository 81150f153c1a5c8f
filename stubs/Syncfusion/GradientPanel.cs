// Stand-in for the gradient panel of the Syncfusion WinForms tools (paid, not used here):
// a panel that fills its background with a BrushInfo gradient and draws its own border.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Tools
{
	public class GradientPanel : Panel
	{
		private Color borderColor = SystemColors.ControlDark;
		private Border3DStyle border3DStyle = Border3DStyle.Sunken;
		private BorderStyle borderStyle;
		private BrushInfo backgroundColor;
		private bool themesEnabled;

		public GradientPanel()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			BorderStyle = BorderStyle.FixedSingle;
		}

		public Color BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; Invalidate(); }
		}

		public Border3DStyle Border3DStyle
		{
			get { return border3DStyle; }
			set { border3DStyle = value; Invalidate(); }
		}

		// The border is drawn here, inside a padding that keeps docked children off it.
		public new BorderStyle BorderStyle
		{
			get { return borderStyle; }
			set
			{
				borderStyle = value;
				int width = (value == BorderStyle.None) ? 0 : ((value == BorderStyle.Fixed3D) ? 2 : 1);
				Padding = new Padding(width);
				Invalidate();
			}
		}

		public BrushInfo BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; Invalidate(); }
		}

		public bool ThemesEnabled
		{
			get { return themesEnabled; }
			set { themesEnabled = value; }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			Rectangle rect = ClientRectangle;
			if (backgroundColor != null && backgroundColor.GradientStyle != GradientStyle.None && rect.Width > 0 && rect.Height > 0)
			{
				// An empty colour in the list stands for the panel's own back colour.
				Color[] colors = backgroundColor.GradientColors;
				Color from = (colors.Length > 0 && !colors[0].IsEmpty) ? colors[0] : BackColor;
				Color to = (colors.Length > 1 && !colors[1].IsEmpty) ? colors[1] : BackColor;
				LinearGradientBrush brush = new LinearGradientBrush(rect, from, to, LinearGradientMode.BackwardDiagonal);
				e.Graphics.FillRectangle(brush, rect);
				brush.Dispose();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (borderStyle == BorderStyle.FixedSingle)
			{
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, borderColor, ButtonBorderStyle.Solid);
			}
			else if (borderStyle == BorderStyle.Fixed3D)
			{
				ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, border3DStyle);
			}
		}
	}
}
