/*
 * Drives the Settings, Locations and Manager forms of the sample project by calling their private
 * event handlers through reflection, then checks the project document in memory or as saved to
 * site/project.egproj. Message boxes shown by those handlers are modal, so ClickAnswering runs a
 * timer whose ticks, raised inside the box's message loop, record each caption in boxes and close
 * the box with the chosen answer. Controls are reached by field name through Sample.Field and
 * edited before the handler runs. The grid indexer takes the row first, then the column.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Minotor;
using Minotor.easyGen.DataSources;
using Minotor.easyGen.Export;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Export Locations, Export Settings and the data source manager, driven through their own
	/// controls and handlers on the sample project. Message boxes are answered by a timer.
	/// </summary>
	public class LocationsTests
	{
		/// <summary>
		/// Captions of the boxes seen during the last ClickAnswering, in order; cleared at its
		/// start.
		/// </summary>
		static ArrayList boxes = new ArrayList();
		/// <summary>
		/// The reply that AnswerBox gives every box.
		/// </summary>
		static DialogResult answer;

		static void Click(object form, string handler)
		{
			// Handlers are private instance methods called with a null sender and empty event
			// args; a misspelt name makes GetMethod return null and the call throw.
			form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
		}

		// Runs a handler; every message box it shows is recorded by its caption and answered.
		static void ClickAnswering(object form, string handler, DialogResult reply)
		{
			boxes.Clear();
			answer = reply;
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += new EventHandler(AnswerBox);
			timer.Start();
			// Click returns only after any box has been answered, since the box's modal loop keeps
			// the timer running.
			Click(form, handler);
			// Disposing stops the timer so it cannot answer boxes raised by a later call.
			timer.Dispose();
		}

		static void AnswerBox(object sender, EventArgs e)
		{
			// OpenForms is copied first, because closing a form changes the live collection.
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				// Matching on the MessageBoxForm type name leaves the form under test alone.
				if (form.GetType().Name == "MessageBoxForm" && form.Visible)
				{
					boxes.Add(form.Text);
					// Setting DialogResult on the modal box closes it and hands that result back
					// to the handler that showed it.
					form.DialogResult = answer;
				}
			}
		}

		static SourceGrid.Grid Grid(object form)
		{
			return (SourceGrid.Grid)Sample.Field(form, "grid1");
		}

		static void Set(object form, string name, string text)
		{
			((Control)Sample.Field(form, name)).Text = text;
		}

		static XmlNode Export(string exid)
		{
			// The exid is pasted into the XPath, so it must not contain a quote.
			return Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='" + exid + "']");
		}

		[Fact]
		public void NewLocalExportGetsNextExidAndChosenMaps()
		{
			Sample.Load();
			Settings form = new Settings();
			Set(form, "Description", "Staging");
			Set(form, "Path", "/tmp/easygen-staging");
			// Rows 1 and 2 of the map grid stand for the two data sources; column 1 picks each
			// one's live source, and "{Don't Export}" leaves that source unmapped.
			Grid(form)[1, 1].Value = "shop_live";
			Grid(form)[2, 1].Value = "{Don't Export}";
			Click(form, "OK_Click");

			Assert.Equal(DialogResult.OK, form.DialogResult);
			// Exports 1 and 2 already exist, so the new one gets exid 3; a local path means no
			// server element is written.
			XmlNode export = Export("3");
			Assert.Equal("Staging", export.SelectSingleNode("name").InnerText);
			Assert.Equal("/tmp/easygen-staging", export.SelectSingleNode("path").InnerText);
			Assert.Null(export.SelectSingleNode("server"));
			XmlNodeList maps = export.SelectNodes("data_maps/map");
			// Only row 1 produced a map: local source 1 to live source 2.
			Assert.Equal(1, maps.Count);
			Assert.Equal("1", maps[0].SelectSingleNode("local").InnerText);
			Assert.Equal("2", maps[0].SelectSingleNode("live").InnerText);
			form.Dispose();
		}

		[Fact]
		public void EditedExportBecomesFtpWithNewMaps()
		{
			Sample.Load();
			Settings form = new Settings();
			// Setting ID loads export 1 into the form, as the two checks below show.
			form.ID = "1";
			Assert.Equal("Local folder", ((Control)Sample.Field(form, "Description")).Text);
			Assert.Equal("shop_live", Grid(form)[1, 1].Value);
			((TabControl)Sample.Field(form, "tabControlAdv1")).SelectedIndex = 1;
			Set(form, "Host", "127.0.0.1");
			Set(form, "Port", "2121");
			Set(form, "Username", "egftp");
			Set(form, "Password", "secret");
			((CheckBox)Sample.Field(form, "Passive")).Checked = true;
			Grid(form)[1, 1].Value = "{Don't Export}";
			Grid(form)[2, 1].Value = "shop";
			Click(form, "OK_Click");

			Assert.Equal(DialogResult.OK, form.DialogResult);
			// Still two exports, because editing replaces export 1 in place.
			Assert.Equal(2, Preq.ProjectDom.SelectNodes("/project/exports/export").Count);
			XmlNode export = Export("1");
			// Switching to FTP drops the path element, and the password is stored encrypted.
			Assert.Null(export.SelectSingleNode("path"));
			Assert.Equal("127.0.0.1", export.SelectSingleNode("server").InnerText);
			Assert.Equal("2121", export.SelectSingleNode("port").InnerText);
			Assert.Equal("secret", Minotor.ToolBox.Encryption.Decrypt(export.SelectSingleNode("password").InnerText));
			Assert.NotNull(export.SelectSingleNode("passive"));
			XmlNodeList maps = export.SelectNodes("data_maps/map");
			Assert.Equal(1, maps.Count);
			// The maps are rewritten from the grid, now source 2 to source 1.
			Assert.Equal("2", maps[0].SelectSingleNode("local").InnerText);
			Assert.Equal("1", maps[0].SelectSingleNode("live").InnerText);
			form.Dispose();
		}

		[Fact]
		public void BadInputKeepsSettingsOpenWithItsMessage()
		{
			Sample.Load();
			Settings form = new Settings();
			Set(form, "Description", "Staging");
			// A path with a backslash is refused with "Invalid path".
			Set(form, "Path", "www\\site");
			ClickAnswering(form, "OK_Click", DialogResult.OK);
			// DialogResult None means OK kept the form open.
			Assert.Equal(DialogResult.None, form.DialogResult);
			Assert.Equal("Invalid path", boxes[0]);

			Set(form, "Description", "");
			Set(form, "Path", "/tmp/easygen-staging");
			ClickAnswering(form, "OK_Click", DialogResult.OK);
			Assert.Equal(DialogResult.None, form.DialogResult);
			Assert.Equal("Missing description", boxes[0]);

			Set(form, "Description", "Staging");
			((TabControl)Sample.Field(form, "tabControlAdv1")).SelectedIndex = 1;
			Set(form, "Host", "127.0.0.1");
			Set(form, "Port", "2121");
			Set(form, "Username", "egftp");
			// Host, port and user without a password give "Missing FTP info".
			ClickAnswering(form, "OK_Click", DialogResult.OK);
			Assert.Equal(DialogResult.None, form.DialogResult);
			Assert.Equal("Missing FTP info", boxes[0]);
			// None of the three refused attempts added an export.
			Assert.Equal(2, Preq.ProjectDom.SelectNodes("/project/exports/export").Count);
			form.Dispose();
		}

		[Fact]
		public void RemovingTheDefaultMovesItToTheFirstRemaining()
		{
			string root = Sample.Load();
			Locations form = new Locations();
			SourceGrid.Grid grid = Grid(form);
			// Focusing column 1 of row 2 leaves the focus on column 0 of that row, and Remove
			// becomes enabled.
			grid.SetFocusCell(grid[2, 1]);
			Assert.Same(grid[2, 0], grid.FocusCell);
			Assert.True(((Button)Sample.Field(form, "btnRemove")).Enabled);
			Click(form, "btnDefault_Click");
			// The default is now export 2, shown in column 1 of its row, and Default is disabled
			// for a row that already is the default.
			Assert.Equal("2", Preq.ProjectDom.SelectSingleNode("/project/exports/default").InnerText);
			Assert.Equal("Default", grid[2, 1].Value);
			Assert.False(((Button)Sample.Field(form, "btnDefault")).Enabled);

			grid.SetFocusCell(grid[2, 0]);
			// Answering No keeps export 2.
			ClickAnswering(form, "btnRemove_Click", DialogResult.No);
			Assert.Equal("Remove Export Location", boxes[0]);
			Assert.NotNull(Export("2"));

			// Yes removes export 2 and saves the project; the default falls back to export 1, the
			// first remaining, and the grid keeps its header row and one data row.
			ClickAnswering(form, "btnRemove_Click", DialogResult.Yes);
			XmlDocument saved = new XmlDocument();
			saved.Load(root + "/site/project.egproj");
			Assert.Null(saved.SelectSingleNode("/project/exports/export[@exid='2']"));
			Assert.Equal("1", saved.SelectSingleNode("/project/exports/default").InnerText);
			Assert.Equal(2, grid.Rows);

			// With the last one gone, a click on the header selects nothing.
			grid.SetFocusCell(grid[1, 0]);
			// Removes export 1 as well.
			ClickAnswering(form, "btnRemove_Click", DialogResult.Yes);
			grid.SetFocusCell(grid[0, 0]);
			Assert.False(((Button)Sample.Field(form, "btnRemove")).Enabled);
			form.Dispose();
		}

		[Fact]
		public void ManagerImportsLiveSourceAndRemovesOneWithItsMaps()
		{
			string root = Sample.Load();
			XmlDocument ds = new XmlDocument();
			ds.Load("site/ds/shop_live.eds");
			string conn = Environment.GetEnvironmentVariable("EASYGEN_MYSQL");
			Manager form = new Manager();
			Set(form, "txtName", "imported");
			// EASYGEN_MYSQL overrides the connection taken from the shop_live data source file.
			Set(form, "txtConnection", conn != null ? conn : ds.SelectSingleNode("/datasource/connection").InnerText);
			Set(form, "txtFile", "site/ds/imported.eds");
			ClickAnswering(form, "btnImport_Click", DialogResult.OK);
			// An empty list means the import showed no message box.
			Assert.Empty(boxes);
			((ListBox)Sample.Field(form, "lstSources")).SelectedIndex = 1;
			// Removing the entry at index 1 takes shop_live out, as the saved sources below show.
			Click(form, "btnRemove_Click");
			// OK saves the project, which the checks read back from disk.
			Click(form, "OK_Click");

			XmlDocument saved = new XmlDocument();
			saved.Load(root + "/site/project.egproj");
			XmlNodeList sources = saved.SelectNodes("/project/datasources/datasource");
			Assert.Equal(2, sources.Count);
			Assert.Equal("site/ds/shop.eds", sources[0].InnerText);
			// The imported source took dsid 3, after the sample's two, and kept it after the
			// removal.
			Assert.Equal("3", sources[1].Attributes["dsid"].Value);
			Assert.Equal("site/ds/imported.eds", sources[1].InnerText);
			// The map from shop to the removed shop_live went with it.
			Assert.Equal(0, saved.SelectNodes("//data_maps/map").Count);
			form.Dispose();

			Settings settings = new Settings();
			// A new Settings form lists the saved sources, so the import appears in row 2, column
			// 0.
			Assert.Equal("imported", Grid(settings)[2, 0].Value);
			settings.Dispose();
		}
	}
}
