/*
 * Shows the project's export locations, read from Preq.ProjectDom, in a two-column grid and lets
 * the user add, configure, remove or mark one as default. BuildExportLocationsList is the single
 * rebuild path: it rereads the XML, fills the grid with cells tagged by each export's exid
 * attribute, and disables the row buttons. Every action edits the XML or runs a Settings dialog,
 * then rebuilds. Row buttons come back on only when focus lands on a data row, and handlers take
 * the selected export's id from the focused cell's Tag.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace Minotor.easyGen.Export
{
	/// <summary>
	/// Manages the export locations registered to the current project.
	/// </summary>
	public class Locations : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnConfigure;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDefault;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
		private SourceGrid.Grid grid1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Locations()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The designer assigns a fixed path; this runs after InitializeComponent and replaces
			// it with a help file under the application's startup folder.
			helpProvider1.HelpNamespace = Application.StartupPath + "\\Help Files\\easyGen2Help.chm";
			BuildExportLocationsList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnConfigure = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDefault = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.grid1 = new SourceGrid.Grid();
            this.gradientPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(424, 56);
            this.label2.TabIndex = 10;
            this.label2.Text = "The easyGen export locations manager allows you to define a collection of servers" +
                " and data sources to export your projects to, for example you can have one to pr" +
                "eview and test your projects, one to upload to a location so your client can pre" +
                "view what you\'ve done and one to export the finished product.";
            // 
            // label1
            // 
            this.helpProvider1.SetHelpKeyword(this.label1, "Export Locations");
            this.helpProvider1.SetHelpNavigator(this.label1, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.label1, "A list of export locations currently registered to the project.");
            this.label1.Location = new System.Drawing.Point(8, 72);
            this.label1.Name = "label1";
            this.helpProvider1.SetShowHelp(this.label1, true);
            this.label1.Size = new System.Drawing.Size(336, 16);
            this.label1.TabIndex = 9;
            this.label1.Text = "Project Export Locations:";
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpProvider1.SetHelpKeyword(this.btnClose, "Export Locations");
            this.helpProvider1.SetHelpNavigator(this.btnClose, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.btnClose, "Close the export locations window.");
            this.btnClose.Location = new System.Drawing.Point(352, 224);
            this.btnClose.Name = "btnClose";
            this.helpProvider1.SetShowHelp(this.btnClose, true);
            this.btnClose.Size = new System.Drawing.Size(80, 24);
            this.btnClose.TabIndex = 14;
            this.btnClose.Text = "Close";
            // 
            // btnConfigure
            // 
            this.btnConfigure.Enabled = false;
            this.btnConfigure.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpProvider1.SetHelpKeyword(this.btnConfigure, "Export Locations");
            this.helpProvider1.SetHelpNavigator(this.btnConfigure, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.btnConfigure, "Configure the currently selected export location should it\'s connection details c" +
                    "hange or you wish to change the data source mappings.");
            this.btnConfigure.Location = new System.Drawing.Point(352, 184);
            this.btnConfigure.Name = "btnConfigure";
            this.helpProvider1.SetShowHelp(this.btnConfigure, true);
            this.btnConfigure.Size = new System.Drawing.Size(80, 24);
            this.btnConfigure.TabIndex = 13;
            this.btnConfigure.Text = "Configure...";
            this.btnConfigure.Click += new System.EventHandler(this.btnConfigure_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Enabled = false;
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpProvider1.SetHelpKeyword(this.btnRemove, "Export Locations");
            this.helpProvider1.SetHelpNavigator(this.btnRemove, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.btnRemove, "Remove the currently selected export location.");
            this.btnRemove.Location = new System.Drawing.Point(352, 152);
            this.btnRemove.Name = "btnRemove";
            this.helpProvider1.SetShowHelp(this.btnRemove, true);
            this.btnRemove.Size = new System.Drawing.Size(80, 24);
            this.btnRemove.TabIndex = 12;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpProvider1.SetHelpKeyword(this.btnAdd, "Export Locations");
            this.helpProvider1.SetHelpNavigator(this.btnAdd, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.btnAdd, "Add a new export location.");
            this.btnAdd.Location = new System.Drawing.Point(352, 88);
            this.btnAdd.Name = "btnAdd";
            this.helpProvider1.SetShowHelp(this.btnAdd, true);
            this.btnAdd.Size = new System.Drawing.Size(80, 24);
            this.btnAdd.TabIndex = 11;
            this.btnAdd.Text = "Add...";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDefault
            // 
            this.btnDefault.Enabled = false;
            this.btnDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpProvider1.SetHelpKeyword(this.btnDefault, "Export Locations");
            this.helpProvider1.SetHelpNavigator(this.btnDefault, System.Windows.Forms.HelpNavigator.Topic);
            this.helpProvider1.SetHelpString(this.btnDefault, "Set the selected export location as the default export location.  This is the one" +
                    " automatically selected when you go to export your project.");
            this.btnDefault.Location = new System.Drawing.Point(352, 120);
            this.btnDefault.Name = "btnDefault";
            this.helpProvider1.SetShowHelp(this.btnDefault, true);
            this.btnDefault.Size = new System.Drawing.Size(80, 24);
            this.btnDefault.TabIndex = 16;
            this.btnDefault.Text = "Default";
            this.btnDefault.Click += new System.EventHandler(this.btnDefault_Click);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "C:\\Program Files\\Microsoft Visual Studio .NET 2003\\Common7\\IDE\\Help Files\\easy" +
                "Gen2Help.chm";
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.BorderColor = System.Drawing.Color.Black;
            this.gradientPanel1.Controls.Add(this.grid1);
            this.gradientPanel1.Location = new System.Drawing.Point(8, 88);
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.Size = new System.Drawing.Size(336, 128);
            this.gradientPanel1.TabIndex = 17;
            this.gradientPanel1.ThemesEnabled = true;
            // 
            // grid1
            // 
            this.grid1.AutoSizeMinHeight = 10;
            this.grid1.AutoSizeMinWidth = 10;
            this.grid1.AutoStretchColumnsToFitWidth = false;
            this.grid1.BackColor = System.Drawing.Color.White;
            this.grid1.CellsContainerCursor = System.Windows.Forms.Cursors.Default;
            this.grid1.CellsContainerToolTipText = "";
            this.grid1.Cols = 0;
            this.grid1.CustomScrollArea = new System.Drawing.Size(0, 0);
            this.grid1.CustomScrollPosition = new System.Drawing.Point(0, 0);
            this.grid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid1.EnableMultiSelection = true;
            this.grid1.EnableRowColSpan = true;
            this.grid1.FixedCols = 0;
            this.grid1.FixedRows = 1;
            this.grid1.GridContextMenu = (SourceGrid.GridContextMenu)31;
            this.grid1.GridScrollPosition = new System.Drawing.Point(0, 0);
            this.grid1.Location = new System.Drawing.Point(0, 0);
            this.grid1.Name = "grid1";
            this.grid1.Redraw = true;
            this.grid1.Rows = 0;
            this.grid1.Size = new System.Drawing.Size(334, 126);
            this.grid1.TabIndex = 1;
            this.grid1.ToolTipActive = true;
            this.grid1.CellFocusChange += new SourceGrid.CellEventHandler(this.grid1_CellFocusChange);
            // 
            // Locations
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(440, 254);
            this.Controls.Add(this.gradientPanel1);
            this.Controls.Add(this.btnDefault);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnConfigure);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.helpProvider1.SetHelpKeyword(this, "Export Locations");
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Locations";
            this.helpProvider1.SetShowHelp(this, true);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Locations";
            this.gradientPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Row 0 is the header and each export node fills row counter, starting at 1, so three
		/// exports give a 4 by 2 grid. Column 1 shows "Default" only for the export whose exid
		/// equals the default node's text.
		/// </summary>
		private void BuildExportLocationsList()
		{
			string defaultExport = "";
			XmlNodeList exports = Preq.ProjectDom.SelectNodes(@"/project/exports/export");
            // The default node is read only when an export exists; with none, defaultExport stays
            // empty and the grid holds just the header row.
            if (exports.Count > 0)
            {
                defaultExport = Preq.ProjectDom.SelectSingleNode(@"/project/exports/default").InnerText;
            }
			
			grid1.Redim ( exports.Count + 1, 2);

			grid1[0,0] = new SourceGrid.CellHeader("Description");
			grid1[0,1] = new SourceGrid.CellHeader("");
			// Copying the normal colours and border into the focus properties keeps the header
			// looking unchanged when it takes focus.
			grid1[0,0].FocusBackColor = grid1[0,0].BackColor;
			grid1[0,1].FocusBackColor = grid1[0,1].BackColor;
			grid1[0,0].FocusForeColor = grid1[0,0].ForeColor;
			grid1[0,1].FocusForeColor = grid1[0,1].ForeColor;
			grid1[0,0].FocusBorder = grid1[0,0].Border;
			grid1[0,1].FocusBorder = grid1[0,1].Border;

			int counter = 1;
			string desc;
			string id;
			string isDefault;
			foreach (XmlNode exp in exports)
			{
				desc = exp.SelectSingleNode(@"name").InnerText;
				id = exp.Attributes["exid"].Value;
				isDefault = (id == defaultExport) ? "Default" : "";
			
				grid1[counter, 0] = new SourceGrid.Cell(desc);
				grid1[counter, 1] = new SourceGrid.Cell(isDefault);
				// Both cells carry the exid, so whichever cell has focus identifies the export.
				grid1[counter, 0].Tag = id;
				grid1[counter, 1].Tag = id;
				grid1[counter, 0].SetAllBorderColor(Color.White);
				grid1[counter, 1].SetAllBorderColor(Color.White);
				counter++;
			}

			// After a rebuild nothing is selected, so row actions stay off until
			// grid1_CellFocusChange runs again.
			btnRemove.Enabled = false;
			btnConfigure.Enabled = false;
			btnDefault.Enabled = false;

			grid1.AutoSizeMinHeight = 18;
			grid1.AutoSizeAll();
			grid1.StretchColumnsToFitWidth();
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			Settings form = new Settings();
     
			// The list is rebuilt only when the dialog returns OK; a cancelled dialog leaves the
			// grid as it was.
			if (form.ShowDialog() == DialogResult.OK)
			{
				BuildExportLocationsList();
			}
			form.Dispose();
		}

		private void grid1_CellFocusChange(object sender, SourceGrid.CellEventArgs e)
		{
			if (grid1.FocusCell != null)
			{
				// Focus is kept on a data row and in column 0. A click on the header moves it to
				// the first data row; with no data rows nothing is selected.
				if (grid1.FocusCell.Row < 1)
				{
					if (grid1.Rows < 2) return;
					grid1.SetFocusCell(grid1[1,0]);
				}

				if (grid1.FocusCell.Col > 0)
				{
					// Column 0 holds the description, which btnRemove_Click shows in its prompt.
					grid1.SetFocusCell(grid1[grid1.FocusCell.Row, 0]);
				}

				btnRemove.Enabled = true;
				btnConfigure.Enabled = true;
				btnDefault.Enabled = true;
			}
		}

		private void btnConfigure_Click(object sender, System.EventArgs e)
		{
			if (grid1.FocusCell != null)
			{
				Settings form = new Settings();
				// Setting ID tells Settings which export to edit; the Add path leaves it unset.
				form.ID = grid1.FocusCell.Tag.ToString();
     
				if (form.ShowDialog() == DialogResult.OK)
				{
					BuildExportLocationsList();
				}
				form.Dispose();
			}
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			DialogResult dr = 
				MessageBox.Show("Are you sure you want to remove the export location '" + grid1[grid1.FocusCell.Row,0].Value.ToString() + "' from the current project?", "Remove Export Location", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dr == DialogResult.Yes)
			{
				XmlNode exportNode = Preq.ProjectDom.SelectSingleNode(@"/project/exports/export[@exid='" + grid1.FocusCell.Tag.ToString() + "']");
				exportNode.ParentNode.RemoveChild(exportNode);
				// If the removed export was the default and others remain, the first remaining
				// export in document order becomes the default.
				if ((Preq.ProjectDom.SelectSingleNode(@"/project/exports/export") != null)
					&& (Preq.ProjectDom.SelectSingleNode(@"/project/exports/default").InnerText == grid1.FocusCell.Tag.ToString()))
				{
					Preq.ProjectDom.SelectSingleNode(@"/project/exports/default").InnerText =
						Preq.ProjectDom.SelectSingleNode(@"/project/exports/export").Attributes["exid"].Value;
				}
				// The DOM is saved before the grid is rebuilt from it.
				Preq.Save_ProjectDom();
				BuildExportLocationsList();
			}
		}

		private void btnDefault_Click(object sender, System.EventArgs e)
		{
			// Only the in-memory DOM changes here; the rebuild moves the "Default" label to the
			// chosen row.
			Preq.ProjectDom.SelectSingleNode(@"/project/exports/default").InnerText = grid1.FocusCell.Tag.ToString();
			BuildExportLocationsList();
		}
	}
}
