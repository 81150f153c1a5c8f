// Stand-in for the brush description of the Syncfusion WinForms tools (paid, not used here):
// a gradient style and the colours a GradientPanel fills its background with.
using System;
using System.Collections;
using System.Drawing;

namespace Syncfusion.Drawing
{
	public enum GradientStyle
	{
		None,
		BackwardDiagonal
	}

	public class BrushInfoColorArrayList : ArrayList
	{
		public BrushInfoColorArrayList(Color[] colors) : base(colors)
		{
		}
	}

	public class BrushInfo
	{
		private GradientStyle style;
		private Color[] colors;

		public BrushInfo(GradientStyle style, BrushInfoColorArrayList colors)
		{
			this.style = style;
			this.colors = (Color[])colors.ToArray(typeof(Color));
		}

		public BrushInfo(GradientStyle style, Color[] colors)
		{
			this.style = style;
			this.colors = colors;
		}

		public GradientStyle GradientStyle
		{
			get { return style; }
		}

		public Color[] GradientColors
		{
			get { return colors; }
		}
	}
}
