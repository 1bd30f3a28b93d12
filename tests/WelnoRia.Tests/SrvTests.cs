/*
 * Tests the ValroTia interfaces and CICAccessIF against a CoudServer on port 18081, which serves a
 * data folder. The constructor writes a 300000-byte package and a catalogue with two programs, two
 * maps and a download-manager schedule. The schedule times are computed from the current time, so
 * its windows always include now and tomorrow. Most tests first call GetUpdateInfo with a request
 * for one fixed unit, then check what it offers or download from it. Other tests replace the
 * server with a raw TcpListener on the same port to produce a short response, or leave the port
 * empty to produce a failed connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using WelnoRia.ELNENO.Srv;
using WelnoRia.ELNENO.Util;
using WelnoRia.Stubs;
using Xunit;

namespace WelnoRia.Tests
{
    /// <summary>Srv (002) against the stand-in server on 127.0.0.1:18081, with a catalogue the test writes.</summary>
    public class SrvTests : IDisposable
    {
        private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "coud" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each byte is i*7 truncated to a byte; for example, i=37 gives 259 and so byte 3. The
        /// bytes repeat only every 256, so a range stitched at the wrong offset shows up in a byte
        /// comparison.
        /// </summary>
        private readonly byte[] _package = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
        private readonly CoudServer _server;

        public SrvTests()
        {
            Directory.CreateDirectory(_dataDir);
            // Only prog0200.zip is written. The newer map also names this file, so the map
            // download returns the same bytes as the package.
            File.WriteAllBytes(Path.Combine(_dataDir, "prog0200.zip"), _package);
            // Program 0100 has module 10 at 101. Program 0200 has module 10 at 102 and module 11
            // at 205, with joint J2. The older map id equals the request's MapVerAll. The dlmgr
            // has one slot, not/res windows from 48 h ago to 48 h ahead, and a distribution
            // tomorrow from hour 10 to hour 13.
            File.WriteAllText(Path.Combine(_dataDir, "catalogue.xml"),
                "<catalogue><program version=\"0100\" joint=\"J1\" file=\"prog0100.zip\"><module name=\"10\" version=\"101\"/></program>" +
                "<program version=\"0200\" joint=\"J2\" file=\"prog0200.zip\"><module name=\"10\" version=\"102\"/><module name=\"11\" version=\"205\"/></program>" +
                "<map id=\"0020121001013000\" ticket=\"T0\" name=\"旧地図\" size=\"10\" file=\"map0.zip\"/>" +
                "<map id=\"0020130101013000\" ticket=\"T1\" name=\"全国地図\" size=\"300000\" file=\"prog0200.zip\"/>" +
                "<dlmgr slots=\"1\" not_connect_interval=\"60\"><distribution dis_kind=\"1\" not_from=\"" + Hour(-48) + "\" not_to=\"" + Hour(48) +
                "\" res_from=\"" + Hour(-48) + "\" res_to=\"" + Hour(48) + "\" dis_from=\"" + Day + " 10\" dis_to=\"" + Day + " 13\"/></dlmgr></catalogue>");
            _server = new CoudServer(18081, _dataDir);
            _server.Start();
        }

        private static readonly string Day = DateTime.Today.AddDays(1).ToString("yyyy/MM/dd");

        /// <summary>
        /// Formats a time offset from now to hour precision; for example, Hour(0) at 14:20 gives
        /// today's date followed by " 14".
        /// </summary>
        private static string Hour(int hours)
        {
            return DateTime.Now.AddHours(hours).ToString("yyyy/MM/dd HH");
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_dataDir, true);
        }

        private static UpdateInfoRequestData Request(params NmProgramVersion[] modules)
        {
            // Only the module list varies between tests. MapVerAll holds the older map id, so the
            // newer map counts as an update.
            return new UpdateInfoRequestData
            {
                ModelNo = "AB1234CD", SerialNo = "00012345", ProgPackVer = "01020304", TargetId = "AB1234CD0001",
                IdCode = "02000001", MapVerAll = "0020121001013000", MapVerDiff = "", InitItemId = "0020120101013000",
                ModuleInfo = new List<NmProgramVersion>(modules),
            };
        }

        [Fact]
        public void OlderProgramIsOfferedTheNewerPackageWithItsDetails()
        {
            ValroTiaIF srv = new ValroTiaIF();
            // Module 10 at 101 matches program 0100, so the server offers 0200 with joint J2.
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty);

            ProgramUpdateInfo prog = srv.UpdateInfoInstance.ProgUpdateInfo;
            Assert.Equal(new[] { "0100", "0200", "J2" }, new[] { prog.BeforeVersion, prog.AfterVersion, prog.Joint });
            ProgramPackageInfo pack = prog.ProgDetailInfo.PackageInfoList.Single();
            Assert.Equal("prog0200.zip", pack.Name);
            Assert.Equal((ulong)_package.Length, pack.Size);
            // CheckValue is expected as the lowercase hex SHA-256 of the package bytes.
            Assert.Equal(BitConverter.ToString(SHA256.Create().ComputeHash(_package)).Replace("-", "").ToLowerInvariant(), pack.CheckValue);
            Assert.Equal(new[] { "10:102", "11:205" }, prog.ProgDetailInfo.ModuleInfoList.Select(m => m.Id + ":" + m.Version));

            srv = new ValroTiaIF();
            // Modules that match 0200 leave no program update, and ProgUpdateInfo is null.
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "102"), new NmProgramVersion("11", "205")), string.Empty, string.Empty);
            Assert.False(srv.UpdateInfoInstance.ProgExist);
            Assert.Null(srv.UpdateInfoInstance.ProgUpdateInfo);
        }

        [Fact]
        public void InterruptedDownloadResumesWithARangeToTheWholeFile()
        {
            ValroTiaIF srv = new ValroTiaIF();
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty);
            string file = Path.Combine(_dataDir, "download.zip");

            // The end offset is inclusive: 0 to 99999 gives 100000 bytes. The second call
            // continues at 100000 through byte 299999 and appends to the same file.
            srv.DownloadProgramPackage("prog0200.zip", file, 0, 99999);
            Assert.Equal(100000, new FileInfo(file).Length);
            srv.DownloadProgramPackage("prog0200.zip", file, 100000, _package.Length - 1);

            Assert.Equal(_package, File.ReadAllBytes(file));
        }

        [Fact]
        public void DownloadThatTheServerCutsShortEndsInItsErrorCode()
        {
            ValroTiaIF srv = new ValroTiaIF();
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty);
            // Frees the port for a listener that answers one request with a Content-Length of 1000
            // but sends only 10 bytes and then closes.
            _server.Stop();
            TcpListener listener = new TcpListener(IPAddress.Loopback, 18081);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (StreamReader request = new StreamReader(client.GetStream()))
                {
                    // Reads request lines until the blank line that ends the headers, then
                    // answers.
                    while (request.ReadLine().Length > 0) { }
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nX-Status: OK\r\nX-App-Res: OK\r\nContent-Length: 1000\r\nConnection: close\r\n\r\n");
                    client.GetStream().Write(head, 0, head.Length);
                    client.GetStream().Write(_package, 0, 10);
                }
            });
            string file = Path.Combine(_dataDir, "download.zip");
            try
            {
                // The download runs in a task with a 30 s wait, so a hang fails the test instead
                // of blocking it. As in the map download, 0 and 0 ask for the whole file.
                Task<NMException> download = Task.Run(() => Assert.Throws<NMException>(() => srv.DownloadProgramPackage("prog0200.zip", file, 0, 0)));

                Assert.True(download.Wait(30000));
                Assert.StartsWith("R02010", download.Result.ErrCode);
                // The 10 bytes that did arrive stay on disk.
                Assert.Equal(10, new FileInfo(file).Length);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void LicencesAreUnpaidAndTheLicenceKeyIsRefused()
        {
            List<LicenceInfo> licences = new List<LicenceInfo>();
            // GetLicenceInfo fills the list it is given; the unit is expected to have no licences.
            new ValroTiaOpconLmgrIF().GetLicenceInfo("AB1234CD00012345", licences);
            Assert.Empty(licences);

            ValroTiaIF srv = new ValroTiaIF();
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty);
            NMException refused = Assert.Throws<NMException>(() => srv.GetMapLicence("AB1234CD0001", "0020121001013000", "T1"));
            Assert.StartsWith("R01008", refused.ErrCode);
            // The ErrCode carries the R01008 prefix and also contains the server's own code,
            // 00020001.
            Assert.Contains("00020001", refused.ErrCode);
        }

        [Fact]
        public void NewerMapIsOfferedAndDownloadedFromTheDownloadBaseUrl()
        {
            ValroTiaIF srv = new ValroTiaIF();
            // The modules are current, so only maps can be offered. Of the two maps, only the one
            // newer than MapVerAll appears.
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "102"), new NmProgramVersion("11", "205")), string.Empty, string.Empty);
            Assert.Equal(new[] { "0020130101013000" }, srv.UpdateInfoInstance.MapUpdateInfoList.Select(m => m.Id));

            ValroTiaDlMgrIF dlmgr = new ValroTiaDlMgrIF();
            dlmgr.Initialize("AB1234CD00012345");
            // The download-begin response supplies the base Url that the map download below uses.
            dlmgr.DownloadBeginReq(new ReqDownloadBegin { Pid = "AB1234CD00012345", DisKind = "1", DataDetail = "1", MapSize = "300000", StrSize = "0", Mbps = "12", Url = "" });
            string file = Path.Combine(_dataDir, "map.zip");
            // The file name is the map id plus ".zip". The server is expected to resolve it to the
            // catalogue file prog0200.zip.
            new CICAccessIF().DownloadMapPackageAsync("0020130101013000.zip", file, 0, 0, null, dlmgr.DownloadBeginInstance.Url);
            Assert.Equal(_package, File.ReadAllBytes(file));

            NMException unknown = Assert.Throws<NMException>(() =>
                new CICAccessIF().DownloadMapPackageAsync("0020990101013000.zip", file + "2", 0, 0, null, dlmgr.DownloadBeginInstance.Url));
            // A map id missing from the catalogue ends in R02013.
            Assert.StartsWith("R02013", unknown.ErrCode);
        }

        [Fact]
        public void ProgramThatGoesWithANewerMapIsOfferedAsProgramAndMap()
        {
            string catalogue = Path.Combine(_dataDir, "catalogue.xml");
            // Tying program 0200 to the newer map makes the update come as one combined
            // ProgmapUpdateInfo; both ProgExist and MapExist stay false.
            File.WriteAllText(catalogue, File.ReadAllText(catalogue).Replace("joint=\"J2\"", "joint=\"J2\" map=\"0020130101013000\""));
            ValroTiaIF srv = new ValroTiaIF();
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty);

            Assert.False(srv.UpdateInfoInstance.ProgExist);
            Assert.False(srv.UpdateInfoInstance.MapExist);
            ProgmapUpdateInfo progmap = srv.UpdateInfoInstance.ProgmapUpdateInfo;
            Assert.Equal("0020130101013000", progmap.MapUpdateInfoList.Single().Id);
            Assert.Equal("prog0200.zip", progmap.ProgDetailInfo.PackageInfoList.Single().Name);
        }

        [Fact]
        public void ReservationIsMadeSeenChangedAndCancelled()
        {
            const string pid = "AB1234CD00012345";
            ValroTiaDlMgrIF dlmgr = new ValroTiaDlMgrIF();
            dlmgr.Initialize(pid);
            dlmgr.GetScheduleInfo(9);
            Assert.Equal(Day + " 10", dlmgr.ScheduleInfoInstance.DistributionInfoList.Single().DisFrom);
            // 90000000 bytes at 12 Mbps is 720000000 bits / 12000000 per second = 60 s, which is
            // the DlTime "00:01" checked below. The reservation takes the one-hour slot from
            // 11:00, so ResTo is 12:00.
            ReqMyReserve reserve = new ReqMyReserve { Pid = pid, DisKind = "1", DataDetail = "1", MapSize = "90000000", StrSize = "0", Mbps = "12", ResFrom = Day + " 11:00" };

            dlmgr.RegMyReserve(reserve);
            Assert.Equal(Day + " 12:00", dlmgr.MyReserveRegInstance.ResTo);
            Assert.Equal("00:01", dlmgr.MyReserveRegInstance.DlTime);
            dlmgr.GetAvailDayInfo(new ReqAvailDayInfo { DisKind = "1", MapSize = "0", StrSize = "0", Mbps = "12", Date = Day });
            // The distribution from 10 to 13 gives three hourly slots. With only one slot in the
            // dlmgr, the reserved 11:00 slot is the only one whose status is 2.
            Assert.Equal(new[] { "10:00=0", "11:00=2", "12:00=0" }, dlmgr.AvailDayInfoInstance.AvailDayDetailInfo.Select(t => t.Time + "=" + t.Status));
            dlmgr.GetAvailMonthInfo(1, Day.Substring(0, 7));
            // Substring(0, 7) is the "yyyy/MM" part of Day, and Substring(8) is the day of the
            // month.
            Assert.Equal("1", dlmgr.AvailMonthInfoInstance.AvailMonthDetailInfo.Single(d => d.Day == Day.Substring(8)).Status);
            // A second reservation for the same pid is refused with a DLMGR error.
            NMException already = Assert.Throws<NMException>(() => dlmgr.RegMyReserve(reserve));
            Assert.Equal("02120002", already.ServerErrCode);
            Assert.Equal(NMException.ERRKIND.DLMGR, already.ErrKind);

            reserve.ResFrom = Day + " 12:00";
            // The reservation moves to 12:00, and reading it back shows the new start.
            dlmgr.ChangeMyReserve(reserve);
            dlmgr.GetMyReserveInfo(pid);
            Assert.Equal(Day + " 12:00", dlmgr.MyReserveInfoInstance.ResFrom);

            dlmgr.DeleteMyReserve(pid);
            // Once the reservation is deleted, both reading it and deleting it again fail, each
            // with its own server code.
            NMException none = Assert.Throws<NMException>(() => dlmgr.GetMyReserveInfo(pid));
            Assert.Equal("02020001", none.ServerErrCode);
            Assert.Equal("02220001", Assert.Throws<NMException>(() => dlmgr.DeleteMyReserve(pid)).ServerErrCode);
        }

        [Fact]
        public void ServerNotListeningGivesItsErrorCode()
        {
            // With nothing listening on the port, the request fails with R01005 as an SDR_ERRORMSG
            // error.
            _server.Stop();
            NMException down = Assert.Throws<NMException>(() =>
                new ValroTiaIF().GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty));
            Assert.Equal("R01005", down.ErrCode);
            Assert.Equal(NMException.ERRKIND.SDR_ERRORMSG, down.ErrKind);
        }
    }
}
