/*
 * Tests Import and Export of the MySQL data source plug-in against a live server, reaching its
 * Tools class by reflection as the designer does. Results are read back from both the written .eds
 * files and the server's own column listings. The connection string comes from EASYGEN_MYSQL or
 * from the sample's data source 2. Every table a test creates carries the instance's random
 * prefix, and Dispose drops all tables with that prefix after the test, so no test leaves its
 * tables for the next.
 */
using System;
using System.Reflection;
using System.Xml;
using Minotor;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The MySQL data source plug-in against the server on loopback, loaded as the designer does.
	/// Each test makes and drops its own tables, named with a unique prefix.
	/// </summary>
	public class MySqlTests : IDisposable
	{
		/// <summary>
		/// "eg" plus 8 hex digits of a GUID plus "_" gives an 11-character prefix.
		/// </summary>
		string prefix = "eg" + Guid.NewGuid().ToString("N").Substring(0, 8) + "_";
		string conn;

		public MySqlTests()
		{
			Sample.Load();
			conn = Environment.GetEnvironmentVariable("EASYGEN_MYSQL");
			if (conn == null)
			{
				// Without the variable, the connection is read from the data source file that the
				// project lists as dsid 2.
				conn = Load(Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid='2']").InnerText).SelectSingleNode("/datasource/connection").InnerText;
			}
		}

		public void Dispose()
		{
			MySqlConnection db = new MySqlConnection(conn);
			db.Open();
			// xUnit calls Dispose after each test, and the LIKE pattern finds that test's tables.
			MySqlDataReader dr = new MySqlCommand("SHOW TABLES LIKE '" + prefix + "%'", db).ExecuteReader();
			string drop = "";
			while (dr.Read())
			{
				// Names are backquoted and joined with commas, as in `a`, `b`, so a single DROP
				// TABLE removes them all.
				drop += (drop == "" ? "" : ", ") + "`" + dr[0] + "`";
			}
			dr.Close();
			// With no tables found, no DROP is sent, since an empty table list would be invalid
			// SQL.
			if (drop != "")
			{
				new MySqlCommand("DROP TABLE " + drop, db).ExecuteNonQuery();
			}
			db.Close();
		}

		object Tools(string method, params object[] args)
		{
			XmlNode node = Preq.PlugInsDom.GetElementById("mysql");
			// Each call loads the assembly named by the mysql entry's dll attribute and makes a
			// new Tools instance; the method's return value, "Success" or an error text, is passed
			// back.
			Type type = Assembly.LoadFrom(node.Attributes["dll"].Value).GetType("Minotor.easyGen.PlugIns.DataSources.Tools");
			return type.InvokeMember(method, BindingFlags.InvokeMethod, null, Activator.CreateInstance(type), args);
		}

		void Sql(string sql)
		{
			MySqlConnection db = new MySqlConnection(conn);
			db.Open();
			new MySqlCommand(sql, db).ExecuteNonQuery();
			db.Close();
		}

		// SHOW COLUMNS as "Field Type Null Key Extra" lines.
		string Columns(string table)
		{
			MySqlConnection db = new MySqlConnection(conn);
			db.Open();
			MySqlDataReader dr = new MySqlCommand("SHOW COLUMNS FROM `" + table + "`", db).ExecuteReader();
			string text = "";
			while (dr.Read())
			{
				// An empty Key or Extra leaves trailing spaces, as in "born datetime YES  ".
				text += dr["Field"] + " " + dr["Type"] + " " + dr["Null"] + " " + dr["Key"] + " " + dr["Extra"] + "\n";
			}
			db.Close();
			return text;
		}

		static XmlDocument Load(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return doc;
		}

		static string Field(XmlDocument doc, string table, string field)
		{
			// Picks the field element whose text is the column name within the named table; if
			// there is none, f is null.
			XmlElement f = (XmlElement)doc.SelectSingleNode("/datasource/tables/table[name='" + table + "']/fields/field[.='" + field + "']");
			// GetAttribute gives an empty string for an absent attribute, which is why a column
			// Export left untouched reads "live=" with nothing after it.
			return f.GetAttribute("type") + " " + f.GetAttribute("size") + " auto=" + f.GetAttribute("auto_increment") + " unique=" + f.GetAttribute("unique") + " null=" + f.GetAttribute("allow_null") + " key=" + f.GetAttribute("key") + " live=" + f.GetAttribute("live");
		}

		[Fact]
		public void ImportCreatesDataSourceFileWithTypes()
		{
			Sql("CREATE TABLE " + prefix + "people (id INT AUTO_INCREMENT PRIMARY KEY, email VARCHAR(80) NOT NULL UNIQUE, nick VARCHAR(20) NULL, born DATE NULL)");
			Sql("CREATE TABLE " + prefix + "sales (id BIGINT AUTO_INCREMENT PRIMARY KEY, price DECIMAL(8,2) NOT NULL, note TEXT, at DATETIME)");

			// Import takes the .eds path, the connection string and the data source name.
			Assert.Equal("Success", Tools("Import", "site/ds/imported.eds", conn, "imported"));

			XmlDocument doc = Load("site/ds/imported.eds");
			Assert.Equal("imported", doc.SelectSingleNode("/datasource/name").InnerText);
			Assert.Equal("mysql", doc.SelectSingleNode("/datasource/connection/@plugin").Value);
			// INT maps to SINGLE 11, VARCHAR(n) to TEXT n, DATE and DATETIME to DATE 0,
			// DECIMAL(8,2) to DOUBLE "8,2" and TEXT to MEMO 0; every imported field is marked
			// live.
			Assert.Equal("SINGLE 11 auto=True unique=False null=False key=True live=true", Field(doc, prefix + "people", "id"));
			Assert.Equal("TEXT 80 auto=False unique=True null=False key=False live=true", Field(doc, prefix + "people", "email"));
			Assert.Equal("TEXT 20 auto=False unique=False null=True key=False live=true", Field(doc, prefix + "people", "nick"));
			Assert.Equal("DATE 0 auto=False unique=False null=True key=False live=true", Field(doc, prefix + "people", "born"));
			Assert.Equal("DOUBLE 8,2 auto=False unique=False null=False key=False live=true", Field(doc, prefix + "sales", "price"));
			Assert.Equal("MEMO 0 auto=False unique=False null=True key=False live=true", Field(doc, prefix + "sales", "note"));
			Assert.Equal("DATE 0 auto=False unique=False null=True key=False live=true", Field(doc, prefix + "sales", "at"));

			// A second import keeps the file, updates a changed column and adds a new one.
			Sql("ALTER TABLE " + prefix + "people MODIFY nick VARCHAR(30) NOT NULL, ADD score INT NULL");
			// The name "ignored" leaves the stored name as imported, and the people table is
			// updated rather than added twice.
			Assert.Equal("Success", Tools("Import", "site/ds/imported.eds", conn, "ignored"));
			doc = Load("site/ds/imported.eds");
			Assert.Equal("imported", doc.SelectSingleNode("/datasource/name").InnerText);
			Assert.Equal(1, doc.SelectNodes("/datasource/tables/table[name='" + prefix + "people']").Count);
			// nick shows its new size 30 without nulls, and score is added with nulls allowed.
			Assert.Equal("TEXT 30 auto=False unique=False null=False key=False live=true", Field(doc, prefix + "people", "nick"));
			Assert.Equal("SINGLE 11 auto=False unique=False null=True key=False live=true", Field(doc, prefix + "people", "score"));
		}

		[Fact]
		public void ExportAddsTableAndColumn()
		{
			// The sample's design, its tables renamed: customers exists on the server with two of
			// its columns, orders does not.
			Sql("CREATE TABLE " + prefix + "customers (id INT AUTO_INCREMENT PRIMARY KEY, email VARCHAR(80) NOT NULL UNIQUE)");
			string file = Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid='1']").InnerText;
			XmlDocument doc = Load(file);
			// Prefixing every table name points the design at this test's tables, and saving
			// writes it back to the sample's file.
			foreach (XmlNode name in doc.SelectNodes("/datasource/tables/table/name"))
			{
				name.InnerText = prefix + name.InnerText;
			}
			doc.Save(file);

			Assert.Equal("Success", Tools("Export", file, conn));

			// customers gains name and born after its two existing columns, while orders is
			// created whole.
			Assert.Equal("id int(11) NO PRI auto_increment\nemail varchar(80) NO UNI \nname varchar(50) YES  \nborn datetime YES  \n", Columns(prefix + "customers"));
			Assert.Equal("id int(11) NO PRI auto_increment\ncustomer int(11) NO  \ntotal decimal(10,2) NO  \nnote longtext YES  \n", Columns(prefix + "orders"));
			doc = Load(file);
			// email already existed, so Export left its live attribute absent; the new name column
			// is marked live.
			Assert.Equal("TEXT 80 auto=False unique=True null=False key=False live=", Field(doc, prefix + "customers", "email"));
			Assert.Equal("TEXT 50 auto=False unique=False null=True key=False live=true", Field(doc, prefix + "customers", "name"));
			// Six live fields: name and born added to customers plus the four columns of the new
			// orders table.
			Assert.Equal(6, doc.SelectNodes("//field[@live='true']").Count);
		}

		[Fact]
		public void ExportReturnsServerMessageForRefusedColumn()
		{
			Sql("CREATE TABLE " + prefix + "items (id INT AUTO_INCREMENT PRIMARY KEY)");
			// A second auto-increment column, which the server refuses.
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<datasource><name>items</name><connection plugin='mysql'/><tables><table><name>" + prefix + "items</name><fields>"
				+ "<field type='SINGLE' size='11' auto_increment='True' unique='False' allow_null='False' key='False'>second</field></fields></table></tables></datasource>");
			doc.Save("site/ds/items.eds");

			// Export takes the .eds path and the connection string.
			string result = (string)Tools("Export", "site/ds/items.eds", conn);

			// The result is the server's error text followed by the table and field in brackets.
			Assert.StartsWith("Incorrect table definition; there can be only one auto column", result);
			Assert.EndsWith(" [" + prefix + "items.second]", result);
			// The refused column is not on the server afterwards.
			Assert.DoesNotContain("second", Columns(prefix + "items"));
		}
	}
}
