/*
 * Tests Launcher.Execute against a CoudServer on port 18080. Each test writes a version XML into a
 * temporary data folder, runs the Launcher in a new AppDomain through LauncherHarness, and checks
 * several results: the message box texts it answered, the files saved under LaunchDir, and whether
 * ELNENO.exe or Launcher_sv was started. The constructor and Dispose clear LaunchDir and the args
 * file, so each test starts as a first run. The fixed port and the machine-wide folder are shared,
 * so the tests rely on running one at a time, as tests of one xUnit class do by default.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using WelnoRia.Stubs;
using Xunit;

namespace WelnoRia.Tests
{
    /// <summary>Jobs L1-L3: Launcher.Execute against the stand-in server (port 18080).</summary>
    public class LauncherTests : IDisposable
    {
        private const int Port = 18080;
        /// <summary>
        /// The Launcher saves VersionInfo.xml and LauncherSettings.xml here; the L1 tests read both
        /// files.
        /// </summary>
        private static readonly string LaunchDir =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/SAU/Launcher/";
        /// <summary>
        /// The L2 test waits for this file in bin/. It is deleted in the constructor, so a copy
        /// left by an earlier run cannot make that test pass.
        /// </summary>
        private static readonly string NaviArgs = LauncherHarness.BinDir + "Launcher_sv.args";
        private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "coud" + Guid.NewGuid().ToString("N"));
        private readonly CoudServer _server;

        public LauncherTests()
        {
            Directory.CreateDirectory(_dataDir);
            // Without a saved version file or date, every test begins as a first run; L1_FirstRun
            // and L3 rely on this.
            if (Directory.Exists(LaunchDir)) Directory.Delete(LaunchDir, true);
            File.Delete(NaviArgs);
            _server = new CoudServer(Port, _dataDir);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_dataDir, true);
            // leaves no test version file (its notices) or saved date behind for a later run of the Launcher
            if (Directory.Exists(LaunchDir)) Directory.Delete(LaunchDir, true);
        }

        /// <summary>
        /// The external version is the internal one with "x" appended, so "0200" gives "0200x", the
        /// text the newer-version dialog shows. targeU takes the maintenance flag and message from
        /// the arguments. targeN is fixed to a notice with kokuchi true. The file's write time is
        /// what the first run is expected to save.
        /// </summary>
        private void ServeVersion(string internalVersion, string menteU, string messageU, DateTime modified)
        {
            string path = Path.Combine(_dataDir, "WelnoRiaVersion.xml");
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><sauVersion>" +
                "<versionInfo external=\"" + internalVersion + "x\" internal=\"" + internalVersion + "\" downloadURL=\"http://127.0.0.1/dl\" />" +
                "<maintenance><targeU><mente>" + menteU + "</mente><kokuchi>false</kokuchi><message>" + messageU + "</message></targeU>" +
                "<targeN><mente>false</mente><kokuchi>true</kokuchi><message>navi notice</message></targeN></maintenance></sauVersion>");
            File.SetLastWriteTimeUtc(path, modified);
        }

        private static string[] Run(string arg, out string error, DialogResult answer = DialogResult.OK)
        {
            // A null argument becomes an empty argument array, for the no-argument case. Each call
            // makes a new AppDomain, so no Launcher state carries over between runs.
            return LauncherHarness.Create().Execute(arg == null ? new string[0] : new[] { arg }, answer, out error);
        }

        /// <summary>Whether "ELNENO.exe ivan-fpg" was started (seen in /proc within about 20 s); the program is stopped again.</summary>
        private static bool ElnenoStarted(int tries = 400)
        {
            // 400 tries with a 50 ms sleep take about 20 s. Checks that expect no start pass 40,
            // which waits about 2 s.
            for (int i = 0; i < tries; i++)
            {
                foreach (string dir in Directory.GetDirectories("/proc"))
                {
                    string cmdline;
                    // The entries in cmdline are NUL-separated; turning them into spaces lets one
                    // Contains match the program together with its argument. A process can exit
                    // between the listing and the read, so read errors skip that entry.
                    try { cmdline = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' '); }
                    catch (Exception) { continue; }
                    if (cmdline.Contains("ELNENO.exe ivan-fpg"))
                    {
                        // Killing the process stops it from outliving the test. Errors are
                        // ignored, because the process may already have exited.
                        try { System.Diagnostics.Process.GetProcessById(int.Parse(Path.GetFileName(dir))).Kill(); } catch (Exception) { }
                        return true;
                    }
                }
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>The test process's children, as "pid state command line", for a failed start.</summary>
        private static string Children()
        {
            string self = System.Diagnostics.Process.GetCurrentProcess().Id.ToString(), seen = "children:";
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                try
                {
                    // The text after the ')' that closes the command name starts with a space, so
                    // [1] is the state and [2] the parent pid. Matching [2] against our pid
                    // selects direct children.
                    string[] stat = File.ReadAllText(Path.Combine(dir, "stat")).Split(')')[1].Split(' ');
                    if (stat[2] == self)
                        seen += " [" + Path.GetFileName(dir) + " " + stat[1] + " " + File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' ') + "]";
                }
                catch (Exception) { }
            }
            return seen;
        }

        private static string WaitForFile(string path, int tries = 200)
        {
            // Waits up to 200 × 50 ms, about 10 s, then 100 ms more so the writer can finish. A
            // null result makes the caller's Assert.Contains fail.
            for (int i = 0; i < tries && !File.Exists(path); i++) Thread.Sleep(50);
            Thread.Sleep(100);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        [Fact]
        public void L1_FirstRunFetchesSavesAndStartsUpdateMaster()
        {
            // A UTC time with no fraction of a second, so it can be compared exactly after it has
            // been saved as text and parsed back.
            DateTime modified = new DateTime(2026, 11, 1, 9, 30, 0, DateTimeKind.Utc);
            ServeVersion("0100", "false", "", modified);

            string error;
            string[] dialogs = Run("-U", out error);

            Assert.True(error == null, error);
            Assert.Empty(dialogs);
            Assert.Contains("internal=\"0100\"", File.ReadAllText(LaunchDir + "VersionInfo.xml"));
            string saved = File.ReadAllText(LaunchDir + "LauncherSettings.xml");
            // The regex takes the first time="..." attribute of the saved settings; it is parsed
            // and turned back to UTC before the comparison.
            Assert.Equal(modified, DateTime.Parse(System.Text.RegularExpressions.Regex.Match(saved, "time=\"([^\"]*)\"").Groups[1].Value).ToUniversalTime());
            // Children() is evaluated on every call; its text only serves as the failure message.
            Assert.True(ElnenoStarted(), Children());
        }

        [Fact]
        public void L1_UnchangedFileGets304AndUsesTheSavedMaintenancePart()
        {
            // The first run saves this file and its time, so the second request asks with that
            // time.
            ServeVersion("0100", "false", "", DateTime.UtcNow.AddDays(-1));
            string error;
            Run("-U", out error);
            Assert.Null(error);
            Assert.True(ElnenoStarted(), Children());
            // The saved file now says maintenance: only a 304 answer makes the Launcher read it.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(LaunchDir + "VersionInfo.xml");
            doc.SelectSingleNode("/sauVersion/maintenance/targeU/mente").InnerText = "true";
            doc.SelectSingleNode("/sauVersion/maintenance/targeU/message").InnerText = "saved mente";
            doc.Save(LaunchDir + "VersionInfo.xml");

            string[] dialogs = Run("-U", out error);

            Assert.Null(error);
            Assert.Equal(new[] { "saved mente" }, dialogs);
            // 40 tries is enough to show nothing started, because the maintenance dialog was
            // already answered before Run returned.
            Assert.False(ElnenoStarted(40));
        }

        [Fact]
        public void L1_NewerVersionAsksToOpenTheDownloadPageInsteadOfStarting()
        {
            // 0200 is expected to be newer than the Launcher's own version, while the 0100 used
            // elsewhere is not.
            ServeVersion("0200", "false", "", DateTime.UtcNow.AddMinutes(-5));
            string error;
            // Answering Cancel declines the download page; no program is started either way.
            string[] dialogs = Run("-U", out error, DialogResult.Cancel);

            Assert.Null(error);
            Assert.Single(dialogs);
            Assert.StartsWith("新しいバージョン(0200x)が存在します。", dialogs[0]);
            Assert.False(ElnenoStarted(40));
        }

        [Fact]
        public void L1_MaintenanceShowsItsMessageAndStops()
        {
            ServeVersion("0100", "true", "メンテナンス中です", DateTime.UtcNow.AddMinutes(-5));
            string error;
            string[] dialogs = Run("-U", out error);

            Assert.Null(error);
            Assert.Equal(new[] { "メンテナンス中です" }, dialogs);
            Assert.False(ElnenoStarted(40));
        }

        [Fact]
        public void L1_TimeoutIsRetriedThenShownWithItsCode()
        {
            ServeVersion("0100", "false", "", DateTime.UtcNow.AddMinutes(-5));
            // Stopping the server frees the port for the listener below.
            _server.Stop();
            // A server that takes the connection and never answers.
            TcpListener silent = new TcpListener(IPAddress.Loopback, Port);
            silent.Start();
            // Accepts connections but never reads or writes on them, so each request waits out its
            // Timeout. The background thread does not keep the process alive. AcceptTcpClient
            // throws once silent.Stop runs, and the catch ends the loop.
            Thread acceptor = new Thread(() => { try { while (true) silent.AcceptTcpClient(); } catch (Exception) { } }) { IsBackground = true };
            acceptor.Start();
            try
            {
                string error;
                DateTime start = DateTime.UtcNow;
                string[] dialogs = Run("-U", out error);

                Assert.Null(error);
                Assert.Single(dialogs);
                // The code is shown only after the last retry fails.
                Assert.EndsWith("詳細コード：L03001", dialogs[0]);
                // the first try and RetryCount (2) retries, each waiting out the 1 s timeout
                Assert.True(DateTime.UtcNow - start >= TimeSpan.FromSeconds(3));
                Assert.False(ElnenoStarted(40));
            }
            finally { silent.Stop(); }
        }

        [Fact]
        public void L2_NaviMasterStartsLauncherSv()
        {
            ServeVersion("0100", "false", "", DateTime.UtcNow.AddMinutes(-5));
            string error;
            // With -N, the targeN notice (kokuchi true) is shown, and Launcher_sv is expected to
            // write its arguments to NaviArgs.
            string[] dialogs = Run("-N", out error);

            Assert.Null(error);
            Assert.Equal(new[] { "navi notice" }, dialogs);
            Assert.Contains("Launcher_sv.exe started with:", WaitForFile(NaviArgs));
        }

        [Fact]
        public void L3_NoOrUnknownArgumentExitsSilently()
        {
            string error;
            Assert.Empty(Run(null, out error));
            Assert.Null(error);
            Assert.Empty(Run("-X", out error));
            Assert.Null(error);
            // LaunchDir was deleted in the constructor, so its absence shows that neither run
            // fetched or saved anything.
            Assert.False(Directory.Exists(LaunchDir));
        }
    }
}
