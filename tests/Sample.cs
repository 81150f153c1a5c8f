using System;
using System.IO;
using Minotor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// A fresh copy of example/site in a temporary folder, made the current folder, with bin
	/// pointing at the built plug-ins, and loaded into Preq as the designer does.
	/// </summary>
	public class Sample
	{
		public static string Root;

		public static string Load()
		{
			string example = Environment.GetEnvironmentVariable("EASYGEN_EXAMPLE");
			string dir = Path.GetDirectoryName(typeof(Sample).Assembly.Location);
			while (example == null && dir != null)
			{
				if (Directory.Exists(Path.Combine(dir, "example/site"))) example = Path.Combine(dir, "example");
				dir = Path.GetDirectoryName(dir);
			}
			Root = Path.Combine(Path.GetTempPath(), "easygen-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Root);
			Copy(Path.Combine(example, "site"), Path.Combine(Root, "site"));
			System.Diagnostics.Process.Start("ln", "-s " + Path.Combine(example, "bin") + " " + Path.Combine(Root, "bin")).WaitForExit();
			Environment.CurrentDirectory = Root;
			Preq.ProjectDom = new System.Xml.XmlDocument();
			Preq.ProjectDom.Load("site/project.egproj");
			Preq.PlugInsDom = new System.Xml.XmlDocument();
			Preq.PlugInsDom.Load("site/plugins.xml");
			return Root;
		}

		/// <summary>
		/// A private field of a form, such as one of its controls; null when it has none.
		/// </summary>
		public static object Field(object o, string name)
		{
			System.Reflection.FieldInfo field = o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			return (field == null)? null: field.GetValue(o);
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			}
			foreach (string folder in Directory.GetDirectories(from))
			{
				Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
			}
		}
	}
}
