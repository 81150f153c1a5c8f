/*
 * Exports the sample project to FTP location 2 on a loopback server and checks both the remote
 * files and the text the Progress dialog shows. Export writes the port, the distant path and an
 * optional password into the shared project document, runs Progress modally and gathers its
 * caption and detail lines. A WinForms timer ticking during that modal loop closes the error-log
 * box through CloseErrorBox, and the two share the static lines list. Connect opens a separate Ftp
 * session from the same stored settings, so tests can prepare folders before the export and list
 * them after.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using DevPower.Net;
using Minotor;
using Minotor.ToolBox;
using Minotor.easyGen.Export;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Export of the sample project to its FTP location (exid 2) on the loopback server.
	/// </summary>
	public class FtpTests
	{
		static int Port()
		{
			// EASYGEN_FTP_PORT overrides the default 2121; a non-numeric value makes int.Parse
			// throw.
			string port = Environment.GetEnvironmentVariable("EASYGEN_FTP_PORT");
			return int.Parse(port == null ? "2121" : port);
		}

		static Ftp Connect()
		{
			XmlNode export = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='2']");
			Ftp ftp = new Ftp();
			// The project stores the password encrypted, so it is decrypted before it goes to the
			// server.
			ftp.Connect(export.SelectSingleNode("server").InnerText, export.SelectSingleNode("username").InnerText, Encryption.Decrypt(export.SelectSingleNode("password").InnerText), Port(), true);
			return ftp;
		}

		/// <summary>
		/// Exports every page with linked files through Progress to the FTP location and returns
		/// the caption followed by the detail lines, one a line. The "completed but with errors"
		/// box that Exporter.Run shows is answered and its title added to the lines.
		/// </summary>
		static string Export(string distantPath, string password)
		{
			XmlNode export = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='2']");
			// These edits go into the loaded project document that Progress reads; Connect reads
			// the same password node, so a password set here also holds for a later Connect in the
			// same test.
			export.SelectSingleNode("port").InnerText = Port().ToString();
			export.SelectSingleNode("distant_path").InnerText = distantPath;
			if (password != null) export.SelectSingleNode("password").InnerText = Encryption.Encrypt(password);
			Progress progress = new Progress();
			// Pages 1, 2 and 3 are exported to location 2 together with the files they link.
			progress.SelectedPages = new ArrayList(new string[] { "1", "2", "3" });
			progress.ExportTo = "2";
			progress.ExportLinked = true;
			progress.UpdateHyperlinks = true;
			progress.AutoClose = true;
			// Reset before the timer starts, because CloseErrorBox adds to this same list while
			// the dialog runs.
			lines = new ArrayList();
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += new EventHandler(CloseErrorBox);
			timer.Start();
			// ShowDialog blocks until Progress closes, and its modal message loop is what lets the
			// timer's Tick run in the meantime.
			progress.ShowDialog();
			timer.Stop();
			foreach (Control control in progress.Controls)
			{
				// Inserting labels at 0 puts the caption ahead of the error-box title added during
				// the run and ahead of the list box lines.
				if (control is Label) lines.Insert(0, control.Text);
				if (control is ListBox) lines.AddRange(((ListBox)control).Items);
			}
			// The trailing newline lets a Contains on "\nDone!\n" also match the last detail line.
			return String.Join("\n", (string[])lines.ToArray(typeof(string))) + "\n";
		}

		static ArrayList lines;

		static void CloseErrorBox(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms)
			{
				// The Contains check stops the title being added twice if the box is still open at
				// the next tick.
				if (form.Text == "Error log generated" && !lines.Contains(form.Text))
				{
					lines.Add(form.Text);
					// BeginInvoke posts the close, so OpenForms does not change while this loop is
					// still enumerating it.
					form.BeginInvoke(new MethodInvoker(form.Close));
				}
			}
		}

		[Fact]
		public void UploadsSiteWithSubfoldersUnderDistantPath()
		{
			Sample.Load();
			// A GUID in "N" form gives a fresh 32-hex-digit folder name, so runs do not collide on
			// the server.
			string folder = "/t" + Guid.NewGuid().ToString("N");
			Ftp ftp = Connect();
			ftp.MkDir(folder);
			string lines = Export(folder, null);
			Assert.StartsWith("Export Complete!\n", lines);
			Assert.Contains("\nDone!\n", lines);
			ftp.CD = folder;
			ArrayList names = new ArrayList();
			foreach (Ftp.ListItem item in ftp.List()) names.Add(item.Name + ":" + item.ItemType);
			// The failure message lists every name found, so it shows what was actually uploaded.
			Assert.True(names.Contains("home.php:File") && names.Contains("contact.php:File") && names.Contains("img:Folder"), String.Join(" ", (string[])names.ToArray(typeof(string))));
			ftp.CD = "img";
			Assert.NotEmpty(ftp.List());
			ftp.Disconnect();
		}

		[Fact]
		public void WrongPasswordReportsServerReason()
		{
			Sample.Load();
			// Export 2's password is replaced, in encrypted form, with a wrong one; the server's
			// 530 reply must reach the detail lines.
			string lines = Export("/", "not-the-password");
			Assert.StartsWith("Export completed but with errors!\n", lines);
			Assert.Contains("Error log generated", lines);
			Assert.Contains("\nConnecting...\nERROR: Code: 530 Message: Authentication failed.\n", lines);
			Assert.DoesNotContain("\nSuccess!\n", lines);
		}

		[Fact]
		public void MissingDistantPathStopsUpload()
		{
			Sample.Load();
			string lines = Export("/no-such-folder", null);
			Assert.StartsWith("Export completed but with errors!\n", lines);
			Assert.Contains("Error log generated", lines);
			Assert.Contains("\nChanging directory '/no-such-folder'.\nERROR: Cannot change to distant path.  Please check that the directory exists on your server and try again!\n", lines);
			Assert.DoesNotContain("\nDone!\n", lines);
		}

		[Fact]
		public void RelativeDistantPathUploadsIntoIt()
		{
			Sample.Load();
			// With no leading slash, the path is relative to the folder the FTP login starts in.
			string folder = "t" + Guid.NewGuid().ToString("N");
			Ftp ftp = Connect();
			ftp.MkDir(folder);
			string lines = Export(folder, null);
			Assert.StartsWith("Export Complete!\n", lines);
			ftp.CD = folder;
			Assert.Contains("home.php File", Names(ftp));
			ftp.Disconnect();
		}

		[Fact]
		public void FailedUploadInSubfolderLeavesNextFoldersInPlace()
		{
			Sample.Load();
			string folder = "/t" + Guid.NewGuid().ToString("N");
			Ftp ftp = Connect();
			ftp.MkDir(folder);
			// A folder standing where one file of each subfolder goes makes that upload fail.
			string[] blocked = new string[] { "img/logo.png", "js/menu.js", "lnk/style.css", "ext/price-list.txt" };
			foreach (string path in blocked)
			{
				// For "img/logo.png" this makes folder/img and then folder/img/logo.png as a
				// folder.
				ftp.MkDir(folder + "/" + path.Substring(0, path.IndexOf('/')));
				ftp.MkDir(folder + "/" + path);
			}
			string lines = Export(folder, null);
			Assert.StartsWith("Export completed but with errors!\n", lines);
			// Each subfolder still holds its blocking folder under the file's name, and img also
			// holds back.png as a file; Names sorts, so back.png comes first.
			string[] expected = new string[] { "back.png File logo.png Folder", "menu.js Folder", "style.css Folder", "price-list.txt Folder" };
			for (int i = 0; i < blocked.Length; i++)
			{
				ftp.CD = folder + "/" + blocked[i].Substring(0, blocked[i].IndexOf('/'));
				Assert.Equal(expected[i], Names(ftp));
			}
			ftp.Disconnect();
		}

		/// <summary>
		/// The names and kinds of the current remote folder, sorted by name.
		/// </summary>
		static string Names(Ftp ftp)
		{
			ArrayList names = new ArrayList();
			foreach (Ftp.ListItem item in ftp.List()) names.Add(item.Name + " " + item.ItemType);
			// Sorting makes the result independent of the order the server lists its entries in.
			names.Sort();
			return String.Join(" ", (string[])names.ToArray(typeof(string)));
		}
	}
}
