using System.Reflection;
using System.Runtime.CompilerServices;

//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle("Validate Form Input")]
[assembly: AssemblyDescription("This plug-in allows users to apply certain restrictions to inputs from their users.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Minotor Consulting Ltd")]
[assembly: AssemblyProduct("easyGen")]
[assembly: AssemblyCopyright("Copyright © 2004 Minotor Consulting Ltd")]
[assembly: AssemblyTrademark("easyGen (tm)")]
[assembly: AssemblyCulture("")]		
//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision

[assembly: AssemblyVersion("1.0.*")]

//
// Double click on AssemblyInfo.cs in the Solution Explorer to modify any of
// these values or add additional assemblies between the <assembly></assembly>
// tags. Most of the time these values will not need to be changed.
//
