// Stand-in for the designer's load-records plug-in's ASP JScript generator
// (load_records_ASPJScript.dll): opens the records of one table of a data source as the recordset
// eg_NAME, gives a field of it, closes it, and gives the loop over it that the repeat-table
// generator wraps the table's rows in.
using System;
using System.Text;
using System.Xml;

namespace Minotor.easyGen.PlugIns.Actions
{
	public class Generator
	{
		/// <summary>
		/// An output child "NAME.field" gives the field as NAME("field"), read as eg_NAME("field")
		/// (as the repeat-table generator reads "table.field"). Any other node opens the table of
		/// its table child, from the live data source that the export in use maps its datasource
		/// child to.
		/// </summary>
		public StringBuilder Generate(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			if (inXmlNode.SelectSingleNode("output") != null)
			{
				string output = inXmlNode.SelectSingleNode("output").InnerText;
				return source.Append(output.Substring(0, output.IndexOf(".")) + "(\"" + output.Substring(output.IndexOf(".") + 1) + "\")");
			}
			string name = inXmlNode.SelectSingleNode("name").InnerText;
			string dsid = inXmlNode.SelectSingleNode("datasource").InnerText;
			XmlNode map = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid = /project/exports/using]/data_maps/map[local = '" + dsid + "']/live");
			if (map != null)
			{
				dsid = map.InnerText;
			}
			XmlDocument ds = new XmlDocument();
			ds.Load(Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid = '" + dsid + "']").InnerText);
			string connection = "Driver={MySQL ODBC 8.0 Unicode Driver};" + ds.SelectSingleNode("/datasource/connection").InnerText;

			source.Append("var eg_" + name + "Conn = Server.CreateObject(\"ADODB.Connection\");\r\n");
			source.Append("eg_" + name + "Conn.Open(\"" + connection.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\");\r\n");
			source.Append("var eg_" + name + " = eg_" + name + "Conn.Execute(\"SELECT * FROM " + inXmlNode.SelectSingleNode("table").InnerText + "\");\r\n");
			return source;
		}

		public StringBuilder TidyUp(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			string name = inXmlNode.SelectSingleNode("name").InnerText;
			return source.Append("eg_" + name + ".Close();\r\neg_" + name + "Conn.Close();\r\n");
		}

		/// <summary>
		/// The loop over the recordset {POINTER}: {PRESOURCE} comes before it, {SOURCE} is repeated
		/// for every record, {POSTSOURCE} follows it. Each placeholder but the last follows "%>\r\n".
		/// </summary>
		public StringBuilder Loop(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			return new StringBuilder("<%\r\n%>\r\n{PRESOURCE}<%\r\nwhile (!eg_{POINTER}.EOF)\r\n{\r\n%>\r\n{SOURCE}<%\r\n\teg_{POINTER}.MoveNext();\r\n}\r\n%>\r\n{POSTSOURCE}");
		}
	}
}
