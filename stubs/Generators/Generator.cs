// Stand-in for the designer's generator plug-ins (php.dll, asp_jscript.dll, javascript.dll): one
// source built three times, each with its own "Minotor.easyGen.PlugIns.code" templates.
using System;
using System.Xml;
using System.Text;
using System.Reflection;
using System.Resources;
using HtmlAgilityPack;

namespace Minotor.easyGen.PlugIns.Generators
{
	/// <summary>
	/// The Generate, TidyUp and Loop members of an action's code generator.
	/// </summary>
	public delegate StringBuilder ActionGenerator(XmlDocument page, XmlNode action, StringBuilder source);

	public class Generator
	{
		ResourceManager rm = new ResourceManager("Minotor.easyGen.PlugIns.code", Assembly.GetExecutingAssembly());

		/// <summary>
		/// Puts the code of the page's actions (under /page/load) at the top of the document and
		/// their tidy code at its end, then the code of each page element bound to an action or an
		/// action's output (/page/elements/element: id and the action node) in that element.
		/// A generator without an action suffix (the client one) returns the document as it is.
		/// </summary>
		public HtmlDocument Generate(XmlDocument page, HtmlDocument html)
		{
			if (rm.GetString("suffix") == "") {
				return html;
			}
			XmlNodeList actions = page.SelectNodes("/page/load/*");
			StringBuilder code = new StringBuilder();
			StringBuilder tidy = new StringBuilder();
			foreach (XmlNode action in actions) {
				code = GenSource(page, action, code);
			}
			for (int i = actions.Count - 1; i >= 0; i--) {
				tidy = GenTidySource(page, actions[i], tidy);
			}
			if (code.Length > 0) {
				html.DocumentNode.PrependChild(html.CreateTextNode(rm.GetString("open") + code.ToString() + rm.GetString("close")));
			}
			if (tidy.Length > 0) {
				html.DocumentNode.AppendChild(html.CreateTextNode(rm.GetString("open") + tidy.ToString() + rm.GetString("close")));
			}

			foreach (XmlNode element in page.SelectNodes("/page/elements/element")) {
				XmlNode node = element.SelectSingleNode("*[name() != 'id']");
				HtmlNode target = html.GetElementbyId(element.SelectSingleNode("id").InnerText);
				if (node == null || target == null) {
					continue;
				}
				// An output reference (one child holding text) fills the element; an action bound
				// to the element is given its HTML and replaces it.
				if (node.SelectNodes("*").Count == 1 && node.SelectSingleNode("*/*") == null) {
					string output = GenSource(page, node, new StringBuilder()).ToString();
					target.RemoveAllChildren();
					target.AppendChild(html.CreateTextNode(rm.GetString("output").Replace("{OUTPUT}", output)));
				} else {
					string replaced = GenSource(page, node, new StringBuilder(target.OuterHtml)).ToString();
					target.ParentNode.ReplaceChild(html.CreateTextNode(replaced), target);
				}
			}
			return html;
		}

		/// <summary>
		/// An action node goes to its action's code generator; a value node (get_value) becomes
		/// an expression from the "node_type" template, each child's text filling {CHILD}.
		/// </summary>
		public StringBuilder GenSource(XmlDocument page, XmlNode node, StringBuilder source)
		{
			ActionGenerator generator = ActionMethod(node, "Generate");
			if (generator != null) {
				return generator(page, node, source);
			}
			string key = node.Name;
			if (node.SelectSingleNode("type") != null) {
				key += "_" + node.SelectSingleNode("type").InnerText.ToUpper();
			}
			string expression = rm.GetString(key);
			if (expression == null) {
				throw new Exception("This generator has no code for " + key + ".");
			}
			string quote = rm.GetString("quote");
			foreach (XmlNode child in node.SelectNodes("*")) {
				expression = expression.Replace("{" + child.Name.ToUpper() + "}", child.InnerText.Replace("\\", "\\\\").Replace(quote, "\\" + quote));
			}
			return source.Append(expression);
		}

		public StringBuilder GenTidySource(XmlDocument page, XmlNode node, StringBuilder source)
		{
			ActionGenerator generator = ActionMethod(node, "TidyUp");
			if (generator == null) {
				return source;
			}
			return generator(page, node, source);
		}

		/// <summary>
		/// The member of the action's code generator (its dll from plugins.xml with this
		/// generator's suffix), bound for a direct call so that it sees this assembly as its caller;
		/// null when the node is no action.
		/// </summary>
		private ActionGenerator ActionMethod(XmlNode node, string member)
		{
			XmlNode plugIn = Preq.PlugInsDom.SelectSingleNode("/plugins/actions/action[@id='" + node.Name + "']");
			if (plugIn == null) {
				return null;
			}
			Assembly dll = Assembly.LoadFrom(plugIn.Attributes["dll"].Value.Replace(".dll", rm.GetString("suffix") + ".dll"));
			object generator = Activator.CreateInstance(dll.GetType("Minotor.easyGen.PlugIns.Actions.Generator"));
			return (ActionGenerator)Delegate.CreateDelegate(typeof(ActionGenerator), generator, member);
		}
	}
}
