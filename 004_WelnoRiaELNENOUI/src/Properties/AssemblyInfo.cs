using System.Reflection;
using System.Runtime.InteropServices;

// Application.ProductName names the single-instance mutex (Program.cs).
[assembly: AssemblyTitle("ELNENO")]
[assembly: AssemblyProduct("ELNENO")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: ComVisible(false)]
