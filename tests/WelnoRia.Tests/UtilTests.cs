using System;
using System.IO;
using System.Text;
using WelnoRia.ELNENO.Util;
using Xunit;

namespace WelnoRia.Tests
{
    /// <summary>Util (003): logging, sizes and extraction, and the error kinds the jobs compare.</summary>
    public class UtilTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "util" + Guid.NewGuid().ToString("N"));

        public UtilTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        [Fact]
        public void NmlogWritesTheAreaTagAndMessageAfterInitialize()
        {
            // NMLOG sets its logger up once a process (LogBaseDirectory) and once a domain: a domain of its own, with
            // the variable unset while it runs, starts logging afresh into this test's folder whatever ran before.
            string before = Environment.GetEnvironmentVariable("LogBaseDirectory");
            Environment.SetEnvironmentVariable("LogBaseDirectory", null);
            AppDomain domain = AppDomain.CreateDomain("Nmlog" + Guid.NewGuid(), null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("LogFolder", _dir);
                domain.DoCallBack(InitializeAndWriteLog);
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("LogBaseDirectory", before);
            }

            string log = File.ReadAllText(Path.Combine(_dir, "ELNENO.log"));
            Assert.Contains("ERROR", log);
            Assert.Contains("UtilTests\tInitializeAndWriteLog\t[SVR]\t送信失敗 R01010", log);
        }

        private static void InitializeAndWriteLog()
        {
            NMLOG.Initialize((string)AppDomain.CurrentDomain.GetData("LogFolder"));
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.COMNISRV, "送信失敗 {0}", "R01010");
        }

        [Fact]
        public void MapUnZipSizeAddsTheFirstOfEachSizeKeyInOutinf()
        {
            string ini = Path.Combine(_dir, "outinf.ini");
            File.WriteAllText(ini, "[info]\ntotal_db_size=1000;\ntotal_e_size=200;\nname=x\ntotal_ext_size=30;\ntotal_db_size=5;\n");

            Assert.Equal(1230UL, NmUtil.GetMapUnZipSize(ini));
        }

        [Fact]
        public void ZipSizeAndExtractionKeepShiftJisNames()
        {
            string zipPath = Path.Combine(_dir, "pkg.zip");
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(Encoding.GetEncoding(932)))
            {
                zip.AddEntry("地図/データ.bin", new byte[3000]);
                zip.AddEntry("更新.txt", Encoding.UTF8.GetBytes("プログラム"));
                zip.Save(zipPath);
            }
            string outDir = Path.Combine(_dir, "out");
            Directory.CreateDirectory(outDir);
            NmZip nmZip = new NmZip(zipPath) { UnZipFolder = outDir };
            int ends = 0;
            nmZip.ExtractProgressEvent += (s, e) => { if (e.ProcType == NmZip.EXTRACT_PROCESS_TYPE.END) ends++; };

            Assert.Equal(3000UL + 15UL, nmZip.GetUnZipSize());
            nmZip.ExtractAll();
            Assert.Equal(1, ends);
            Assert.Equal(3000, new FileInfo(Path.Combine(outDir, "地図", "データ.bin")).Length);
            Assert.Equal("プログラム", File.ReadAllText(Path.Combine(outDir, "更新.txt")));
        }

        [Fact]
        public void ComparedErrorKindsMatchTheKindsThrownOnTheirPaths()
        {
            // folder not writable: SetFunc.SetFolder and DownloadMng throw, the settings, start-up and download screens compare
            Assert.Equal(NMException.ERRKIND.FOLACCE, NMException.ERRKIND.FREE_SPACE);
            Assert.Equal(NMException.ERRKIND.SETTING, NMException.ERRKIND.DIALOG);
            Assert.Equal(NMException.ERRKIND.ECO_INFO, NMException.ERRKIND.FREE_SPACE);
            // the card record collides with the backup folder: MapSDMng throws, RegSdLstForm compares
            Assert.Equal(NMException.ERRKIND.DETECT_COLLISION_SVGFOLDER, NMException.ERRKIND.APPERR);
            // the download manager's server error and its retryable communication error
            Assert.Equal(NMException.ERRKIND.DLMGR, NMException.ERRKIND.MASTERERROR);
            Assert.Equal(NMException.ERRKIND.CONNECTION, NMException.ERRKIND.OPERATIONERROR);
            Assert.NotEqual(NMException.ERRKIND.CONNECTION, NMException.ERRKIND.DLMGR);
            // download: network errors are retried, system errors are not
            Assert.Equal(NMException.ERRKIND.SDR_ERRORMSG, NMException.ERRKIND.ERRKIND_SRV_NET);
            Assert.Equal(NMException.ERRKIND.SDR_ERRORMSG, NMException.ERRKIND.STATUS_QUIT);
            Assert.Equal(NMException.ERRKIND.SYS, NMException.ERRKIND.QUIT);
            Assert.NotEqual(NMException.ERRKIND.SDR_ERRORMSG, NMException.ERRKIND.SYS);
            // none of the compared kinds is shared with a kind thrown for other reasons
            Assert.NotEqual(NMException.ERRKIND.FOLACCE, NMException.ERRKIND.ABORT);
            Assert.NotEqual(NMException.ERRKIND.DLMGR, NMException.ERRKIND.SYSTEMERROR);
        }
    }
}
