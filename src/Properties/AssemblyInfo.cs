using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("LordeNix")]
[assembly: AssemblyProduct("LordeNix")]
[assembly: AssemblyCompany("LorviTec")]
[assembly: AssemblyVersion("2.0.0.0")]
[assembly: AssemblyFileVersion("2.0.0.0")]
[assembly: SPS.Utility.Reflection.RTMVersion("2.0.0.0")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("LordeNix.Tests")]
