using System;
using System.Diagnostics;
using System.IO;

namespace WelnoRia.Tests
{
    /// <summary>Makes a card image with the card stand-in's tool (bin/mkcard) and inserts it (NMNATIVE_CARD).</summary>
    public static class Card
    {
        /// <summary>The drive the program sees here (Mono reports one logical drive, "/").</summary>
        public const char Drive = '/';

        public static string Make(string image, string model, string serial, string idCode, string package, string options = "")
        {
            ProcessStartInfo psi = new ProcessStartInfo(LauncherHarness.BinDir + "mkcard",
                string.Format("{0} {1} {2} {3} {4} {5}", image, model, serial, idCode, package, options))
            { UseShellExecute = false, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("mkcard: " + err);
            }
            Environment.SetEnvironmentVariable("NMNATIVE_CARD", image);
            return image;
        }

        public static void Remove()
        {
            Environment.SetEnvironmentVariable("NMNATIVE_CARD", null);
        }
    }
}
