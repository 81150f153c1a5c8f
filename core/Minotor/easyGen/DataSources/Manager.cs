/*
 * Edits the project's list of data source files and writes it back on OK. The constructor fills
 * the list box from the project, keeping each entry's dsid and path in two lists at the same
 * index; Add, Import and Remove change all three together. Import loads the chosen data source
 * plug-in assembly and calls its Import method by reflection. OK replaces the project's datasource
 * elements with the lists, drops export maps whose ids are gone and saves the project.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Minotor.easyGen.DataSources
{
	/// <summary>
	/// The data source manager: lists the project's data sources, adds an existing data source
	/// file or a new one imported from a live database through a data source plug-in, removes
	/// one. OK writes the list back into the project and saves it.
	/// </summary>
	public class Manager : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox lstSources;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.GroupBox grpNew;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cboPlugIn;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtConnection;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		// dsids and files run parallel to the list box items.
		private ArrayList dsids = new ArrayList();
		private ArrayList files = new ArrayList();
		/// <summary>
		/// Same order as cboPlugIn's items, so the selected index picks the plug-in node.
		/// </summary>
		private XmlNodeList plugins;

		public Manager()
		{
			InitializeComponent();

			foreach (XmlNode node in Preq.ProjectDom.SelectNodes("/project/datasources/datasource"))
			{
				AddSource(node.Attributes["dsid"].Value, node.InnerText);
			}
			plugins = Preq.PlugInsDom.SelectNodes("/plugins/datasources/datasource");
			foreach (XmlNode node in plugins)
			{
				cboPlugIn.Items.Add(node.Attributes["name"] != null ? node.Attributes["name"].Value : node.Attributes["id"].Value);
			}
			if (cboPlugIn.Items.Count > 0)
			{
				cboPlugIn.SelectedIndex = 0;
			}
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lstSources = new System.Windows.Forms.ListBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.grpNew = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cboPlugIn = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtConnection = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnImport = new System.Windows.Forms.Button();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.grpNew.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(336, 16);
			this.label1.Text = "Project Data Sources:";
			// 
			// lstSources
			// 
			this.lstSources.Location = new System.Drawing.Point(8, 24);
			this.lstSources.Size = new System.Drawing.Size(336, 108);
			this.lstSources.SelectedIndexChanged += new System.EventHandler(this.lstSources_SelectedIndexChanged);
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(352, 24);
			this.btnAdd.Size = new System.Drawing.Size(80, 24);
			this.btnAdd.Text = "Add...";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Enabled = false;
			this.btnRemove.Location = new System.Drawing.Point(352, 56);
			this.btnRemove.Size = new System.Drawing.Size(80, 24);
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// grpNew
			// 
			this.grpNew.Controls.Add(this.label2);
			this.grpNew.Controls.Add(this.txtName);
			this.grpNew.Controls.Add(this.label3);
			this.grpNew.Controls.Add(this.cboPlugIn);
			this.grpNew.Controls.Add(this.label4);
			this.grpNew.Controls.Add(this.txtConnection);
			this.grpNew.Controls.Add(this.label5);
			this.grpNew.Controls.Add(this.txtFile);
			this.grpNew.Controls.Add(this.btnImport);
			this.grpNew.Location = new System.Drawing.Point(8, 140);
			this.grpNew.Size = new System.Drawing.Size(424, 128);
			this.grpNew.TabStop = false;
			this.grpNew.Text = "New live data source";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 20);
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(88, 18);
			this.txtName.Size = new System.Drawing.Size(144, 20);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(240, 20);
			this.label3.Size = new System.Drawing.Size(48, 16);
			this.label3.Text = "Plug-in:";
			// 
			// cboPlugIn
			// 
			this.cboPlugIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboPlugIn.Location = new System.Drawing.Point(288, 18);
			this.cboPlugIn.Size = new System.Drawing.Size(128, 21);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 48);
			this.label4.Size = new System.Drawing.Size(72, 16);
			this.label4.Text = "Connection:";
			// 
			// txtConnection
			// 
			this.txtConnection.Location = new System.Drawing.Point(88, 46);
			this.txtConnection.Size = new System.Drawing.Size(328, 20);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 76);
			this.label5.Size = new System.Drawing.Size(72, 16);
			this.label5.Text = "File name:";
			// 
			// txtFile
			// 
			this.txtFile.Location = new System.Drawing.Point(88, 74);
			this.txtFile.Size = new System.Drawing.Size(328, 20);
			// 
			// btnImport
			// 
			this.btnImport.Location = new System.Drawing.Point(336, 98);
			this.btnImport.Size = new System.Drawing.Size(80, 24);
			this.btnImport.Text = "Import";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// OK
			// 
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(264, 276);
			this.OK.Size = new System.Drawing.Size(80, 24);
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// Cancel
			// 
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(352, 276);
			this.Cancel.Size = new System.Drawing.Size(80, 24);
			this.Cancel.Text = "Cancel";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "Data source files (*.eds)|*.eds|All files (*.*)|*.*";
			this.openFileDialog1.Title = "Add an existing data source";
			// 
			// Manager
			// 
			this.AcceptButton = this.OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(440, 308);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lstSources);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.grpNew);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Manager";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Data Source Manager";
			this.grpNew.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Lists a data source file by its name and path; a file that cannot be read is listed as missing.
		/// </summary>
		private void AddSource(string dsid, string file)
		{
			// Stays as the label when the file cannot be loaded or has no /datasource/name, since
			// either error is caught.
			string name = "ERROR: Missing data source file";
			try
			{
				XmlDocument dom = new XmlDocument();
				dom.Load(file);
				name = dom.SelectSingleNode("/datasource/name").InnerText;
			}
			catch {}
			dsids.Add(dsid);
			files.Add(file);
			lstSources.Items.Add(name + "  (" + file + ")");
		}

		/// <summary>
		/// A new dsid is one above the highest in the list.
		/// </summary>
		private string NextID()
		{
			// For ids 1, 4 and 2 this returns 5; for an empty list, 1. A dsid that is not a number
			// throws FormatException.
			int latest = 0;
			foreach (string dsid in dsids)
			{
				if (int.Parse(dsid) > latest)
				{
					latest = int.Parse(dsid);
				}
			}
			return (latest + 1).ToString();
		}

		private void lstSources_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			btnRemove.Enabled = (lstSources.SelectedIndex > -1);
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// Matching is by the exact string of the path.
				if (files.Contains(openFileDialog1.FileName))
				{
					MessageBox.Show("This data source is already in the project!", "Add Data Source", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				AddSource(NextID(), openFileDialog1.FileName);
			}
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			int index = lstSources.SelectedIndex;
			if (index > -1)
			{
				// All three lists lose the same index so they stay aligned.
				dsids.RemoveAt(index);
				files.RemoveAt(index);
				lstSources.Items.RemoveAt(index);
			}
		}

		private void btnImport_Click(object sender, System.EventArgs e)
		{
			if (txtName.Text.Length < 1 || txtConnection.Text.Length < 1 || txtFile.Text.Length < 1 || cboPlugIn.SelectedIndex < 0)
			{
				MessageBox.Show("You must enter a name, a plug-in, a connection string and a file name!", "Missing information", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			string result;
			try
			{
				// The assembly must hold the type Minotor.easyGen.PlugIns.DataSources.Tools with a
				// parameterless constructor and an Import method taking file, connection and name.
				// Any exception, such as a missing type or a non-string result, becomes the
				// message shown below.
				Assembly dll = Assembly.LoadFrom(plugins[cboPlugIn.SelectedIndex].Attributes["dll"].Value);
				Type type = dll.GetType("Minotor.easyGen.PlugIns.DataSources.Tools");
				object tools = Activator.CreateInstance(type);
				result = (string)type.InvokeMember("Import", BindingFlags.InvokeMethod, null, tools, new object[] { txtFile.Text, txtConnection.Text, txtName.Text });
			}
			catch (Exception ex)
			{
				result = ex.Message;
			}
			this.Cursor = Cursors.Default;
			// Only the exact string Success counts as an import.
			if (result != "Success")
			{
				MessageBox.Show("The data source could not be imported:\n" + result, "Import failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Importing into a file already listed adds no second entry.
			if (!files.Contains(txtFile.Text))
			{
				AddSource(NextID(), txtFile.Text);
			}
		}

		/// <summary>
		/// The button's DialogResult is OK, so the form closes after this handler runs.
		/// </summary>
		private void OK_Click(object sender, System.EventArgs e)
		{
			XmlNode parent = Preq.ProjectDom.SelectSingleNode("/project/datasources");
			if (parent == null)
			{
				parent = Preq.ProjectDom.DocumentElement.AppendChild(Preq.ProjectDom.CreateElement("datasources"));
			}
			// Clears the element so the loop rebuilds it in list order.
			parent.RemoveAll();
			for (int i = 0; i < files.Count; i++)
			{
				XmlElement eleSource = Preq.ProjectDom.CreateElement("datasource");
				eleSource.SetAttribute("dsid", dsids[i].ToString());
				eleSource.InnerText = files[i].ToString();
				parent.AppendChild(eleSource);
			}
			// Export maps that name a removed data source go with it.
			foreach (XmlNode map in Preq.ProjectDom.SelectNodes("/project/exports/export/data_maps/map"))
			{
				// A map is kept only when both its local and live ids are still listed.
				if (!dsids.Contains(map.SelectSingleNode("local").InnerText) || !dsids.Contains(map.SelectSingleNode("live").InnerText))
				{
					map.ParentNode.RemoveChild(map);
				}
			}
			Preq.Save_ProjectDom();
		}
	}
}
