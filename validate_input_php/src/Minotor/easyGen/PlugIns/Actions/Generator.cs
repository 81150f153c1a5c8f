/*
 * Turns a validate_input action node into PHP source by filling placeholder templates read from
 * the code resources of this assembly and of data source connector assemblies. Generate either
 * emits an error message, or writes a validation header, one check per validate child, and if/else
 * blocks whose actions are rendered by the server generator plugin named in the project. TidyUp
 * takes the same node and appends the closing code for unique checks, then lets that generator
 * tidy each action. Both read the project and plugin documents held by Preq. Connection code that
 * Generate inserts at the front of the source is matched by the closing code TidyUp appends.
 */
using System;
using System.Xml;
using System.Text;
using System.Resources;
using System.Reflection;

namespace Minotor.easyGen.PlugIns.Actions
{
	/// <summary>
	/// Holds no state: each public method builds its own ResourceManager and works only on the page
	/// document, the action node and the source builder it is given.
	/// </summary>
	public class Generator
	{
		/// <summary>
		/// Appends this action's PHP to source and returns a builder; when actions are rendered,
		/// the result is the builder returned by the last generator call, so callers should keep
		/// the returned reference.
		/// </summary>
		public StringBuilder Generate(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			StringBuilder controlSource = new StringBuilder();
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Templates come from the code resources of this assembly and are filled by plain
			// string replacement, so a placeholder a template does not contain is simply skipped.
			ResourceManager resourceMgr = new ResourceManager("Minotor.easyGen.PlugIns.code", assembly);
			// A node with an error child is a message-only action: its text is appended and the
			// method returns before any header, check, if or end code is written.
			if (inXmlNode.SelectSingleNode("error") != null) {
				string message;
				// The comparison uses the inner text of the whole node, which includes the error
				// child's text; the two bracketed phrases pick fixed messages and any other text
				// is treated as a field name.
				if (inXmlNode.InnerText == "(general validation error message)"){
					// Takes the first validate_input message under the page's load section; a page
					// without one throws a null reference here.
					string errorCode = page.SelectSingleNode("/page/load/descendant::validate_input/message").InnerText;
					errorCode = errorCode.Replace(Environment.NewLine, "<br>");
					message = resourceMgr.GetString("errorTitle");
					message = message.Replace("{MESSAGE}", errorCode);
				} else if (inXmlNode.InnerText == "(repeater error message values)"){
					message = resourceMgr.GetString("message");
				}else {
					message = resourceMgr.GetString("showError");
					// {NAME} receives the node's inner text unchanged.
					message = message.Replace("{NAME}", inXmlNode.InnerText);
				}
				source.Append(message);
				return source;
			}

			// filledVar keeps its value after the loop, so the header written after it uses the
			// input collection of the last validate entry; with no entries it stays null and
			// Replace removes {TYPE}.
			string temp = null;
			string filledVar = null;
			string filledVarArray = null;

			// Every check is built in temp and appended to controlSource, so temp must be set by
			// each case; a check text matching no case (an unchecked check box's "False") adds none.
			foreach (XmlNode subInXmlNode in inXmlNode.SelectNodes("validation/validate")) {
			switch (subInXmlNode.SelectSingleNode("check").InnerText.ToLower()) {
				case "unique (not in data source)":
					XmlDocument connectionDom = new XmlDocument();
					// The local data source id is mapped to a live id through the export named in
					// exports/using, and an unmapped id throws before any code is added.
					string dataSource = subInXmlNode.SelectSingleNode("condition/datasource").InnerText;
					string exId = Preq.ProjectDom.SelectSingleNode("/project/exports/using").InnerText;
					XmlNode export = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid = '" + exId + "']");
					XmlNode dSDataMap = export.SelectSingleNode("data_maps/map[local = '" + dataSource + "']");
					if (dSDataMap == null) {
						throw new Exception("Data source required by load records wizard is not mapped to a live data source.");
					}
					string liveId = dSDataMap.SelectSingleNode("live").InnerText;
					// The datasource element's text is a location handed to XmlDocument.Load; the
					// loaded file's connection element names the plugin and holds the connection
					// text.
					connectionDom.Load(Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid = '" + liveId + "']").InnerText);

					XmlNode connection = connectionDom.SelectSingleNode("/datasource/connection");

					Assembly pluginAssembly;
					// In testing mode the connector assembly is picked from the plugin attribute
					// alone, and any value other than the two named ones falls to the default
					// build.
					if (Preq.Testing){	//use testing vars
						switch(connection.Attributes["plugin"].Value){
							case "mssql": 
								pluginAssembly = Assembly.LoadFrom("D:\\Visual Studio Projects\\easyGen2\\SQLConnector_PHP\\bin\\Debug\\SQLConnector_PHP.dll");
								break;
							case "access": 
								pluginAssembly = Assembly.LoadFrom("D:\\Visual Studio Projects\\easyGen2\\AccessConnector_PHP\\bin\\Debug\\AccessConnector_PHP.dll");
								break;
							default: 
								pluginAssembly = Assembly.LoadFrom("D:\\Visual Studio Projects\\easyGen2\\MySQLDatabaseConnector_PHP\\bin\\Debug\\MySQLDatabaseConnector_PHP.dll");
								break;
						}
					}else {	//use live vars
						// GetElementById finds an element only when the plugins document declares
						// ID attributes, so the name lookup is the fallback. The listed dll name
						// is swapped for its _php variant, so conn.dll becomes conn_php.dll.
						XmlNode connectionNode = Preq.PlugInsDom.GetElementById(connection.Attributes["plugin"].Value);	//try known (id) plugin name
						if (connectionNode == null) {
							connectionNode = Preq.PlugInsDom.SelectSingleNode("/plugins/datasources/datasource[@name='" + connection.Attributes["plugin"].Value + "']");
						}
						pluginAssembly = Assembly.LoadFrom(connectionNode.Attributes["dll"].Value.Replace(".dll", "_php.dll"));
					}

					ResourceManager pluginResourceMgr = new ResourceManager("Minotor.easyGen.PlugIns.code", pluginAssembly);

					// The connector must expose a Constructor type with a parameterless
					// constructor and a BuildConnectionString method taking one string; its result
					// becomes the connection-opening code.
					Type connectionConstructorType = pluginAssembly.GetType("Minotor.easyGen.PlugIns.DataSources.Constructor");
					object connectionConstructorObject = Activator.CreateInstance(connectionConstructorType);

					object[] connParams = new object[1];
					connParams[0] = connection.InnerText;
					object connStr = connectionConstructorType.InvokeMember("BuildConnectionString",
						BindingFlags.InvokeMethod,
						null,
						connectionConstructorObject,
						connParams);
					string recordset = connStr.ToString();

					// The opening code goes to the very front of source once per distinct text: a
					// second unique check on the same data source produces the same string and the
					// IndexOf test skips it.
					recordset = recordset.Replace("{ID}", dataSource);
					if (source.ToString().IndexOf(recordset) < 0) {
						source.Insert(0, recordset);
					}

					string uniqueField = subInXmlNode.SelectSingleNode("condition/field").InnerText;
					string uniqueFldTable = subInXmlNode.SelectSingleNode("condition/table").InnerText;
					string filledVarValue = "";

					// The field type is read from the local data source's own file (by dataSource,
					// not liveId), reusing connectionDom; the table must list the field with a
					// type attribute or the switch below throws.
					connectionDom.Load(Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid = '" + dataSource + "']").InnerText);

					XmlNode type = connectionDom.SelectSingleNode("/datasource/tables/table[name='" + uniqueFldTable + "']/fields/field[.='" + uniqueField + "']");
 
					// Text, memo and date fields get quotes around the compared value; any other
					// type is compared as a bare number.
					switch (type.Attributes["type"].Value){
						case "TEXT": 
						case "MEMO": 
						case "DATE": filledVarValue = "'";
							break;
						default: filledVarValue = "";
							break;
					}

					// {3} is the quote and {2} holds the literal {INPUT}, which becomes the PHP
					// input expression later, escaped by the connection when quoted and cast to a
					// number when bare, so the value goes to the query as data. For field "email"
					// in table "users" of type TEXT of data source 1 this gives:
					// SELECT COUNT(email) FROM users WHERE email = '".mysqli_real_escape_string($eg_conn_1, {INPUT})."'
					string uniqueSQL = String.Format("SELECT COUNT({0}) FROM {1} WHERE {0} = {3}\".{2}.\"{3}", uniqueField, uniqueFldTable, (filledVarValue == "")? "(float){INPUT}": "mysqli_real_escape_string($eg_conn_" + dataSource + ", {INPUT})", filledVarValue);

					// The check is wrapped as open recordset, test, close recordset, with only the
					// test taken from this assembly. The SQL's {INPUT} is still a placeholder here
					// and is filled after the switch along with the rest of temp.
					string recordsetStart = pluginResourceMgr.GetString("recordset");
					recordsetStart = recordsetStart.Replace("{RECORDSET}", "count_" + uniqueField);
					recordsetStart = recordsetStart.Replace("{ID}", dataSource);
					recordsetStart = recordsetStart.Replace("{SQL}", uniqueSQL);

					string recordsetEnd = pluginResourceMgr.GetString("closeRecordset");
					recordsetEnd = recordsetEnd.Replace("{RECORDSET}", "count_" + uniqueField);
					recordsetEnd = recordsetEnd.Replace("{ID}", dataSource);

					// The test template names the recordset eg_count_ plus the field, while the
					// connector templates receive count_ plus the field.
					string recordSetSum = resourceMgr.GetString("checkDS");
					recordSetSum = recordSetSum.Replace("{RECORDSET}", "eg_count_" + uniqueField);
					//deeply weird Access/ADODB bug means that the recordset field will be Expr1000.
					if (recordset.IndexOf("Microsoft.Jet.OLEDB") > -1){
						recordSetSum = recordSetSum.Replace("{DBFIELD}", "Expr1000");
					}
					else{
						// Otherwise the count column is read under the same COUNT(field) text the
						// SELECT uses.
						recordSetSum = recordSetSum.Replace("{DBFIELD}", "COUNT(" + uniqueField + ")");
					}

					temp = recordsetStart + recordSetSum + recordsetEnd;
					break;
				// Each template's {PATTERN} is filled right after it is appended; the include part
				// is already filled, so the second Replace reaches only the exclude template. With
				// neither include nor exclude, temp stays empty and no check is written.
				case "numbers and letters":
					temp = "";
					if (subInXmlNode.SelectSingleNode("condition/include") != null) {
						temp += resourceMgr.GetString("patternCheck");
						temp = temp.Replace("{PATTERN}", EscapeIllegals(subInXmlNode.SelectSingleNode("condition/include").InnerText));
					}
					if (subInXmlNode.SelectSingleNode("condition/exclude") != null) {
						temp += resourceMgr.GetString("patternMatch");
						string patternStr = EscapeIllegals(subInXmlNode.SelectSingleNode("condition/exclude").InnerText);
						if (subInXmlNode.SelectSingleNode("condition/nospace") != null) {
							// nospace adds a space to the excluded characters, so an exclude of @!
							// becomes "@! ".
							patternStr += " ";
						}
						temp = temp.Replace("{PATTERN}", patternStr);
					}
					break;
				// Same steps as the case above, using the NoNum templates.
				case "letters only":
					temp = "";
					if (subInXmlNode.SelectSingleNode("condition/include") != null) {
						temp += resourceMgr.GetString("patternCheckNoNum");
						temp = temp.Replace("{PATTERN}", EscapeIllegals(subInXmlNode.SelectSingleNode("condition/include").InnerText));
					}
					if (subInXmlNode.SelectSingleNode("condition/exclude") != null) {
						temp += resourceMgr.GetString("patternMatchNoNum");
						string patternStr = EscapeIllegals(subInXmlNode.SelectSingleNode("condition/exclude").InnerText);
						if (subInXmlNode.SelectSingleNode("condition/nospace") != null) {
							patternStr += " ";
						}
						temp = temp.Replace("{PATTERN}", patternStr);
					}
					break;
				case "numbers only":
					temp = resourceMgr.GetString("patternNumCheck");
					string patternNum = "";
					// A type outside these four cases leaves patternNum empty, so {PATTERN} is
					// removed; a missing number element throws.
					switch(subInXmlNode.SelectSingleNode("condition/number").Attributes["type"].Value){
						case "any":
							patternNum = "^[0-9\\.]*$";
							break;
						case "dec":
							patternNum = "^[0-9]+\\.[0-9]+$";
							break;
						case "int":
							patternNum = "^[0-9]+$";
							break;
						case "custom":
							patternNum = "^";
							patternNum += subInXmlNode.SelectSingleNode("condition/number").InnerText;
							patternNum += "$";
							// In custom formats "#" means one or more digits and "-" means exactly
							// one. For example "#.--" gives ^[0-9]+.[0-9][0-9]$, and the dot is
							// left unescaped. The order matters: replacing "#" first would let the
							// "-" replacement change the "-" inside the "[0-9]+" written for "#".
							patternNum = patternNum.Replace("-", "[0-9]").Replace("#", "[0-9]+");
							break;
					}
					string lessOrEquals = "";
					string greaterOrEquals = "";
					string orStatement = "";
					// Each bound becomes a numRange with {DIR} and {VALUE}, the value text
					// inserted unchanged. For less 10 and greater 0 both parts are built and
					// joined with " && "; with one bound {AND} is removed; with none {OR} is
					// removed entirely.
					if (subInXmlNode.SelectSingleNode("condition/less") != null) {
						lessOrEquals = resourceMgr.GetString("numRange");
						lessOrEquals = lessOrEquals.Replace("{DIR}", "<").Replace("{VALUE}", subInXmlNode.SelectSingleNode("condition/less").InnerText);
					}
					if (subInXmlNode.SelectSingleNode("condition/greater") != null) {
						greaterOrEquals = resourceMgr.GetString("numRange");
						greaterOrEquals = greaterOrEquals.Replace("{DIR}", ">").Replace("{VALUE}", subInXmlNode.SelectSingleNode("condition/greater").InnerText);
					}
					if (greaterOrEquals != string.Empty || lessOrEquals != string.Empty) {
						orStatement = resourceMgr.GetString("numValueRange");
						orStatement = orStatement.Replace("{LESS}", lessOrEquals);
						orStatement = orStatement.Replace("{GREATER}", greaterOrEquals);
						if (greaterOrEquals != string.Empty && lessOrEquals != string.Empty) {
							orStatement = orStatement.Replace("{AND}", " && ");
						} else {
							orStatement = orStatement.Replace("{AND}", "");
						}
					}
					temp = temp.Replace("{PATTERN}", patternNum).Replace("{OR}", orStatement);
					break;
				case "a date":
					// For dd/mm/yyyy: mPos is 3, sep is "/", first is $eg_day, last is $eg_year
					// and mid is $eg_month, and the pattern becomes the day, month and year groups
					// separated by \/.
					string pattern = subInXmlNode.SelectSingleNode("condition/format").InnerText;
					// The separator is taken as the character before the month (mm, or MMMM for its
					// name). When the format starts with the month, the day's position is used
					// instead, because m at index 0 would make Substring(-1, 1) throw.
					int mPos = pattern.ToLower().IndexOf("m");
					if (mPos == 0) mPos = pattern.IndexOf("d");		//solution for dd/mm/yy
					string sep = pattern.Substring(mPos-1,1);
					// Only the first and last characters decide the order; the middle part is
					// whichever of day, month and year remains. For mm/dd/yy first is $eg_month
					// and last $eg_year, so mid is $eg_day.
					string first = pattern.Substring(0,1);
					string last = pattern.Substring(pattern.Length-1,1);
					string mid = "";
					if (first == "d"){first = "$eg_day";}
					if (first == "m"){first = "$eg_month";}
					if (first == "y"){first = "$eg_year";}
					if (last == "d"){
						last = "$eg_day";
						if (first == "$eg_month") mid = "$eg_year";
						else mid = "$eg_month";
					}
					if (last == "m"){
						last = "$eg_month";
						if (first == "$eg_day") mid = "$eg_year";
						else mid = "$eg_day";
					}
					if (last == "y"){
						last = "$eg_year";
						if (first == "$eg_month") mid = "$eg_day";
						else mid = "$eg_month";
					}
					
					string day = "(([0-9])|([0-2][0-9])|(3[0-1]))";
					string month = "(([1-9])|(0[1-9])|(1[0-2]))";
					string year = "([1-2][0,9][0-9][0-9])";
					string shortYear = "([0-9][0-9])";
					// yyyy is replaced before yy, otherwise yyyy would turn into two short-year
					// groups. Slashes are escaped last, after the inserted groups, none of which
					// contains one.
					pattern = pattern.Replace("dd", day);
					pattern = pattern.Replace("mm", month);
					pattern = pattern.Replace("MMMM", "([A-Za-z]+)");
					pattern = pattern.Replace("yyyy", year);
					pattern = pattern.Replace("yy", shortYear);
					pattern = pattern.Replace("/", "\\/");
					
					temp = resourceMgr.GetString("checkDate");

					temp = temp.Replace("{PATTERN}", pattern);
					temp = temp.Replace("{FIRST}", first);
					temp = temp.Replace("{MIDDLE}", mid);
					temp = temp.Replace("{LAST}", last);
					temp = temp.Replace("{SEPERATOR}", sep);

					string dateCondition = "";
					// With both bounds, betweenDate gets before as date 1 and after as date 2.
					// DateTime.Parse and ToShortDateString both follow the current culture, so the
					// condition texts must parse under it.
					if (subInXmlNode.SelectSingleNode("condition/before") != null && subInXmlNode.SelectSingleNode("condition/after") != null) {
						dateCondition = resourceMgr.GetString("betweenDate");
						DateTime beforeDate = DateTime.Parse(subInXmlNode.SelectSingleNode("condition/before").InnerText);
						DateTime afterDate = DateTime.Parse(subInXmlNode.SelectSingleNode("condition/after").InnerText);
						dateCondition = dateCondition.Replace("{DATE1}", beforeDate.ToShortDateString());
						dateCondition = dateCondition.Replace("{DATE2}", afterDate.ToShortDateString());
						dateCondition = dateCondition.Replace("{DAY1}", beforeDate.Day.ToString());
						dateCondition = dateCondition.Replace("{MONTH1}", beforeDate.Month.ToString());
						dateCondition = dateCondition.Replace("{YEAR1}", beforeDate.Year.ToString());
						dateCondition = dateCondition.Replace("{DAY2}", afterDate.Day.ToString());
						dateCondition = dateCondition.Replace("{MONTH2}", afterDate.Month.ToString());
						dateCondition = dateCondition.Replace("{YEAR2}", afterDate.Year.ToString());
					} else if (subInXmlNode.SelectSingleNode("condition/before") != null) {
						dateCondition = resourceMgr.GetString("beforeDate");
						DateTime beforeDate = DateTime.Parse(subInXmlNode.SelectSingleNode("condition/before").InnerText);
						dateCondition = dateCondition.Replace("{DATE}", beforeDate.ToShortDateString());
						dateCondition = dateCondition.Replace("{DAY}", beforeDate.Day.ToString());
						dateCondition = dateCondition.Replace("{MONTH}", beforeDate.Month.ToString());
						dateCondition = dateCondition.Replace("{YEAR}", beforeDate.Year.ToString());
					} else if (subInXmlNode.SelectSingleNode("condition/after") != null) {
						dateCondition = resourceMgr.GetString("afterDate");
						DateTime afterDate = DateTime.Parse(subInXmlNode.SelectSingleNode("condition/after").InnerText);
						dateCondition = dateCondition.Replace("{DATE}", afterDate.ToShortDateString());
						dateCondition = dateCondition.Replace("{DAY}", afterDate.Day.ToString());
						dateCondition = dateCondition.Replace("{MONTH}", afterDate.Month.ToString());
						dateCondition = dateCondition.Replace("{YEAR}", afterDate.Year.ToString());
					}
					// {ELSE} gets condDate wrapping the range test, or nothing when no bound is
					// set.
					if (dateCondition != string.Empty) {
						temp = temp.Replace("{ELSE}", resourceMgr.GetString("condDate").Replace("{CONDITION}", dateCondition));
					}else {
						temp = temp.Replace("{ELSE}", "");
					}
					break;
				case "the same as (comparison)":
					temp = resourceMgr.GetString("compareCheck");
					string valueToCompare;
					// When the condition's first child has children it is an expression, and its
					// PHP is generated by the calling assembly's Generators.Generator. That only
					// works when the caller is that generator assembly. Otherwise the condition
					// text is used as a quoted string literal, its backslashes, quotes and dollars
					// escaped.
					if (subInXmlNode.SelectSingleNode("condition").FirstChild.HasChildNodes) {
						Assembly callingAssembly = Assembly.GetCallingAssembly();
						Type convType = callingAssembly.GetType("Minotor.easyGen.PlugIns.Generators.Generator");
						object convInstance = Activator.CreateInstance(convType);
						object[] convParams = new object[3];
						convParams[0] = page;
						convParams[1] = subInXmlNode.SelectSingleNode("condition").FirstChild;
						convParams[2] = new StringBuilder();
						object conv = convType.InvokeMember("GenSource", BindingFlags.InvokeMethod, null, convInstance, convParams);
						valueToCompare = conv.ToString();
					} else {
						// For example the text cost $5 becomes "cost \$5" in the PHP, so the
						// dollar is not read as a variable.
						valueToCompare = "\"" + subInXmlNode.SelectSingleNode("condition").InnerText.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "\\$") + "\"";
					}
					temp = temp.Replace("{VALUE}", valueToCompare);
					break;
				// The values true and something (any value) share the checkValue template.
				case "true":
				case "something (any value)":
					temp = resourceMgr.GetString("checkValue");
					break;
				case "an e-mail address":
					temp = resourceMgr.GetString("checkEmail");
					break;
				default:
					temp = "";
					break;
				}
				// The input expression comes from the entry's type and name: type post and name
				// email give $_POST['email'], and a files type adds ['name'] so the uploaded
				// file's name is tested.
				filledVar = "$_" + subInXmlNode.SelectSingleNode("type").InnerText.ToUpper();
				filledVarArray = filledVar + "['" + subInXmlNode.SelectSingleNode("name").InnerText + "']";
				if (filledVar == "$_FILES") {
					filledVarArray += "['name']";
				}
				// These replacements run on every check's text, including the SQL inside a unique
				// check, which is where its {INPUT} gets filled.
				temp = temp.Replace("{INPUT}", filledVarArray);
				temp = temp.Replace("{FIELD}", subInXmlNode.SelectSingleNode("name").InnerText);
				temp = temp.Replace("{CHECK}", subInXmlNode.SelectSingleNode("check").InnerText);

