/*
 * A borderless progress dialog that, once shown, copies an Access data source into the temp export
 * folder and rewrites references to it in the exported files. Activation starts the export once,
 * and the connection string yields the database path. That path drives both the copy and the text
 * replacement, which uses a pattern from the plug-in assembly's resources. The result is reported
 * through DialogResult before the form closes itself.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.IO;


namespace Minotor.easyGen.Export
{
	public class ExportDSApp : System.Windows.Forms.Form
	{
		private Syncfusion.Windows.Forms.Tools.GradientPanel gradientPanel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;		
		
		private string connection;
		private bool UpdateHyperlinks;
		private bool ExportLinked;
		private string dll;
		/// <summary>
		/// Guards against re-entry: Activated fires each time the form regains focus, but the
		/// export must run only once.
		/// </summary>
		private bool running = false;

		/// <summary>
		/// The form does nothing until activated; the arguments are only stored here for ExportApp.
		/// </summary>
		public ExportDSApp(string connection, bool UpdateHyperlinks, bool ExportLinked, string dll)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.connection = connection;
			this.UpdateHyperlinks = UpdateHyperlinks;
			this.ExportLinked = ExportLinked;
			this.dll = dll;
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
			this.gradientPanel1 = new Syncfusion.Windows.Forms.Tools.GradientPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.gradientPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Raised;
			this.gradientPanel1.BorderColor = System.Drawing.SystemColors.Highlight;
			this.gradientPanel1.Controls.Add(this.label2);
			this.gradientPanel1.Controls.Add(this.label1);
			this.gradientPanel1.Controls.Add(this.progressBar1);
			this.gradientPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gradientPanel1.Location = new System.Drawing.Point(0, 0);
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.Size = new System.Drawing.Size(320, 80);
			this.gradientPanel1.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(304, 16);
			this.label2.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(304, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Please wait...";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(7, 24);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(304, 24);
			this.progressBar1.TabIndex = 2;
			// 
			// ExportDSApp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 80);
			this.Controls.Add(this.gradientPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ExportDSApp";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ExportDSApp";
			this.Activated += new System.EventHandler(this.ExportDSApp_Activated);
			this.gradientPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		

		private void ExportApp()
		{			
			// Set by any copy or update failure so the caller sees Cancel, but later steps still
			// run.
			bool escape = false;

			string ExportFolder = Path.GetTempPath() + "\\easyGenExport";
			string DSfolder = Path.GetTempPath() + "\\easyGenExport\\ds";		
			
			// Length from the drive colon up to the next semicolon, or to the end. For "Data
			// Source=C:\db\a.mdb;x" the colon-to-semicolon span is 10, and the Substring starting
			// one character earlier takes 11, giving "C:\db\a.mdb". A connection without ":\"
			// makes Substring throw here.
			int dsLength = (connection.IndexOf(";", connection.IndexOf(":\\")) > -1 ? connection.IndexOf(";", connection.IndexOf(":\\")) - connection.IndexOf(":\\") : connection.Length - connection.IndexOf(":\\"));
			string dsPath = connection.Substring(connection.IndexOf(":\\")-1, dsLength +1);
			// dsFile keeps its leading backslash, so DSfolder + dsFile gives a full path, and the
			// Replace in mapPath below strips it for the mapped name.
			string dsFile = dsPath.Substring(dsPath.LastIndexOf("\\"), dsPath.Length - dsPath.LastIndexOf("\\"));

			// Declining the warning only skips the copy; the reference update below still runs.
			if(ExportLinked)
			{
				DialogResult result = MessageBox.Show("WARNING: easyGen is about to update your live database, if your live database contains any data and you have not imported that data into your local database, this data will be lost.\nSee the help files on working with Access databases for more details.", "Overwrite Database?", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning ); 

				if(result == DialogResult.OK)
				{
					label1.Text = "Copying data source...";

					try
					{
						if (!Directory.Exists(DSfolder)) 
							Directory.CreateDirectory(DSfolder);

						// Read without its drive letter: this system has none, so C:\db\a.mdb is \db\a.mdb.
						if (File.Exists(dsPath.Substring(2))) 
							File.Copy(dsPath.Substring(2), DSfolder + dsFile, true);
					}
					catch(Exception e)
					{
						string message = "There has been an error copying the data source!\n\r\n\r";
						message += "ERROR: " + e.Message;
					
						MessageBox.Show(message,"Export Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
						escape = true;
					}
				}
			}

			// Runs even after a failed copy, so references may point to a file that was not
			// copied.
			if(UpdateHyperlinks && Directory.Exists(ExportFolder))
			{			
				label1.Text = "Updating references in project files...";
				

				// The resource name and the "mapPath" key must exist in the plug-in assembly; a
				// null string there makes the Replace below throw outside any try.
				ResourceManager rm = new ResourceManager("Minotor.easyGen.PlugIns.code", Assembly.LoadFrom(dll));
								
				// With dsFile "\a.mdb" the placeholder becomes "ds/a.mdb".
				string mapPath = rm.GetString("mapPath").Replace("{FILE}", "ds/" + dsFile.Replace("\\", ""));


				string content;
				StreamReader sr;
				StreamWriter sw;
			
				// Only files directly in the export folder are rewritten, not subfolders.
				string[] FilePaths = Directory.GetFiles(ExportFolder);
			
				// Failed files still increment the bar, so it always reaches Maximum.
				progressBar1.Maximum = FilePaths.Length;

				foreach(string FilePath in FilePaths)
				{
					try
					{
						label2.Text = "Updating " + Path.GetFileName(FilePath);

						sr = new StreamReader(FilePath);
						content = sr.ReadToEnd();
						sr.Close();
						
						// Ordinal, case-sensitive replace of every occurrence of the full path,
						// e.g. "C:\db\a.mdb".
						content = content.Replace(dsPath,mapPath);
					
						sw = new StreamWriter(FilePath,false);
						sw.Write(content);
						sw.Close();
					}
					catch(Exception e)
					{
						string message = "There has been an error updating the reference to the data source!\n\r\n\r";
						message += "ERROR: " + e.Message;
					
						if(MessageBox.Show(message,"Export Error",MessageBoxButtons.OK,MessageBoxIcon.Error) == DialogResult.Cancel)
					
							break;
					
						escape = true;
					}
					
					progressBar1.Increment(1);
				}
			
				label2.Text = "All done!";
			}


			label1.Text = "Please wait...";

			// DialogResult is set before Close so a ShowDialog caller receives the outcome.
			if(escape)
			{
				DialogResult = DialogResult.Cancel;
			}
			else
			{
				DialogResult = DialogResult.OK;
			}

			Close();
			Dispose();
		}

		private void ExportDSApp_Activated(object sender, System.EventArgs e)
		{
			if(!running)
			{
				running = true;
				ExportApp();
			}
		}
	}
}
