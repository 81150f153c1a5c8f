using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Minotor;
using Minotor.easyGen.Export;

namespace Example
{
	/// <summary>
	/// Does the designer's part and no more: loads site/project.egproj and site/plugins.xml into
	/// Preq (paths are relative to the folder it runs in) and, by its command line, opens a dialog
	/// or calls a plug-in's entry point.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: example.exe [--project FILE] export [--page ID] [--offline] [--evaluate] | locations | preview [PAGEID] | wizard PAGEID | edit PAGEID");
				return 1;
			}
			// --project FILE loads another project, such as site/asp.egproj (an ASP JScript export).
			Preq.ProjectDom.Load(args[0] == "--project" ? args[1] : "site/project.egproj");
			if (args[0] == "--project") args = (string[])new ArrayList(args).GetRange(2, args.Length - 2).ToArray(typeof(string));
			Preq.PlugInsDom.Load("site/plugins.xml");

			switch (args[0])
			{
				case "export":
					Export export = new Export();
					for (int i = 1; i < args.Length; i++)
					{
						if (args[i] == "--page") export.CurrentPage = int.Parse(args[++i]);
						if (args[i] == "--offline") export.IsConnected = false;
						if (args[i] == "--evaluate") export.DemoMode();
					}
					Application.Run(export);
					break;
				case "locations":
					Locations locations = new Locations();
					locations.ShowDialog();
					// The designer saves the project with the locations the dialog changed.
					Preq.Save_ProjectDom();
					locations.Dispose();
					break;
				case "preview":
					Preview preview = new Preview(args.Length > 1 ? int.Parse(args[1]) : 0);
					Console.WriteLine("Preview: " + preview.URL + (preview.Complete ? "" : " (export not complete)"));
					break;
				case "wizard":
				case "edit":
					return Wizard(args[0] == "edit", int.Parse(args[1]));
			}
			return 0;
		}

		/// <summary>
		/// Adds or edits the page's validate_input action through the plug-in named in plugins.xml,
		/// stores it in the page file's /page/load and prints what the designer shows of it.
		/// </summary>
		static int Wizard(bool edit, int pageId)
		{
			string pageFile = Preq.ProjectDom.SelectSingleNode("/project/pages/page[@id='" + pageId + "']").InnerText;
			XmlDocument page = new XmlDocument();
			page.Load(pageFile);
			XmlNode load = page.SelectSingleNode("/page/load");
			XmlNode existing = load.SelectSingleNode("validate_input");

			Assembly dll = Assembly.LoadFrom(Preq.PlugInsDom.GetElementById("validate_input").Attributes["dll"].Value);
			Type type = dll.GetType("Minotor.easyGen.PlugIns.Actions.Action");
			object action = Activator.CreateInstance(type);
			DialogResult result;
			if (edit && existing != null)
			{
				result = (DialogResult)type.InvokeMember("ShowDialogEdit", BindingFlags.InvokeMethod, null, action, new object[] { page, existing, pageId });
			}
			else
			{
				result = (DialogResult)type.InvokeMember("ShowDialog", BindingFlags.InvokeMethod, null, action, new object[] { page, load.LastChild, pageId });
			}
			if (result != DialogResult.OK)
			{
				Console.WriteLine("Cancelled");
				return 1;
			}
			XmlNode element = (XmlNode)type.InvokeMember("GetElement", BindingFlags.InvokeMethod, null, action, new object[] { page });
			if (existing != null && edit)
			{
				load.ReplaceChild(element, existing);
			}
			else
			{
				load.AppendChild(element);
			}
			page.Save(pageFile);

			Hashtable images = new Hashtable();
			images["validate_input"] = 0;
			TreeNode tree = (TreeNode)type.InvokeMember("GetAction", BindingFlags.InvokeMethod, null, null, new object[] { page, element, images });
			PrintTree(tree, "");
			Console.WriteLine("Action: " + type.InvokeMember("GetActionDescription", BindingFlags.InvokeMethod, null, null, new object[] { page, element }));
			object[] outputs = (object[])type.InvokeMember("GetActionOutputs", BindingFlags.InvokeMethod, null, null, new object[] { page, element.CreateNavigator() });
			foreach (object output in (object[])outputs[2])
			{
				XmlNode internalElement = (XmlNode)type.InvokeMember("GetInternalElement", BindingFlags.InvokeMethod, null, null, new object[] { page, "", output.ToString() });
				Console.WriteLine("Output: " + type.InvokeMember("GetDescription", BindingFlags.InvokeMethod, null, null, new object[] { page, internalElement }));
			}
			return 0;
		}

		static void PrintTree(TreeNode node, string indent)
		{
			Console.WriteLine(indent + node.Text);
			foreach (TreeNode child in node.Nodes)
			{
				PrintTree(child, indent + "  ");
			}
		}
	}
}
