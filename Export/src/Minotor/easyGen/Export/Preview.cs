using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace Minotor.easyGen.Export
{
	/// <summary>
	/// Exports the pages needed to preview the project and builds the preview address.
	/// </summary>
	public class Preview
	{
		public bool Complete = false;
		public bool Internal = false;
		public string URL = "";

        public Preview(int current)
        {
            // get the list of pages to be exported based on the settings

            ArrayList pages = Export.SelectPages("modified", Preq.ProjectDom.SelectSingleNode(@"/project/preview/location").InnerText, current);
            // A current value of 0 means there is no current page. If no pages were modified and a
            // current page is given, that page alone is exported.
            if ((pages.Count < 1) && (current != 0))
            {
                pages = Export.SelectPages("current", Preq.ProjectDom.SelectSingleNode(@"/project/preview/location").InnerText, current);
            }

            // Option attributes count as set only when they equal "true", ignoring case.
            Internal = (Preq.ProjectDom.SelectSingleNode(@"/project/preview/options").Attributes["internal"].Value.ToLower() == "true");
            URL = Preq.ProjectDom.SelectSingleNode(@"/project/preview/prefix").InnerText;
            // The prefix always ends with "/", so prefix "site", page "home" and extension "php"
            // give "site/home.php".
            if (!URL.EndsWith("/")) URL += "/";

            string server = Preq.ProjectDom.SelectSingleNode(@"/project/script/server").InnerText;
            // The generator is looked up by element id first, then by its name attribute.
            XmlNode gen = Preq.PlugInsDom.GetElementById(server);
            if (gen == null)
            {
                gen = Preq.PlugInsDom.SelectSingleNode(@"/plugins/generators/generator[@name='" + server + "']");
            }

            string extension = gen.Attributes["extension"].Value;

            // The current page is previewed only when the "current" option is on and a current
            // page exists. Otherwise the configured start page is used.
            if ((Preq.ProjectDom.SelectSingleNode(@"/project/preview/options").Attributes["current"].Value.ToLower() == "true") && (current != 0))
            {
                URL += Preq.GetPageName(current);
                URL = URL + "." + extension;
            }
            else
            {
                URL += Preq.GetPageName(int.Parse(Preq.ProjectDom.SelectSingleNode(@"/project/preview/start").InnerText));
                URL = URL + "." + extension;
            }

            // The URL is built even when there is nothing to export. In that case the preview
            // counts as complete straight away.
            if (pages.Count > 0)
            {
                // we have pages to auto-export
                Progress export = new Progress();
                export.SelectedPages = pages;
                export.ExportTo = Preq.ProjectDom.SelectSingleNode(@"/project/preview/location").InnerText;
                if (Preq.ProjectDom.SelectSingleNode(@"/project/preview/options").Attributes["linked"].Value.ToLower() == "true")
                {
                    export.ExportLinked = Export.CheckExternalFiles(Preq.ProjectDom.SelectSingleNode(@"/project/preview/location").InnerText);
                }
                else
                {
                    export.ExportLinked = false;
                }
                if (Preq.ProjectDom.SelectSingleNode(@"/project/preview/options").Attributes["update"].Value.ToLower() == "true")
                {
                    string DataSourcesLocation = "";
                    bool Update = Export.CheckDatabases(Preq.ProjectDom.SelectSingleNode(@"/project/preview/location").InnerText, out DataSourcesLocation);
                    export.ExportDatabase = Update;

                    // set this here so it updates the exid value in the export prefs record - if it's an
                    // inbuilt source then we need to export the xml files too as they are copied back to
                    // the same location that was used for the preview
                    if ((Update == true) && (DataSourcesLocation.IndexOf(":\\") > -1))
                    {
                        export.ExportLinked = true;
                    }
                }
                else
                {
                    export.ExportDatabase = false;
                }
                export.UpdateHyperlinks = true;
                export.AutoClose = true;
                if (export.ShowDialog() == DialogResult.OK)
                {
                    // update the project export prefs with last exported timestamp
                    XmlNode expNode = Preq.ProjectDom.SelectSingleNode(@"/project/exports/export[@exid='" + Preq.ProjectDom.SelectSingleNode(@"/project/preview/location").InnerText + "']/date");
                    // The export entry whose exid matches the preview location gets a date child
                    // element if it has none.
                    if (expNode == null)
                    {
                        expNode = Preq.ProjectDom.CreateElement("date");
                        Preq.ProjectDom.SelectSingleNode(@"/project/exports/export[@exid='" + Preq.ProjectDom.SelectSingleNode(@"/project/preview/location").InnerText + "']").AppendChild(expNode);
                    }

                    // The "u" format gives a universal sortable timestamp such as "2000-01-31 14:05:00Z".
                    expNode.InnerText = DateTime.UtcNow.ToString(@"u");
                    Preq.Save_ProjectDom();

                    Complete = true;
                }
                else
                {
                    // A cancelled or failed export leaves the stored date unchanged.
                    Complete = false;
                }
                export.Dispose();
            }
            else
            {
                Complete = true;
            }
        }
	}
}
