using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Minotor.easyGen.HTML_Parser;

namespace Minotor.easyGen.LookUpControl
{
	public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

	public class ValueChangedEventArgs : EventArgs
	{
		public string Value;

		public ValueChangedEventArgs(string value)
		{
			Value = value;
		}
	}

	/// <summary>
	/// The dynamic-value picker: the upper box chooses a source the LookUp...values switches
	/// offer, the lower one a value of it: a POST or GET field of the page's forms (/page/tmp),
	/// an output of an action placed before XmlNodeInsertAfter, or a name typed for SESSION,
	/// COOKIE, URL, VAR or a TEXT literal. XmlLookUpValue is the chosen value as XML:
	/// &lt;get_value&gt;&lt;type&gt;POST&lt;/type&gt;&lt;name&gt;email&lt;/name&gt;&lt;/get_value&gt;, or for an
	/// action output the element the action's GetInternalElement builds.
	/// </summary>
	public class LookUp : System.Windows.Forms.UserControl
	{
		private static string[] sources = new string[] {"POST", "GET", "SESSION", "COOKIE", "URL", "VAR", "TEXT", "ACTION"};
		private Hashtable offered = new Hashtable();
		private ArrayList actionNodes = new ArrayList();
		private ComboBox cboSource = new ComboBox();
		private ComboBox cboValue = new ComboBox();
		private XmlDocument pageDom;
		private XmlNode xmlNodeInsertAfter;
		private int currentPageId;
		private bool documentIds;
		private string lastValue = "";

		public event ValueChangedEventHandler ValueChanged;

		public LookUp()
		{
			cboSource.DropDownStyle = ComboBoxStyle.DropDownList;
			// The source box docks first, so it is the upper one.
			cboSource.Dock = DockStyle.Top;
			cboValue.Dock = DockStyle.Top;
			cboSource.SelectedIndexChanged += new EventHandler(cboSource_SelectedIndexChanged);
			cboValue.SelectedIndexChanged += new EventHandler(cboValue_TextChanged);
			cboValue.TextChanged += new EventHandler(cboValue_TextChanged);
			Controls.Add(cboValue);
			Controls.Add(cboSource);
		}

		public bool LookUpPOSTvalues
		{
			get { return Offers("POST"); }
			set { Offer("POST", value); }
		}

		public bool LookUpGETvalues
		{
			get { return Offers("GET"); }
			set { Offer("GET", value); }
		}

		public bool LookUpSESSIONvalues
		{
			get { return Offers("SESSION"); }
			set { Offer("SESSION", value); }
		}

		public bool LookUpCOOKIEvalues
		{
			get { return Offers("COOKIE"); }
			set { Offer("COOKIE", value); }
		}

		public bool LookUpURLvalues
		{
			get { return Offers("URL"); }
			set { Offer("URL", value); }
		}

		public bool LookUpVARvalues
		{
			get { return Offers("VAR"); }
			set { Offer("VAR", value); }
		}

		public bool LookUpTEXTvalues
		{
			get { return Offers("TEXT"); }
			set { Offer("TEXT", value); }
		}

		public bool LookUpACTIONvalues
		{
			get { return Offers("ACTION"); }
			set { Offer("ACTION", value); }
		}


		// The ids of the page's HTML elements; no caller switches them on, so none are offered.
		public bool LookUpDOCUMENTids
		{
			get { return documentIds; }
			set { documentIds = value; }
		}

		public XmlDocument PageDom
		{
			get { return pageDom; }
			set { pageDom = value; }
		}

		public int CurrentPageId
		{
			get { return currentPageId; }
			set { currentPageId = value; }
		}

		/// <summary>
		/// Actions at or before this node of /page/load (and those holding it) offer their outputs.
		/// </summary>
		public XmlNode XmlNodeInsertAfter
		{
			get { return xmlNodeInsertAfter; }
			set { xmlNodeInsertAfter = value; }
		}

		/// <summary>
		/// The chosen source (POST, GET, ... ACTION); null when none is chosen.
		/// </summary>
		public string LookUpType
		{
			get { return (cboSource.SelectedIndex < 0)? null: cboSource.Text; }
			set
			{
				// A new choice lists its values through cboSource_SelectedIndexChanged.
				cboSource.SelectedIndex = (value == null)? -1: cboSource.Items.IndexOf(value);
			}
		}

		/// <summary>
		/// The chosen value as shown: a field or variable name, a text, or "action: output".
		/// </summary>
		public string ReturnValue
		{
			get { return cboValue.Text; }
			set { cboValue.Text = (value == null)? "": value; }
		}

