// Stand-in for the grid control of SourceGrid (an old open source grid, not used here): a
// small painted grid of cells with scroll bars. A click focuses a cell and raises
// CellFocusChange; a click on a combo-box cell opens a drop-down list over it, and the item
// picked becomes the cell's Value.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SourceGrid
{
	public enum GridContextMenu
	{
		None = 0
	}

	public class CellEventArgs : EventArgs
	{
		private Cell cell;

		public CellEventArgs(Cell cell)
		{
			this.cell = cell;
		}

		public Cell Cell
		{
			get { return cell; }
		}
	}

	public delegate void CellEventHandler(object sender, CellEventArgs e);

	public class Grid : ScrollableControl
	{
		private Cell[,] cells = new Cell[0, 0];
		private int[] heights = new int[0];
		private int[] widths = new int[0];
		private Cell focusCell;
		private CellComboBox editCell;
		private ComboBox editor = new ComboBox();
		private int autoSizeMinHeight = 20;
		private int autoSizeMinWidth = 20;

		// Settings the designer code gives the grid; this stand-in keeps them but has no use for them.
		public bool AutoStretchColumnsToFitWidth;
		public string CellsContainerToolTipText;
		public Size CustomScrollArea;
		public Point CustomScrollPosition;
		public bool EnableMultiSelection;
		public bool EnableRowColSpan;
		public int FixedCols;
		public int FixedRows;
		public GridContextMenu GridContextMenu;
		public Point GridScrollPosition;
		public bool Redraw = true;
		public bool ToolTipActive;

		public event CellEventHandler CellFocusChange;

		public Grid()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
			AutoScroll = true;
			editor.DropDownStyle = ComboBoxStyle.DropDownList;
			editor.Visible = false;
			editor.SelectedIndexChanged += new EventHandler(Editor_SelectedIndexChanged);
			editor.DropDownClosed += new EventHandler(Editor_Done);
			editor.Leave += new EventHandler(Editor_Done);
			Controls.Add(editor);
		}

		public int AutoSizeMinHeight
		{
			get { return autoSizeMinHeight; }
			set { autoSizeMinHeight = value; }
		}

		public int AutoSizeMinWidth
		{
			get { return autoSizeMinWidth; }
			set { autoSizeMinWidth = value; }
		}

		public Cursor CellsContainerCursor
		{
			get { return Cursor; }
			set { Cursor = value; }
		}

		public int Rows
		{
			get { return heights.Length; }
			set { Redim(value, widths.Length); }
		}

		public int Cols
		{
			get { return widths.Length; }
			set { Redim(heights.Length, value); }
		}

		public Cell this[int row, int col]
		{
			get { return cells[row, col]; }
			set
			{
				if (cells[row, col] == focusCell)
				{
					focusCell = null;
				}
				cells[row, col] = value;
				if (value != null)
				{
					value.row = row;
					value.col = col;
					value.grid = this;
				}
				Invalidate();
			}
		}

		public Cell FocusCell
		{
			get { return focusCell; }
		}

		// Rows and columns are laid out anew and empty; the focus is dropped.
		public void Redim(int rows, int cols)
		{
			EndEdit();
			cells = new Cell[rows, cols];
			heights = new int[rows];
			widths = new int[cols];
			for (int r = 0; r < rows; r++) heights[r] = Math.Max(autoSizeMinHeight, Font.Height + 6);
			for (int c = 0; c < cols; c++) widths[c] = 80;
			focusCell = null;
			UpdateScrollSize();
		}

		public void SetFocusCell(Cell cell)
		{
			if (cell == focusCell) return;
			EndEdit();
			focusCell = cell;
			Invalidate();
			if (CellFocusChange != null)
			{
				CellFocusChange(this, new CellEventArgs(cell));
			}
		}

		// Each column as wide as its widest text, each row as high as its highest text.
		public void AutoSizeAll()
		{
			Graphics g = CreateGraphics();
			for (int r = 0; r < heights.Length; r++) heights[r] = autoSizeMinHeight;
			for (int c = 0; c < widths.Length; c++) widths[c] = autoSizeMinWidth;
			for (int r = 0; r < heights.Length; r++)
			{
				for (int c = 0; c < widths.Length; c++)
				{
					if (cells[r, c] == null || cells[r, c].Value == null) continue;
					Size size = Size.Ceiling(g.MeasureString(cells[r, c].Value.ToString(), Font));
					widths[c] = Math.Max(widths[c], size.Width + 6);
					heights[r] = Math.Max(heights[r], size.Height + 4);
				}
			}
			g.Dispose();
			UpdateScrollSize();
		}

		// Widens the columns evenly so together they fill the visible width.
		public void StretchColumnsToFitWidth()
		{
			if (widths.Length < 1) return;
			int avail = ClientSize.Width;
			if (Sum(heights) > ClientSize.Height) avail -= SystemInformation.VerticalScrollBarWidth;
			int extra = avail - Sum(widths);
			if (extra <= 0) return;
			for (int c = 0; c < widths.Length; c++)
			{
				widths[c] += extra / widths.Length;
			}
			widths[widths.Length - 1] += extra % widths.Length;
			UpdateScrollSize();
		}

		private static int Sum(int[] values)
		{
			int total = 0;
			foreach (int v in values) total += v;
			return total;
		}

		private void UpdateScrollSize()
		{
			AutoScrollMinSize = new Size(Sum(widths), Sum(heights));
			Invalidate();
		}

		private Rectangle CellBounds(int row, int col)
		{
			int x = AutoScrollPosition.X;
			int y = AutoScrollPosition.Y;
			for (int c = 0; c < col; c++) x += widths[c];
			for (int r = 0; r < row; r++) y += heights[r];
			return new Rectangle(x, y, widths[col], heights[row]);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			StringFormat format = new StringFormat();
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = StringTrimming.EllipsisCharacter;
			format.FormatFlags = StringFormatFlags.NoWrap;
			for (int r = 0; r < heights.Length; r++)
			{
				for (int c = 0; c < widths.Length; c++)
				{
					Cell cell = cells[r, c];
					if (cell == null) continue;
					Rectangle rect = CellBounds(r, c);
					if (!rect.IntersectsWith(e.ClipRectangle)) continue;
					bool focused = (cell == focusCell);
					SolidBrush back = new SolidBrush(focused ? cell.FocusBackColor : cell.BackColor);
					e.Graphics.FillRectangle(back, rect);
					back.Dispose();
					Rectangle textRect = new Rectangle(rect.X + 3, rect.Y, rect.Width - 6, rect.Height);
					if (cell is CellComboBox)
					{
						int arrow = Math.Min(16, rect.Height - 2);
						ControlPaint.DrawComboButton(e.Graphics, rect.Right - arrow - 1, rect.Y + 1, arrow, rect.Height - 2, ButtonState.Flat);
						textRect.Width -= arrow;
					}
					if (cell.Value != null)
					{
						SolidBrush fore = new SolidBrush(focused ? cell.FocusForeColor : cell.ForeColor);
						e.Graphics.DrawString(cell.Value.ToString(), Font, fore, textRect, format);
						fore.Dispose();
					}
					Pen pen = new Pen(focused ? cell.FocusBorder.Color : cell.Border.Color);
					e.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
					pen.Dispose();
				}
			}
			format.Dispose();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			for (int r = 0; r < heights.Length; r++)
			{
				for (int c = 0; c < widths.Length; c++)
				{
					if (cells[r, c] != null && CellBounds(r, c).Contains(e.X, e.Y))
					{
						Cell cell = cells[r, c];
						SetFocusCell(cell);
						// A focus handler may have moved the focus elsewhere.
						if (cell == focusCell && cell is CellComboBox)
						{
							BeginEdit((CellComboBox)cell);
						}
						return;
					}
				}
			}
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			EndEdit();
			base.OnScroll(se);
			Invalidate();
		}

		private void BeginEdit(CellComboBox cell)
		{
			editCell = null;
			editor.Items.Clear();
			editor.Items.AddRange(cell.Items);
			editor.SelectedIndex = editor.Items.IndexOf(cell.Value);
			editor.Bounds = CellBounds(cell.Row, cell.Col);
			editCell = cell;
			editor.Visible = true;
			editor.Focus();
			editor.DroppedDown = true;
		}

		private void EndEdit()
		{
			editCell = null;
			editor.Visible = false;
		}

		private void Editor_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (editCell != null && editor.SelectedItem != null)
			{
				editCell.Value = Convert.ChangeType(editor.SelectedItem, editCell.ValueType);
			}
		}

		private void Editor_Done(object sender, EventArgs e)
		{
			if (editCell != null)
			{
				EndEdit();
				Focus();
			}
		}
	}
}
