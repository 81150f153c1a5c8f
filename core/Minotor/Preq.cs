using System;
using System.Collections;
using System.Xml;

namespace Minotor
{
	/// <summary>
	/// The designer's project state, shared by the dialogs and every plug-in: the project being
	/// designed and the plug-ins document. The designer loads both before any part is used.
	/// </summary>
	public class Preq
	{
		public static XmlDocument ProjectDom = new XmlDocument();
		public static XmlDocument PlugInsDom = new XmlDocument();
		public static bool Testing = false;

		/// <summary>
		/// Page name to page id, read from each page file listed in the project.
		/// </summary>
		public static Hashtable PageNames
		{
			get
			{
				Hashtable names = new Hashtable();
				foreach (XmlNode node in ProjectDom.SelectNodes("/project/pages/page"))
				{
					XmlDocument pageDom = new XmlDocument();
					try
					{
						pageDom.Load(node.InnerText);
						names[pageDom.SelectSingleNode("/page/name").InnerText] = node.Attributes["id"].Value;
					}
					catch {}
				}
				return names;
			}
		}

		public static string GetPageName(int pageId)
		{
			XmlNode node = ProjectDom.SelectSingleNode("/project/pages/page[@id='" + pageId.ToString() + "']");
			XmlDocument pageDom = new XmlDocument();
			pageDom.Load(node.InnerText);
			return pageDom.SelectSingleNode("/page/name").InnerText;
		}

		/// <summary>
		/// Saves the project document to the file it was loaded from.
		/// </summary>
		public static void Save_ProjectDom()
		{
			ProjectDom.Save(new Uri(ProjectDom.BaseURI).LocalPath);
		}
	}
}
