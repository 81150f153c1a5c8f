// Stand-in for the cells of the SourceGrid grid control (an old open source grid, not used
// here): a cell holds a value and a tag and knows its colours and border; a header cell is a
// grey caption; a combo-box cell takes its value from a list the user picks from.
using System;
using System.Drawing;

namespace SourceGrid
{
	public struct RectangleBorder
	{
		private Color color;

		public RectangleBorder(Color color)
		{
			this.color = color;
		}

		public Color Color
		{
			get { return color; }
		}
	}

	public class Cell
	{
		private object val;
		private object tag;
		internal int row = -1;
		internal int col = -1;
		internal Grid grid;
		private Color backColor = Color.White;
		private Color foreColor = Color.Black;
		private Color focusBackColor = SystemColors.Highlight;
		private Color focusForeColor = SystemColors.HighlightText;
		private RectangleBorder border = new RectangleBorder(Color.LightGray);
		private RectangleBorder focusBorder = new RectangleBorder(Color.Black);

		public Cell(object value)
		{
			val = value;
		}

		public object Value
		{
			get { return val; }
			set { val = value; Redraw(); }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		public int Row
		{
			get { return row; }
		}

		public int Col
		{
			get { return col; }
		}

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; Redraw(); }
		}

		public Color ForeColor
		{
			get { return foreColor; }
			set { foreColor = value; Redraw(); }
		}

		public Color FocusBackColor
		{
			get { return focusBackColor; }
			set { focusBackColor = value; Redraw(); }
		}

		public Color FocusForeColor
		{
			get { return focusForeColor; }
			set { focusForeColor = value; Redraw(); }
		}

		public RectangleBorder Border
		{
			get { return border; }
			set { border = value; Redraw(); }
		}

		public RectangleBorder FocusBorder
		{
			get { return focusBorder; }
			set { focusBorder = value; Redraw(); }
		}

		public void SetAllBorderColor(Color color)
		{
			Border = new RectangleBorder(color);
		}

		private void Redraw()
		{
			if (grid != null)
			{
				grid.Invalidate();
			}
		}
	}

	public class CellHeader : Cell
	{
		public CellHeader(object value) : base(value)
		{
			BackColor = SystemColors.Control;
			ForeColor = SystemColors.ControlText;
			Border = new RectangleBorder(SystemColors.ControlDark);
		}
	}

	public class CellComboBox : Cell
	{
		private Type valueType;
		private object[] items;

		public CellComboBox(Type valueType, object value, object[] items) : base(value)
		{
			this.valueType = valueType;
			this.items = items;
		}

		public object[] Items
		{
			get { return items; }
		}

		public Type ValueType
		{
			get { return valueType; }
		}
	}
}
