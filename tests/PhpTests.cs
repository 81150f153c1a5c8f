/*
 * Tests the PHP that the sample's server generator writes for form validation by generating pages,
 * linting them and running them through php-cli with posted data. The constructor copies the
 * sample site into a fresh current folder and writes run.php, which fills $_POST from the EG_POST
 * environment variable and then includes the page. Export loads the generator plug-in by
 * reflection and saves and lints the page, while Php runs php and fails the test on a nonzero exit
 * code. Customers and DropCustomers add and later remove a customers row in the live MySQL data
 * source for the unique checks. Run builds a one-field page so that each check can be tried alone.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using HtmlAgilityPack;
using Minotor;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The PHP code of Validate Form Input (005), reached as the designer reaches it: the server
	/// generator named by /project/script/server runs the page's actions through their _php
	/// generators; the page it gives is checked with php -l and run with php-cli.
	/// </summary>
	public class PhpTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own copy of the sample
		/// and its own run.php.
		/// </summary>
		public PhpTests()
		{
			Sample.Load();
			// Under php-cli there is no request, so $_POST starts empty; this wrapper parses
			// EG_POST as a query string into $_POST and includes the page named by its first
			// argument.
			File.WriteAllText("run.php", "<?php parse_str(getenv('EG_POST'), $_POST); include $argv[1];");
		}

		/// <summary>
		/// Runs php with the given arguments and EG_POST set to post, and returns its standard
		/// output.
		/// </summary>
		static string Php(string args, string post)
		{
			ProcessStartInfo info = new ProcessStartInfo("php", args);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.EnvironmentVariables["EG_POST"] = post;
			Process php = Process.Start(info);
			// The output is read to the end before waiting, because waiting first can block once
			// php fills the redirected pipe.
			string output = php.StandardOutput.ReadToEnd();
			php.WaitForExit();
			// The output is used as the failure message, so a PHP error shows up in the test
			// report.
			Assert.True(php.ExitCode == 0, output);
			return output;
		}

		/// <summary>
		/// Generates the page with the sample's server generator, lints it and returns its file.
		/// </summary>
		static string Export(XmlDocument page, string html)
		{
			// The project names its server generator by id, and the plug-ins list maps that id to
			// an element whose dll attribute gives the assembly to load.
			string server = Preq.ProjectDom.SelectSingleNode("/project/script/server").InnerText;
			Type type = Assembly.LoadFrom(Preq.PlugInsDom.GetElementById(server).Attributes["dll"].Value).GetType("Minotor.easyGen.PlugIns.Generators.Generator");
			HtmlDocument doc = new HtmlDocument();
			doc.LoadHtml(html);
			// Generate takes the page XML and the parsed HTML and returns the document with the
			// page's code in it.
			doc = (HtmlDocument)type.InvokeMember("Generate", BindingFlags.InvokeMethod, null, Activator.CreateInstance(type), new object[] { page, doc });
			// The file is named after /page/name in the current folder; for example, the page
			// "rule" gives rule.php.
			string file = Path.GetFullPath(page.SelectSingleNode("/page/name").InnerText + ".php");
			doc.Save(file, System.Text.Encoding.ASCII);
			// php -l only parses the file, so an empty post is passed.
			Assert.Contains("No syntax errors", Php("-l " + file, ""));
			return file;
		}

		/// <summary>
		/// Opens the sample's live database with a customers table that holds the e-mail; made
		/// tells whether the table was made here.
		/// </summary>
		static MySqlConnection Customers(string email, out bool made)
		{
			string conn = Environment.GetEnvironmentVariable("EASYGEN_MYSQL");
			XmlDocument ds = new XmlDocument();
			ds.Load("site/ds/shop_live.eds");
			// When EASYGEN_MYSQL is set, it replaces the connection string in the copied site's
			// data source file, so the file and this connection agree.
			if (conn != null)
			{
				ds.SelectSingleNode("/datasource/connection").InnerText = conn;
				ds.Save("site/ds/shop_live.eds");
			}
			MySqlConnection db = new MySqlConnection(ds.SelectSingleNode("/datasource/connection").InnerText);
			db.Open();
			// ExecuteScalar gives null when SHOW TABLES returns no row, so made is true only when
			// the table did not exist before.
			made = new MySqlCommand("SHOW TABLES LIKE 'customers'", db).ExecuteScalar() == null;
			new MySqlCommand("CREATE TABLE IF NOT EXISTS customers (id INT AUTO_INCREMENT PRIMARY KEY, email VARCHAR(80) NOT NULL UNIQUE)", db).ExecuteNonQuery();
			// Because email is UNIQUE, INSERT IGNORE leaves an existing row in place instead of
			// failing, and no duplicate is added.
			MySqlCommand insert = new MySqlCommand("INSERT IGNORE INTO customers (email) VALUES (@email)", db);
			insert.Parameters.AddWithValue("@email", email);
			insert.ExecuteNonQuery();
			return db;
		}

		/// <summary>
		/// Drops the customers table if it was made here, else takes the e-mail out of it.
		/// </summary>
		static void DropCustomers(MySqlConnection db, bool made, string email)
		{
			// A table found already there is kept and only loses this e-mail; the @email parameter
			// goes unused by DROP.
			MySqlCommand delete = new MySqlCommand(made ? "DROP TABLE customers" : "DELETE FROM customers WHERE email = @email", db);
			delete.Parameters.AddWithValue("@email", email);
			delete.ExecuteNonQuery();
			db.Close();
		}

		[Fact]
		public void ContactPageRunsTheChecksAndTheSuccessfulActions()
		{
			bool made;
			MySqlConnection db = Customers("taken@example.com", out made);
			try
			{
				XmlDocument page = new XmlDocument();
				page.Load("site/pages/contact.egp");
				string file = Export(page, File.ReadAllText("site/html/contact.html"));
				string general = "Your message was not sent.<br>Please correct the fields marked below.";

				// Every field passes here, so the general message is absent and the err_email span
				// stays empty.
				string good = Php("run.php " + file, "name=Ann&email=ann@example.com&email2=ann@example.com&age=30&agree=yes&comments=Hello");
				Assert.DoesNotContain(general, good);
				Assert.Contains("<span id=\"err_email\"></span>", good);
				// The "successful" block's own check runs only after the others passed.
				Assert.Contains("Please add a comment too.", Php("run.php " + file, "name=Ann&email=ann@example.com&email2=ann@example.com&age=30&agree=yes"));
				// With nothing posted, the general message does not appear.
				Assert.DoesNotContain(general, Php("run.php " + file, ""));

				// Each field breaks one rule: Ann1 holds a digit, the e-mail is registered, email2
				// differs, 17 is below 18, and agree is missing.
				string bad = Php("run.php " + file, "name=Ann1&email=taken@example.com&email2=ann@example.com&age=17");
				Assert.Contains(general, bad);
				Assert.Contains("<span id=\"err_name\">Your name may hold letters only.</span>", bad);
				Assert.Contains("<span id=\"err_email\">This e-mail address is already registered.</span>", bad);
				Assert.Contains("<span id=\"err_email2\">The two e-mail addresses differ.</span>", bad);
				Assert.Contains("<span id=\"err_age\">Please enter your age (18 to 119).</span>", bad);
				Assert.Contains("<span id=\"err_agree\">Please agree to the terms.</span>", bad);
				Assert.DoesNotContain("Please add a comment too.", bad);

				// This post has an empty name, an incomplete address and an age that is not whole.
				bad = Php("run.php " + file, "name=&email=ann@&email2=ann@&age=1.5&agree=yes");
				Assert.Contains("<span id=\"err_name\">Please enter your name.</span>", bad);
				Assert.Contains("<span id=\"err_email\">Please enter a valid e-mail address.</span>", bad);
				Assert.Contains("<span id=\"err_age\">Please enter your age (18 to 119).</span>", bad);
			}
			finally
			{
				// Runs even when an assertion fails, so the database is always put back.
				DropCustomers(db, made, "taken@example.com");
			}
		}

		[Fact]
		public void UniqueCheckTakesAnApostropheAsData()
		{
			bool made;
			MySqlConnection db = Customers("o'brien@example.com", out made);
			try
			{
				// Points the unique check at data source 1, table customers and field email.
				string unique = "<datasource>1</datasource><table>customers</table><field>email</field>";
				// The stored address with an apostrophe must be found, and an absent one with an
				// apostrophe must not be.
				Assert.False(Valid("unique (not in data source)", unique, "o'brien@example.com"));
				Assert.True(Valid("unique (not in data source)", unique, "o'neil@example.com"));
			}
			finally
			{
				DropCustomers(db, made, "o'brien@example.com");
			}
		}

		/// <summary>
		/// Runs one check on a posted value in a page of its own that shows every message.
		/// </summary>
		static string Run(string check, string condition, string value, string blocks)
		{
			// The page is named rule and checks the posted field f with the message Invalid;
			// element e shows every error message, and blocks are placed after the validation's
			// message.
			XmlDocument page = new XmlDocument();
			page.LoadXml("<page><name>rule</name><load><validate_input><validation><validate><name>f</name><type>post</type><check>" + check
				+ "</check><condition>" + condition + "</condition><message>Invalid</message></validate></validation><message>m</message>" + blocks
				+ "</validate_input></load><elements><element><id>e</id><validate_input><error>(repeater error message values)</error></validate_input></element></elements></page>");
			string file = Export(page, "<p id=\"e\"></p>");
			// EscapeDataString percent-encodes the value, so characters such as &, = or quotes
			// reach $_POST unchanged.
			return Php("run.php " + file, "x=1&f=" + Uri.EscapeDataString(value));
		}

		static bool Valid(string check, string condition, string value)
		{
			// A value counts as valid when the word Invalid is nowhere in the output.
			return Run(check, condition, value, "").IndexOf("Invalid") < 0;
		}

		[Fact]
		public void OnlyAFailsBlockRunsWhenValidationFails()
		{
			// The false block checks g, which is never posted, so Failed shows whenever that block
			// runs.
			string blocks = "<false><validate_input><validation><validate><name>g</name><type>post</type><check>something (any value)</check>"
				+ "<condition /><message>Failed</message></validate></validation><message>n</message></validate_input></false>";
			Assert.Equal("<p id=\"e\"></p>", Run("an e-mail address", "", "a@b.org", blocks));
			// a@ fails the e-mail check, so the false block runs and both messages appear, joined
			// by <br>.
			Assert.Equal("<p id=\"e\">Invalid<br>Failed</p>", Run("an e-mail address", "", "a@", blocks));
		}

		/// <summary>
		/// The bounds exclude their ends: 10 fails less than 10, 2 fails greater than 2, and #.--
		/// wants two decimals, so 123.4 fails.
		/// </summary>
		[Theory]
		[InlineData("<number type=\"int\" />", "4.2", false)]
		[InlineData("<number type=\"dec\" />", "4.25", true)]
		[InlineData("<number type=\"any\" />", "4.2.", true)]
		[InlineData("<number type=\"custom\">#.--</number>", "123.45", true)]
		[InlineData("<number type=\"custom\">#.--</number>", "123.4", false)]
		[InlineData("<number type=\"int\" /><less>10</less><greater>2</greater>", "10", false)]
		[InlineData("<number type=\"int\" /><greater>2</greater>", "2", false)]
		public void NumberFormats(string condition, string value, bool valid)
		{
			Assert.Equal(valid, Valid("numbers only", condition, value));
		}

		/// <summary>
		/// Dates must exist in the calendar, so 31/02 fails, and after and before exclude their own
		/// day, so 01/01/2000 fails after 2000-01-01.
		/// </summary>
		[Theory]
		[InlineData("<format>dd/mm/yyyy</format>", "31/12/1999", true)]
		[InlineData("<format>dd/mm/yyyy</format>", "31/02/1999", false)]
		[InlineData("<format>dd/mm/yyyy</format>", "1999-12-31", false)]
		[InlineData("<format>mm.dd.yy</format>", "12.31.99", true)]
		[InlineData("<format>dd MMMM yyyy</format>", "31 December 1999", true)]
		[InlineData("<format>dd MMMM yyyy</format>", "31 February 1999", false)]
		[InlineData("<format>dd/mm/yyyy</format><after>2000-01-01</after><before>2000-12-31</before>", "15/06/2000", true)]
		[InlineData("<format>dd/mm/yyyy</format><after>2000-01-01</after><before>2000-12-31</before>", "01/01/2000", false)]
		[InlineData("<format>dd/mm/yyyy</format><before>2000-12-31</before>", "01/01/2001", false)]
		public void DateFormats(string condition, string value, bool valid)
		{
			Assert.Equal(valid, Valid("a date", condition, value));
		}

		/// <summary>
		/// These cases test characters such as ], \, ., $, ^ and [ that the page's patterns must
		/// take literally, and a comparison value that holds quotes.
		/// </summary>
		[Theory]
		[InlineData("numbers and letters", "<exclude>[]\\/.$\"'</exclude>", "abc 12", true)]
		[InlineData("numbers and letters", "<exclude>[]\\/.$\"'</exclude>", "a]b", false)]
		[InlineData("numbers and letters", "<exclude>[]\\/.$\"'</exclude>", "a\\b", false)]
		[InlineData("numbers and letters", "<exclude>-</exclude><nospace />", "a b", false)]
		[InlineData("numbers and letters", "<include>$^[</include>", "x$y^[", true)]
		[InlineData("numbers and letters", "<include>$^[</include>", "x$y^", false)]
		[InlineData("letters only", "<include>.</include>", "a.b", true)]
		[InlineData("letters only", "<include>.</include>", "a.b1", false)]
		[InlineData("the same as (comparison)", "Say \"yes\"", "Say \"yes\"", true)]
		public void PatternEscaping(string check, string condition, string value, bool valid)
		{
			Assert.Equal(valid, Valid(check, condition, value));
		}
	}
}