				// Line breaks in the message become <br> before it goes into the template; {CODE}
				// receives the field name, the same as {FIELD}.
				string subMessage = subInXmlNode.SelectSingleNode("message").InnerText;
				subMessage = subMessage.Replace(System.Environment.NewLine, "<br>");
				temp = temp.Replace("{MESSAGE}", subMessage);
				temp = temp.Replace("{CODE}", subInXmlNode.SelectSingleNode("name").InnerText);
			
				controlSource.Append(temp);
			}

			// The header is written before all checks, which were collected in controlSource so
			// the header can use the final filledVar.
			string validation = resourceMgr.GetString("validation");
			validation = validation.Replace("{TYPE}", filledVar);
			source.Append(validation);
			source.Append(controlSource.ToString());
			
			
			// The true and false children hold the actions for a passing or failing validation;
			// without either, only the checks and the final end are written.
			XmlNode actionTrue = inXmlNode.SelectSingleNode("true");
			XmlNode actionFalse = inXmlNode.SelectSingleNode("false");
			if (actionTrue != null || actionFalse != null) {
				string ifClause = resourceMgr.GetString("if");
				// With only a "fails" block the test is negated, so its actions run when validation fails.
				if (actionTrue == null) {
					ifClause = ifClause.Replace("{NOT}", "!");
				} else {
					ifClause = ifClause.Replace("{NOT}", "");
				}

				source.Append(ifClause);

				// Only action nodes with children are rendered, each through the server generator
				// whose returned builder replaces source. Each branch closes with its own end,
				// with else between them when both exist.
				if (actionTrue != null) {
					XmlNodeList trueActions = inXmlNode.SelectSingleNode("true").ChildNodes;
					foreach(XmlNode subAction in trueActions) {
						if (subAction != null && subAction.HasChildNodes) {
							source = AddAction(page, subAction, source);
						}
					}
					source.Append(resourceMgr.GetString("end"));
				}
				if (actionTrue != null && actionFalse != null) {
					source.Append(resourceMgr.GetString("else"));
				}
				if (actionFalse != null) {
					XmlNodeList falseActions = inXmlNode.SelectSingleNode("false").ChildNodes;
					foreach(XmlNode subAction in falseActions) {
						if (subAction != null && subAction.HasChildNodes) {
							source = AddAction(page, subAction, source);
						}
					}
					source.Append(resourceMgr.GetString("end"));
				}
			}
			// One more end is appended whichever branches exist.
			source.Append(resourceMgr.GetString("end"));
			return source;
		}
		
		/// <summary>
		/// Backslash is doubled first so the backslashes added for the other characters are not
		/// doubled again: a.b gives a\.b. Square brackets pass through markers because the text
		/// written for [ contains ] and would otherwise be rewritten by the ] step: a[b] gives
		/// a[.[.]b[.].].
		/// </summary>
		private string EscapeIllegals(string characters)
		{
			characters = characters.Replace("\\", "\\\\");
			characters = characters.Replace("\"", "\\\"");
			characters = characters.Replace("$", "\\$");
			characters = characters.Replace("^", "\\^");
			characters = characters.Replace("*", "\\*");
			characters = characters.Replace(".", "\\.");
			characters = characters.Replace("{", "\\{");
			characters = characters.Replace("}", "\\}");
			characters = characters.Replace("+", "\\+");
			characters = characters.Replace("-", "\\-");
			characters = characters.Replace("?", "\\?");
			characters = characters.Replace("[", "#EG_SQUARE_LEFT#");
			characters = characters.Replace("]", "#EG_SQUARE_RIGHT#");
			characters = characters.Replace("#EG_SQUARE_LEFT#", "[.[.]");
			characters = characters.Replace("#EG_SQUARE_RIGHT#", "[.].]");
			return characters;
		}
		#region
		/// <summary>
		/// Appends closing code for each unique check's connection, then the tidy output of each
		/// true or false action; a node with neither branch returns after the first part.
		/// </summary>
		public StringBuilder TidyUp(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			foreach (XmlNode subInXmlNode in inXmlNode.SelectNodes("validation/validate")) {
				switch (subInXmlNode.SelectSingleNode("check").InnerText.ToLower()) {
					case "unique (not in data source)":
						XmlDocument connectionDom = new XmlDocument();
						string dataSource = subInXmlNode.SelectSingleNode("condition/datasource").InnerText;
						string exId = Preq.ProjectDom.SelectSingleNode("/project/exports/using").InnerText;
						XmlNode export = Preq.ProjectDom.SelectSingleNode("/project/exports/export[@exid = '" + exId + "']");
						XmlNode dSDataMap = export.SelectSingleNode("data_maps/map[local = '" + dataSource + "']");
						string liveId = dSDataMap.SelectSingleNode("live").InnerText;
						connectionDom.Load(Preq.ProjectDom.SelectSingleNode("/project/datasources/datasource[@dsid = '" + liveId + "']").InnerText);

						XmlNode connection = connectionDom.SelectSingleNode("/datasource/connection");

						Assembly pluginAssembly;

						if (Preq.Testing){	//use testing vars here
							switch (connection.Attributes["plugin"].Value){
								case "mssql": 
									pluginAssembly = Assembly.LoadFrom("D:\\Visual Studio Projects\\easyGen2\\SQLConnector_PHP\\bin\\Debug\\SQLConnector_PHP.dll");
									break;
								case "access": 
									pluginAssembly = Assembly.LoadFrom("D:\\Visual Studio Projects\\easyGen2\\AccessConnector_PHP\\bin\\Debug\\AccessConnector_PHP.dll");
									break;
								default: 
									pluginAssembly = Assembly.LoadFrom("D:\\Visual Studio Projects\\easyGen2\\MySQLDatabaseConnector_PHP\\bin\\Debug\\MySQLDatabaseConnector_PHP.dll");
									break;
							}
						}else {	//use live vars here
							XmlNode connectionNode = Preq.PlugInsDom.GetElementById(connection.Attributes["plugin"].Value);	//try known (id) plugin name
							if (connectionNode == null) {
								connectionNode = Preq.PlugInsDom.SelectSingleNode("/plugins/datasources/datasource[@name='" + connection.Attributes["plugin"].Value + "']");
							}
							pluginAssembly = Assembly.LoadFrom(connectionNode.Attributes["dll"].Value.Replace(".dll", "_php.dll"));
						}

						ResourceManager pluginResourceMgr = new ResourceManager("Minotor.easyGen.PlugIns.code", pluginAssembly);

						// A data source's closeConnection text is appended only if not already
						// present, so several unique checks on one data source close it once.
						string recordsetEnd = pluginResourceMgr.GetString("closeConnection");
						recordsetEnd = recordsetEnd.Replace("{ID}", dataSource);
						if (source.ToString().IndexOf(recordsetEnd) < 0) {
							source.Append(recordsetEnd);
						}
						break;
				}
			}

			XmlNode actionTrue = inXmlNode.SelectSingleNode("true");
			XmlNode actionFalse = inXmlNode.SelectSingleNode("false");
			if (actionTrue == null && actionFalse == null) {
				return source;
			}

			Assembly assembly = Assembly.GetExecutingAssembly();
			ResourceManager resourceMgr = new ResourceManager("Minotor.easyGen.PlugIns.code", assembly);

			if (actionTrue != null) {
				XmlNodeList trueActions = inXmlNode.SelectSingleNode("true").ChildNodes;
				foreach(XmlNode subAction in trueActions) {
					if (subAction != null && subAction.HasChildNodes) {
						source = TidyAction(page, subAction, source);
					}
				}
			}
			if (actionFalse != null) {
				XmlNodeList falseActions = inXmlNode.SelectSingleNode("false").ChildNodes;
				foreach(XmlNode subAction in falseActions) {
					if (subAction != null && subAction.HasChildNodes) {
						source = TidyAction(page, subAction, source);
					}
				}
			}

			return source;
		}
		#endregion
		#region
		/// <summary>
		/// Returns a new builder holding only the loop template; the page, the node and the passed
		/// source are not used.
		/// </summary>
		public StringBuilder Loop(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			ResourceManager resourceMgr = new ResourceManager("Minotor.easyGen.PlugIns.code", assembly);

			return new StringBuilder(resourceMgr.GetString("loop"));
		}
		#endregion
		#region
		/// <summary>
		/// Same as Loop, with the loop2 template.
		/// </summary>
		public StringBuilder Loop2(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			ResourceManager resourceMgr = new ResourceManager("Minotor.easyGen.PlugIns.code", assembly);

			return new StringBuilder(resourceMgr.GetString("loop2"));
		}
		/// <summary>
		/// The server generator is found from the project's script/server value, by ID first and
		/// then by name under generators, and its dll is loaded from the listed path. GenSource
		/// receives the page, the action node and the current source, and the builder it returns
		/// becomes the caller's source.
		/// </summary>
		private StringBuilder AddAction(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			string serverId = Preq.ProjectDom.SelectSingleNode("/project/script/server").InnerText;

			XmlNode generatorNode = Preq.PlugInsDom.GetElementById(serverId);	//try known (id) plugin name
			if (generatorNode == null) {
				generatorNode = Preq.PlugInsDom.SelectSingleNode("/plugins/generators/generator[@name='" + serverId + "']");
			}

			Assembly generatorAssembly = Assembly.LoadFrom(generatorNode.Attributes["dll"].Value);
			Type generatorType = generatorAssembly.GetType("Minotor.easyGen.PlugIns.Generators.Generator");
			object generatorInstance = Activator.CreateInstance(generatorType);
			object[] generatorParams = new object[3];
			generatorParams[0] = page;
			generatorParams[1] = inXmlNode;
			generatorParams[2] = source;
			object result = generatorType.InvokeMember("GenSource", BindingFlags.InvokeMethod, null, generatorInstance, generatorParams);
			return (StringBuilder) result;
		}
		/// <summary>
		/// Same lookup and loading as AddAction, but calls GenTidySource.
		/// </summary>
		private StringBuilder TidyAction(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
		{
			string serverId = Preq.ProjectDom.SelectSingleNode("/project/script/server").InnerText;

			XmlNode generatorNode = Preq.PlugInsDom.GetElementById(serverId);	//try known (id) plugin name
			if (generatorNode == null) {
				generatorNode = Preq.PlugInsDom.SelectSingleNode("/plugins/generators/generator[@name='" + serverId + "']");
			}

			Assembly generatorAssembly = Assembly.LoadFrom(generatorNode.Attributes["dll"].Value);
			Type generatorType = generatorAssembly.GetType("Minotor.easyGen.PlugIns.Generators.Generator");
			object generatorInstance = Activator.CreateInstance(generatorType);
			object[] generatorParams = new object[3];
			generatorParams[0] = page;
			generatorParams[1] = inXmlNode;
			generatorParams[2] = source;
			object result = generatorType.InvokeMember("GenTidySource", BindingFlags.InvokeMethod, null, generatorInstance, generatorParams);
			return (StringBuilder) result;
		}
		#endregion
	}
}
