/*
 * Turns a block of table markup into a repeating region of server script. Generate splits the
 * markup into the part before the rows, the row markup and the part after. It then asks an
 * external load_records plug-in for a loop template and fills that template's placeholders with
 * the row markup, generated total and calculation lines, and optional alternating row colours. The
 * three string fields carry the split markup between StripTag, GetBlock and Generate, so Generate
 * resets them before the helpers run. GetValue renders column values that are themselves elements
 * through a server-script plug-in.
 */
using System;
using System.Xml;
using System.Text;
using System.Reflection;
using System.Resources;

namespace Minotor.easyGen.PlugIns.Actions
{
    public class Generator
    {

        /// <summary>
        /// Markup still being split; StripTag and GetBlock cut pieces out of it, and what remains
        /// after Generate's splitting is the row markup to repeat.
        /// </summary>
        string code = null;
        /// <summary>
        /// Markup placed before the rows, built up by appending; a null value acts as empty when
        /// concatenated.
        /// </summary>
        string preCode = null;
        /// <summary>
        /// Markup placed after the rows, built by prepending, so later stripped closing tags end up
        /// ahead of earlier ones.
        /// </summary>
        string postCode = null;

        /// <summary>
        /// Moves the first opening tag and the first closing tag of the given name out of code,
        /// onto the end of preCode and the start of postCode. Indices come from a lowercased copy
        /// so the match ignores case, while the text is cut from the original. A tag with no
        /// closing '&gt;' is left in place.
        /// </summary>
        void StripTag(string tag)
        {
            int i;

            i = code.ToLower().IndexOf("<" + tag);
            if (i > -1)
            {
                int x = code.ToLower().IndexOf(">", i);
                if (x > -1)
                {
                    preCode += code.Substring(i, x + 1 - i);
                    code = code.Remove(i, x + 1 - i);
                }
            }

            i = code.ToLower().IndexOf("</" + tag);
            if (i > -1)
            {
                int x = code.ToLower().IndexOf(">", i);
                if (x > -1)
                {
                    postCode = code.Substring(i, x + 1 - i) + postCode;
                    code = code.Remove(i, x + 1 - i);
                }
            }

        }

        /// <summary>
        /// Cuts the element from its first opening tag through the '&gt;' of the next closing tag
        /// and returns it. When either end is missing, it returns an empty string and leaves code
        /// unchanged.
        /// </summary>
        string GetBlock(string tag)
        {
            int x, y;
            string result = "";

            x = code.ToLower().IndexOf("<" + tag);
            if (x > -1)
            {
                // If the closing tag is absent, y stays -1 and the block is left in the code.
                y = code.ToLower().IndexOf("</" + tag, x);
                if (y > -1) y = code.ToLower().IndexOf(">", y);
                if (y > -1)
                {
                    result = code.Substring(x, y + 1 - x);
                    code = code.Remove(x, y + 1 - x);
                }
            }

            return result;
        }

        /// <summary>
        /// When the node's first child is an element, the value is generated: the server plug-in
        /// named in the project settings is loaded from its dll attribute, and its GenSource is
        /// called with the page, that element and a fresh StringBuilder. Otherwise the node's text
        /// is used as it stands.
        /// </summary>
        string GetValue(XmlDocument page, XmlNode xNode)
        {
            if (xNode.FirstChild.NodeType == XmlNodeType.Element)
            {
                object[] oParams = new object[3];
                string serverPlugIn, dllPath;
                Assembly dll;

                serverPlugIn = Preq.ProjectDom.SelectSingleNode("/project/script/server").InnerText;
                XmlNode serverNode = Preq.PlugInsDom.GetElementById(serverPlugIn);
                dllPath = serverNode.Attributes["dll"].Value;
                dll = Assembly.LoadFrom(dllPath);
                Type clsType = dll.GetType("Minotor.easyGen.PlugIns.Generators.Generator");
                object generator = Activator.CreateInstance(clsType);

                oParams[0] = page;
                oParams[1] = xNode.FirstChild;
                oParams[2] = new System.Text.StringBuilder();
                object returnObj = clsType.InvokeMember("GenSource", BindingFlags.InvokeMethod, null, generator, oParams);

                return returnObj.ToString();
            }
            else
            {
                return xNode.InnerText;
            }
        }

