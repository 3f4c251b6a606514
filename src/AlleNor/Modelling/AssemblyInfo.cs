using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("AlleNor")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("AlleNor")]
[assembly: AssemblyCopyright("Copyright ©  2008")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("3.7.0.0")]

// The tests reach the internal template processing (TemplateProcessor) the page generators use.
[assembly: InternalsVisibleTo("BackEnd.Tests")]
