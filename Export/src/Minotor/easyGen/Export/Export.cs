/*
 * A dialog that reads export destinations from the shared project document (Preq.ProjectDom), lets
 * the user choose a destination, a range of pages and options, and hands them to a Progress
 * dialog. Selecting a destination drives most of the work: it checks the connection, presets the
 * linked-files and data-source boxes, and recomputes the page list. The static helpers judge what
 * changed by comparing file write times with the date element stored under the chosen export node.
 * After a successful export that date is rewritten and the project is saved. CurrentPage should be
 * set before the form loads if the current-page option is wanted.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.IO;
using DevPower.Net;
using Minotor.ToolBox;

namespace Minotor.easyGen.Export
{
	/// <summary>
	/// Dialog that configures and starts a project export.
	/// </summary>
	public class Export : System.Windows.Forms.Form
	{
		#region Variables
		/// <summary>
		/// Page id returned for the "current" range; it stays 0 unless CurrentPage is set.
		/// </summary>
		private int currentPageId					=  0;
		/// <summary>
		/// Only the IsConnected setter changes this; when false, CheckConnection skips the FTP
		/// attempt for non-folder destinations.
		/// </summary>
		private bool	isConnected					=  true;
		/// <summary>
		/// Page id strings passed to Progress; replaced by SelectPages on each range change or by
		/// the Selection dialog.
		/// </summary>
		private ArrayList exportPages				= new ArrayList();
		/// <summary>
		/// Maps each displayed destination name to its exid; names must be unique, since
		/// Hashtable.Add throws on a duplicate key.
		/// </summary>
		private Hashtable exportLocations			= new Hashtable();
		#endregion Variables

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cboDestination;
		private System.Windows.Forms.Button btnSettings;
		private System.Windows.Forms.RadioButton rdoProject;
		private System.Windows.Forms.RadioButton rdoPage;
		private System.Windows.Forms.RadioButton rdoModified;
		private System.Windows.Forms.RadioButton rdoSelection;
		private System.Windows.Forms.Button btnChoose;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.CheckBox chkLinked;
		private System.Windows.Forms.CheckBox chkDatabase;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox chkHyperlink;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.GroupBox grpDestination;
		private System.Windows.Forms.GroupBox grpRange;
		private System.Windows.Forms.GroupBox grpOptions;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Constructors
		/// <summary>
		/// The current-page option starts disabled and is enabled by the CurrentPage setter; the
		/// help file path is reset to one under the application's startup folder.
		/// </summary>
		public Export()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.rdoPage.Enabled = false;
			this.helpProvider1.HelpNamespace = Application.StartupPath + "\\Help Files\\easyGen2Help.chm";
		}
		#endregion Constructors

		#region Destructor
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Destructor

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.grpDestination = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnSettings = new System.Windows.Forms.Button();
			this.cboDestination = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.grpRange = new System.Windows.Forms.GroupBox();
			this.btnChoose = new System.Windows.Forms.Button();
			this.rdoSelection = new System.Windows.Forms.RadioButton();
			this.rdoModified = new System.Windows.Forms.RadioButton();
			this.rdoPage = new System.Windows.Forms.RadioButton();
			this.rdoProject = new System.Windows.Forms.RadioButton();
			this.grpOptions = new System.Windows.Forms.GroupBox();
			this.chkHyperlink = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.chkLinked = new System.Windows.Forms.CheckBox();
			this.chkDatabase = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.grpDestination.SuspendLayout();
			this.grpRange.SuspendLayout();
			this.grpOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpDestination
			// 
			this.grpDestination.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.label3,
																						  this.lblStatus,
																						  this.btnSettings,
																						  this.cboDestination,
																						  this.label1});
			this.grpDestination.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpDestination.Location = new System.Drawing.Point(8, 8);
			this.grpDestination.Name = "grpDestination";
			this.grpDestination.Size = new System.Drawing.Size(432, 80);
			this.grpDestination.TabIndex = 0;
			this.grpDestination.TabStop = false;
			this.grpDestination.Text = "Destination";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Status:";
			// 
			// lblStatus
			// 
			this.helpProvider1.SetHelpKeyword(this.lblStatus, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.lblStatus, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.lblStatus, "The status of the connection to the export location, Ready if export is available." +
				"");
			this.lblStatus.Location = new System.Drawing.Point(80, 56);
			this.lblStatus.Name = "lblStatus";
			this.helpProvider1.SetShowHelp(this.lblStatus, true);
			this.lblStatus.Size = new System.Drawing.Size(336, 16);
			this.lblStatus.TabIndex = 3;
			this.lblStatus.Text = "Connection available";
			// 
			// btnSettings
			// 
			this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.btnSettings, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.btnSettings, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.btnSettings, "Configure export settings.");
			this.btnSettings.Location = new System.Drawing.Point(336, 24);
			this.btnSettings.Name = "btnSettings";
			this.helpProvider1.SetShowHelp(this.btnSettings, true);
			this.btnSettings.Size = new System.Drawing.Size(80, 24);
			this.btnSettings.TabIndex = 2;
			this.btnSettings.Text = "&Settings";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// cboDestination
			// 
			this.cboDestination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpKeyword(this.cboDestination, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.cboDestination, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.cboDestination, "Export location, click settings to configure export location or add new ones.");
			this.cboDestination.Location = new System.Drawing.Point(80, 24);
			this.cboDestination.Name = "cboDestination";
			this.helpProvider1.SetShowHelp(this.cboDestination, true);
			this.cboDestination.Size = new System.Drawing.Size(248, 21);
			this.cboDestination.TabIndex = 0;
			this.cboDestination.SelectedIndexChanged += new System.EventHandler(this.cboDestination_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Export To:";
			// 
			// grpRange
			// 
			this.grpRange.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.btnChoose,
																					this.rdoSelection,
																					this.rdoModified,
																					this.rdoPage,
																					this.rdoProject});
			this.grpRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.grpRange, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.grpRange, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.grpRange, "Select range of pages to export.");
			this.grpRange.Location = new System.Drawing.Point(8, 96);
			this.grpRange.Name = "grpRange";
			this.helpProvider1.SetShowHelp(this.grpRange, true);
			this.grpRange.Size = new System.Drawing.Size(144, 128);
			this.grpRange.TabIndex = 1;
			this.grpRange.TabStop = false;
			this.grpRange.Text = "Range";
			// 
			// btnChoose
			// 
			this.btnChoose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnChoose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpProvider1.SetHelpKeyword(this.btnChoose, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.btnChoose, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.btnChoose, "Select which pages to export from a list of pages in the current project.");
			this.btnChoose.Location = new System.Drawing.Point(96, 96);
			this.btnChoose.Name = "btnChoose";
			this.helpProvider1.SetShowHelp(this.btnChoose, true);
			this.btnChoose.Size = new System.Drawing.Size(32, 16);
			this.btnChoose.TabIndex = 4;
			this.btnChoose.Text = "...";
			this.btnChoose.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.toolTip1.SetToolTip(this.btnChoose, "Select pages to export");
			this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
			// 
			// rdoSelection
			// 
			this.rdoSelection.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoSelection, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.rdoSelection, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.rdoSelection, "Export a definable selection of pages.");
			this.rdoSelection.Location = new System.Drawing.Point(16, 96);
			this.rdoSelection.Name = "rdoSelection";
			this.helpProvider1.SetShowHelp(this.rdoSelection, true);
			this.rdoSelection.Size = new System.Drawing.Size(72, 16);
			this.rdoSelection.TabIndex = 3;
			this.rdoSelection.Text = "Selection";
			this.rdoSelection.CheckedChanged += new System.EventHandler(this.rdoSelection_CheckedChanged);
			// 
			// rdoModified
			// 
			this.rdoModified.Checked = true;
			this.rdoModified.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoModified, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.rdoModified, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.rdoModified, "Export pages that have been modified since the last export.");
			this.rdoModified.Location = new System.Drawing.Point(16, 72);
			this.rdoModified.Name = "rdoModified";
			this.helpProvider1.SetShowHelp(this.rdoModified, true);
			this.rdoModified.Size = new System.Drawing.Size(88, 16);
			this.rdoModified.TabIndex = 2;
			this.rdoModified.TabStop = true;
			this.rdoModified.Text = "Modified files";
			this.rdoModified.CheckedChanged += new System.EventHandler(this.rdoSelection_CheckedChanged);
			// 
			// rdoPage
			// 
			this.rdoPage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoPage, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.rdoPage, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.rdoPage, "Export the currently active (visible) page only.");
			this.rdoPage.Location = new System.Drawing.Point(16, 48);
			this.rdoPage.Name = "rdoPage";
			this.helpProvider1.SetShowHelp(this.rdoPage, true);
			this.rdoPage.Size = new System.Drawing.Size(88, 16);
			this.rdoPage.TabIndex = 1;
			this.rdoPage.Text = "Current page";
			this.rdoPage.CheckedChanged += new System.EventHandler(this.rdoSelection_CheckedChanged);
			// 
			// rdoProject
			// 
			this.rdoProject.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.rdoProject, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.rdoProject, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.rdoProject, "Export all the pages in the current project.");
			this.rdoProject.Location = new System.Drawing.Point(16, 24);
			this.rdoProject.Name = "rdoProject";
			this.helpProvider1.SetShowHelp(this.rdoProject, true);
			this.rdoProject.Size = new System.Drawing.Size(64, 16);
			this.rdoProject.TabIndex = 0;
			this.rdoProject.Text = "Project";
			this.rdoProject.CheckedChanged += new System.EventHandler(this.rdoSelection_CheckedChanged);
			// 
			// grpOptions
			// 
			this.grpOptions.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.chkHyperlink,
																					  this.label5,
																					  this.chkLinked,
																					  this.chkDatabase});
			this.grpOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpOptions.Location = new System.Drawing.Point(160, 96);
			this.grpOptions.Name = "grpOptions";
			this.grpOptions.Size = new System.Drawing.Size(280, 128);
			this.grpOptions.TabIndex = 2;
			this.grpOptions.TabStop = false;
			this.grpOptions.Text = "Options";
			// 
			// chkHyperlink
			// 
			this.chkHyperlink.Checked = true;
			this.chkHyperlink.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkHyperlink.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkHyperlink, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.chkHyperlink, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.chkHyperlink, "Updates the reference links in your easyGen pages to point to the exported externa" +
				"l files, i.e. changes the reference of images in your project from a reference o" +
				"n your computers Hard Drive to a reference on the export server.");
			this.chkHyperlink.Location = new System.Drawing.Point(16, 88);
			this.chkHyperlink.Name = "chkHyperlink";
			this.helpProvider1.SetShowHelp(this.chkHyperlink, true);
			this.chkHyperlink.Size = new System.Drawing.Size(240, 16);
			this.chkHyperlink.TabIndex = 4;
			this.chkHyperlink.Text = "Update hyperlinks to point to exported files";
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(128, 56);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(144, 16);
			this.label5.TabIndex = 3;
			this.label5.Text = "e.g. images and style sheets";
			// 
			// chkLinked
			// 
			this.chkLinked.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkLinked, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.chkLinked, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.chkLinked, "Exports any files linked to the easyGen project.");
			this.chkLinked.Location = new System.Drawing.Point(16, 56);
			this.chkLinked.Name = "chkLinked";
			this.helpProvider1.SetShowHelp(this.chkLinked, true);
			this.chkLinked.Size = new System.Drawing.Size(120, 16);
			this.chkLinked.TabIndex = 1;
			this.chkLinked.Text = "Export linked  files";
			this.chkLinked.CheckedChanged += new System.EventHandler(this.chkLinked_CheckedChanged);
			// 
			// chkDatabase
			// 
			this.chkDatabase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.chkDatabase, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.chkDatabase, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.chkDatabase, "Updates any changes to the data source schema made in easyGen.");
			this.chkDatabase.Location = new System.Drawing.Point(16, 24);
			this.chkDatabase.Name = "chkDatabase";
			this.helpProvider1.SetShowHelp(this.chkDatabase, true);
			this.chkDatabase.Size = new System.Drawing.Size(184, 16);
			this.chkDatabase.TabIndex = 0;
			this.chkDatabase.Text = "Update associated data sources";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.btnOK, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.btnOK, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.btnOK, "Accept export settings and export your easyGen project.");
			this.btnOK.Location = new System.Drawing.Point(272, 232);
			this.btnOK.Name = "btnOK";
			this.helpProvider1.SetShowHelp(this.btnOK, true);
			this.btnOK.Size = new System.Drawing.Size(80, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.btnCancel, "Exporter");
			this.helpProvider1.SetHelpNavigator(this.btnCancel, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.helpProvider1.SetHelpString(this.btnCancel, "Don\'t export.");
			this.btnCancel.Location = new System.Drawing.Point(360, 232);
			this.btnCancel.Name = "btnCancel";
			this.helpProvider1.SetShowHelp(this.btnCancel, true);
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "C:\\Program Files\\Microsoft Visual Studio .NET 2003\\Common7\\IDE\\Help Files\\easyGen2" +
				"Help.chm";
			// 
			// Export
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(448, 264);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.grpOptions,
																		  this.grpRange,
																		  this.grpDestination});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.helpProvider1.SetHelpKeyword(this, "Exporter");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.TableOfContents);
			this.Location = new System.Drawing.Point(100, 100);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Export";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.Text = "Export";
			this.Load += new System.EventHandler(this.Export_Load);
			this.grpDestination.ResumeLayout(false);
			this.grpRange.ResumeLayout(false);
			this.grpOptions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Windows Form Designer generated code

		#region Load
		/// <summary>
		/// BuildExportLocations has already selected a destination, which ran the combo box
		/// handler; this repeats the linked-file and modified-page checks. If no page is modified,
		/// checking Project fires the shared radio handler, which reloads every page id.
		/// </summary>
		private void Export_Load(object sender, System.EventArgs e)
		{
			if(BuildExportLocations())
			{
				// default the External files checked to indicate if there are any external files to be exported
				this.chkLinked.Checked = CheckExternalFiles(exportLocations[this.cboDestination.Text].ToString());
				// default to exporting all Modified files
				this.exportPages = SelectPages("modified", exportLocations[this.cboDestination.Text].ToString(), this.currentPageId);
				// if there are no modified files disable & deselect the option for exporting modified files 
				if (this.exportPages.Count < 1)
				{
					this.rdoModified.Enabled = false;
					this.rdoProject.Checked = true;
				}
			}
			else
			{
				this.Close();
			}
		}
		#endregion Load

		#region Properties
		/// <summary>
		/// Write-only; besides storing the id it enables the current-page option.
		/// </summary>
		public int CurrentPage
		{
			set
			{
				this.currentPageId = value;
				this.rdoPage.Enabled = true;
			}
		}

		public bool IsConnected
		{
			set
			{
				this.isConnected = value;
			}
		}
		#endregion

		#region Paramaterless Methods

		#region BuildExportLocations
		/// <summary>
		/// Clears and refills the combo box and name map so it can run again after the Locations
		/// dialog. Each export node needs a name child and an exid attribute, or a null reference
		/// is raised. It returns false and closes the form when no export exists.
		/// </summary>
		private bool BuildExportLocations()
		{
			this.cboDestination.Items.Clear();
			this.exportLocations.Clear();
			//			
			foreach (XmlNode node in Preq.ProjectDom.SelectNodes("/project/exports/export"))
			{
				string name = node.SelectSingleNode("name").InnerText;
				string eid = node.Attributes["exid"].Value;
				//
				this.cboDestination.Items.Add(name);
				exportLocations.Add(name, eid);
			}
			//
			if (this.exportLocations.Count < 1)
			{
				MessageBox.Show("You must define an export location (Project > Export Locations) before you can export your project!", "No Export Location", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				this.Close();
				return false;
			}
			else
			{				
				// When the default exid names an existing export, that name is selected; otherwise
				// the first item is. Either assignment changes the selection and fires
				// cboDestination_SelectedIndexChanged.
				string def = Preq.ProjectDom.SelectSingleNode("/project/exports/default").InnerText;	
				if (Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+def+"']/name") != null)
				{
					this.cboDestination.SelectedItem = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+def+"']/name").InnerText;
				}
				else
				{
					this.cboDestination.SelectedIndex = 0;
				}
			}
			//
			return true;
		}
		#endregion BuildExportLocations
		
		#region CheckDatabases
		/// <summary>
		/// Walks the export's data maps, resolving the local and live datasource ids to file paths,
		/// and loads the live file to read its connection text. It returns true at the first map
		/// whose local file was written after the export's date, which falls back to a fixed early
		/// date when absent. Any map that fails is skipped silently.
		/// </summary>
		public static bool CheckDatabases(string export, out string source)
		{
			string lastOne = "2000-01-01";
			XmlNode xmlNode = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+export+"']/date");
			if (xmlNode != null)
			{
				lastOne = xmlNode.InnerText;
			}
			
			XmlDocument temp = new XmlDocument();
			//
			string localid;
			string liveid;
			// Stays empty when no map gets past loading; otherwise it holds the connection of the
			// last map that reached this point.
			source = "";
			
			foreach (XmlNode n in Preq.ProjectDom.SelectNodes("/project/exports/export[@exid='"+export+"']/data_maps/map"))
			{
				try
				{
					localid = n.SelectSingleNode("local").InnerText;
					string localFile = Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid='"+localid+"']").InnerText;
					liveid = n.SelectSingleNode("live").InnerText;
					//
					temp.Load(Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid='"+liveid+"']").InnerText);
					//
					XmlNode source_node = temp.SelectSingleNode("/datasource/connection");
					source = source_node.InnerText;
					//
					if (File.GetLastWriteTime(localFile) > DateTime.Parse(lastOne))
					{
						return true;
					}
				}
				catch {}
			}
			return false;
		}
		#endregion CheckDatabases
		
		#region CheckExternalFiles
		/// <summary>
		/// Scans the working folder and its immediate subfolders only, not deeper levels. For
		/// example, an image written after the export date returns true, while a folder holding
		/// only .html and project files returns false.
		/// </summary>
		public static bool CheckExternalFiles(string export)
		{
			string lastOne = "2000-01-01";
			XmlNode xmlNode = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+export+"']/date");
			if (xmlNode != null)
			{
				lastOne = xmlNode.InnerText;
			}
			
			ArrayList folders = new ArrayList();
			
			folders.Add(Preq.ProjectDom.SelectSingleNode("/project/working").InnerText);
			foreach (string folder in Directory.GetDirectories(Preq.ProjectDom.SelectSingleNode("/project/working").InnerText))
			{
				folders.Add(folder);
			}
			
			foreach(string folder in folders)
			{
				string [] files = Directory.GetFiles(folder);
				//
				foreach(string file in files)
				{
					if (!file.ToLower().EndsWith(".egp") && !file.ToLower().EndsWith(".eds") && !file.ToLower().EndsWith(".egproj") && !file.ToLower().EndsWith(".html") && !file.ToLower().EndsWith(".htm") && File.GetLastWriteTime(file) > DateTime.Parse(lastOne))
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion CheckExternalFiles
		
		#region CheckConnection
		/// <summary>
		/// Folder destinations always leave OK enabled, even when the folder is missing; FTP
		/// destinations enable OK only after a test connection succeeds.
		/// </summary>
		private void CheckConnection()
		{
			this.Cursor = Cursors.WaitCursor;
			this.lblStatus.Text = "Please wait...";
			// A path element marks a folder destination. Without one, the destination is treated
			// as FTP. The chosen name is looked up by its exid.
			XmlNode xmlNode = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+this.exportLocations[this.cboDestination.Text].ToString()+"']/path");
			if (xmlNode != null)
			{
				if (Directory.Exists(xmlNode.InnerText))
				{
					this.lblStatus.Text = "Ready";
				}
				else
				{
					this.lblStatus.Text = "Export directory cannot be found one will be created";
				}
				this.btnOK.Enabled = true;
			}
			else
			{
				if (this.isConnected)
				{
					// The finally block disconnects whether or not Connect succeeded.
					Ftp ftp = new Ftp();
					ftp.ConnectTimeOutMS = 100000;
					//
					try
					{
						string server = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+this.exportLocations[this.cboDestination.Text].ToString()+"']/server").InnerText;
						string username = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+this.exportLocations[this.cboDestination.Text].ToString()+"']/username").InnerText;
						// The password is stored encrypted and decrypted here; passive mode is on
						// whenever a passive element exists, whatever its content.
						string password = Encryption.Decrypt(Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+this.exportLocations[this.cboDestination.Text].ToString()+"']/password").InnerText);
						int port = int.Parse(Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+this.exportLocations[this.cboDestination.Text].ToString()+"']/port").InnerText);
						bool passive = (Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+this.exportLocations[this.cboDestination.Text].ToString()+"']/passive")!=null);
						//
						ftp.Connect(server, username, password, port, passive);
						this.lblStatus.Text = "Ready";
						this.btnOK.Enabled = true;
					}
					catch (Exception eX)
					{
						MessageBox.Show(eX.Message, "Could not connect to server", MessageBoxButtons.OK, MessageBoxIcon.Error);
						this.lblStatus.Text = "Cannot connect to server";
						this.btnOK.Enabled = false;
					}
					finally
					{
						ftp.Disconnect();
					}
				}
				else
				{
					this.lblStatus.Text = "You are not currently connected to the Internet";
					this.btnOK.Enabled = false;
				}
			}
			this.Cursor = Cursors.Arrow;
		}
		#endregion CheckConnection

		#region RadioChecked
		/// <summary>
		/// Shared by all four range radios, so it runs for both the radio being cleared and the one
		/// being set. The Selection radio has no branch, so the list chosen in the Selection dialog
		/// is kept.
		/// </summary>
		private void rdoSelection_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.rdoModified.Checked)
			{
				this.exportPages = SelectPages("modified", this.exportLocations[this.cboDestination.Text].ToString(), this.currentPageId);
			}
			if (this.rdoPage.Checked)
			{
				this.exportPages = SelectPages("current", this.exportLocations[this.cboDestination.Text].ToString(), this.currentPageId);
			}
			if (this.rdoProject.Checked)
			{
				this.exportPages = SelectPages("all", this.exportLocations[this.cboDestination.Text].ToString(), this.currentPageId);
			}
		}
		#endregion RadioChecked
		#endregion Paramaterless Methods

		#region Parameterised Methods
		#region SelectPages
		/// <summary>
		/// "current" returns only the given id, even when it is 0. Any other value compares page
		/// files with the export's date, unless it is "all" or the export has no date, which both
		/// return every page. An unparsable date leaves lastOne at now, so almost no page counts as
		/// modified. Example: pages 3 and 7, only 7's file written after the date, gives ["7"].
		/// </summary>
		public static ArrayList SelectPages(string what, string export, int current)
		{
			ArrayList returnValue = new ArrayList();
			//
			if (what == "current")
			{
				returnValue.Add(current.ToString());
				return returnValue;
			}
			//def = modified or we don't have a date for this export
			
			string pid;
			DateTime lastOne = DateTime.Now;
			//
			XmlNode xmlNode = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+export+"']/date");
			//
			if (xmlNode == null)
			{
				what = "all";
			}
			else
			{
				try
				{
					lastOne = DateTime.Parse(xmlNode.InnerText);
				}
				catch{}
			}
			
			// Each page node needs an id attribute; its inner text is treated as the page file
			// path.
			foreach(XmlNode node in Preq.ProjectDom.DocumentElement["pages"].ChildNodes)
			{
				pid = node.Attributes["id"].Value;
				//
				if (what == "all")
				{
					returnValue.Add(pid);
				}
				else
				{
					if (File.Exists(node.InnerText) && File.GetLastWriteTime(node.InnerText) > lastOne)
					{
						returnValue.Add(pid);
					}				
				}
			}
			//
			return returnValue;
		}
		#endregion SelectPages
		#endregion Parameterised Methods

		#region Click
		/// <summary>
		/// On OK the chosen list replaces exportPages, and checking Selection fires the shared
		/// handler, which leaves that list alone.
		/// </summary>
		private void btnChoose_Click(object sender, System.EventArgs e)
		{
			Selection sForm = new Selection();
			sForm.SelectedPages = this.exportPages;
			if (sForm.ShowDialog() == DialogResult.OK)
			{
				this.exportPages = sForm.SelectedPages;
				this.rdoSelection.Checked = true;
			}
			sForm.Dispose();
		}

		/// <summary>
		/// The rebuild can find no exports left, in which case it closes this form.
		/// </summary>
		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			Locations lForm = new Locations();
			if (lForm.ShowDialog() == DialogResult.OK)
			{
				this.BuildExportLocations();
			}
			lForm.Dispose();
		}

		/// <summary>
		/// Order matters: the connection check sets OK's state, then linked files and pages follow
		/// the new destination, and finally the data-source check can force linked files on.
		/// </summary>
		private void cboDestination_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.CheckConnection();
			// The pages and linked files follow the chosen destination's last export date.
			this.chkLinked.Checked = CheckExternalFiles(exportLocations[this.cboDestination.Text].ToString());
			this.rdoSelection_CheckedChanged(null, null);
			//
			this.chkDatabase.Checked = false;
			string source;
			this.chkDatabase.Checked = CheckDatabases(exportLocations[this.cboDestination.Text].ToString(), out source);
			//
			if (this.chkDatabase.Checked)
			{
				// A connection text containing a drive path such as a colon followed by a
				// backslash marks a local data file, so linked files are switched on to carry it.
				if (source.IndexOf(":\\") > -1)
				{
					this.chkLinked.Checked = true;
				}
			}
		}

		/// <summary>
		/// Also reached after a successful export to close the dialog.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
			this.Dispose();
		}

		/// <summary>
		/// The form is hidden while Progress runs modally under this form's owner. On success the
		/// date is stamped, the project saved and the form closed; otherwise the form reappears for
		/// another try.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Progress pForm = new Progress();
			//
			pForm.SelectedPages = this.exportPages;
			pForm.ExportTo = exportLocations[this.cboDestination.Text].ToString();
			pForm.ExportDatabase = this.chkDatabase.Checked;
			pForm.ExportLinked = this.chkLinked.Checked;
			pForm.UpdateHyperlinks = this.chkHyperlink.Checked;
			//
			this.Hide();
			//
			if (pForm.ShowDialog(this.Owner) == DialogResult.OK)
			{
				// update last exported date for this location in the prefs
				XmlNode dNode = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+exportLocations[this.cboDestination.Text].ToString()+"']/date");
				// The date element is created under the export node the first time that location
				// is exported.
				if (dNode == null)
				{
					// all assumed okay because in order to export we must have the schema element
					dNode = Preq.ProjectDom.CreateElement("date");
					Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='"+exportLocations[this.cboDestination.Text].ToString()+"']").AppendChild(dNode);
				}
				// The "u" format is a universal sortable date, which DateTime.Parse reads back in
				// the checks above, so the time written is the universal one.
				dNode.InnerText = DateTime.UtcNow.ToString("u");
				Preq.Save_ProjectDom();
				//
				btnCancel_Click(null, null);
			}
			else
			{
				this.Show();
			}
			pForm.Dispose();
		}

		/// <summary>
		/// Exporting linked files forces hyperlink updating on and locks it; clearing linked files
		/// unlocks the box but keeps its current state.
		/// </summary>
		private void chkLinked_CheckedChanged(object sender, System.EventArgs e)
		{
			this.chkHyperlink.Enabled = !this.chkLinked.Checked;
			if (this.chkLinked.Checked)
			{
				this.chkHyperlink.Checked = true;
			}
		}
		#endregion Click

		#region DemoMode
		/// <summary>
		/// Only the destination and range groups are disabled, so the options and OK stay usable
		/// with the preselected destination.
		/// </summary>
		public void DemoMode()
		{
			grpDestination.Enabled = false;
			grpRange.Enabled = false;
			//
			grpDestination.Text = "Destination (Disabled while evaluating)";
			grpRange.Text = "Range (Disabled)";
		}
		#endregion DemoMode
	}
}
