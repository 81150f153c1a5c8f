using System.Reflection;
[assembly: AssemblyVersion("2.3.2053.18564")]
[assembly: AssemblyCompany("Minotor")]
[assembly: AssemblyProduct("easyGen")]
[assembly: AssemblyCopyright("Copyright © Minotor 2003")]
[assembly: AssemblyTitle("Export")]
[assembly: AssemblyDescription("Export project to your desired location.")]