		public XmlNode XmlLookUpValue
		{
			get
			{
				if (LookUpType == "ACTION")
				{
					return (cboValue.SelectedIndex < 0)? null: (XmlNode)actionNodes[cboValue.SelectedIndex];
				}
				if (LookUpType == null || cboValue.Text.Length < 1)
				{
					return null;
				}
				XmlDocument doc = (pageDom == null)? new XmlDocument(): pageDom;
				XmlNode getValue = doc.CreateElement("get_value");
				getValue.AppendChild(doc.CreateElement("type")).InnerText = LookUpType;
				getValue.AppendChild(doc.CreateElement("name")).InnerText = cboValue.Text;
				return getValue;
			}
			set
			{
				if (value == null)
				{
					LookUpType = null;
				}
				else if (value.Name == "get_value")
				{
					LookUpType = value.SelectSingleNode("type").InnerText;
					cboValue.Text = value.SelectSingleNode("name").InnerText;
				}
				else
				{
					LookUpType = "ACTION";
					int index = -1;
					for (int i = 0; i < actionNodes.Count; i++)
					{
						if (((XmlNode)actionNodes[i]).OuterXml == value.OuterXml)
						{
							index = i;
						}
					}
					// An output no longer listed (its action moved) is kept as it was.
					if (index < 0)
					{
						actionNodes.Add(value);
						index = cboValue.Items.Add(value.InnerText);
					}
					cboValue.SelectedIndex = index;
				}
			}
		}

		private bool Offers(string source)
		{
			return offered[source] != null;
		}

		private void Offer(string source, bool on)
		{
			if (on)
			{
				offered[source] = source;
			}
			else
			{
				offered.Remove(source);
			}
			cboSource.Items.Clear();
			foreach (string s in sources)
			{
				if (Offers(s))
				{
					cboSource.Items.Add(s);
				}
			}
		}

		/// <summary>
		/// Lists the values of the chosen source; an action output must be picked from the list,
		/// the others may be typed.
		/// </summary>
		private void FillValues()
		{
			cboValue.Items.Clear();
			actionNodes.Clear();
			cboValue.DropDownStyle = (LookUpType == "ACTION")? ComboBoxStyle.DropDownList: ComboBoxStyle.DropDown;
			cboValue.Text = "";
			if (LookUpType == "POST" || LookUpType == "GET")
			{
				cboValue.Items.AddRange(FormFields(LookUpType.ToLower()).ToArray());
			}
			else if (LookUpType == "ACTION" && xmlNodeInsertAfter != null)
			{
				foreach (XmlNode action in xmlNodeInsertAfter.SelectNodes("ancestor-or-self::*[ancestor::load] | preceding::*[ancestor::load]"))
				{
					XmlNode plugIn = Preq.PlugInsDom.GetElementById(action.Name);
					if (plugIn != null && action.SelectSingleNode("ancestor::condition") == null)
					{
						AddOutputs(action, plugIn.Attributes["dll"].Value);
					}
				}
			}
		}

		/// <summary>
		/// Lists an action's outputs through its plug-in's static GetActionOutputs (title, pointer,
		/// output names) and keeps the element GetInternalElement builds for each.
		/// </summary>
		private void AddOutputs(XmlNode action, string dll)
		{
			Type type;
			try
			{
				type = Assembly.LoadFrom(dll).GetType("Minotor.easyGen.PlugIns.Actions.Action");
			}
			catch (IOException)
			{
				// A plug-in that is not installed offers nothing.
				return;
			}
			object[] outputs = (object[])type.InvokeMember("GetActionOutputs", BindingFlags.InvokeMethod, null, null,
				new object[] {pageDom, action.CreateNavigator()});
			foreach (object output in (object[])outputs[2])
			{
				cboValue.Items.Add(outputs[0] + ": " + output);
				actionNodes.Add(type.InvokeMember("GetInternalElement", BindingFlags.InvokeMethod, null, null,
					new object[] {pageDom, outputs[1], output.ToString()}));
			}
		}

		/// <summary>
		/// The names of the fields of the page's forms sent with this method (a form without one
		/// sends with get), each once.
		/// </summary>
		private ArrayList FormFields(string method)
		{
			ArrayList fields = new ArrayList();
			XmlNode tmp = (pageDom == null)? null: pageDom.SelectSingleNode("/page/tmp");
			if (tmp == null || !File.Exists(tmp.InnerText))
			{
				return fields;
			}
			ParseHTML parser = new ParseHTML();
			StreamReader sr = new StreamReader(tmp.InnerText);
			parser.Source = sr.ReadToEnd();
			sr.Close();
			string formMethod = null;
			while (!parser.Eof())
			{
				if (parser.Parse() != (char)HTMLChar.HTML_TAG)
				{
					continue;
				}
				AttributeList tag = parser.GetTag();
				string tagName = tag.Name.ToLower();
				if (tagName == "form")
				{
					formMethod = (tag["method"] == null)? "get": tag["method"].Value.ToLower();
				}
				else if (formMethod == method && tag["name"] != null && !fields.Contains(tag["name"].Value)
					&& (tagName == "input" || tagName == "textarea" || tagName == "select"))
				{
					fields.Add(tag["name"].Value);
				}
			}
			return fields;
		}

		private void cboSource_SelectedIndexChanged(object sender, EventArgs e)
		{
			FillValues();
		}

		private void cboValue_TextChanged(object sender, EventArgs e)
		{
			if (cboValue.Text != lastValue)
			{
				lastValue = cboValue.Text;
				if (ValueChanged != null)
				{
					ValueChanged(this, new ValueChangedEventArgs(lastValue));
				}
			}
		}
	}
}
