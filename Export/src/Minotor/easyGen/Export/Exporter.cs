/*
 * Exports a project's selected pages to a web site from a worker thread. Each page's HTML is
 * loaded and its local files are optionally copied into a staging folder under the temp path, with
 * their references rewritten. The client and server generator plug-ins, loaded by reflection, then
 * transform the page in turn, and the result is saved into that same folder. Mapped data sources
 * are then optionally exported through their own plug-ins, and the staging folder is copied to a
 * local path or uploaded over FTP, then deleted. Progress and errors reach the progress form
 * through Control.Invoke, most failures set a shared errors flag that picks the closing message,
 * and a stop event is polled between pages and between data sources.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Web;
using System.Reflection;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using DevPower;
using Microsoft.Win32.Security;
using Minotor;
using Minotor.ToolBox;

namespace Minotor.easyGen.Export
{
	/// <summary>
	/// Each instance serves one export run. The constructor resolves the generator plug-ins and the
	/// data source mappings from the shared project and plug-in documents, and Run, meant for the
	/// worker thread, carries out every later stage in a fixed order.
	/// </summary>
	public class Exporter
	{

		/// <summary>
		/// Page ids as strings. Each one goes into an XPath predicate to find its page definition
		/// file, and Run counts three progress steps per page.
		/// </summary>
		private ArrayList ExportPages;
		/// <summary>
		/// Export id that selects the export element holding the data maps, the local destination
		/// path or the FTP settings. The constructor also writes it into the project document as
		/// the export in use.
		/// </summary>
		private string ExportTo;
		/// <summary>
		/// When set, mapped data sources are exported through their plug-ins, and data map errors
		/// found in the constructor are reported and counted as errors.
		/// </summary>
		private bool ExportDatabase;
		/// <summary>
		/// When set, files a page references are copied into staging subfolders. Combined with
		/// ExportDatabase, it is also passed to the data source application copy.
		/// </summary>
		private bool ExportLinked;
		/// <summary>
		/// When set, references to existing local files are rewritten to point into the staging
		/// subfolders that ExExternalFiles fills.
		/// </summary>
		private bool UpdateHyperlinks;
		
		/// <summary>
		/// Assembly paths of the chosen server and client generators, read from the dll attribute
		/// of their plug-in entries.
		/// </summary>
		private string serverdll;
		private string clientdll;
		/// <summary>
		/// Extension from the server generator's entry. It names each saved page file and every
		/// rewritten link to another page.
		/// </summary>
		private string serverExt;
		/// <summary>
		/// One string[4] per data map that could be read: local data source name, plug-in assembly
		/// path, local data source file path, and the live connection text.
		/// </summary>
		private ArrayList datasourcedll;

		/// <summary>
		/// Signalled by the owner to ask for a stop. It is polled with a zero timeout, so Run never
		/// blocks on it.
		/// </summary>
		private ManualResetEvent m_EventStop;
		/// <summary>
		/// Set by Run only when it returns early because of a stop. A run that finishes normally
		/// signals the form instead.
		/// </summary>
		private ManualResetEvent m_EventStopped;
		/// <summary>
		/// Progress form whose delegates are run through Invoke, so each update from the worker
		/// thread is carried out on the form's thread and the worker waits for it.
		/// </summary>
		private Progress m_form;

		/// <summary>
		/// Set by failing steps and read at the end of Run to choose between the error message box
		/// and the complete message.
		/// </summary>
		private bool errors = false;

		/// <summary>
		/// Runs on the caller's thread. A generator name that matches neither an element id nor a
		/// generator name attribute leaves node null, so reading its dll attribute throws and no
		/// exporter is made. Data map failures, in contrast, are caught one map at a time.
		/// </summary>
		public Exporter(ManualResetEvent eventStop, ManualResetEvent eventStopped, Progress form, ArrayList exportPages, string exportTo, bool exportDatabase, bool exportLinked, bool updateHyperlinks)
		{

			this.m_EventStop = eventStop;
			this.m_EventStopped = eventStopped;
			this.m_form = form;

			this.ExportPages = exportPages;
			this.ExportTo = exportTo;
			this.ExportDatabase = exportDatabase;
			this.ExportLinked = exportLinked;
			this.UpdateHyperlinks = updateHyperlinks;

			// The project names the chosen server and client generators. The lookups below accept
			// either an element id or the generator's name attribute.
			string sSGen = Preq.ProjectDom.SelectSingleNode("/project/script/server").InnerText;
			string cSGen = Preq.ProjectDom.SelectSingleNode("/project/script/client").InnerText;

			XmlNode node;
			// The element id is tried first. When GetElementById finds nothing, the generator
			// element whose name attribute equals the stored text is used instead.
			if ((node = Preq.PlugInsDom.GetElementById(sSGen)) == null) {
				node = Preq.PlugInsDom.SelectSingleNode("/plugins/generators/generator[@name='" + sSGen + "']");
			}
			this.serverdll = node.Attributes["dll"].Value;
			this.serverExt = node.Attributes["extension"].Value;

			if ((node = Preq.PlugInsDom.GetElementById(cSGen)) == null) {
				node = Preq.PlugInsDom.SelectSingleNode("/plugins/generators/generator[@name='" + cSGen + "']");
			}
			this.clientdll = node.Attributes["dll"].Value;

			// Changes the project document in memory, so its exports/using element now names this
			// export.
			Preq.ProjectDom.SelectSingleNode("/project/exports/using").InnerText = this.ExportTo;

			// Each map pairs a local data source with a live one. For example, a map with local
			// ds1 and live ds2 yields ds1's name, the plug-in dll named by ds2's connection, ds1's
			// file path and ds2's connection text.
			this.datasourcedll = new ArrayList();
			string lds, lds_local, lds_path, lds_file;
			// Both documents are reused for every map, and each Load replaces their previous
			// contents.
			XmlDocument localDoc = new XmlDocument();
			XmlDocument liveDoc = new XmlDocument();
			string[] conn;

			// Only maps of this export are read. lds is reused for three values in turn: the local
			// id, the live id, then the plug-in name.
			foreach (XmlNode map in Preq.ProjectDom.SelectNodes("/project/exports/export[@exid='" + this.ExportTo + "']/data_maps/map")) {
				try {
					lds = map.SelectSingleNode("local").InnerText;
					lds_file = Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid='" + lds + "']").InnerText;
					// The datasource element's text is the path of the local data source file.
					// That path is kept as the file handed to the plug-in's Export.
					localDoc.Load(lds_file);
					lds_local = localDoc.SelectSingleNode("/datasource/name").InnerText;
					lds = map.SelectSingleNode("live").InnerText;
					liveDoc.Load(Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid='" + lds + "']").InnerText);
					// The live connection element carries the plug-in name in its plugin attribute
					// and the connection path as its text. Run later tests that text for a drive
					// marker.
					node = liveDoc.SelectSingleNode("/datasource/connection");
					lds = node.Attributes["plugin"].Value;
					lds_path = node.InnerText;
					// Same id-then-name lookup as for generators, but under /plugins/datasources.
					if ((node = Preq.PlugInsDom.GetElementById(lds)) == null) {
						node = Preq.PlugInsDom.SelectSingleNode("/plugins/datasources/datasource[@name='" + lds + "']");
					}
					lds = node.Attributes["dll"].Value;
					// This order is fixed: Run and ExportDataSource read the entries by position 0
					// to 3.
					conn = new string[] { lds_local, lds, lds_file, lds_path };
					this.datasourcedll.Add(conn);
				}
				catch (Exception ex) {
					// A mapping whose data source file or plug-in cannot be found is left out.
					// When data sources are exported, that one is then not updated, so this is
					// reported as an error.
					if (this.ExportDatabase) {
						string message = "There has been an error reading a data source mapping!";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
						message = "ERROR: " + ex.Message;
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
						this.LogError(ex, "Data source mapping error");
						this.errors = true;
					}
				}
			}

		}
		
		// A stopped run removes the staging folder, so that the next export does not upload what
		// it left.
		private void RemoveStaging()
		{
			try {
				// The delete is recursive. Its failures, such as a folder that does not exist yet
				// or a file that is still in use, are ignored.
				Directory.Delete(Path.GetTempPath() + "\\easyGenExport", true);
			} catch (Exception) {
			}
		}

		//  Entery point for the worker thread
		public void Run()
		{
			int len;
			string message;
			
			// Stages run in this order: page generation, data source export, data source
			// application copy, copying or upload, then the closing message. Each stage sets its
			// own progress maximum before it starts.
			message = "Generating source...";
			this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Black });
			
			// Three steps per page match the three increases in GenerateSource: after the client
			// generator, after the server generator and after saving. For 4 pages the maximum is
			// 12, and a page that fails partway adds fewer steps.
			len = this.ExportPages.Count * 3;
			this.m_form.Invoke(this.m_form.m_DelegateProgressMaximum, new object[] { len });
			// The result of GenerateSource is not used. A failed page has already been reported
			// and logged, and the next page is still generated.
			foreach (string pageId in this.ExportPages) {
				GenerateSource(pageId);
				// Stop is checked only between pages, so a page already being generated always
				// finishes first. Setting the stopped event and returning skips the rest of the
				// run, including the finished callback and the upload; the staging folder is
				// removed so that the next export does not upload what this one left.
				if (this.m_EventStop.WaitOne(0, true)) {
					RemoveStaging();
					this.m_EventStopped.Set();
					return;
				}
			}

			// The progress maximum becomes the number of mappings read. Each successful
			// ExportDataSource adds one step, and a failed one adds none.
			if (this.ExportDatabase) {
				len = this.datasourcedll.Count;
				this.m_form.Invoke(this.m_form.m_DelegateProgressMaximum, new object[] { len });

				message = "Updating data sources...";
				this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Black });
				foreach (string[] conn in this.datasourcedll) {
					ExportDataSource(conn[0], conn[1], conn[2], conn[3]);
					// Same stop rule as for pages: the stop is checked after each data source has
					// finished.
					if (this.m_EventStop.WaitOne(0, true)) {
						RemoveStaging();
						this.m_EventStopped.Set();
						return;
					}
				}
			}

			// Runs for each mapping whose live connection text contains a drive marker, such as
			// C:\, which shows it is a local file path. Mappings without one are skipped.
			if (this.UpdateHyperlinks || this.ExportLinked) {
				foreach (string[] conn in this.datasourcedll) {
					if (conn[3].IndexOf(":\\") > -1) {
						message = "Copying the data source application...";
						this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Black });
						ExportDSApp dsapp;
						// The dialog gets the connection path, the hyperlink option, ExportLinked
						// and ExportDatabase combined into one flag, and the server generator's
						// dll path.
						dsapp = new ExportDSApp(conn[3], this.UpdateHyperlinks, (this.ExportLinked && this.ExportDatabase), serverdll);
						// Only the Abort result counts as a failure. Any other result carries on
						// to the next mapping.
						if (dsapp.ShowDialog() == DialogResult.Abort) {
							message = "There has been an error copying the data source!";
							this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
							message = "ERROR: There has been an error copying the data source!";
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
							this.LogError(null, "Error copying data source file");
							this.errors = true;
						}
					}
				}
			}

			// Publishes whatever the earlier stages left in staging. UploadFiles deletes the
			// staging folder afterwards, or reports an error when it was never created.
			UploadFiles();

			// Errors from any stage, including data map errors from the constructor, lead to this
			// message box, which points at the log file LogError appends to.
			if (this.errors == true) {
				message = "Export completed but with errors!";
				this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
				this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
				MessageBox.Show(this.m_form, "Export completed but with errors!" + "\n\n" + "Please review the Details of the export for a description of the error and where it occured!" + "\n\n" + "If you cannot resolve the problem, an error report log has been generated and stored at:" + "\n" + Application.StartupPath + "\\ErrorLog.txt" + "\n" + "Please attach this file if reporting the problem to Minotor.", "Error log generated", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} else {
				message = "Export Complete!";
				this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Black });
				this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
			}

			// Tells the form the run is over. This is reached only when no stop was requested,
			// because both stop paths return early.
			this.m_form.Invoke(this.m_form.m_DelegateThreadFinished, null);
			
		}
		
		/// <summary>
		/// Returns false when an id appears more than once and that id is also named in an id
		/// element of the page definition. Duplicates the definition does not use are allowed. Only
		/// the document node's direct children are checked. For example, two such nodes with id box
		/// fail only if the page XML has an id element whose text is box.
		/// </summary>
		private bool PreExportChecks(HtmlDocument htmlDom, XmlDocument pageDom)
		{
			ArrayList ids = new ArrayList();
			foreach (HtmlNode n in htmlDom.DocumentNode.ChildNodes) {
				if (n.Id != null) {
					if (!ids.Contains(n.Id)) {
						ids.Add(n.Id);
					} else if (pageDom.SelectSingleNode("descendant::id[.='" + n.Id + "']") != null) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Rewrites page links and form actions so they point at exported server pages, named as
		/// the page name plus the server extension. GenerateSource calls this for every page,
		/// whatever the options, after the optional linked-file steps.
		/// </summary>
		private HtmlDocument ExUpdateHyperlinks(HtmlDocument htmlDom, XmlDocument pageDom)
		{
			string message;
			string pageName = pageDom.SelectSingleNode("/page/name").InnerText;
			string url, file;

			//Add Links
			HtmlNodeCollection nodes = htmlDom.DocumentNode.SelectNodes("//a[@href]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("href", "");
					url = url.Replace("%20", " ").Replace("file:///", "").Replace("/", "\\");
					file = Path.GetFileName(url);

					try {
						// A last segment that parses as an integer is treated as a page number and
						// matched against the values in the page name table. For example, href 7
						// becomes contact plus the extension when the table maps contact to 7. Any
						// other segment, empty ones included, throws here and is handled in the
						// catch.
						int.Parse(file);
						foreach (string name in Preq.PageNames.Keys) {
							if (Preq.PageNames[name].ToString() == file) {
								message = "Updating hyperlink to '" + name + "'.";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
								node.SetAttributeValue("href", name + "." + serverExt);
							}
						}
					} catch {
						// Each project page file is loaded and its lower-cased source path is
						// compared with the href path. On a match the link gets that page's name
						// plus the server extension.
						foreach (XmlNode tmpNode in Preq.ProjectDom.SelectNodes("/project/pages/page")) {
							XmlDocument tmpDoc = new XmlDocument();
							tmpDoc.Load(tmpNode.InnerText);
							if (url == tmpDoc.SelectSingleNode("page/source").InnerText.ToLower()) {
								message = "Updating hyperlink to '" + file + "'.";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
								node.SetAttributeValue("href", tmpDoc.SelectSingleNode("page/name").InnerText + "." + serverExt);
							}
						}
					}
				}
			}

			//Add Forms
			nodes = htmlDom.DocumentNode.SelectNodes("//form[@action]");
			if (nodes != null) {
				string action;
				string formName;
				foreach (HtmlNode node in nodes) {
					// A form without an action is read as _self and, like an explicit _self, posts
					// back to this page's own exported file. A numeric action is looked up in the
					// page name table, and any other action is left as it is.
					action = node.GetAttributeValue("action", "_self");
					formName = node.GetAttributeValue("name", "[unnamed]");
					if (action == "_self") {
						message = "Updating form action '" + formName + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						node.SetAttributeValue("action", pageName + "." + serverExt);
					} else {
						try {
							int.Parse(action);
							foreach (string name in Preq.PageNames.Keys) {
								if (Preq.PageNames[name].ToString() == action) {
									message = "Updating form action '" + formName + "'.";
									this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
									node.SetAttributeValue("action", name + "." + serverExt);
								}
							}
						} catch {
						}
					}
				}
			}

			return htmlDom;
		}

		/// <summary>
		/// Rewrites references to local files so they point into the img, js, lnk and ext folders
		/// that ExExternalFiles fills. A reference is changed only when its decoded path exists on
		/// disk, so web URLs and missing files are left untouched.
		/// </summary>
		private HtmlDocument ExUpdateLinks(HtmlDocument htmlDom, XmlDocument pageDom)
		{
			string message;
			string url, file, folder;

			//Add Background Images
			HtmlNodeCollection nodes = htmlDom.DocumentNode.SelectNodes("//@background");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("background", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "img";

					if (File.Exists(url)) {
						message = "Updating image reference to '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						node.SetAttributeValue("background", folder + "/" + file);
					}
				}
			}

			//Add IMG's and Input Img's
			nodes = htmlDom.DocumentNode.SelectNodes("//img[@src] | //input[@src]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("src", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "img";

					if (File.Exists(url)) {
						message = "Updating image reference to '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						node.SetAttributeValue("src", folder + "/" + file);
					}
				}
			}

			//Add Script Src's
			nodes = htmlDom.DocumentNode.SelectNodes("//script[@src]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("src", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "js";
					if (file.StartsWith("\\")) {
						file = file.Replace("\\", "");
					}

					if (File.Exists(url)) {
						message = "Updating script reference to '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						node.SetAttributeValue("src", folder.Replace("\\", "/") + "/" + file);
					}
				}
			}

			//Add Header Link Href's
			nodes = htmlDom.DocumentNode.SelectNodes("//link[@href]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("href", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "lnk";
					if (file.StartsWith("\\")) {
						file = file.Replace("\\", "");
					}

					if (File.Exists(url)) {
						message = "Updating header reference to '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						node.SetAttributeValue("href", folder.Replace("\\", "/") + "/" + file);
					}
				}
			}

			//Add A Hrefs (Links)
			nodes = htmlDom.DocumentNode.SelectNodes("//a[@href]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					// The rule for anchors is inverted. A numeric last segment parses and nothing
					// is done, which leaves that page link to ExUpdateHyperlinks, and all other
					// anchors are handled in the catch.
					url = node.GetAttributeValue("href", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "ext";

					try {
						int.Parse(file);
					} catch {

						bool breakout = false;
						// A link equal to a page name, such as about or about plus the server
						// extension, already points at an exported page and goes on to the next
						// anchor unchanged.
						foreach (string name in Preq.PageNames.Keys) {
							if (url == name || url == name + "." + serverExt) {
								breakout = true;
								break;
							}
						}
						if (breakout == true) {
							continue;
						}

						// Only anchors that point at an existing local file are moved into ext.
						// For example, c:/docs/guide.pdf becomes ext/guide.pdf.
						if (File.Exists(url)) {
							message = "Updating external file link to '" + file + "'.";
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
							node.SetAttributeValue("href", folder.Replace("\\", "/") + "/" + file);
						}
					}
				}
			}

			//Add Param scripts and movie's
			nodes = htmlDom.DocumentNode.SelectNodes("//param");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					// Only params named src, movie or filename are taken. Here the name is matched
					// exactly, and the value keeps its case, so the new reference keeps the file's
					// own spelling.
					switch (node.GetAttributeValue("name", "")) {
						case "src":
						case "movie":
						case "filename":
							url = node.GetAttributeValue("value", "");
							url = HttpUtility.UrlDecode(url);
							url = url.Replace("file:///", "");
							file = Path.GetFileName(url);
							folder = "ext";

							if (File.Exists(url)) {
								message = "Updating embedded file reference to '" + file + "'.";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
								node.SetAttributeValue("value", folder + "/" + file);
							}
							break;
					}
				}
			}

			//Add Embed src's
			nodes = htmlDom.DocumentNode.SelectNodes("//embed");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("src", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "ext";

					if (File.Exists(url)) {
						message = "Updating embedded file reference to '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						node.SetAttributeValue("src", folder + "/" + file);
					}
				}
			}

			return htmlDom;
		}

		/// <summary>
		/// Copies each existing local file a page references into a staging subfolder by kind:
		/// images to img, scripts to js, link hrefs to lnk, and anchors, params and embeds to ext.
		/// The document itself is returned unchanged, because ExUpdateLinks rewrites the
		/// references. A failed copy is reported and marks the run as failed, and the next
		/// reference is still tried.
		/// </summary>
		private HtmlDocument ExExternalFiles(HtmlDocument htmlDom, XmlDocument pageDom)
		{
			string message;
			string url, file, folder;
			string path;

			//Copy Background Images
			HtmlNodeCollection nodes = htmlDom.DocumentNode.SelectNodes("//@background");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("background", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "img";

					if (File.Exists(url)) {
						message = "Copying and updating image reference for '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						try {
							// The kind folder is created on first use. File.Copy overwrites, so
							// two references to one file, or two files with the same name in
							// different folders, leave a single copy: the last one copied.
							path = Path.GetTempPath() + "\\easyGenExport" + "\\" + folder;
							if (!Directory.Exists(path)) {
								Directory.CreateDirectory(path);
							}
							File.Copy(url, path + "\\" + file, true);
						}
						catch (Exception ex) {
							message = "There has been an error copying images!";
							this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
							message = "ERROR: " + ex.Message;
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
							this.LogError(ex, "Copying images error");
							this.errors = true;
						}
					}
				}
			}
			//Copy IMG's and Input Img's
			nodes = htmlDom.DocumentNode.SelectNodes("//img[@src] | //input[@src]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("src", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "img";

					if (File.Exists(url)) {
						message = "Copying and updating image reference for '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						try {
							path = Path.GetTempPath() + "\\easyGenExport" + "\\" + folder;
							if (!Directory.Exists(path)) {
								Directory.CreateDirectory(path);
							}
							File.Copy(url, path + "\\" + file, true);
						}
						catch (Exception ex) {
							message = "There has been an error copying images!";
							this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
							message = "ERROR: " + ex.Message;
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
							this.LogError(ex, "Copying images error");
							this.errors = true;
						}
					}
				}
			}

			//Copy Script Src's
			nodes = htmlDom.DocumentNode.SelectNodes("//script[@src]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("src", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "js";

					if (File.Exists(url)) {
						message = "Copying and updating external script reference for '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						try {
							path = Path.GetTempPath() + "\\easyGenExport" + "\\" + folder;
							if (!Directory.Exists(path)) {
								Directory.CreateDirectory(path);
							}
							File.Copy(url, path + "\\" + file, true);
						}
						catch (Exception ex) {
							message = "There has been an error copying external scripts!";
							this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
							message = "ERROR: " + ex.Message;
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
							this.LogError(ex, "Copying external scripts error");
							this.errors = true;
						}
					}
				}
			}

			//Copy Header Link Hrefs
			nodes = htmlDom.DocumentNode.SelectNodes("//link[@href]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("href", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "lnk";

					if (File.Exists(url)) {
						message = "Copying and updating linked document reference for '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						try {
							path = Path.GetTempPath() + "\\easyGenExport" + "\\" + folder;
							if (!Directory.Exists(path)) {
								Directory.CreateDirectory(path);
							}
							File.Copy(url, path + "\\" + file, true);
						}
						catch (Exception ex) {
							message = "There has been an error copying linked documents!";
							this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
							message = "ERROR: " + ex.Message;
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
							this.LogError(ex, "Copying linked documents error");
							this.errors = true;
						}
					}
				}
			}

			//Copy A Hrefs (Links)
			nodes = htmlDom.DocumentNode.SelectNodes("//a[@href]");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("href", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "ext";

					// As in ExUpdateLinks, numeric links are page links and copy nothing. Only the
					// catch branch copies files.
					try {
						int.Parse(file);
					} catch {

						bool breakout = false;
						foreach (string name in Preq.PageNames.Keys) {
							// Links equal to a page name, with or without the server extension,
							// are pages rather than files and are not copied.
							if (url == name || url == name + "." + serverExt) {
								breakout = true;
								break;
							}
						}
						if (breakout == true) {
							continue;
						}

						if (File.Exists(url)) {
							message = "Copying and updating linked file reference for '" + file + "'.";
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
							try {
								path = Path.GetTempPath() + "\\easyGenExport" + "\\" + folder;
								if (!Directory.Exists(path)) {
									Directory.CreateDirectory(path);
								}
								File.Copy(url, path + "\\" + file, true);
							}
							catch (Exception ex) {
								message = "There has been an error copying linked files!";
								this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
								message = "ERROR: " + ex.Message;
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
								this.LogError(ex, "Copying linked files error");
								this.errors = true;
							}
						}
					}
				}
			}

			//Copy Param src, movies and filenames
			nodes = htmlDom.DocumentNode.SelectNodes("//param");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					// Here the param name is lower-cased before matching, so params named SRC or
					// Movie are copied too.
					switch (node.GetAttributeValue("name", "").ToLower()) {
						case "src":
						case "movie":
						case "filename":
							url = node.GetAttributeValue("value", "").ToLower();
							url = HttpUtility.UrlDecode(url);
							url = url.Replace("file:///", "");
							file = Path.GetFileName(url);
							folder = "ext";

							if (File.Exists(url)) {
								message = "Copying and updating embedded file reference for '" + file + "'.";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
								try {
									path = Path.GetTempPath() + "\\easyGenExport" + "\\" + folder;
									if (!Directory.Exists(path)) {
										Directory.CreateDirectory(path);
									}
									File.Copy(url, path + "\\" + file, true);
								}
								catch (Exception ex) {
									message = "There has been an error copying embedded files!";
									this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
									message = "ERROR: " + ex.Message;
									this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
									this.LogError(ex, "Copying embedded files [PARAM] error");
									this.errors = true;
								}
							}
							break;
					}
				}
			}

			//Copy Embed src's
			nodes = htmlDom.DocumentNode.SelectNodes("//embed");
			if (nodes != null) {
				foreach (HtmlNode node in nodes) {
					url = node.GetAttributeValue("src", "").ToLower();
					url = HttpUtility.UrlDecode(url);
					url = url.Replace("file:///", "");
					file = Path.GetFileName(url);
					folder = "ext";

					if (File.Exists(url)) {
						message = "Copying and updating embedded file reference for '" + file + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
						try {
							path = Path.GetTempPath() + "\\easyGenExport" + "\\" + folder;
							if (!Directory.Exists(path)) {
								Directory.CreateDirectory(path);
							}
							File.Copy(url, path + "\\" + file, true);
						}
						catch (Exception ex) {
							message = "There has been an error copying embedded files!";
							this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
							message = "ERROR: " + ex.Message;
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
							this.LogError(ex, "Copying embedded files [EMBED] error");
							this.errors = true;
						}
					}
				}
			}

			return htmlDom;
		}

		/// <summary>
		/// Loads the data source plug-in assembly, creates its Tools type by reflection and calls
		/// Export with the local data source file and the live connection text. The plug-in signals
		/// success by returning a value whose text is Success. Any other value, or an exception's
		/// message, is shown and logged as the error. One progress step is added only on success.
		/// </summary>
		private bool ExportDataSource(string name, string dll, string filename, string connection)
		{
			string message = "Exporting data source '" + name + "'.";
			this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });

			object retval;
			try {
				// A missing Tools type makes CreateInstance throw. That exception is caught below
				// and its message reported like a plug-in failure.
				Assembly dllasm = Assembly.LoadFrom(dll);
				Type dtype = dllasm.GetType("Minotor.easyGen.PlugIns.DataSources.Tools");
				object objDll = Activator.CreateInstance(dtype);
				object[] param = new object[] { filename, connection };
				retval = dtype.InvokeMember("Export", BindingFlags.InvokeMethod, null, objDll, param);
			} catch (Exception ex) {
				// A plug-in that cannot be loaded or that throws is shown as the error, with the
				// plug-in's own message rather than the reflection wrapper's.
				if (ex is TargetInvocationException) {
					ex = ex.InnerException;
				}
				retval = ex.Message;
			}

			// The comparison is exact and case-sensitive, so a plug-in returning success in any
			// other spelling is reported as an error.
			if (retval.ToString() == "Success") {
				this.m_form.Invoke(this.m_form.m_DelegateProgressIncrease, null);
				return true;
			} else {
				message = "There has been an error updating the data source!";
				this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
				message = "ERROR: " + retval.ToString();
				this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
				this.LogError(null, "Database error: " + retval.ToString());
				this.errors = true;
				return false;
			}
		}

		/// <summary>
		/// Turns one page into an exported server page. The page definition is found by id, its
		/// HTML source is loaded and checked for duplicate ids, and its linked files are optionally
		/// copied and references rewritten. The page then goes through the client generator and the
		/// server generator in that order and is saved in staging. Any exception is reported with
		/// the page name and logged, and the method returns false.
		/// </summary>
		private bool GenerateSource(string pageId)
		{
			// Holds unknown until the page name has been read, so an error before then is reported
			// for page unknown.
			string page = "unknown";
			try {
				XmlDocument pageDom = new XmlDocument();
				pageDom.Load(Preq.ProjectDom.SelectSingleNode("/project/pages/page[@id=" + pageId + "]").InnerText);
				page = pageDom.SelectSingleNode("/page/name").InnerText;

				string message = "Generating '" + page + "' source.";
				this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });

				string source = pageDom.SelectSingleNode("/page/source").InnerText;

				if (!File.Exists(source)) {
					throw new Exception("The html file '" + source + "' can not be found!");
				}

				HtmlDocument htmlDom = new HtmlDocument();
				// The second argument makes the loader detect the encoding from a byte order mark.
				htmlDom.Load(source, true);
				// A page that declares a charset other than the one it was read in is read again
				// in its declared charset, so that its text is decoded as a browser would.
				if (htmlDom.DeclaredEncoding != null && htmlDom.DeclaredEncoding.CodePage != htmlDom.StreamEncoding.CodePage) {
					htmlDom.Load(source, htmlDom.DeclaredEncoding, true);
				}
				while (htmlDom.DocumentNode == null) {
					System.Threading.Thread.Sleep(1);
				}

				if (!PreExportChecks(htmlDom, pageDom)) {
					throw new Exception("The page contains duplicate ID's that are used by easyGen, this could cause scripting errors, remove all duplicate ID's and re-export the page.");
				}

				// Copying must come before rewriting. Once ExUpdateLinks has replaced local paths
				// with folder-relative ones, ExExternalFiles would find no existing files to copy.
				if (this.ExportLinked) {
					htmlDom = ExExternalFiles(htmlDom, pageDom);
				}

				if (this.UpdateHyperlinks) {
					htmlDom = ExUpdateLinks(htmlDom, pageDom);
				}

				// Page links and form actions are rewritten for every page, whichever options are
				// set.
				htmlDom = ExUpdateHyperlinks(htmlDom, pageDom);

				Assembly dllasm;
				Type dtype;
				object objDll;
				object[] param;
				object retval;
				
				// Both generators expose the same type and Generate member, called with the page
				// definition and the current HTML document. The returned HtmlDocument replaces the
				// current one, so the server generator works on the client generator's output.
				dllasm = Assembly.LoadFrom(this.clientdll);
				dtype = dllasm.GetType("Minotor.easyGen.PlugIns.Generators.Generator");
				objDll = Activator.CreateInstance(dtype);
				param = new object[] { pageDom, htmlDom };
				retval = dtype.InvokeMember("Generate", BindingFlags.InvokeMethod, null, objDll, param);
				htmlDom = (HtmlDocument)retval;
				// The first of the three progress steps per page that Run counts.
				this.m_form.Invoke(this.m_form.m_DelegateProgressIncrease, null);

				dllasm = Assembly.LoadFrom(this.serverdll);
				dtype = dllasm.GetType("Minotor.easyGen.PlugIns.Generators.Generator");
				objDll = Activator.CreateInstance(dtype);
				param = new object[] { pageDom, htmlDom };
				retval = dtype.InvokeMember("Generate", BindingFlags.InvokeMethod, null, objDll, param);
				htmlDom = (HtmlDocument)retval;
				this.m_form.Invoke(this.m_form.m_DelegateProgressIncrease, null);

				string path = Path.GetTempPath() + "\\easyGenExport";
				if (!Directory.Exists(path)) {
					Directory.CreateDirectory(path);
				}

				// For example, a page named Home with extension asp is saved as home.asp in the
				// staging root, and UploadFiles places it at the top of the destination.
				string serverfile = path + "\\" + page.ToLower() + "." + this.serverExt;
				// The page is saved in its declared charset, or else in the one it was read in,
				// without a byte order mark, which would come before the server code at the top.
				System.Text.Encoding encoding = htmlDom.Encoding;
				// Only UTF-8 is swapped for an encoder that writes no byte order mark. Every other
				// encoding is used as it is.
				if (encoding.CodePage == System.Text.Encoding.UTF8.CodePage) {
					encoding = new System.Text.UTF8Encoding(false);
				}
				htmlDom.Save(serverfile, encoding);
				this.m_form.Invoke(this.m_form.m_DelegateProgressIncrease, null);

				pageDom = null;
				return true;
			} catch (Exception ex) {

				string message = "There has been an error whilst exporting!";
				this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
				// Unwraps reflection wrappers by their message text, as many levels as are nested,
				// so the plug-in's own exception is shown and logged.
				while (ex.Message == "Exception has been thrown by the target of an invocation.") {
					ex = ex.InnerException;
				}
				message = "ERROR on page '" + page + "': -";
				this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
				string ErrorMessage = ex.Message;
				// Known framework messages are replaced by guidance about page actions. The checks
				// run in order, so a message containing two of these texts shows the guidance for
				// the last one.
				if (ErrorMessage.IndexOf("Object reference not set to an instance of an object.") > -1) {
					ErrorMessage = "One or more of the actions on your page is not correctly configured, please check the actions to ensure they are not using elements that are no longer availabe or that dynamic page elements are not using unavailable actions!";
				}
				if (ErrorMessage.IndexOf("Specified cast is not valid.") > -1) {
					ErrorMessage = "An element on your page is trying to set a dynamic value that is not possible, use the Properties Inspector to ensure that elements that cannot display values do not have a dynamic value set!";
				}
				if (ErrorMessage.IndexOf("Value cannot be null.") > -1) {
					ErrorMessage = "One or more of the actions on your page is trying to use a non-existant value, please check that each action (and dynamic page element) that requests a value from another action (or look-up area) has this value correctly configured!";
				}
				if (ErrorMessage.IndexOf("String reference not set to an instance of a String.") > -1) {
					ErrorMessage = "One or more of the actions on your page is expecting a text value that it is not receiving, check that each action is correctly configured.";
				}
				message = ErrorMessage;
				this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
				// The log gets the unwrapped exception, and the area names the page.
				this.LogError(ex, "Source Generation error [" + page + "]");
				this.errors = true;
				return false;
			}
		}

		/// <summary>
		/// Publishes the staging folder: its root and each first-level subfolder are copied to a
		/// local path when the export has a path element, or uploaded over FTP with the export's
		/// server settings. A ds subfolder gets extra permissions. Staging is then deleted. If it
		/// does not exist, nothing was generated and an error is reported. Every path that returns
		/// gives true.
		/// </summary>
		private bool UploadFiles()
		{
			string message;
			bool setPermissions = false;

			message = "Calculating...";
			this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Black });

			string sourceFolder = Path.GetTempPath() + "\\easyGenExport";
			if (Directory.Exists(sourceFolder)) {
				string[] folders;
				string[] allFolders;
				// allFolders lists the root first, then the subfolders in the order GetDirectories
				// returns them. For staging with img and js it holds root, img and js, and deeper
				// levels are not included.
				if (Directory.GetDirectories(sourceFolder).Length > 0)
				{
					folders = Directory.GetDirectories(sourceFolder);
					allFolders = new string[folders.Length + 1];
					int j = 0;
					allFolders[j++] = sourceFolder;
					foreach(string folder in folders)
					{
						allFolders[j++] = folder;
					}
				}
				else
				{
					allFolders = new string[1];
					allFolders[0] = sourceFolder;          
				}

				// The progress maximum is the file count over those folders, one step for each
				// file copied or uploaded.
				int numfiles = 0;
				foreach (string folder in allFolders) {
					numfiles += Directory.GetFiles(folder).Length;
				}
				this.m_form.Invoke(this.m_form.m_DelegateProgressMaximum, new object[] { numfiles });

				XmlNode pathNode = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='" + this.ExportTo + "']/path");
				if (pathNode != null) {
					message = "Copying files to destination directory...";
					this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Black });

					string destFolder = pathNode.InnerText;
					foreach (string sourcePath in allFolders) {
						string subFolder;
						// Root files go straight into the destination, and each subfolder keeps
						// its name. For example, staging img\a.gif becomes destination\img\a.gif.
						if (sourcePath != sourceFolder) {
							subFolder = "\\" + Path.GetFileName(sourcePath);
						} else {
							subFolder = "";
						}
						if (subFolder == "\\ds") {
							setPermissions = true;
						}
						// A failure in one folder is reported and the rest of that folder's files
						// are skipped, but the next folder is still tried.
						try {
							if (!Directory.Exists(destFolder + subFolder)) {
								message = "Creating export directory '" + (destFolder + subFolder) + "'";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });
								Directory.CreateDirectory(destFolder + subFolder);
							}
							foreach (string file in Directory.GetFiles(sourcePath)) {
								string fileName = "\\" + Path.GetFileName(file);
								message = "Copying file '" + fileName.Replace("\\", "") + "'.";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
								File.Copy(file, destFolder + subFolder + fileName, true);
								this.m_form.Invoke(this.m_form.m_DelegateProgressIncrease, null);
							}
						}
						catch (Exception ex) {
							message = "There has been an error copying files!";
							this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
							message = "ERROR: " + ex.Message;
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
							this.LogError(ex, "Copy files error");
							this.errors = true;
						}
					}
					if (setPermissions) {
						try {
							message = "Setting permissions on data source (ds) directory.";
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });
							// Gives the IUSR_ account for this machine's name read, write, execute
							// and delete on the ds folder and on each file directly in it,
							// inheritable by new items. A failure is reported and logged but does
							// not mark the run as failed.
							string webUser = "IUSR_" + Dns.GetHostName();
							string dsFolder = destFolder + "\\ds";
							Sid webUserSid = new Sid(webUser);
							SecurityDescriptor secDesc = SecurityDescriptor.GetFileSecurity(dsFolder, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
							Dacl dacl = secDesc.Dacl;
							dacl.AddAce(new AceAccessAllowed(webUserSid, AccessType.GENERIC_READ | AccessType.GENERIC_WRITE | AccessType.GENERIC_EXECUTE | AccessType.DELETE, AceFlags.OBJECT_INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE));
							secDesc.SetDacl(dacl);
							secDesc.SetFileSecurity(dsFolder, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
							foreach (string dsFile in Directory.GetFiles(dsFolder)) {
								secDesc = SecurityDescriptor.GetFileSecurity(dsFile, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
								dacl = secDesc.Dacl;
								dacl.AddAce(new AceAccessAllowed(webUserSid, AccessType.GENERIC_READ | AccessType.GENERIC_WRITE | AccessType.GENERIC_EXECUTE | AccessType.DELETE, AceFlags.OBJECT_INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE));
								secDesc.SetDacl(dacl);
								secDesc.SetFileSecurity(dsFile, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
							}
						}
						catch (Exception ex) {
							message = "There has been an error setting permissions, this may be because you are not running a Professional version of Windows, consult your Windows user guide for details on how to set the required permissions!";
							this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
							message = "ERROR: " + ex.Message;
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
							message = "IMPORTANT: Don't forget to ensure the database is writable before running your web application!";
							this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Green });
							this.LogError(ex, "Set Permissions");
						}
					}
				} else {
					message = "Uploading files to server...";
					this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Black });

					XmlNode exportSettings = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid='" + this.ExportTo + "']");
					string server = exportSettings.SelectSingleNode("server").InnerText;
					string username = exportSettings.SelectSingleNode("username").InnerText;
					// The stored password is decrypted here, and only its length is shown, as
					// asterisks.
					string password = Encryption.Decrypt(exportSettings.SelectSingleNode("password").InnerText);
					int port = int.Parse(exportSettings.SelectSingleNode("port").InnerText);
					bool passive;
					// Passive mode is on whenever a passive element exists, whatever its text.
					if (exportSettings.SelectSingleNode("passive") != null) {
						passive = true;
					} else {
						passive = false;
					}
					string distant_path = exportSettings.SelectSingleNode("distant_path").InnerText;

					message = "Preparing to connect to server:-";
					this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Gray });
					message = "Server: " + server;
					this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Gray });
					message = "User: " + username;
					this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Gray });
					message = "Password: " + "".PadRight(password.Length, '*');
					this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Gray });
					message = "Port: " + port.ToString();
					this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Gray });
					message = "Passive Mode: " + passive.ToString();
					this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Gray });

					message = "Connecting...";
					this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });

					DevPower.Net.Ftp ftp = new DevPower.Net.Ftp();
					try {

						ftp.ConnectTimeOutMS = 15000;
						ftp.Connect(server, username, password, port, passive);

						message = "Success!";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });

						message = "Changing directory '" + distant_path + "'.";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });
						ftp.CD = distant_path;
						// The change is checked by comparing lower-cased paths that both end in a
						// slash. The path the server reports must end with the requested path, so
						// a relative request such as site/ matches a current path such as
						// /www/site/ but not one such as /other/.
						string distantPathChange = distant_path.ToLower();
						string distantPathHome = ftp.CD;
						string distantPathCurrent = distantPathHome.ToLower();
						if (!distantPathChange.EndsWith("/")) {
							distantPathChange = distantPathChange + "/";
						}
						if (!distantPathCurrent.EndsWith("/")) {
							distantPathCurrent = distantPathCurrent + "/";
						}
						if (!distantPathCurrent.EndsWith(distantPathChange)) {
							throw new Exception("Cannot change to distant path.  Please check that the directory exists on your server and try again!");
						}
						// Names of folders already in the distant path, so only missing subfolders
						// are created. The match is exact, so a difference in case leads to a
						// MkDir.
						ArrayList distFolders = ftp.List();
						ArrayList distFoldersArray = new ArrayList();
						foreach (DevPower.Net.Ftp.ListItem dirFolder in distFolders) {
							if (dirFolder.ItemType.ToString() == "Folder") {
								distFoldersArray.Add(dirFolder.Name);
							}
						}

						foreach (string folder in allFolders) {
							try {
								string subFolder;
								if (folder != sourceFolder) {
									subFolder = Path.GetFileName(folder);
									if (subFolder == "ds") {
										setPermissions = true;
									}
									if (!distFoldersArray.Contains(subFolder)) {
										message = "Creating directory '" + (subFolder) + "'.";
										this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });
										ftp.MkDir(subFolder);
									}
									message = "Changing directory '" + (subFolder) + "'.";
									this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });
									// Each subfolder is entered and then left with .. after its
									// files, or for the distant path when one fails, so every
									// folder is uploaded relative to the distant path.
									ftp.CD = subFolder;
								}
								foreach (string file in Directory.GetFiles(folder)) {
									string fileName = "\\" + Path.GetFileName(file);
									message = "Uploading file '" + fileName.Replace("\\", "") + "'.";
									this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Black });
									// Uploads into whichever server directory is current: the
									// subfolder entered above, or the distant path for root files.
									ftp.PutFile(file);
									this.m_form.Invoke(this.m_form.m_DelegateProgressIncrease, null);
								}
								if (folder != sourceFolder) {
									ftp.CD = "..";
								}

							} catch (Exception ex) {
								message = "There has been an error uploading files!";
								this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
								message = "ERROR: " + ex.Message;
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
								this.LogError(ex, "Upload files error");
								this.errors = true;
								ftp.CD = distantPathHome;
							}
						}

						// Makes the ds folder writable by all and group-inheriting through a SITE
						// CHMOD command, which the server must support. A failure is reported
						// without marking the run as failed.
						if (setPermissions) {
							try {
								message = "Setting permissions on data source (ds) directory.";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });
								ftp.SendCommand("SITE CHMOD 2777 ds");
								message = "IMPORTANT: Don't forget to ensure the database is has the required permissions before running your web application!";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Green });
							} catch (Exception ex) {
								message = "There has been an error setting permissions!";
								this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
								message = "ERROR: " + ex.Message;
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
								message = "IMPORTANT: Don't forget to ensure the database is writable before running your web application!";
								this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Green });
								this.LogError(ex, "Set Permissions");
							}
						}

						message = "Disconnecting...";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });
						ftp.Disconnect();

						message = "Done!";
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.DarkBlue });
					} catch (Exception ex) {
						message = "There has been an error communicating with the server!";
						this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
						message = "ERROR: " + ex.Message;
						this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
						this.LogError(ex, "Server communication error");
						this.errors = true;
						ftp.Disconnect();
					}
				}

				try {
					// Staging is removed after copying or uploading, even when some files failed,
					// so the next export starts without this run's files.
					Directory.Delete(sourceFolder, true);
				} catch (Exception) {
				}

			} else {
				// Without a staging folder no page was saved, and this counts as an error.
				message = "No files were created!";
				this.m_form.Invoke(this.m_form.m_DelegateCaption, new object[] { message, Color.Red });
				message = "No files were created!";
				this.m_form.Invoke(this.m_form.m_DelegateAddString, new object[] { message, Brushes.Red });
				this.LogError(null, "No files");
				this.errors = true;
			
			}

			return true;
		}

		/// <summary>
		/// Appends an entry to ErrorLog.txt in the application folder: a separator line, the time
		/// and the area, then, when an exception is given, its source, full text, inner exception
		/// and stack trace. Callers pass null for errors that have only a message. Any failure
		/// inside is caught and ignored, so logging does not end the export.
		/// </summary>
		public void LogError(Exception ex, string area) {
			try {
				FileInfo file = new FileInfo(Application.StartupPath + "\\ErrorLog.txt");
				StreamWriter dWriter = file.AppendText();
				dWriter.WriteLine("--------------------------------------------------------");
				dWriter.WriteLine(System.DateTime.Now.ToString() + " - Export[" + area + "]");
				if (ex != null) {
					dWriter.WriteLine(ex.Source);
					dWriter.WriteLine(ex.ToString());
					if (ex.InnerException != null) {
						dWriter.WriteLine(ex.InnerException.ToString());
					}
					dWriter.WriteLine(ex.StackTrace);
				}
				dWriter.Close();
			}
			catch {
			}
		}



	}

}