        public StringBuilder Generate(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
        {
            // A node whose first child is text leaves the source as it is. A node with an output
            // child appends only the normalised output name. Otherwise the result is a new builder
            // holding the filled template, or the split pieces joined back together if any step
            // throws.
            if (inXmlNode.FirstChild.NodeType == XmlNodeType.Text)
            {
                return source;
            }
            else
            {
                if (inXmlNode.SelectSingleNode("output") != null)
                {
                    string outputName = inXmlNode.SelectSingleNode("output").InnerText;
                    // Normalising drops colons, spaces and dots and lowercases, so 'Sales: Total'
                    // becomes 'salestotal'; totals and calculations below are named by the same
                    // rule.
                    outputName = outputName.Replace(":", "").Replace(" ", "").Replace(".", "").ToLower();
                    source.Append(outputName);
                    return source;
                }

                // The loop plug-in receives the original source builder, not the split markup.
                object[] oParams = new object[3];
                oParams[0] = page;
                oParams[1] = inXmlNode;
                oParams[2] = source;

                string output;
                code = source.ToString();
                preCode = null;
                postCode = null;

                // For <table><thead>H</thead><tbody>R</tbody><tfoot>F</tfoot></table>, preCode
                // ends as <table><thead>H</thead><tbody>, postCode as
                // </tbody><tfoot>F</tfoot></table>, and code keeps only R, so tfoot always follows
                // the rows.
                StripTag("table");
                preCode += GetBlock("thead");
                postCode = GetBlock("tfoot") + postCode;
                StripTag("tbody");

                // The fallback output in the catch also carries this flattened, trimmed row
                // markup.
                code = code.Replace("\n", "");
                code = code.Trim();

                try
                {
                    Assembly dll;

                    // In testing mode the loop plug-in comes from a fixed path. Otherwise its path
                    // comes from the load_records plug-in entry, looked up by id and then by name,
                    // with the ASPJScript variant chosen by renaming the file.
                    if (Preq.Testing)
                    {
                        string dllPath = @"D:\Visual Studio Projects\easyGen2\LoadRecordsWizard_ASPJScript\bin\Debug\LoadRecordsWizard_ASPJScript.dll";
                        dll = Assembly.LoadFrom(dllPath);
                    }
                    else
                    {
                        XmlNode xNode = Preq.PlugInsDom.GetElementById("load_records");
                        if (xNode == null)
                        {
                            xNode = Preq.PlugInsDom.SelectSingleNode("/plugins/actions/action[@name='load_records']");
                        }
                        dll = Assembly.LoadFrom(xNode.Attributes["dll"].Value.Replace(".dll", "_ASPJScript.dll"));
                    }

                    Type clsType = dll.GetType("Minotor.easyGen.PlugIns.Actions.Generator");
                    object generator = Activator.CreateInstance(clsType);

                    // The template returned by Loop carries the {POINTER}, {SOURCE}, {PRESOURCE}
                    // and {POSTSOURCE} placeholders filled in below.
                    object returnObj = clsType.InvokeMember("Loop", BindingFlags.InvokeMethod, null, generator, oParams);
                    output = returnObj.ToString();
                    string tablePointer = inXmlNode.SelectSingleNode("pointer").InnerText;

                    dll = Assembly.GetExecutingAssembly();
                    ResourceManager rm = new ResourceManager("Minotor.easyGen.PlugIns.code", dll);
                    string totalsVars = "";
                    string totals = "";
                    // Each total adds one line from the 'total' resource and one declaration from
                    // 'decTotal', both keyed by the normalised name.
                    foreach (XmlNode xNode in inXmlNode.SelectNodes("totals/total"))
                    {
                        string xTotal = GetValue(page, xNode.SelectSingleNode("column")) ;
                        // A value beginning with CALCULATE is normalised like a name, so
                        // 'CALCULATE: Net Price' becomes 'calculatenetprice'.
                        if (xTotal.StartsWith("CALCULATE"))
                        {
                            xTotal = xTotal.Replace(":", "").Replace(" ", "").Replace(".", "").ToLower();
                        }

                        string xName = xNode.SelectSingleNode("name").InnerText;
                        xName = xName.Replace(":", "").Replace(" ", "").Replace(".", "").ToLower(); 
                        totals += rm.GetString("total").Replace("{NAME}", xName ).Replace("{VALUE}", xTotal );
                        totalsVars += rm.GetString("decTotal").Replace("{NAME}", xName);
                    }
                    string calcs = "";
                    foreach (XmlNode xNode in inXmlNode.SelectNodes("calculations/calculate"))
                    {
                        string xName = xNode.SelectSingleNode("name").InnerText;
                        xName = xName.Replace(":", "").Replace(" ", "").Replace(".", "").ToLower();
                        string xCalc = xNode.SelectSingleNode("calculation").InnerText;
                        if (xCalc.Length > 0)
                        {
                            // Splitting on single spaces relies on operands and operators being
                            // space-separated, so spaces inside a bracketed name are dropped first
                            // (its normalising drops them anyway); "x" and "÷" are mapped to script
                            // operators next, and the trailing space keeps them as separate tokens.
                            xCalc = System.Text.RegularExpressions.Regex.Replace(xCalc, " (?=[^\\[\\]]*\\])", "");
                            xCalc = xCalc.Replace(" x ", " * ").Replace(" ÷ ", " / ");
                            string[] xCalcs = xCalc.Split(' ');
                            // Tokens that parse as numbers stay as they are, and so do operators
                            // and any other token with no dot and no leading bracket.
                            for (int j = 0; j < xCalcs.Length; j++)
                            {
                                try
                                {
                                    double.Parse(xCalcs[j], System.Globalization.CultureInfo.InvariantCulture);
                                }
                                catch
                                {
                                    // A dotted token becomes a field read on the pointer:
                                    // 'Orders.Tax' with pointer rs gives eg_rs("Tax"). The dot
                                    // test comes first, so a bracketed token containing a dot
                                    // takes this route.
                                    if (xCalcs[j].IndexOf(".") > -1)
                                    {
                                        xCalcs[j] = xCalcs[j].Remove(0, xCalcs[j].IndexOf(".") + 1);
                                        xCalcs[j] = "eg_" + tablePointer + "(\"" + xCalcs[j] + "\")";
                                    }
                                    else if (xCalcs[j].StartsWith("["))
                                    {
                                        // A bracketed token names another calculation: '[Net
                                        // Price]', already '[NetPrice]' after the regex, becomes
                                        // eg_calculatenetprice.
                                        xCalcs[j] = "eg_calculate" + xCalcs[j].Substring(1, xCalcs[j].Length - 2).Replace(":", "").Replace(" ", "").Replace(".", "").ToLower();
                                    }
                                }
                            }
                            xCalc = string.Join(" ", xCalcs);
                        }
                        else
                        {
                            // An empty calculation yields the value 0.
                            xCalc = "0";
                        }
                        calcs += rm.GetString("calcs").Replace("{NAME}", xName).Replace("{VALUE}", xCalc);
                    }

                    // With matching even and odd colours, head and tail stay as plain script-close
                    // markers and no row switching is generated.
                    string head = "%>\n\r";
                    string tail = "%>\n\r";
                    if ((inXmlNode.SelectSingleNode("even/back").InnerText != inXmlNode.SelectSingleNode("odd/back").InnerText ||
                        inXmlNode.SelectSingleNode("even/text").InnerText != inXmlNode.SelectSingleNode("odd/text").InnerText))
                    {
                        head = rm.GetString("define");
                        tail = rm.GetString("switch");
                        tail = tail.Replace("{BG1}", inXmlNode.SelectSingleNode("even/back").InnerText);
                        tail = tail.Replace("{F1}", inXmlNode.SelectSingleNode("even/text").InnerText);
                        tail = tail.Replace("{BG2}", inXmlNode.SelectSingleNode("odd/back").InnerText);
                        tail = tail.Replace("{F2}", inXmlNode.SelectSingleNode("odd/text").InnerText);

                        int x;
                        int y;

                        x = code.ToLower().IndexOf("<tr");
                        if (x > -1)
                        {
                            y = code.ToLower().IndexOf(">", x);
                            string rowTag = code.Substring(x, y + 1 - x);
                            // Every occurrence of the first row's opening tag text is replaced
                            // with the 'tr' resource.
                            code = code.Replace(rowTag, rm.GetString("tr"));
                        }
                    }

                    output = output.Replace("{POINTER}", inXmlNode.SelectSingleNode("pointer").InnerText);
                    // Each replacement swallows the script-close and line break before its
                    // placeholder, so head and tail supply their own. The calculations and totals
                    // come before the row markup.
                    output = output.Replace("%>\r\n{SOURCE}", calcs + totals + tail + code);
                    output = output.Replace("%>\r\n{PRESOURCE}", totalsVars + head + preCode);
                    output = output.Replace("{POSTSOURCE}", postCode);
                }
                catch
                {
                    // On any failure, such as a missing node or a plug-in that cannot be loaded,
                    // the split pieces are rejoined in order without the loop.
                    output = preCode + code + postCode;
                }

                return new System.Text.StringBuilder().Append(output);
            }
        }

        public StringBuilder TidyUp(XmlDocument page, XmlNode inXmlNode, StringBuilder source)
        {
            // Makes no change and hands back the builder it was given.
            return source;
        }
    }
}
