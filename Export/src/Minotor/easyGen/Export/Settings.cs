/*
 * A modal dialog that creates or edits one export entry under /project/exports in the shared
 * project document Preq.ProjectDom. The constructor fills a two-column grid from the project's
 * data source list, and setting ID then loads the matching export into the fields and the grid.
 * The selected tab decides what is stored: tab 0 stores a local path, and any other tab stores FTP
 * server details. OK runs CheckInput, then AddExport writes the element. The ds table, keyed by
 * each grid row's display name, is the one lookup that loading, saving and the grid share to turn
 * names into dsid values.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Vali = Minotor.Validation.ValidationClass;
using Minotor.easyGen.DataSources;
using Syncfusion;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using SourceGrid;
using Syncfusion.Drawing;

namespace Minotor.easyGen.Export
{
	public class Settings:System.Windows.Forms.Form
	{
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button Manage;
		private System.Windows.Forms.TextBox Description;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// The exid of the export being edited. It is set only through ID, and AddExport uses it to
        /// find the element to rewrite, appending a new one when none matches.
        /// </summary>
        private string id;
        /// <summary>
        /// Maps each name shown in the grid to its dsid attribute string, or to integer 0 for a row
        /// whose file is missing. Every GetConnectionList call rebuilds it, and readers call
        /// ToString on its values.
        /// </summary>
        Hashtable ds;
        private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Button btnHelp;
		private GradientPanel gradientPanel1;
		private TabControlAdv tabControlAdv1;
		private TabPageAdv LocalPage;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button Browse;
		private System.Windows.Forms.TextBox Path;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private TabPageAdv ServerPage;
		private System.Windows.Forms.CheckBox Passive;
		private System.Windows.Forms.Button Test;
		private System.Windows.Forms.TextBox Distant;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox Password;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox Username;
		private System.Windows.Forms.Label label9;
		private MaskedEditBox Port;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox Host;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private GradientPanel gradientPanel2;
		private SourceGrid.Grid grid1;
		private System.ComponentModel.IContainer components;

		public Settings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Points help at the file under the application's startup folder, so F1 help and
            // Help_Click open the copy beside the program rather than the designer-set path.
            helpProvider1.HelpNamespace = Application.StartupPath + "\\Help Files\\easyGen2Help.chm";
            
            // Set display values
            GetConnectionList();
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

		/// <summary>
		/// Builds the layout. Cancel carries DialogResult.Cancel and is the CancelButton, while OK
		/// is the AcceptButton with no DialogResult of its own. The Port box is numeric with a
		/// MaxValue of 65535.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Settings));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.Description = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.Manage = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.tabControlAdv1 = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
			this.LocalPage = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.label5 = new System.Windows.Forms.Label();
			this.Browse = new System.Windows.Forms.Button();
			this.Path = new System.Windows.Forms.TextBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.ServerPage = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.Passive = new System.Windows.Forms.CheckBox();
			this.Test = new System.Windows.Forms.Button();
			this.Distant = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.Password = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.Username = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.Port = new Syncfusion.Windows.Forms.Tools.MaskedEditBox();
			this.label8 = new System.Windows.Forms.Label();
			this.Host = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.grid1 = new SourceGrid.Grid();
			this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
			this.gradientPanel2 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
			((System.ComponentModel.ISupportInitialize)(this.tabControlAdv1)).BeginInit();
			this.tabControlAdv1.SuspendLayout();
			this.LocalPage.SuspendLayout();
			this.ServerPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Port)).BeginInit();
			this.gradientPanel1.SuspendLayout();
			this.gradientPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Description:";
			// 
			// Description
			// 
			this.helpProvider1.SetHelpKeyword(this.Description, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Description, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Description, "A description used to identify these export settings in the export locations list" +
				" and exporter drop down.");
			this.Description.Location = new System.Drawing.Point(80, 8);
			this.Description.Name = "Description";
			this.helpProvider1.SetShowHelp(this.Description, true);
			this.Description.Size = new System.Drawing.Size(384, 20);
			this.Description.TabIndex = 2;
			this.Description.Text = "";
			// 
			// label12
			// 
			this.helpProvider1.SetHelpKeyword(this.label12, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.label12, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.label12, "A list of data source connections and their relevant mappings.  Double click the " +
				"Live Data Source column to set the source the easyGen Data Source should export " +
				"to.");
			this.label12.Location = new System.Drawing.Point(8, 256);
			this.label12.Name = "label12";
			this.helpProvider1.SetShowHelp(this.label12, true);
			this.label12.Size = new System.Drawing.Size(456, 16);
			this.label12.TabIndex = 3;
			this.label12.Text = "Map Data Sources:";
			// 
			// OK
			// 
			this.OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.OK, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.OK, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.OK, "Accept the current export settings.");
			this.OK.Location = new System.Drawing.Point(472, 8);
			this.OK.Name = "OK";
			this.helpProvider1.SetShowHelp(this.OK, true);
			this.OK.Size = new System.Drawing.Size(80, 24);
			this.OK.TabIndex = 5;
			this.OK.Text = "OK";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// Cancel
			// 
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.Cancel, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Cancel, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Cancel, "Reject these export settings.");
			this.Cancel.Location = new System.Drawing.Point(472, 40);
			this.Cancel.Name = "Cancel";
			this.helpProvider1.SetShowHelp(this.Cancel, true);
			this.Cancel.Size = new System.Drawing.Size(80, 24);
			this.Cancel.TabIndex = 6;
			this.Cancel.Text = "Cancel";
			// 
			// Manage
			// 
			this.Manage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.Manage, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Manage, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Manage, "Open the data source manager to configure data source settings.");
			this.Manage.Location = new System.Drawing.Point(472, 272);
			this.Manage.Name = "Manage";
			this.helpProvider1.SetShowHelp(this.Manage, true);
			this.Manage.Size = new System.Drawing.Size(80, 24);
			this.Manage.TabIndex = 7;
			this.Manage.Text = "Manage...";
			this.Manage.Click += new System.EventHandler(this.Manage_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.btnHelp, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.btnHelp, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.btnHelp, "Get more help.");
			this.btnHelp.Location = new System.Drawing.Point(472, 72);
			this.btnHelp.Name = "btnHelp";
			this.helpProvider1.SetShowHelp(this.btnHelp, true);
			this.btnHelp.Size = new System.Drawing.Size(80, 24);
			this.btnHelp.TabIndex = 8;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.Help_Click);
			// 
			// folderBrowserDialog1
			// 
			this.folderBrowserDialog1.Description = "Choose a folder to export files to.";
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "C:\\Program Files\\Microsoft Visual Studio .NET 2003\\Common7\\IDE\\Help Files\\eas" +
				"yGen2Help.chm";
			// 
			// tabControlAdv1
			// 
			this.tabControlAdv1.Alignment = System.Windows.Forms.TabAlignment.Left;
			this.tabControlAdv1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tabControlAdv1.Controls.Add(this.LocalPage);
			this.tabControlAdv1.Controls.Add(this.ServerPage);
			this.tabControlAdv1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpProvider1.SetHelpKeyword(this.tabControlAdv1, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.tabControlAdv1, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.tabControlAdv1.HotTrack = true;
			this.tabControlAdv1.ImageList = this.imageList1;
			this.tabControlAdv1.Location = new System.Drawing.Point(0, 0);
			this.tabControlAdv1.Name = "tabControlAdv1";
			this.tabControlAdv1.Padding = new System.Drawing.Point(10, 10);
			this.tabControlAdv1.RotateTextWhenVertical = true;
			this.helpProvider1.SetShowHelp(this.tabControlAdv1, true);
			this.tabControlAdv1.Size = new System.Drawing.Size(454, 206);
			this.tabControlAdv1.TabIndex = 3;
			this.tabControlAdv1.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRenderer2D);
			// 
			// LocalPage
			// 
			this.LocalPage.Controls.Add(this.label5);
			this.LocalPage.Controls.Add(this.Browse);
			this.LocalPage.Controls.Add(this.Path);
			this.LocalPage.Controls.Add(this.pictureBox1);
			this.LocalPage.Controls.Add(this.label4);
			this.LocalPage.Controls.Add(this.label3);
			this.LocalPage.Controls.Add(this.label2);
			this.helpProvider1.SetHelpKeyword(this.LocalPage, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.LocalPage, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.LocalPage, "Settings shown when exporting to a local directory on computers hard drive or loc" +
				"al network.");
			this.LocalPage.ImageIndex = 0;
			this.LocalPage.Location = new System.Drawing.Point(61, 0);
			this.LocalPage.Name = "LocalPage";
			this.LocalPage.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.helpProvider1.SetShowHelp(this.LocalPage, true);
			this.LocalPage.Size = new System.Drawing.Size(393, 206);
			this.LocalPage.TabIndex = 0;
			this.LocalPage.Text = "Local";
			this.LocalPage.ThemesEnabled = false;
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(56, 56);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 16);
			this.label5.TabIndex = 6;
			this.label5.Text = "Important :";
			// 
			// Browse
			// 
			this.Browse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.Browse, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Browse, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Browse, "Browse for a folder to export your project to.");
			this.Browse.Location = new System.Drawing.Point(352, 160);
			this.Browse.Name = "Browse";
			this.helpProvider1.SetShowHelp(this.Browse, true);
			this.Browse.Size = new System.Drawing.Size(24, 20);
			this.Browse.TabIndex = 5;
			this.Browse.Text = "...";
			this.Browse.Click += new System.EventHandler(this.Browse_Click);
			// 
			// Path
			// 
			this.helpProvider1.SetHelpKeyword(this.Path, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Path, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Path, "Local directory export location (this should be an absolute path to the location " +
				"of your personal web servers root folder).");
			this.Path.Location = new System.Drawing.Point(56, 160);
			this.Path.Name = "Path";
			this.helpProvider1.SetShowHelp(this.Path, true);
			this.Path.Size = new System.Drawing.Size(296, 20);
			this.Path.TabIndex = 4;
			this.Path.Text = "C:\\Inetpub\\wwwroot";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 56);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(56, 56);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(320, 96);
			this.label4.TabIndex = 2;
			this.label4.Text = "                       You must ensure that the directory you export your proje" +
				"ct to is associated with your personal web server.  For example, the default wi" +
				"ndows Personal Web Server supplied with most versions of windows creates a direc" +
				"tory on your root drive called Inetpub, within this directory is a sub folder ca" +
				"lled wwwroot, anything you export into this directory will be accessible to your " +
				"localhost web service.";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(368, 32);
			this.label3.TabIndex = 1;
			this.label3.Text = "Export to a local directory on your computers hard drive or attached to your loca" +
				"l network. ";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 162);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Path:";
			// 
			// ServerPage
			// 
			this.ServerPage.Controls.Add(this.Passive);
			this.ServerPage.Controls.Add(this.Test);
			this.ServerPage.Controls.Add(this.Distant);
			this.ServerPage.Controls.Add(this.label11);
			this.ServerPage.Controls.Add(this.Password);
			this.ServerPage.Controls.Add(this.label10);
			this.ServerPage.Controls.Add(this.Username);
			this.ServerPage.Controls.Add(this.label9);
			this.ServerPage.Controls.Add(this.Port);
			this.ServerPage.Controls.Add(this.label8);
			this.ServerPage.Controls.Add(this.Host);
			this.ServerPage.Controls.Add(this.label7);
			this.ServerPage.Controls.Add(this.label6);
			this.helpProvider1.SetHelpKeyword(this.ServerPage, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.ServerPage, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.ServerPage, "Selected when exporting via FTP to a remote web server.");
			this.ServerPage.ImageIndex = 1;
			this.ServerPage.Location = new System.Drawing.Point(61, 0);
			this.ServerPage.Name = "ServerPage";
			this.ServerPage.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.helpProvider1.SetShowHelp(this.ServerPage, true);
			this.ServerPage.Size = new System.Drawing.Size(393, 206);
			this.ServerPage.TabIndex = 1;
			this.ServerPage.Text = "Server";
			this.ServerPage.ThemesEnabled = false;
			// 
			// Passive
			// 
			this.Passive.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Passive.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.Passive, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Passive, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Passive, "The passive mode is used to avoid conflicts during simultaneous file transfers. W" +
				"hen using passive mode, the new port required for transfers opens automatically.")
				;
			this.Passive.Location = new System.Drawing.Point(16, 152);
			this.Passive.Name = "Passive";
			this.Passive.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.helpProvider1.SetShowHelp(this.Passive, true);
			this.Passive.Size = new System.Drawing.Size(88, 16);
			this.Passive.TabIndex = 12;
			this.Passive.Text = "Passive:";
			// 
			// Test
			// 
			this.Test.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpProvider1.SetHelpKeyword(this.Test, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Test, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Test, "Test that the information entered opens a valid connection to the server.");
			this.Test.Location = new System.Drawing.Point(264, 144);
			this.Test.Name = "Test";
			this.helpProvider1.SetShowHelp(this.Test, true);
			this.Test.Size = new System.Drawing.Size(112, 24);
			this.Test.TabIndex = 11;
			this.Test.Text = "Test Connection";
			this.Test.Click += new System.EventHandler(this.Test_Click);
			// 
			// Distant
			// 
			this.helpProvider1.SetHelpKeyword(this.Distant, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Distant, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Distant, "Enter the folder you want to access once you are connected to the server. ");
			this.Distant.Location = new System.Drawing.Point(88, 112);
			this.Distant.Name = "Distant";
			this.helpProvider1.SetShowHelp(this.Distant, true);
			this.Distant.Size = new System.Drawing.Size(288, 20);
			this.Distant.TabIndex = 10;
			this.Distant.Text = "";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(16, 120);
			this.label11.Name = "label11";
			this.label11.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label11.Size = new System.Drawing.Size(72, 16);
			this.label11.TabIndex = 9;
			this.label11.Text = "Distant Path:";
			// 
			// Password
			// 
			this.helpProvider1.SetHelpKeyword(this.Password, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Password, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Password, "Enter your password.");
			this.Password.Location = new System.Drawing.Point(272, 80);
			this.Password.Name = "Password";
			this.Password.PasswordChar = '*';
			this.helpProvider1.SetShowHelp(this.Password, true);
			this.Password.Size = new System.Drawing.Size(104, 20);
			this.Password.TabIndex = 8;
			this.Password.Text = "";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(208, 82);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(64, 16);
			this.label10.TabIndex = 7;
			this.label10.Text = "Password:";
			// 
			// Username
			// 
			this.helpProvider1.SetHelpKeyword(this.Username, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Username, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Username, "Enter your user name. This information is supplied to you by your Internet Service" +
				" Provider. ");
			this.Username.Location = new System.Drawing.Point(88, 80);
			this.Username.Name = "Username";
			this.helpProvider1.SetShowHelp(this.Username, true);
			this.Username.Size = new System.Drawing.Size(104, 20);
			this.Username.TabIndex = 6;
			this.Username.Text = "";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(16, 82);
			this.label9.Name = "label9";
			this.label9.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.label9.Size = new System.Drawing.Size(64, 16);
			this.label9.TabIndex = 5;
			this.label9.Text = "Username:";
			// 
			// Port
			// 
			this.Port.AccessibleDescription = "MaskedEdit TextBox";
			this.Port.AccessibleName = "MaskedEditBox";
			this.Port.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
			this.Port.Culture = new System.Globalization.CultureInfo("en-GB");
			this.helpProvider1.SetHelpKeyword(this.Port, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Port, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Port, "The port normally used to connect to an FTP server is Port 21.\r\n" +
				"If necessary, you can modify the port number. You can obtain more information from your Internet Service Provider.\r\n");
			this.Port.Location = new System.Drawing.Point(336, 48);
			this.Port.MaxValue = new System.Decimal(new int[] {
																  65535,
																  0,
																  0,
																  0});
			this.Port.Name = "Port";
			this.Port.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.helpProvider1.SetShowHelp(this.Port, true);
			this.Port.Size = new System.Drawing.Size(40, 20);
			this.Port.SpecialCultureValue = Syncfusion.Windows.Forms.Tools.SpecialCultureValues.None;
			this.Port.TabIndex = 4;
			this.Port.UsageMode = Syncfusion.Windows.Forms.Tools.MaskedUsageMode.Numeric;
			this.Port.UseLocaleDefault = false;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(304, 50);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(32, 16);
			this.label8.TabIndex = 3;
			this.label8.Text = "Port:";
			// 
			// Host
			// 
			this.helpProvider1.SetHelpKeyword(this.Host, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.Host, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.Host, "Enter the address of the server you want to access.");
			this.Host.Location = new System.Drawing.Point(88, 48);
			this.Host.Name = "Host";
			this.helpProvider1.SetShowHelp(this.Host, true);
			this.Host.Size = new System.Drawing.Size(208, 20);
			this.Host.TabIndex = 2;
			this.Host.Text = "";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(16, 50);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(72, 16);
			this.label7.TabIndex = 1;
			this.label7.Text = "Remote host:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 16);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(344, 24);
			this.label6.TabIndex = 0;
			this.label6.Text = "Export via FTP to a remote web server.";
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
			this.grid1.CustomScrollArea = new System.Drawing.Size(0, 20);
			this.grid1.CustomScrollPosition = new System.Drawing.Point(0, 0);
			this.grid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid1.EnableMultiSelection = true;
			this.grid1.EnableRowColSpan = true;
			this.grid1.FixedCols = 0;
			this.grid1.FixedRows = 1;
			this.grid1.GridContextMenu = SourceGrid.GridContextMenu.None;
			this.grid1.GridScrollPosition = new System.Drawing.Point(0, 0);
			this.helpProvider1.SetHelpKeyword(this.grid1, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this.grid1, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.helpProvider1.SetHelpString(this.grid1, "A list of data source connections and their relevant mappings.  Double click the " +
				"Live Data Source column to set the source the easyGen Data Source should export " +
				"to.");
			this.grid1.Location = new System.Drawing.Point(0, 0);
			this.grid1.Name = "grid1";
			this.grid1.Redraw = true;
			this.grid1.Rows = 1;
			this.helpProvider1.SetShowHelp(this.grid1, true);
			this.grid1.Size = new System.Drawing.Size(454, 94);
			this.grid1.TabIndex = 7;
			this.grid1.ToolTipActive = false;
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.BorderColor = System.Drawing.Color.Black;
			this.gradientPanel1.Controls.Add(this.tabControlAdv1);
			this.gradientPanel1.Location = new System.Drawing.Point(8, 40);
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.Size = new System.Drawing.Size(456, 208);
			this.gradientPanel1.TabIndex = 13;
			this.gradientPanel1.ThemesEnabled = true;
			// 
			// gradientPanel2
			// 
			this.gradientPanel2.BorderColor = System.Drawing.Color.Black;
			this.gradientPanel2.Controls.Add(this.grid1);
			this.gradientPanel2.Location = new System.Drawing.Point(8, 272);
			this.gradientPanel2.Name = "gradientPanel2";
			this.gradientPanel2.Size = new System.Drawing.Size(456, 96);
			this.gradientPanel2.TabIndex = 14;
			this.gradientPanel2.ThemesEnabled = true;
			// 
			// Settings
			// 
			this.AcceptButton = this.OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(560, 376);
			this.Controls.Add(this.gradientPanel2);
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.Description);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.Manage);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.helpProvider1.SetHelpKeyword(this, "Export Settings");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export Settings";
			((System.ComponentModel.ISupportInitialize)(this.tabControlAdv1)).EndInit();
			this.tabControlAdv1.ResumeLayout(false);
			this.LocalPage.ResumeLayout(false);
			this.ServerPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.Port)).EndInit();
			this.gradientPanel1.ResumeLayout(false);
			this.gradientPanel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Sizes the grid to one header row plus one row per datasource node. Each node's inner
		/// text is read as a file path: an existing file supplies its /datasource/name as the row
		/// label, and a missing file gets a placeholder numbered by ds.Count at that moment. For
		/// example, if the second of three files is missing, the rows read name1, "ERROR: Missing
		/// data source file /1." and name3.
		/// </summary>
		void GetConnectionList()
		{
			// Search for data sources in project
            XmlNodeList list = Preq.ProjectDom.SelectNodes("/project/datasources/datasource");
		
            // Create header columns       
            grid1.Redim(list.Count + 1, 2);
            grid1[0, 0] = new CellHeader("easyGen Data Source");
            grid1[0, 1] = new CellHeader("Live Data Source");
            // Copies the normal colours and border into the focus ones so header cells look
            // unchanged when focused.
            grid1[0, 0].FocusBackColor = grid1[0, 0].BackColor;
            grid1[0, 1].FocusBackColor = grid1[0, 1].BackColor;
            grid1[0, 0].FocusForeColor = grid1[0, 0].ForeColor;
            grid1[0, 1].FocusForeColor = grid1[0, 1].ForeColor;
			grid1[0, 0].FocusBorder = grid1[0, 0].Border;
			grid1[0, 1].FocusBorder = grid1[0, 1].Border;
		
            // Create combo box list
            ArrayList items = new ArrayList();
            // Index 0 of items is the "{Don't Export}" choice that every combo offers but no row
            // uses as its label. Rows therefore line up as grid row i showing items[i].
            ds = new Hashtable();
            items.Add("{Don't Export}");
            foreach (XmlNode node in list)
			{
                if (System.IO.File.Exists(node.InnerText)) {
                    XmlDocument dom = new XmlDocument();
                    dom.Load(node.InnerText);
                    string name = dom.SelectSingleNode("/datasource/name").InnerText;
                    items.Add(name);
                    // Hashtable.Add throws on a duplicate key, so each data source name must be
                    // unique within the project.
                    ds.Add(name, node.Attributes["dsid"].Value);
                }
                else {
                    string num = (ds.Count).ToString();
                    items.Add("ERROR: Missing data source file /" + num + ".");
                    // The integer 0 stored here is written as "0" if this row is ever mapped and
                    // saved.
                    ds.Add("ERROR: Missing data source file /" + num + ".", 0);
                }
			}
		
            // Create combo boxes
            for (int i = 1; i < items.Count; i++) {
                grid1[i, 0] = new Cell(items[i]);
                grid1[i, 1] = new CellComboBox(typeof(string), items[i], items.ToArray());
                grid1[i, 0].SetAllBorderColor(Color.White);
                grid1[i, 1].SetAllBorderColor(Color.White);
            }
            grid1.StretchColumnsToFitWidth();
        }

		/// <summary>
		/// The grid is rebuilt only when the manager returns OK. Rebuilding replaces every cell, so
		/// loaded or edited mappings are lost and each row goes back to mapping to itself.
		/// </summary>
		private void Manage_Click(object sender, System.EventArgs e)
		{
            Manager dsm = new Manager();
            if (dsm.ShowDialog() == DialogResult.OK) {
                GetConnectionList();
            }
		}

        /// <summary>
        /// The checks run in order: tab fields, then description, then AddExport. Only after all of
        /// them does DialogResult.OK close the form, and DialogResult.None keeps it open after a
        /// warning.
        /// </summary>
        private void OK_Click(object sender, System.EventArgs e)
        {
            // Mono closes a modal form as soon as a button's DialogResult is set, before Click runs,
            // so OK carries none: the result is set only once the input passes.
            if (CheckInput()) {
                if (Description.Text.Length < 1) {
                    MessageBox.Show("You must enter a description to identify these export settings!",
                                     "Missing description",
                                     MessageBoxButtons.OK,
                                     MessageBoxIcon.Warning);
                    Description.Focus();
                    this.DialogResult = DialogResult.None;
                    return;
                }

                AddExport();
                this.DialogResult = DialogResult.OK;
            }
            else {
                this.DialogResult = DialogResult.None;
            }
        }


        /// <summary>
        /// Validates only the selected tab. Tab 0 needs a path accepted by Vali.Input. Other tabs
        /// need a non-empty host, port, username and password, while the distant path and passive
        /// mode stay optional.
        /// </summary>
        private bool CheckInput()
        {
            if (tabControlAdv1.SelectedIndex == 0) {
                if (!Vali.Input(Path.Text, Vali.CheckType.Path)) {
                    System.Windows.Forms.MessageBox.Show("The export path is not a valid windows path!",
                                     "Invalid path",
                                     System.Windows.Forms.MessageBoxButtons.OK,
                                     System.Windows.Forms.MessageBoxIcon.Warning);
                    Path.Focus();
                    return false;
                }
            }
            else {
                // Unlike the path branch, this one moves focus to no field.
                if (Host.Text.Length < 1 || Port.Text.Length < 1 || Username.Text.Length < 1 || Password.Text.Length < 1) {
                    MessageBox.Show("You must enter a remote server name, a port number, a username and password!",
                                     "Missing FTP info",
                                     MessageBoxButtons.OK,
                                     MessageBoxIcon.Warning);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Runs from the ID setter, after the constructor has built the grid. If no export has this
        /// exid, the fields keep their defaults. A path child marks a local export; otherwise the
        /// code switches to tab 1 and reads the server, username, password, distant_path and port
        /// children. The password is decrypted with the same toolbox that AddExport uses to encrypt
        /// it.
        /// </summary>
        private void AssignExport()
        {
            XmlNode export = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='" + id + "']");
            
            if (export != null) {
                Description.Text = export.SelectSingleNode("name").InnerText;

                XmlNode path = export.SelectSingleNode("path");

                // Assign export settings
                if (path != null) {
                    Path.Text = path.InnerText;
                }
                else {
                    tabControlAdv1.SelectedIndex = 1;
                    Host.Text = export.SelectSingleNode("server").InnerText;
                    Username.Text = export.SelectSingleNode("username").InnerText;
                    Password.Text = Minotor.ToolBox.Encryption.Decrypt(
                        export.SelectSingleNode("password").InnerText);
                    Distant.Text = export.SelectSingleNode("distant_path").InnerText;
                    Port.Text = export.SelectSingleNode("port").InnerText;

                    // Passive mode is stored as the mere presence of a passive element, with no
                    // value.
                    if (export.SelectSingleNode("passive") != null) {
                        Passive.Checked = true;
                    }
                }

                // Assign maps
                for (int i = 1; i < grid1.Rows; i++) {
                    grid1[i, 1].Value = "{Don't Export}";
                }

                XmlNodeList maps = export.SelectNodes("data_maps/map");

                // For each map, finds the row whose label's dsid equals local, then selects the ds
                // key whose value equals live. For example, a map with local "3" and live "5" sets
                // the row for dsid 3 to the name holding dsid 5. When no key matches live, the row
                // stays on "{Don't Export}".
                foreach (XmlNode node in maps) {
                    for (int i = 1; i < grid1.Rows; i++) {
                        if (node.SelectSingleNode("local").InnerText == ds[grid1[i, 0].Value].ToString()) {
                            foreach (string key in ds.Keys) {
                                if (ds[key].ToString() == node.SelectSingleNode("live").InnerText) {
                                    grid1[i, 1].Value = key;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Either rewrites the matching export in place or creates one whose exid is one above the
        /// largest existing exid. For example, exids 1, 4 and 2 give 5, and no exports gives 1. It
        /// then appends name, the tab-specific children and data_maps.
        /// </summary>
        private void AddExport()
        {
            //if appending
            XmlNode parent = Preq.ProjectDom.SelectSingleNode("/project/exports");
            XmlElement eleExport = (XmlElement)parent.SelectSingleNode("export[@exid='" + id + "']");
            if (eleExport == null) {
                eleExport = Preq.ProjectDom.CreateElement("export");

                int latestExID = 0;

                XmlNodeList exColl = Preq.ProjectDom.SelectNodes("/project/exports/export");
                foreach (XmlNode exRow in exColl) {
                    int currentExID = int.Parse(exRow.Attributes["exid"].Value);
                    if (currentExID > latestExID) {
                        latestExID = currentExID;
                    }
                }

                latestExID++;

                eleExport.SetAttribute("exid", latestExID.ToString());
            }
            else {
                // RemoveAll clears attributes as well as children, so exid must be set again.
                eleExport.RemoveAll();
                eleExport.SetAttribute("exid", id);
            }

            XmlElement eleName = Preq.ProjectDom.CreateElement("name");
            eleName.InnerText = Description.Text;
            eleExport.AppendChild(eleName);
					
            if (tabControlAdv1.SelectedIndex == 0) {
                XmlElement elePath = Preq.ProjectDom.CreateElement("path");
                elePath.InnerText = Path.Text;
                eleExport.AppendChild(elePath);
            }
            else {
                XmlElement eleServer = Preq.ProjectDom.CreateElement("server");
                eleServer.InnerText = Host.Text;
                eleExport.AppendChild(eleServer);

                XmlElement eleUsername = Preq.ProjectDom.CreateElement("username");
                eleUsername.InnerText = Username.Text;
                eleExport.AppendChild(eleUsername);

                // Must stay paired with the Decrypt call in AssignExport, or a saved password will
                // not load back.
                XmlElement elePassword = Preq.ProjectDom.CreateElement("password");
                elePassword.InnerText = Minotor.ToolBox.Encryption.Encrypt(Password.Text);
                eleExport.AppendChild(elePassword);

                XmlElement elePort = Preq.ProjectDom.CreateElement("port");
                elePort.InnerText = Port.Text;
                eleExport.AppendChild(elePort);

                XmlElement eleDistant = Preq.ProjectDom.CreateElement("distant_path");
                eleDistant.InnerText = Distant.Text;
                eleExport.AppendChild(eleDistant);

                if (Passive.Checked) {
                    XmlElement elePassive = Preq.ProjectDom.CreateElement("passive");
                    eleExport.AppendChild(elePassive);
                }
            }

            XmlElement eleMaps = Preq.ProjectDom.CreateElement("data_maps");

            // Skips rows set to "{Don't Export}". Both local and live are written as dsid strings,
            // looked up through ds from the row label and the chosen combo name.
            for (int i = 1; i < grid1.Rows; i++)
            {
                if (grid1[i, 1].Value.ToString() != "{Don't Export}"){
                    XmlElement eleMap = Preq.ProjectDom.CreateElement("map");
                    XmlElement eleLocal = Preq.ProjectDom.CreateElement("local");
                    eleLocal.InnerText = ds[grid1[i, 0].Value].ToString();
                    eleMap.AppendChild(eleLocal);
                    XmlElement eleLive = Preq.ProjectDom.CreateElement("live");
                    eleLive.InnerText = ds[grid1[i, 1].Value].ToString();
                    eleMap.AppendChild(eleLive);
                    eleMaps.AppendChild(eleMap);
                }
            }

            // Appended whenever at least one data source row exists, even if every row was
            // skipped, so the element can be empty.
            if (grid1.Rows > 1) {
                eleExport.AppendChild(eleMaps);
            }

            // AppendChild on a node already under parent moves it, so an edited export ends up
            // last among the exports.
            parent.AppendChild(eleExport);
        }

		/// <summary>
		/// The dialog opens at the current path, and the text changes only when the user confirms
		/// with OK.
		/// </summary>
		private void Browse_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog1.SelectedPath=Path.Text;
			if(folderBrowserDialog1.ShowDialog()==DialogResult.OK)
			{
				Path.Text=folderBrowserDialog1.SelectedPath;
			}
		}

		/// <summary>
		/// Opens a one-off connection with the current field values and a 100000 ms connect
		/// timeout, then reports the outcome. int.Parse sits inside the try, so an empty or
		/// non-numeric port is shown as a failed connection, and Disconnect runs in every case.
		/// </summary>
		private void Test_Click(object sender, System.EventArgs e)
		{  
			this.Cursor=Cursors.WaitCursor;
			DevPower.Net.Ftp ftp=new DevPower.Net.Ftp();
			ftp.ConnectTimeOutMS=100000;
			try
			{
				ftp.Connect(Host.Text, Username.Text, Password.Text, int.Parse(Port.Text), Passive.Checked);
				this.Cursor=Cursors.Arrow;					
				MessageBox.Show("Connection Successful!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
		    }
			catch(Exception ex)
			{ 
				this.Cursor=Cursors.Arrow;					
				MessageBox.Show("Connection failed:\n" + ex.Message , "Fail", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				this.Cursor=Cursors.WaitCursor;
				ftp.Disconnect();
			}
			this.Cursor=Cursors.Arrow;
		}

		private void Help_Click(object sender, System.EventArgs e)
		{
            // Uses the same "Export Settings" keyword that every control hands to F1 help.
            Help.ShowHelp(this, helpProvider1.HelpNamespace, System.Windows.Forms.HelpNavigator.KeywordIndex, "Export Settings");
		}

		/// <summary>
		/// Write-only: setting it at once loads that export into the fields and grid through
		/// AssignExport. If it is never set, the fields keep their designer defaults.
		/// </summary>
		public string ID
		{
            set {
                id = value;
                AssignExport();
            }
        }
    }
}
