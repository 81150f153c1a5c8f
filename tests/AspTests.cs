/*
 * Drives the repeat-table ASP JScript generator from the sample's ASP project and checks the
 * markup and script it writes into the orders page. The constructor finds the generator through
 * the project and plug-in documents and creates one instance by reflection. Export runs Generate
 * over the whole page, while some tests call GenSource directly with one table's text and its
 * repeat_region action node. Some tests edit the loaded page or plug-in document first, so each
 * edit must come before the Export or GenSource call it is meant to affect.
 */
using System;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using HtmlAgilityPack;
using Minotor;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The repeat-table action's ASP JScript generator (003), reached as the designer reaches it:
	/// the sample's ASP project, its page site/pages/orders.egp, and the server generator named by
	/// /project/script/server in plugins.xml, which loads the action generators beside their dlls.
	/// </summary>
	public class AspTests
	{
		/// <summary>
		/// The page document that every Export and GenSource call reads; tests change its nodes in
		/// place before generating.
		/// </summary>
		XmlDocument page = new XmlDocument();
		Type type;
		object generator;

		public AspTests()
		{
			Sample.Load();
			Preq.ProjectDom.Load("site/asp.egproj");
			page.Load("site/pages/orders.egp");
			// The project names the server generator by id, and that id is looked up in the
			// plug-in document, whose dll attribute gives the assembly holding the Generator type.
			string server = Preq.ProjectDom.SelectSingleNode("/project/script/server").InnerText;
			type = Assembly.LoadFrom(Preq.PlugInsDom.GetElementById(server).Attributes["dll"].Value).GetType("Minotor.easyGen.PlugIns.Generators.Generator");
			// One instance serves every call in a test, and xUnit builds a new AspTests for each
			// test.
			generator = Activator.CreateInstance(type);
		}

		string Export()
		{
			HtmlDocument html = new HtmlDocument();
			// HtmlDocument.Load with a string and a bool reads a file, so /page/source holds the
			// path of the page's HTML, not the markup itself.
			html.Load(page.SelectSingleNode("/page/source").InnerText, true);
			// Generate receives the page document and the parsed HTML and returns an HtmlDocument,
			// which is turned back into text for the string assertions.
			html = (HtmlDocument)type.InvokeMember("Generate", BindingFlags.InvokeMethod, null, generator, new object[] { page, html });
			return html.DocumentNode.OuterHtml;
		}

		static int Count(string text, string part)
		{
			// Escaping makes the part match literally; for "<%=a%><%=b%>" the count of "<%" is 2.
			return Regex.Matches(text, Regex.Escape(part)).Count;
		}

		[Fact]
		public void TableRowsRepeatWithTotalsCalculationsAndColours()
		{
			string asp = Export();
			// The assertions below check order by comparing positions: head and total set-up
			// before the loop, the first data row inside it, the footer after MoveNext.
			int loop = asp.IndexOf("while (!eg_Orders.EOF)");
			int next = asp.IndexOf("eg_Orders.MoveNext();");

			Assert.True(asp.IndexOf("<thead>") < loop && asp.IndexOf("var eg_totaltotal = 0;") < loop);
			Assert.True(loop < asp.IndexOf("<tr style=\"background-color: <%=eg_rowBack%>; color: <%=eg_rowText%>\"><td id=\"customer\">"));
			Assert.True(asp.IndexOf("<td id=\"half\">") < next && next < asp.IndexOf("<tfoot>") && asp.IndexOf("</tfoot></table>") > 0);
			// Gross is computed from the total column and Half from Gross, so a calculation may
			// read an earlier calculated column; totals go through Number() so they add as
			// numbers.
			Assert.Contains("var eg_calculategross = eg_Orders(\"total\") * 1.2;", asp);
			Assert.Contains("var eg_calculatehalf = eg_calculategross / 2;", asp);
			Assert.Contains("eg_totaltotal += Number(eg_Orders(\"total\"));", asp);
			Assert.Contains("eg_totalgross += Number(eg_calculategross);", asp);
			Assert.Contains("eg_rowBack = eg_rowEven ? \"#FFFFFF\" : \"#EEEEEE\";", asp);
			Assert.Contains("eg_rowText = eg_rowEven ? \"#000000\" : \"#000066\";", asp);
			// Each ASP opening tag needs its closing tag; unequal counts mean a script block was
			// left open or closed twice.
			Assert.Equal(Count(asp, "<%"), Count(asp, "%>"));

			// With equal even and odd colours the rows keep their own tag.
			page.SelectSingleNode("//odd/back").InnerText = "#FFFFFF";
			page.SelectSingleNode("//odd/text").InnerText = "#000000";
			// With no alternation, no eg_row variable is declared or written.
			asp = Export();
			Assert.Contains("<tr class=\"row\">", asp);
			Assert.DoesNotContain("eg_row", asp);
			Assert.Equal(Count(asp, "<%"), Count(asp, "%>"));
		}

		[Theory]
		[InlineData("<thead><tr><th>Total</th></tr>\n<tbody><tr class=\"row\"><td>total</td></tr></tbody>")]
		[InlineData("<tbody><tr class=\"row\"><td>total</td></tr></tbody>\n<tfoot><tr><td>0</td></tr>")]
		public void AnUnclosedHeadOrFootStillGivesTheLoop(string rows)
		{
			// The repeat_region node under the orders element is the action that GenSource applies
			// to the given table text.
			XmlNode action = page.SelectSingleNode("/page/elements/element[id = 'orders']/repeat_region");
			string html = type.InvokeMember("GenSource", BindingFlags.InvokeMethod, null, generator, new object[] { page, action, new StringBuilder("<table id=\"orders\">\n" + rows + "\n</table>") }).ToString();

			// The loop must still come before the data cell even though one section is left
			// unclosed.
			Assert.True(html.IndexOf("while (!eg_Orders.EOF)") < html.IndexOf("<td>total</td>"));
		}

		[Fact]
		public void ACalculationReadsACalculatedColumnWhoseNameHasASpace()
		{
			// "Net Gross" becomes eg_calculatenetgross, lowercased with the space removed, and the
			// division sign in Half's formula becomes /.
			page.SelectSingleNode("//calculate[name = 'Gross']/name").InnerText = "Net Gross";
			page.SelectSingleNode("//calculate[name = 'Half']/calculation").InnerText = "[Net Gross] \u00f7 2";
			Assert.Contains("var eg_calculatehalf = eg_calculatenetgross / 2;", Export());
		}

		[Fact]
		public void ACalculationKeepsItsDecimalNumberInACommaCulture()
		{
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// fr-FR writes decimals with a comma, so 1.2 formatted with the current culture would
			// come out as 1,2 in the JScript.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
			try
			{
				Assert.Contains("var eg_calculategross = eg_Orders(\"total\") * 1.2;", Export());
			}
			finally
			{
				// Restoring the culture in finally keeps later tests on this thread out of fr-FR
				// even when the assertion fails.
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void WithoutTheLoadRecordsGeneratorTheTableStaysStatic()
		{
			// Points the load_records plug-in at bin/missing.dll; GenSource must then leave the
			// table's content alone.
			Preq.PlugInsDom.GetElementById("load_records").Attributes["dll"].Value = "bin/missing.dll";
			XmlNode action = page.SelectSingleNode("/page/elements/element[id = 'orders']/repeat_region");
			string table = "<table id=\"orders\">\n<thead><tr><th>Total</th></tr></thead>\n<tr class=\"row\"><td>total</td></tr>\n<tfoot><tr><td>0</td></tr></tfoot>\n</table>";

			string html = type.InvokeMember("GenSource", BindingFlags.InvokeMethod, null, generator, new object[] { page, action, new StringBuilder(table) }).ToString();

			// The expected text is the input with the newlines between tags gone and nothing
			// added.
			Assert.Equal("<table id=\"orders\"><thead><tr><th>Total</th></tr></thead><tr class=\"row\"><td>total</td></tr><tfoot><tr><td>0</td></tr></tfoot></table>", html);
		}
	}
}
