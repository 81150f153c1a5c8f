using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Minotor;
using Minotor.easyGen.Export;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The folder export of 001 (Export dialog, Progress, Exporter, Preview) on the sample site.
	/// </summary>
	public class ExportTests
	{
		/// <summary>
		/// The folder the sample's local export (exid 1) writes to, shared by the tests of this
		/// class.
		/// </summary>
		static string Out;

		/// <summary>
		/// Loads the sample and points its folder location at a fresh folder.
		/// </summary>
		static void Load()
		{
			Sample.Load();
			Out = Path.Combine(Sample.Root, "out");
			Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='1']/path").InnerText = Out;
			// An export that was cut off may leave its staging folder behind.
			if (Directory.Exists(Path.GetTempPath() + "/easyGenExport")) Directory.Delete(Path.GetTempPath() + "/easyGenExport", true);
		}

		static DialogResult Run(ArrayList pages, bool linked, bool hyperlinks)
		{
			Progress progress = new Progress();
			progress.SelectedPages = pages;
			progress.ExportTo = "1";
			progress.ExportLinked = linked;
			progress.UpdateHyperlinks = hyperlinks;
			// AutoClose lets ShowDialog return when the export ends, with no click.
			progress.AutoClose = true;
			return progress.ShowDialog();
		}

		[Fact]
		public void ExportsProjectToFolderWithFilesAndLinksRepointed()
		{
			Load();
			// The last argument is the current page id, which "all" ignores.
			Assert.Equal(DialogResult.OK, Run(Export.SelectPages("all", "1", 0), true, true));

			string home = File.ReadAllText(Path.Combine(Out, "home.php"));
			Assert.Contains("<a href=\"contact.php\">", home);
			Assert.Contains("<a href=\"products.php\">", home);
			Assert.Contains("background=\"img/back.png\"", home);
			Assert.Contains("<img src=\"img/logo.png\"", home);
			Assert.Contains("<script src=\"js/menu.js\">", home);
			Assert.Contains("href=\"lnk/style.css\"", home);
			Assert.Contains("href=\"ext/price-list.txt\"", home);
			foreach (string file in new string[] { "contact.php", "products.php", "img/back.png", "img/logo.png", "js/menu.js", "lnk/style.css", "ext/price-list.txt" })
			{
				Assert.True(File.Exists(Path.Combine(Out, file)), file);
			}
			Assert.Contains("action=\"contact.php\"", File.ReadAllText(Path.Combine(Out, "contact.php")));
		}

		[Fact]
		public void PageLinksAreRewrittenEvenWhenFileLinksAreLeft()
		{
			Load();
			// Only page 1 goes out, with neither linked files nor hyperlink updates; its page
			// links still point at .php names, and its image keeps its site path.
			Assert.Equal(DialogResult.OK, Run(Export.SelectPages("current", "1", 1), false, false));

			string home = File.ReadAllText(Path.Combine(Out, "home.php"));
			Assert.Contains("<a href=\"contact.php\">", home);
			Assert.Contains("<img src=\"site/img/logo.png\"", home);
			Assert.False(File.Exists(Path.Combine(Out, "contact.php")));
			Assert.False(Directory.Exists(Path.Combine(Out, "img")));
		}

		[Fact]
		public void PreviewExportsModifiedPagesAndBuildsAddress()
		{
			Load();
			// Page 2 is contact, which names the address; previewing also records the export date
			// in the saved project.
			Preview preview = new Preview(2);

			Assert.True(preview.Complete);
			Assert.Equal("http://127.0.0.1:8080/contact.php", preview.URL);
			Assert.True(File.Exists(Path.Combine(Out, "home.php")));
			XmlDocument saved = new XmlDocument();
			saved.Load("site/project.egproj");
			Assert.NotNull(saved.SelectSingleNode("/project/exports/export[@exid='1']/date"));
		}

		[Fact]
		public void SelectsPagesByExportDate()
		{
			Load();
			// With no export date recorded, all three pages count as modified.
			Assert.Equal(3, Export.SelectPages("modified", "1", 0).Count);

			XmlNode date = Preq.ProjectDom.CreateElement("date");
			// "u" writes universal sortable time ending in Z, e.g. "2020-01-02 03:04:05Z".
			date.InnerText = DateTime.UtcNow.ToString("u");
			Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='1']").AppendChild(date);
			// Only contact is changed after the recorded export date.
			File.SetLastWriteTime("site/pages/home.egp", DateTime.Now.AddHours(-1));
			File.SetLastWriteTime("site/pages/contact.egp", DateTime.Now.AddHours(1));
			File.SetLastWriteTime("site/pages/products.egp", DateTime.Now.AddHours(-1));

			Assert.Equal(new object[] { "2" }, Export.SelectPages("modified", "1", 0).ToArray());
			Assert.Equal(new object[] { "1", "2", "3" }, Export.SelectPages("all", "1", 0).ToArray());
			Assert.Equal(new object[] { "3" }, Export.SelectPages("current", "1", 3).ToArray());
		}

		[Fact]
		public void MissingHtmlFileGivesErrorLineAndLogWhileOthersExport()
		{
			Load();
			File.Delete("site/html/products.html");
			string log = Application.StartupPath + "/ErrorLog.txt";
			// The log may already hold earlier runs, so only what this test appends is read.
			long logLength = File.Exists(log) ? new FileInfo(log).Length : 0;
			Progress progress = new Progress();
			// Reading Handle creates the form's window handle before the exporter writes lines to
			// it.
			IntPtr handle = progress.Handle;
			Exporter exporter = new Exporter(new ManualResetEvent(false), new ManualResetEvent(false), progress, null, "1", false, false, true);
			// GenerateSource is private, so it is reached by reflection.
			MethodInfo generate = typeof(Exporter).GetMethod("GenerateSource", BindingFlags.NonPublic | BindingFlags.Instance);

			// Products fails between two pages that both succeed, so one missing file stops no
			// other page.
			Assert.True((bool)generate.Invoke(exporter, new object[] { "1" }));
			Assert.False((bool)generate.Invoke(exporter, new object[] { "3" }));
			Assert.True((bool)generate.Invoke(exporter, new object[] { "2" }));

			object[] lines = new ArrayList(((ListBox)Sample.Field(progress, "lstDetails")).Items).ToArray();
			Assert.Contains("ERROR on page 'products': -", lines);
			Assert.Contains("The html file 'site/html/products.html' can not be found!", lines);
			Assert.Contains("Generating 'contact' source.", lines);
			FileStream stream = new FileStream(log, FileMode.Open, FileAccess.Read);
			stream.Seek(logLength, SeekOrigin.Begin);
			Assert.Contains("Export[Source Generation error [products]]", new StreamReader(stream).ReadToEnd());
			stream.Close();
			// Removes the staging folder these direct calls leave behind.
			Directory.Delete(Path.GetTempPath() + "/easyGenExport", true);
		}

		[Fact]
		public void OfflineDisablesOkForFtpOnly()
		{
			Load();
			XmlNode ftp = Preq.ProjectDom.CreateElement("export");
			// An export with a server element is an FTP one; made default, it is the one the
			// dialog opens on.
			ftp.InnerXml = "<name>Offline FTP</name><server>127.0.0.1</server>";
			((XmlElement)ftp).SetAttribute("exid", "9");
			Preq.ProjectDom.SelectSingleNode("/project/exports").AppendChild(ftp);
			Preq.ProjectDom.SelectSingleNode("/project/exports/default").InnerText = "9";
			Export export = new Export();
			export.IsConnected = false;
			export.Show();
			Application.DoEvents();

			Label status = (Label)Sample.Field(export, "lblStatus");
			Button ok = (Button)Sample.Field(export, "btnOK");
			Assert.Equal("You are not currently connected to the Internet", status.Text);
			Assert.False(ok.Enabled);
			((ComboBox)Sample.Field(export, "cboDestination")).SelectedItem = "Local folder";
			// Out is fresh, so the local folder does not exist yet.
			Assert.Equal("Export directory cannot be found one will be created", status.Text);
			Assert.True(ok.Enabled);
			export.Close();
		}

		[Fact]
		public void EvaluationDisablesDestinationAndRangeButStillExports()
		{
			Load();
			Export export = new Export();
			export.DemoMode();
			export.Show();
			Application.DoEvents();

			GroupBox destination = (GroupBox)Sample.Field(export, "grpDestination");
			GroupBox range = (GroupBox)Sample.Field(export, "grpRange");
			Assert.False(destination.Enabled);
			Assert.False(range.Enabled);
			Assert.Equal("Destination (Disabled while evaluating)", destination.Text);
			Assert.Equal("Range (Disabled)", range.Text);

			// Options stay open while evaluating; the live database is left alone here.
			((CheckBox)Sample.Field(export, "chkDatabase")).Checked = false;
			ClickOk(export);

			Assert.True(File.Exists(Path.Combine(Out, "contact.php")));
			XmlDocument saved = new XmlDocument();
			saved.Load("site/project.egproj");
			Assert.NotNull(saved.SelectSingleNode("/project/exports/export[@exid='1']/date"));
		}

		[Fact]
		public void ExportDateIsStoredAsUniversalTime()
		{
			Load();
			// Tokyo is nine hours from UTC, so a local time saved without its zone would miss the
			// five-minute window.
			Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
			// TimeZoneInfo caches the local zone; clearing it makes the new TZ take effect.
			TimeZoneInfo.ClearCachedData();
			try
			{
				Export export = new Export();
				export.Show();
				Application.DoEvents();
				((CheckBox)Sample.Field(export, "chkDatabase")).Checked = false;
				ClickOk(export);

				string date = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='1']/date").InnerText;
				Assert.True(Math.Abs((DateTime.Parse(date) - DateTime.Now).TotalMinutes) < 5, date);
			}
			finally
			{
				// Restored so that other tests run in the machine's own zone.
				Environment.SetEnvironmentVariable("TZ", null);
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void ChosenDestinationGivesItsOwnModifiedPagesAndFiles()
		{
			Load();
			XmlNode ftp = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='2']");
			// The apostrophe checks that a name with a quote still selects its export.
			ftp.SelectSingleNode("name").InnerText = "Bob's server";
			XmlNode date = Preq.ProjectDom.CreateElement("date");
			// Dated an hour ahead, every page is older than the FTP export, so it has no modified
			// pages.
			date.InnerText = DateTime.UtcNow.AddHours(1).ToString("u");
			ftp.AppendChild(date);
			Export export = new Export();
			export.IsConnected = false;
			export.Show();
			Application.DoEvents();
			// The default local export has no date, so all three pages are modified.
			Assert.Equal(3, ((ArrayList)Sample.Field(export, "exportPages")).Count);
			Assert.True(((CheckBox)Sample.Field(export, "chkLinked")).Checked);

			((ComboBox)Sample.Field(export, "cboDestination")).SelectedItem = "Bob's server";
			Assert.Equal("You are not currently connected to the Internet", ((Label)Sample.Field(export, "lblStatus")).Text);
			Assert.Empty((ArrayList)Sample.Field(export, "exportPages"));
			Assert.False(((CheckBox)Sample.Field(export, "chkLinked")).Checked);
			export.Close();
		}

		/// <summary>
		/// Clicks OK on the Export dialog and Close on its Progress once the export has finished.
		/// </summary>
		static void ClickOk(Export export)
		{
			// A Forms timer ticks on this thread while the modal Progress runs its message loop,
			// so it can press Close.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += new EventHandler(CloseFinishedProgress);
			timer.Start();
			((Button)Sample.Field(export, "btnOK")).PerformClick();
			timer.Stop();
		}

		/// <summary>
		/// Clicks Close on the Progress the Export dialog shows, once its export has finished.
		/// </summary>
		static void CloseFinishedProgress(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms)
			{
				// Only a Progress whose Cancel button reads "Close" has finished.
				Button button = form is Progress ? (Button)Sample.Field(form, "btnCancel") : null;
				if (button != null && button.Text == "Close")
				{
					button.PerformClick();
					return;
				}
			}
		}

		[Fact]
		public void MissingDataSourcePlugInIsReportedAndExportFinishes()
		{
			Load();
			Preq.PlugInsDom.GetElementById("mysql").Attributes["dll"].Value = "bin/no-such-plugin.dll";
			Progress progress = new Progress();
			IntPtr handle = progress.Handle;
			// Run is called directly rather than from Progress; the constructor list holds page 1
			// only.
			Exporter exporter = new Exporter(new ManualResetEvent(false), new ManualResetEvent(false), progress, new ArrayList(new string[] { "1" }), "1", true, false, false);
			// Run is called on this thread, so that what it throws fails this test, not the runner.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += new EventHandler(CloseErrorBox);
			timer.Start();
			exporter.Run();
			timer.Stop();

			object[] lines = new ArrayList(((ListBox)Sample.Field(progress, "lstDetails")).Items).ToArray();
			// The line right after the data source's own line holds its error.
			Assert.StartsWith("ERROR: ", (string)lines[Array.IndexOf(lines, "Exporting data source 'shop'.") + 1]);
			Assert.Contains("Export completed but with errors!", lines);
			Assert.True((bool)Sample.Field(progress, "finished"));
			// The pages are still exported after the data source fails.
			Assert.True(File.Exists(Path.Combine(Out, "home.php")));
		}

		[Fact]
		public void UnresolvedDataSourceMappingIsReported()
		{
			Load();
			// The mapping error is raised by the constructor, so Run is never called.
			File.Delete("site/ds/shop.eds");
			Progress progress = new Progress();
			IntPtr handle = progress.Handle;
			Exporter exporter = new Exporter(new ManualResetEvent(false), new ManualResetEvent(false), progress, null, "1", true, false, false);

			object[] lines = new ArrayList(((ListBox)Sample.Field(progress, "lstDetails")).Items).ToArray();
			Assert.Contains("There has been an error reading a data source mapping!", lines);
			Assert.True((bool)Sample.Field(exporter, "errors"));
		}

		[Fact]
		public void AccentedTextKeepsTheBytesOfThePageCharset()
		{
			Load();
			// One page is written in iso-8859-1 and one in utf-8 without a byte order mark;
			// unchanged bytes on output show each page keeps its own charset.
			File.WriteAllText("site/html/home.html", "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\"></head><body>Caf\u00e9 cr\u00e8me</body></html>", System.Text.Encoding.GetEncoding("iso-8859-1"));
			File.WriteAllText("site/html/products.html", "<html><head><meta charset=\"utf-8\"></head><body>Caf\u00e9 cr\u00e8me</body></html>", new System.Text.UTF8Encoding(false));
			Assert.Equal(DialogResult.OK, Run(Export.SelectPages("all", "1", 0), false, false));

			Assert.Equal(File.ReadAllBytes("site/html/home.html"), File.ReadAllBytes(Path.Combine(Out, "home.php")));
			Assert.Equal(File.ReadAllBytes("site/html/products.html"), File.ReadAllBytes(Path.Combine(Out, "products.php")));
		}

		/// <summary>
		/// Answers the "completed but with errors" box that Exporter.Run shows.
		/// </summary>
		static void CloseErrorBox(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form.Text == "Error log generated")
				{
					// The close is posted to the box's message loop rather than run inside the
					// tick.
					form.BeginInvoke(new MethodInvoker(form.Close));
				}
			}
		}
	}
}
