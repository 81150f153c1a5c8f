// Stand-in for the designer's MySQL PHP connector (mysql_php.dll): the connection code and the
// recordset templates that action code generators read.
using System;
using System.Reflection;
using System.Resources;

namespace Minotor.easyGen.PlugIns.DataSources
{
	public class Constructor
	{
		/// <summary>
		/// PHP that opens the connection given as "Server=..;Port=..;Database=..;Uid=..;Pwd=..",
		/// into $eg_conn_{ID}.
		/// </summary>
		public string BuildConnectionString(string connection)
		{
			ResourceManager rm = new ResourceManager("Minotor.easyGen.PlugIns.code", Assembly.GetExecutingAssembly());
			string code = rm.GetString("connection");
			string port = "3306";
			foreach (string pair in connection.Split(';')) {
				string[] item = pair.Split(new char[] { '=' }, 2);
				if (item.Length < 2) {
					continue;
				}
				string value = item[1].Trim().Replace("\\", "\\\\").Replace("'", "\\'");
				switch (item[0].Trim().ToLower()) {
					case "server": case "host": code = code.Replace("{SERVER}", value); break;
					case "port": port = value; break;
					case "database": code = code.Replace("{DATABASE}", value); break;
					case "uid": case "user id": code = code.Replace("{USER}", value); break;
					case "pwd": case "password": code = code.Replace("{PASSWORD}", value); break;
				}
			}
			return code.Replace("{PORT}", port);
		}
	}
}
