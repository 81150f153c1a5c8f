/*
 * Synchronizes a MySQL database schema with an XML designer file in both directions. Import reads
 * every table and its columns from the server and merges them into the file's
 * datasource/tables/table/fields/field nodes, creating the file with a name and connection if it
 * is absent; Export reads that file and issues CREATE TABLE or ALTER TABLE ADD statements for
 * tables and columns the server lacks. Both methods report their outcome as a string, "Success" or
 * an exception message, instead of throwing from their try blocks. GetEGType and AddAttributes
 * translate between MySQL types and the file's type names, and QuoteName wraps every table or
 * column name placed into the built SQL. The field attributes Import writes with bool.ToString
 * ("True"/"False") are the exact strings AddAttributes compares against during Export.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using MySql.Data.MySqlClient;

using System.IO;

namespace Minotor.easyGen.PlugIns.DataSources
{
	/// <summary>
	/// Holds no state; each call opens its own connection or connections and loads or writes the
	/// XML file named by its caller.
	/// </summary>
	public class Tools
	{
		/// <summary>
		/// Reads the database structure and writes it to the designer XML
		/// </summary>
		public string Import(string filename, string connectionString, string name)
		{
            // Two connections are needed because the SHOW TABLES reader stays open on the first
            // while each table's SHOW COLUMNS runs, and a MySqlConnection allows only one open
            // data reader at a time.
            MySqlConnection dbConn = new MySqlConnection();
            MySqlConnection dbConn2 = new MySqlConnection();

            // The stripped string is the one written into a newly created file's connection node,
            // so the stored connection never carries that option.
            connectionString = connectionString.Replace("COMMAND LOGGING=false", "");

            XmlDocument xDoc = new XmlDocument();

            XmlElement xDataSource, xTables;

            // An existing file must have a datasource root holding a tables element; both are
            // looked up and then used directly.
            if (File.Exists(filename))
            {
                xDoc.Load(filename);
                xDataSource = (XmlElement)xDoc.SelectSingleNode("datasource");
                xTables = (XmlElement)xDataSource.SelectSingleNode("tables");
            }
            else
            {
                //Create the XML doc file
                xDataSource = xDoc.CreateElement("datasource");
                XmlElement xName = xDoc.CreateElement("name");
                xName.InnerText = name;
                xDataSource.AppendChild(xName);
                XmlElement xConnection = xDoc.CreateElement("connection");
                xConnection.SetAttribute("plugin", "mysql");
                xConnection.InnerText = connectionString;
                xDataSource.AppendChild(xConnection);
                xTables = xDoc.CreateElement("tables");
                xDataSource.AppendChild(xTables);
                xDoc.AppendChild(xDataSource);
                // Saving here means the skeleton file remains even if connecting or reading below
                // fails, since the catch returns without saving.
                xDoc.Save(filename);
            }

			try
			{
                dbConn.ConnectionString = connectionString;
                dbConn.Open();
                dbConn2.ConnectionString = connectionString;
                dbConn2.Open();
                string tableName;

                MySqlCommand cmd = new MySqlCommand("SHOW TABLES", dbConn);
                MySqlDataReader dr = cmd.ExecuteReader();

                MySqlCommand cmd2;
                MySqlDataReader dr2;

                string sql = "";

                // Each table reported by the server is matched by name against the file; tables
                // that exist only in the file are left as they are.
                while (dr.Read())
                {
                    tableName = dr[0].ToString();
                    //a name with an apostrophe is quoted with double quotes in the XPath
                    string quote = (tableName.IndexOf("'") > -1) ? "\"" : "'";
                    // The predicate selects the table element whose name child equals the table
                    // name, e.g. table[name='orders'].
                    XmlElement xTable = (XmlElement)xTables.SelectSingleNode("table[name=" + quote + tableName + quote + "]");
                    XmlElement xFields;
                    if (xTable == null)
                    {
                        //Create the table node if we are missing it
                        xTable = xDoc.CreateElement("table");
                        XmlElement xTableName = xDoc.CreateElement("name");
                        xTableName.InnerText = tableName;
                        xTable.AppendChild(xTableName);
                        xFields = xDoc.CreateElement("fields");
                    }
                    else
                    {
                        //get the existing fields node
                        xFields = (XmlElement)xTable.SelectSingleNode("fields");
                    }

                    // QuoteName wraps the name in backticks so names with spaces or reserved words
                    // still form valid SQL.
                    sql = "SHOW COLUMNS FROM " + QuoteName(tableName);

                    cmd2 = new MySqlCommand(sql, dbConn2);
                    dr2 = cmd2.ExecuteReader();

                    // isNew stays true until some column of this table matches an existing field
                    // element; only then is the table treated as already attached to the document.
                    bool isNew = true;
                    while (dr2.Read())
                    {
                        string type = dr2["Type"].ToString().ToUpper();
                        string size = "0";
                        // Example: a Type of "int(11) unsigned" is upper-cased to "INT(11)
                        // UNSIGNED", cut to "INT" before the parenthesis, and size becomes "11",
                        // the text between the first "(" and the first ")"; "decimal(10,2)" gives
                        // "DECIMAL" and "10,2". Types without a parenthesis, such as "datetime",
                        // keep size "0".
                        if (type.IndexOf("(") > -1)
                        {
                            type = type.Substring(0, type.IndexOf("("));
                            size = dr2["Type"].ToString().Trim();
                            size = size.Substring(size.IndexOf("(") + 1, size.IndexOf(")") - (size.IndexOf("(") + 1));
                        }
                        // SHOW COLUMNS reports Key as "PRI" or "UNI" for primary and unique keys,
                        // Extra as "auto_increment" for such columns, and Null as "YES" or "NO".
                        bool unique = dr2["Key"].ToString() == "UNI";
                        bool auto = dr2["Extra"].ToString() == "auto_increment";
                        bool key = dr2["Key"].ToString() == "PRI";
                        bool allowNull = dr2["Null"].ToString() == "YES";

                        quote = (dr2["Field"].ToString().IndexOf("'") > -1) ? "\"" : "'";
                        // Fields are matched by their text content, which holds the column name.
                        XmlElement xExisting = (XmlElement)xTable.SelectSingleNode("fields/field[.=" + quote + dr2["Field"].ToString() + quote + "]");
                        if (xExisting != null)
                        {
                            //Make sure that the table isn't completely new
                            isNew = false;

                            //just update properties that might have changed
                            xExisting.SetAttribute("type", GetEGType(type));
                            xExisting.SetAttribute("size", size);
                            xExisting.SetAttribute("auto_increment", auto.ToString());
                            xExisting.SetAttribute("unique", unique.ToString());
                            xExisting.SetAttribute("allow_null", allowNull.ToString());
                            xExisting.SetAttribute("key", key.ToString());
                        }
                        else
                        {
                            //Add the new field to the doc
                            XmlElement xField = xDoc.CreateElement("field");

                            // Fields added here were read from the server, so they already exist
                            // there and are marked live at once; Export marks fields live only
                            // after creating them.
                            xField.SetAttribute("live", "true");

                            xField.SetAttribute("type", GetEGType(type));
                            xField.SetAttribute("size", size);
                            xField.SetAttribute("auto_increment", auto.ToString());
                            xField.SetAttribute("unique", unique.ToString());
                            xField.SetAttribute("allow_null", allowNull.ToString());
                            xField.SetAttribute("key", key.ToString());
                            xField.InnerText = dr2["Field"].ToString();
                                
                            xFields.AppendChild(xField);
                        }
                    }

                    if(isNew)
                    {
                        // When the table had no element yet, the freshly built fields container
                        // and table are attached here, after all its columns have been added to
                        // them.
                        xTable.AppendChild(xFields);
                        xTables.AppendChild(xTable);
                    }

                    //close the reader
                    dr2.Close();
                }

                //close the reader
                dr.Close();


                // Only this save persists the merged tables and fields; field elements whose
                // columns are no longer on the server are not removed.
                xDoc.Save(filename);

                return "Success";
            }
            catch (Exception ex)
            {
                // A failure in connecting, querying or saving is returned as the message text, so
                // callers must compare the result with "Success".
                return ex.Message;
            }
            finally
            {
                // Both connections are closed on every exit from the try, whether the import
                // succeeded or not.
                dbConn.Close();
                dbConn2.Close();
            }

        }

        /// <summary>
        /// Actually updates the database to match the defined structure
        /// </summary>
        public string Export(string filename, string connectionString)
        {
            // The connection is created outside the try so the finally block can close it on every
            // exit, including the early returns after a failed statement.
            MySqlConnection dbConn = new MySqlConnection();
            try
            {
                //Strip out mySQL specific params that can cause confusion with exports and datasets
                connectionString = connectionString.Replace("COMMAND LOGGING=false", "");

                dbConn.ConnectionString = connectionString;
                dbConn.Open();

                MySqlCommand cmd = new MySqlCommand("SHOW TABLES", dbConn);
                MySqlDataReader dr = cmd.ExecuteReader();

                //Loop through and write all the table names into an array
                ArrayList tables = new ArrayList();
                // Table names are collected first and the reader closed, because the same
                // connection is then reused for each SHOW COLUMNS and DDL statement.
                while (dr.Read())
                {
                    tables.Add(dr[0].ToString());
                }
                dr.Close();

                //Open the designer XML
                XmlDocument xDoc = new XmlDocument();
                // Unlike Import, Export requires the file to exist; a missing or malformed file
                // ends in the outer catch and its message is returned.
                xDoc.Load(filename);

                //get nodes for tables
                XmlNodeList xTables = xDoc.SelectNodes("datasource/tables/table");
                //loop through tables in the XML
                foreach (XmlNode tb in xTables)
                {
                    string tableName = tb.SelectSingleNode("name").InnerText;

                    //Make sure that the table actually EXISTS on the database
                    if (tables.Contains(tableName))
                    {
                        //Table exists, so we are adding or editing fields
                        string sql = "SHOW COLUMNS FROM " + QuoteName(tableName);

                        cmd = new MySqlCommand(sql, dbConn);
                        dr = cmd.ExecuteReader();

                        // Maps each column name to its Type, Key, Extra and Null values; only the
                        // keys are read below, to decide which columns are missing.
                        Hashtable fields = new Hashtable();

                        while (dr.Read())
                        {
                            string[] fieldData = new string[4]{dr["Type"].ToString(),dr["Key"].ToString(),dr["Extra"].ToString(),dr["Null"].ToString()};
                            fields.Add(dr[0].ToString(), fieldData);
                        }

                        //remember to close TO ALLOW THE QUERIES BELOW
                        dr.Close();

                        XmlNodeList xFields = tb.SelectNodes("fields/field");
                        //Loop through fields defined by easyGen
                        foreach (XmlElement fd in xFields)
                        {
                            string columnName = fd.InnerText;
                            //only write this field if it isn't on the database yet
                            bool write = false;
                            // Columns already on the server are never altered, even if the file
                            // now gives a different type or size; only absent ones yield a
                            // statement such as ALTER TABLE `orders` ADD `note` VARCHAR(45).
                            if (!fields.ContainsKey(columnName))
                            {
                                //ADD THE COLUMN
                                sql = "ALTER TABLE " + QuoteName(tableName) + " ADD " + QuoteName(columnName);
                                //append the rest of the sql
                                sql += AddAttributes(fd);

                                write = true;
                            }

                            if (write)
                            {
                                try
                                {
                                    //Execute the SQL
                                    cmd = new MySqlCommand(sql, dbConn);
                                    cmd.ExecuteNonQuery();
                                    //Set the column as live
                                    fd.SetAttribute("live", "true");
                                }
                                catch (Exception ex)
                                {
                                    if (tableName == null)
                                    {
                                        tableName = "";
                                    }
                                    if (columnName == null)
                                    {
                                        columnName = "";
                                    }
                                    // The message names the failing column as table.column, e.g.
                                    // "... [orders.note]", and returning here leaves later fields
                                    // and tables unattempted.
                                    string message = ex.Message + " [" + tableName + "." + columnName + "]";
                                    //keep the live flags of what was already created
                                    xDoc.Save(filename);
                                    return message;
                                }
                            }
                        }
                    }
                    else
                    {
                        //This is a new table
                        string sql2 = "CREATE TABLE " + QuoteName(tableName);

                        XmlNodeList xFields = tb.SelectNodes("fields/field");
                        sql2 += " (";

                        // sep starts empty so the first column has no leading comma; for fields id
                        // and note the statement becomes CREATE TABLE `t` (`id` INT ..., `note`
                        // VARCHAR(45));.
                        string sep = "";
                        //build the column list in here...
                        foreach (XmlElement fd in xFields)
                        {
                            string columnName = fd.InnerText;
                            sql2 += sep;
                            //ADD the column name
                            sql2 += QuoteName(columnName);
                            //Add the rest of the sql
                            sql2 += AddAttributes(fd);

                            sep = ", ";
                        }

                        sql2 += ");";

                        try
                        {
                            cmd = new MySqlCommand(sql2, dbConn);
                            cmd.ExecuteNonQuery();

                            //loop through and set all fields as live, of course they are, we just created them
                            foreach (XmlElement fd in xFields)
                            {
                                // Fields are marked live only after the whole CREATE TABLE
                                // succeeds, since one statement creates all of its columns.
                                fd.SetAttribute("live", "true");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (tableName == null)
                            {
                                tableName = "";
                            }
                            // Only the table is named here because the statement covers all of its
                            // columns at once.
                            string message = ex.Message + " [" + tableName + "]";
                            //keep the live flags of what was already created
                            xDoc.Save(filename);
                            return message;
                        }
                    }
                }

                // Reached only when every statement succeeded; saving records the new live flags.
                xDoc.Save(filename);

                return "Success";
            }
            catch (Exception ex)
            {
                // Errors outside the per-statement handlers, such as a failed connection, file
                // load or SHOW query, come back as the bare exception message without saving the
                // file.
                return ex.Message;
            }
            finally
            {
                dbConn.Close();
            }
        }

        private static string QuoteName(string name)
        {
            // Example: my`tbl becomes `my``tbl`, doubling the inner backtick so it stays part of
            // the name; a null name is treated as empty.
            return "`" + (name ?? "").Replace("`", "``") + "`";
        }

        /// <summary>
        /// Turns database types into easyGen datatypes
        /// </summary>
        private string GetEGType(string dbType)
        {
            // Several MySQL types collapse onto one designer type, so a round trip through
            // AddAttributes yields a representative type: BIGINT becomes SINGLE and is created
            // again as INT, FLOAT becomes DOUBLE and is created as DECIMAL, and ENUM becomes BOOL.
            // Any type not listed falls back to TEXT.
            string returnType = "TEXT";

            // Upper-casing makes the match case-insensitive for any caller, although Import
            // already passes an upper-cased name.
            switch (dbType.ToUpper())
            {
                case "BIT":
                case "BOOL":
                case "BOOLEAN":
                case "ENUM":
                    returnType = "BOOL";
                    break;
                case "TINYINT":
                case "SMALLINT":
                case "MEDIUMINT":
                case "INT":
                case "INTEGER":
                case "BIGINT":
                case "REAL":
                    returnType = "SINGLE";
                    break;
                case "FLOAT":
                case "DOUBLE":
                case "DOUBLE PRECISION":
                case "DECIMAL":
                case "DEC":
                case "NUMERIC":
                case "FIXED":
                    returnType = "DOUBLE";
                    break;
                case "DATE":
                case "DATETIME":
                case "TIMESTAMP":
                case "TIME":
                case "YEAR":
                    returnType = "DATE";
                    break;
                case "CHAR":
                case "TINYTEXT":
                case "VARCHAR":
                    returnType = "TEXT";
                    break;
                case "TEXT":
                case "MEDIUMTEXT":
                case "LONGTEXT":
                case "TINYBLOB":
                case "BLOB":
                case "MEDIUMBLOB":
                case "LONGBLOB":
                    returnType = "MEMO";
                    break;
                default:
                    returnType = "TEXT";
                    break;
            }

            return returnType;
        }

        /// <summary>
        /// Builds the column definition that follows a quoted column name, starting with a space,
        /// from the field's type, size, unique, allow_null, auto_increment and key attributes, all
        /// of which must be present. Example: type SINGLE, auto_increment True, allow_null False,
        /// key True yields " INT NOT NULL AUTO_INCREMENT PRIMARY KEY".
        /// </summary>
        private string AddAttributes(XmlNode xNode)
        {
            string output = "";

            // Each designer type maps back to one MySQL type; BINARY and any unrecognized type
            // become BLOB.
            switch (xNode.Attributes["type"].Value)
            {
                case "BOOL":
                    output += " BOOL";
                    break;
                case "TEXT":
                    output += " VARCHAR";
                    break;
                case "MEMO":
                    output += " LONGTEXT";
                    break;
                case "SINGLE":
                    output += " INT";
                    break;
                case "DOUBLE":
                    output += " DECIMAL";
                    break;
                case "DATE":
                    output += " DATETIME";
                    break;
                case "BINARY":
                    output += " BLOB";
                    break;
                default:
                    output += " BLOB";
                    break;
            }

            string size = xNode.Attributes["size"].Value;
            // A length is appended only for VARCHAR, INT and DECIMAL columns that are not
            // auto-increment; the checks look for the type keyword already placed in output.
            if (xNode.Attributes["auto_increment"].Value != "True" && output.IndexOf("BOOL") < 0 && output.IndexOf("DATETIME") < 0 && output.IndexOf("BLOB") < 0 && output.IndexOf("LONGTEXT") < 0)
            {
                // The parse only decides whether the size is appended; the text written is the
                // size with dots turned into commas, so 10.2 is emitted as (10,2) and a plain 45
                // as (45). A negative size appends nothing.
                if (size.IndexOf(".") > -1 || size.IndexOf(",") > -1)
                {
                    if (Double.Parse(size) > -1)
                    {
                        output += "(" + size.Replace(".", ",") + ")";
                    }
                }
                else
                {
                    if(Int32.Parse(size)>-1)
                    {
                        output += "(" + size + ")";
                    }
                }
            }
            if (xNode.Attributes["unique"].Value == "True")
            {
                output += " UNIQUE";
            }
            if (xNode.Attributes["allow_null"].Value == "False")
            {
                output += " NOT NULL";
            }
            if (xNode.Attributes["auto_increment"].Value == "True")
            {
                output += " AUTO_INCREMENT";
            }
            if (xNode.Attributes["key"].Value == "True")
            {
                // A primary key implies uniqueness, so any UNIQUE keyword added above is removed
                // before PRIMARY KEY is appended.
                output = output.Replace("UNIQUE", "");
                output += " PRIMARY KEY";
            }

            return output;
        }
    }
}
