using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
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
        private readonly byte[] _package = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
        private readonly CoudServer _server;

        public SrvTests()
        {
            Directory.CreateDirectory(_dataDir);
            File.WriteAllBytes(Path.Combine(_dataDir, "prog0200.zip"), _package);
            File.WriteAllText(Path.Combine(_dataDir, "catalogue.xml"),
                "<catalogue><program version=\"0100\" joint=\"J1\" file=\"prog0100.zip\"><module name=\"10\" version=\"101\"/></program>" +
                "<program version=\"0200\" joint=\"J2\" file=\"prog0200.zip\"><module name=\"10\" version=\"102\"/><module name=\"11\" version=\"205\"/></program></catalogue>");
            _server = new CoudServer(18081, _dataDir);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
            Directory.Delete(_dataDir, true);
        }

        private static UpdateInfoRequestData Request(params NmProgramVersion[] modules)
        {
            return new UpdateInfoRequestData
            {
                ModelNo = "AB1234CD", SerialNo = "00012345", ProgPackVer = "01020304", TargetId = "AB1234CD0001",
                IdCode = "02000001", MapVerAll = "", MapVerDiff = "", InitItemId = "0020120101013000",
                ModuleInfo = new List<NmProgramVersion>(modules),
            };
        }

        [Fact]
        public void OlderProgramIsOfferedTheNewerPackageWithItsDetails()
        {
            ValroTiaIF srv = new ValroTiaIF();
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty);

            ProgramUpdateInfo prog = srv.UpdateInfoInstance.ProgUpdateInfo;
            Assert.Equal(new[] { "0100", "0200", "J2" }, new[] { prog.BeforeVersion, prog.AfterVersion, prog.Joint });
            ProgramPackageInfo pack = prog.ProgDetailInfo.PackageInfoList.Single();
            Assert.Equal("prog0200.zip", pack.Name);
            Assert.Equal((ulong)_package.Length, pack.Size);
            Assert.Equal(BitConverter.ToString(SHA256.Create().ComputeHash(_package)).Replace("-", "").ToLowerInvariant(), pack.CheckValue);
            Assert.Equal(new[] { "10:102", "11:205" }, prog.ProgDetailInfo.ModuleInfoList.Select(m => m.Id + ":" + m.Version));

            srv = new ValroTiaIF();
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

            srv.DownloadProgramPackage("prog0200.zip", file, 0, 99999);
            Assert.Equal(100000, new FileInfo(file).Length);
            srv.DownloadProgramPackage("prog0200.zip", file, 100000, _package.Length - 1);

            Assert.Equal(_package, File.ReadAllBytes(file));
        }

        [Fact]
        public void LicencesAreUnpaidAndTheLicenceKeyIsRefused()
        {
            List<LicenceInfo> licences = new List<LicenceInfo>();
            new ValroTiaOpconLmgrIF().GetLicenceInfo("AB1234CD00012345", licences);
            Assert.Empty(licences);

            ValroTiaIF srv = new ValroTiaIF();
            srv.GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty);
            NMException refused = Assert.Throws<NMException>(() => srv.GetMapLicence("AB1234CD0001", "0020121001013000", "T1"));
            Assert.StartsWith("R01008", refused.ErrCode);
            Assert.Contains("00020001", refused.ErrCode);
        }

        [Fact]
        public void ServerNotListeningGivesItsErrorCode()
        {
            _server.Stop();
            NMException down = Assert.Throws<NMException>(() =>
                new ValroTiaIF().GetUpdateInfo(Request(new NmProgramVersion("10", "101")), string.Empty, string.Empty));
            Assert.Equal("R01005", down.ErrCode);
            Assert.Equal(NMException.ERRKIND.SDR_ERRORMSG, down.ErrKind);
        }
    }
}
