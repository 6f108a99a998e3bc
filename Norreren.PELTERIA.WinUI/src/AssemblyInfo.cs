using System.Reflection;

// read by AboutForm
[assembly: AssemblyTitle("Handheld Contact")]
[assembly: AssemblyCompany("Norreren")]
[assembly: AssemblyProduct("Handheld Contact")]
[assembly: AssemblyCopyright("Copyright \u00A9 Norreren")]
[assembly: AssemblyTrademark("Norreren")]
