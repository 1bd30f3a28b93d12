// Plain stand-in for Launcher_sv.exe, the Navi Master program that "Launcher.exe -N" starts.
// It is another program, not part of this project: it only shows that it was started, and with
// which arguments, on its console and in <its own name>.args beside it.
using System;
using System.IO;
using System.Reflection;

static class LauncherSvStandIn
{
    static void Main(string[] args)
    {
        string line = Path.GetFileName(Assembly.GetEntryAssembly().Location) + " started with: " + string.Join(" ", args);
        Console.WriteLine(line);
        File.AppendAllText(Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".args"), line + Environment.NewLine);
    }
}
