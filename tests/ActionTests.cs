/*
 * Tests the Validate Form Input plug-in through reflection: Load reads a page and makes an
 * instance of the plug-in's Action type from the file that plugins.xml names, and each test then
 * calls a wizard, GetElement, GetAction or GetFormInputs and checks the XML or tree nodes it gives
 * back. The wizards are modal, so Run starts a timer before calling the dialog method, and Tick
 * then feeds one scripted step at a time to Step, which acts on the newest open form. The fields
 * type, page, script, next, idle, errors and timer are shared state: Load sets the first two and
 * Run the rest, so a test calls Load before Run.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Minotor;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The Validate Form Input plug-in (validate_input.dll), loaded through plugins.xml. Its
	/// modal wizards are driven by a script of steps, one step per timer tick: a step acts on the
	/// newest open form as a user would (pick, type, press a wizard button).
	/// </summary>
	public class ActionTests
	{
		/// <summary>
		/// An existing action with two checks: age as a whole number between 17 and 100, and email2
		/// compared with the POST field email. It also has a page message and a success block whose
		/// note must survive editing.
		/// </summary>
		const string Edited = "<validate_input><validation>"
			+ "<validate><name>age</name><type>post</type><check>numbers only</check><condition><number type=\"int\" /><less>100</less><greater>17</greater></condition><message>Too young</message></validate>"
			+ "<validate><name>email2</name><type>post</type><check>the same as (comparison)</check><condition><get_value><type>POST</type><name>email</name></get_value></condition><message>Must match</message></validate>"
			+ "</validation><message>Check the form</message><true><note>kept</note></true></validate_input>";

		Type type;
		XmlDocument page;
		/// <summary>
		/// The steps of the current Run; next is the index of the step still to come, and idle
		/// counts ticks after the last step while a dialog is still open.
		/// </summary>
		string[] script;
		int next;
		int idle;
		/// <summary>
		/// Step failures, and nexton or nextoff mismatches, collected here because they happen
		/// inside the timer handler and not on the test's own call stack.
		/// </summary>
		ArrayList errors = new ArrayList();
		Timer timer;

		object Load(string pageFile)
		{
			Sample.Load();
			page = new XmlDocument();
			page.Load(pageFile);
			// The plug-in file comes from the dll attribute of the plugins.xml element whose id is
			// validate_input.
			type = Assembly.LoadFrom(Preq.PlugInsDom.GetElementById("validate_input").Attributes["dll"].Value)
				.GetType("Minotor.easyGen.PlugIns.Actions.Action");
			return Activator.CreateInstance(type);
		}

		[Fact]
		public void WizardAddsThreeChecksAndGetElementHoldsThem()
		{
			object action = Load("site/pages/contact.egp");
			XmlNode load = page.SelectSingleNode("/page/load");
			// The steps walk the main wizard to its list of checks, add three checks through the
			// define-input wizard, and then set the page message; nextoff and nexton check that
			// Next is disabled until a field or a check has been picked.
			DialogResult result = Run(action, "ShowDialog", new object[] {page, load.LastChild, 2}, new string[] {
				"next", "nextoff", "add", "nextoff", "field age", "nexton", "next", "nextoff", "check numbers only", "nexton",
				"bounds 17 121", "next", "finish",
				"add", "field email", "next", "check an e-mail address", "next", "finish",
				"add", "field email2", "next", "check the same as (comparison)", "nextoff", "same email", "nexton", "next",
				"message Both e-mails must match", "finish",
				"nexton", "next", "message Check the form", "next", "finish"});
			Assert.Equal(DialogResult.OK, result);
			XmlNode element = (XmlNode)type.InvokeMember("GetElement", BindingFlags.InvokeMethod, null, action, new object[] {page});
			Assert.Equal(3, element.SelectNodes("validation/validate").Count);
			XmlNode age = element.SelectSingleNode("validation/validate[name='age']");
			// The name element comes before type, so the substring starts at type. It shows that a
			// check made in the wizard gets number type any and the default message built from the
			// field and check names.
			Assert.Equal("<type>post</type><check>numbers only</check><condition><number type=\"any\" /><less>121</less><greater>17</greater></condition><message>age must be numbers only!</message>",
				age.InnerXml.Substring(age.InnerXml.IndexOf("<type>")));
			Assert.Equal("an e-mail address", element.SelectSingleNode("validation/validate[name='email']/check").InnerText);
			Assert.Equal("email must be an e-mail address!", element.SelectSingleNode("validation/validate[name='email']/message").InnerText);
			XmlNode same = element.SelectSingleNode("validation/validate[name='email2']");
			Assert.Equal("<get_value><type>POST</type><name>email</name></get_value>", same.SelectSingleNode("condition").InnerXml);
			Assert.Equal("Both e-mails must match", same.SelectSingleNode("message").InnerText);
			Assert.Equal("Check the form", element.SelectSingleNode("message").InnerText);
			Assert.NotNull(element.SelectSingleNode("true"));
			Assert.Null(element.SelectSingleNode("false"));
		}

		[Fact]
		public void EditChangesOneCheckAndKeepsTheRest()
		{
			object action = Load("site/pages/contact.egp");
			XmlNode load = page.SelectSingleNode("/page/load");
			// Replaces the load block's content, so existing is the validate_input element that
			// the edit wizard starts from.
			load.InnerXml = Edited;
			XmlNode existing = load.FirstChild;
			string same = existing.SelectSingleNode("validation/validate[name='email2']").OuterXml;
			// Only the age bounds and email2's page are stepped through; email2 is finished
			// without a change, so its XML must come back identical.
			DialogResult result = Run(action, "ShowDialogEdit", new object[] {page, existing, 2}, new string[] {
				"back", "back", "edit age (numbers only)", "back", "bounds 20 60", "next", "finish",
				"edit email2 (the same as (comparison))", "back", "nexton", "next", "finish",
				"next", "next", "finish"});
			Assert.Equal(DialogResult.OK, result);
			XmlNode element = (XmlNode)type.InvokeMember("GetElement", BindingFlags.InvokeMethod, null, action, new object[] {page});
			// Editing the bounds keeps the int number type and the custom message Too young that
			// were already stored.
			Assert.Equal("<number type=\"int\" /><less>60</less><greater>20</greater>", element.SelectSingleNode("validation/validate[name='age']/condition").InnerXml);
			Assert.Equal("Too young", element.SelectSingleNode("validation/validate[name='age']/message").InnerText);
			Assert.Equal(same, element.SelectSingleNode("validation/validate[name='email2']").OuterXml);
			Assert.Equal("Check the form", element.SelectSingleNode("message").InnerText);
			Assert.Equal("kept", element.SelectSingleNode("true/note").InnerText);
		}

		[Fact]
		public void EditFinishedAtOnceKeepsTheBlocksItHad()
		{
			object action = Load("site/pages/contact.egp");
			XmlNode load = page.SelectSingleNode("/page/load");
			// The blocks are swapped so the action holds a failure block and no success block,
			// which finishing at once must keep unchanged.
			load.InnerXml = Edited.Replace("<true><note>kept</note></true>", "<false><note>kept</note></false>");
			Assert.Equal(DialogResult.OK, Run(action, "ShowDialogEdit", new object[] {page, load.FirstChild, 2}, new string[] {"finish"}));
			XmlNode element = (XmlNode)type.InvokeMember("GetElement", BindingFlags.InvokeMethod, null, action, new object[] {page});
			Assert.Equal("kept", element.SelectSingleNode("false/note").InnerText);
			Assert.Null(element.SelectSingleNode("true"));
		}

		[Fact]
		public void EditUniqueCheckKeepsItsDataSource()
		{
			object action = Load("site/pages/contact.egp");
			XmlDocument live = new XmlDocument();
			live.Load("site/ds/shop_live.eds");
			// Writes to the live data source file on disk a clients table with a mail field, so
			// that the unique check's table and field are present when the edit wizard opens.
			live.SelectSingleNode("/datasource/tables").InnerXml = "<table><name>clients</name><fields><field>mail</field></fields></table>";
			live.Save("site/ds/shop_live.eds");
			XmlNode load = page.SelectSingleNode("/page/load");
			load.InnerXml = "<validate_input><validation><validate><name>email</name><type>post</type><check>unique (not in data source)</check>"
				+ "<condition><datasource>2</datasource><table>clients</table><field>mail</field></condition><message>Taken</message></validate>"
				+ "</validation><message>Check the form</message><true /></validate_input>";
			Assert.Equal(DialogResult.OK, Run(action, "ShowDialogEdit", new object[] {page, load.FirstChild, 2}, new string[] {
				"back", "back", "edit email (unique (not in data source))", "finish", "next", "next", "finish"}));
			XmlNode element = (XmlNode)type.InvokeMember("GetElement", BindingFlags.InvokeMethod, null, action, new object[] {page});
			Assert.Equal("<datasource>2</datasource><table>clients</table><field>mail</field>", element.SelectSingleNode("validation/validate/condition").InnerXml);
		}

		[Fact]
		public void NewCheckStartsOnTheFieldPage()
		{
			Load("site/pages/contact.egp");
			object define = Activator.CreateInstance(type = type.Assembly.GetType("Minotor.easyGen.PlugIns.Actions.DefineInput"));
			Hashtable fields = new Hashtable();
			// Each form field maps to its input type and its form's method, in the shape
			// GetFormInputs gives.
			fields["age"] = new string[] {"text", "post"};
			Assert.Equal(DialogResult.OK, Run(define, "ShowDialog", new object[] {page, page.SelectSingleNode("/page/load").LastChild, 2, fields}, new string[] {
				"field age", "next", "check an e-mail address", "next", "finish"}));
			XmlNode validate = (XmlNode)type.InvokeMember("GetValidationXML", BindingFlags.InvokeMethod, null, define, null);
			Assert.Equal("age", validate.SelectSingleNode("name").InnerText);
			Assert.Equal("an e-mail address", validate.SelectSingleNode("check").InnerText);
		}

		[Fact]
		public void PageWithoutFormGivesMessageAndCancel()
		{
			object action = Load("site/pages/home.egp");
			// A page without form fields shows a message box titled No form fields; pressing OK on
			// it still makes the dialog return Cancel.
			DialogResult result = Run(action, "ShowDialog", new object[] {page, null, 1}, new string[] {"title No form fields", "ok"});
			Assert.Equal(DialogResult.Cancel, result);
		}

		[Fact]
		public void GetActionDrawsBlocksNestedActionsAndFlags()
		{
			Load("site/pages/contact.egp");
			XmlNode node = page.CreateElement("x");
			// The success block gets a whole nested copy of the action, with an empty success
			// block, and both copies get an empty failure block after it, so the tree has a nested
			// action in one branch and none in the other.
			node.InnerXml = Edited.Replace("<note>kept</note>", Edited.Replace("<note>kept</note>", "")).Replace("</true>", "</true><false />");
			Hashtable images = new Hashtable();
			images["validate_input"] = 4;
			TreeNode tree = GetAction(node.FirstChild, images);
			Assert.Equal("Validate user form input", tree.Text);
			Assert.Equal(4, tree.ImageIndex);
			Assert.Equal("noinsert{descendant::validate_input/error}", ((object[])tree.Tag)[0]);
			Assert.Equal(2, tree.Nodes.Count);
			Assert.Equal("Validation successful", tree.Nodes[0].Text);
			Assert.Equal("nomoveallowdrop", ((object[])tree.Nodes[0].Tag)[0]);
			Assert.Equal("Validate user form input", tree.Nodes[0].Nodes[0].Text);
			Assert.Equal("Validation failed", tree.Nodes[1].Text);
			Assert.Equal(0, tree.Nodes[1].Nodes.Count);
			// A comparison with a value that is no form field, session or cookie is flagged.
			node.SelectSingleNode("*/validation/validate/condition/get_value/type").InnerText = "VAR";
			// The XPath finds the outer action's email2 comparison first, since validation comes
			// before the success block in document order.
			Assert.Equal("noinsert{descendant::validate_input/error}checkforparent", ((object[])GetAction(node.FirstChild, images).Tag)[0]);
		}

		[Fact]
		public void FormFieldsTakeTheirFormsMethodAndFirstNameWins()
		{
			object action = Load("site/pages/contact.egp");
			// Checks that an input outside a form and a commented-out input are left out, as is
			// the hidden input, which has no name; a form without a method counts as get, and a
			// repeated name keeps its first entry.
			File.WriteAllText("fields.html", "<input name=\"before\"><FORM action=\"x\"><INPUT TYPE=\"Text\" NAME=\"a\"><textarea name=a></textarea>"
				+ "<select name='s'></select><input type=hidden></form><!-- <input name=\"c\"> --><form method=\"POST\"><input name=\"b\" type=\"file\"/>"
				+ "<input type=checkbox name=a checked></form>");
			Hashtable fields = (Hashtable)type.GetMethod("GetFormInputs", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(action, new object[] {"fields.html"});
			Assert.Equal(3, fields.Count);
			Assert.Equal(new string[] {"Text", "get"}, (string[])fields["a"]);
			// A select has no type attribute, so its type is empty.
			Assert.Equal(new string[] {"", "get"}, (string[])fields["s"]);
			Assert.Equal(new string[] {"file", "post"}, (string[])fields["b"]);
		}

		TreeNode GetAction(XmlNode node, Hashtable images)
		{
			// GetAction is static, so no target object is passed.
			return (TreeNode)type.InvokeMember("GetAction", BindingFlags.InvokeMethod, null, null, new object[] {page, node, images});
		}

		/// <summary>
		/// Calls the dialog's method while the script runs; a failed step or a dialog left open
		/// after the script cancels every open form.
		/// </summary>
		DialogResult Run(object dialog, string method, object[] args, string[] steps)
		{
			script = steps;
			// Called with a null sender, Tick only starts the timer and runs no step, so the first
			// step waits until the modal dialog's message loop is running.
			Tick(null, null);
			DialogResult result = (DialogResult)type.InvokeMember(method, BindingFlags.InvokeMethod, null, dialog, args);
			timer.Stop();
			Assert.Empty(errors);
			// Next reaching the script's end shows that every step ran; a failure also moves next
			// to the end, so the empty errors check is what catches it.
			Assert.Equal(steps.Length, next);
			return result;
		}

		// Each tick runs one step with a new timer started, since a step may open a modal form and
		// a timer does not tick again while its handler runs.
		void Tick(object sender, EventArgs e)
		{
			// Only one timer runs at a time; the old one is stopped before a new one replaces it.
			if (timer != null) timer.Stop();
			timer = new Timer();
			timer.Interval = 150;
			timer.Tick += new EventHandler(Tick);
			timer.Start();
			if (sender == null) return;
			// Once the script is used up, each tick counts as idle; after more than 20 ticks
			// (about three seconds at 150 ms) the open dialog counts as a failure.
			string step = (next < script.Length)? script[next++]: null;
			try
			{
				// The last open form is the newest one, such as the define-input wizard opened by
				// add, above the main wizard.
				if (step != null) Step(Application.OpenForms[Application.OpenForms.Count - 1], step);
				else if (++idle > 20) throw new Exception("dialog left open");
			}
			catch (Exception ex)
			{
				errors.Add(step + ": " + ex.Message);
				// Moves past the remaining steps, so no further step acts on the forms now being
				// closed.
				next = script.Length;
				// Setting DialogResult on each open modal form ends its ShowDialog, so the dialog
				// method returns and Run can report the error.
				foreach (Form form in Application.OpenForms) form.DialogResult = DialogResult.Cancel;
			}
		}

		void Step(Form form, string step)
		{
			// The first word is the verb and the rest, trimmed, is its argument, so "field age"
			// gives field and age, and "check numbers only" gives check and numbers only.
			string verb = step.Split(' ')[0];
			string arg = step.Substring(verb.Length).Trim();
			switch (verb)
			{
				case "add":
					Button(form, "btnAdd").PerformClick();
					break;
				case "edit":
					((ListBox)Sample.Field(form, "lstInputs")).SelectedItem = arg;
					Button(form, "btnEdit").PerformClick();
					break;
				case "field":
					((ListBox)Sample.Field(form, "lstFormInputs")).SelectedItem = arg;
					break;
				case "check":
					((ComboBox)Sample.Field(form, "cboType")).Text = arg;
					break;
				case "bounds":
					((CheckBox)Sample.Field(form, "chkGreaterThan")).Checked = true;
					((NumericUpDown)Sample.Field(form, "numGreaterThan")).Value = decimal.Parse(arg.Split(' ')[0]);
					((CheckBox)Sample.Field(form, "chkLessThan")).Checked = true;
					((NumericUpDown)Sample.Field(form, "numLessThan")).Value = decimal.Parse(arg.Split(' ')[1]);
					break;
				case "same":
					// The look-up control: the source box, then the field of the page's POST form.
					Control lookUp = (Control)Sample.Field(form, "lookUp1");
					lookUp.Controls[1].Text = "POST";
					lookUp.Controls[0].Text = arg;
					break;
				// The define-input wizard has txtError and the main wizard has txtPageErrors, so
				// whichever the form has is filled.
				case "message":
					((TextBox)(Sample.Field(form, "txtError") == null? Sample.Field(form, "txtPageErrors"): Sample.Field(form, "txtError"))).Text = arg;
					break;
				case "next":
				case "back":
				case "finish":
					Button(Sample.Field(form, "wizardControl1"), verb == "finish"? "FinishButton": verb == "next"? "NextButton": "BackButton").PerformClick();
					break;
				case "nexton":
				case "nextoff":
					// The step was already counted, so next here is the one-based position of this
					// step in the script.
					if (Button(Sample.Field(form, "wizardControl1"), "NextButton").Enabled != (verb == "nexton")) errors.Add(step + " at " + next);
					break;
				case "title":
					if (form.Text != arg) errors.Add(step + ": " + form.Text);
					break;
				case "ok":
					form.DialogResult = DialogResult.OK;
					break;
			}
		}

		static Button Button(object o, string name)
		{
			object button = Sample.Field(o, name);
			// Form buttons such as btnAdd are found by name; the wizard's Back, Next and Finish
			// buttons are read through WizardControl's public properties of those names.
			return (Button)(button != null? button: o.GetType().GetProperty(name).GetValue(o, null));
		}
	}
}
