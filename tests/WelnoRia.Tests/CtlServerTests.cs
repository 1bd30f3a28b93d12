/*
 * Runs jobs E6 to E9 and E15 against a CoudServer on port 18081. The server serves a data folder
 * holding catalogue.xml and one zip package. The constructor registers a single card through
 * MapSDMng and keeps it as _card, whose DownLoadMngInstance lists, downloads and registers, whose
 * DlMgrMngIns handles reservations, and whose MapSDUpdate saves the package onto the card under
 * "/:". Because the port and the folders are fixed, these tests rely on parallel test runs being
 * turned off for the assembly. Dispose undoes every folder, record, server and card that a test
 * may have left behind.
 */
using System;
using WelnoRia.ELNENO.Util;
using System.ComponentModel;
using System.IO;
using System.Linq;
using WelnoRia.ELNENO.Ctl;
using WelnoRia.Stubs;
using Xunit;

namespace WelnoRia.Tests
{
    /// <summary>Jobs E6, E7, E9 and E15 through 001's managers of the current card, against the stand-in server.</summary>
    public class CtlServerTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test holds the catalogue and package that the server hands out.
        /// </summary>
        private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "coud" + Guid.NewGuid().ToString("N"));
        private readonly string _image = Path.Combine(Path.GetTempPath(), "card" + Guid.NewGuid().ToString("N") + ".img");
        /// <summary>
        /// The module is 300000 bytes of values 0 to 250 (i*7 mod 251). That makes it big enough
        /// for E7 to stop a download part-way and for E8 to compare the saved file byte for byte.
        /// </summary>
        private static readonly byte[] Module = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7 % 251)).ToArray();
        /// <summary>
        /// The package is built once per test instance, so the file on the server and the bytes E7
        /// compares against are the same array.
        /// </summary>
        private readonly byte[] _package = ProgramZip();
        private readonly CoudServer _server;
        private readonly MapSDInfo _card;

        public CtlServerTests()
        {
            Directory.CreateDirectory(_dataDir);
            // The name must match the file attribute of both the program and the map entry in the
            // catalogue.
            File.WriteAllBytes(Path.Combine(_dataDir, "prog0200.zip"), _package);
            // The program entry offers module 10 at version 102 over the card's 101, which is why
            // E6 sees it as newer. The dlmgr entry allows one reservation per slot, which E9
            // fills, and its distribution windows cover every time the tests run.
            File.WriteAllText(Path.Combine(_dataDir, "catalogue.xml"),
                "<catalogue><program version=\"0400\" joint=\"0102\" file=\"prog0200.zip\"><module name=\"10\" version=\"102\"/></program>" +
                "<map id=\"0000013000013000\" ticket=\"T1\" name=\"全国地図\" size=\"300000\" file=\"prog0200.zip\"/>" +
                "<dlmgr slots=\"1\" not_connect_interval=\"60\"><distribution dis_kind=\"0\" not_from=\"2000/01/01 00\" not_to=\"2099/01/01 00\"" +
                " res_from=\"2000/01/01 00\" res_to=\"2099/01/01 00\" dis_from=\"2000/01/01 00\" dis_to=\"2099/01/01 00\"/></dlmgr></catalogue>");
            _server = new CoudServer(18081, _dataDir);
            _server.Start();
            // Records from earlier tests are cleared before the single card is searched and made
            // current.
            CtlCardTests.Clear("/Settings/MapSD");
            CtlCardTests.MakeCard(_image, "00012345");
            MapSDMng mng = MapSDMng.GetInstance();
            mng.MapSDSearch();
            mng.GetCurrentMapSD("AB1234CD00012345");
            _card = mng.CurrentMapSD;
            // Removing an earlier download folder stops Download from resuming a file left by
            // another test.
            if (Directory.Exists(_card.DownloadFolder)) Directory.Delete(_card.DownloadFolder, true);
        }

        // A program package as the server serves it: a zip with the module files for the card's UPDATE folder.
        private static byte[] ProgramZip()
        {
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            using (MemoryStream stream = new MemoryStream())
            {
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                zip.AddEntry("F10.102", Module);
                // A nested entry makes MapSDUpdate create a subfolder, which E8 checks for.
                zip.AddEntry("SUB/INFO.TXT", new byte[] { 1, 2, 3 });
                zip.Save(stream);
                return stream.ToArray();
            }
        }

        public void Dispose()
        {
            // "/:" is where MapSDUpdate writes the card's UPDATE files, and
            // E8_SaveOntoAnUnwritableCardFolder leaves a file there as well.
            if (Directory.Exists("/:")) Directory.Delete("/:", true);
            if (Directory.Exists(_card.DownloadFolder)) Directory.Delete(_card.DownloadFolder, true);
            CtlCardTests.Clear("/Settings/MapSD");
            _server.Stop();
            Card.Remove();
            File.Delete(_image);
            Directory.Delete(_dataDir, true);
        }

        [Fact]
        public void E6_UpdateListOffersTheNewerProgramAndTheMapWithoutLicence()
        {
            _card.DownLoadMngInstance.ReceivedDownloadList();

            DownloadItem[] items = _card.DownLoadMngInstance.DownloadListInstance.ToArray();
            DownloadItem prog = items.Single(i => i.DownloadType == DownloadItem.DL_type.PROGRAM);
            Assert.Equal("prog0200.zip", prog.PkgCollection.Single().PackageName);
            DownloadItem map = items.Single(i => i.DownloadType == DownloadItem.DL_type.MAP);
            // The map is listed without a licence, and E7_MapDownloadStopsAtTheRefusedLicence
            // depends on that refusal.
            Assert.False(map.Licence);
        }

        /// <summary>
        /// The list is fetched again on each call, so the item returned belongs to the current list
        /// and is marked for download.
        /// </summary>
        private DownloadItem Assign(DownloadItem.DL_type type)
        {
            _card.DownLoadMngInstance.ReceivedDownloadList();
            DownloadItem item = _card.DownLoadMngInstance.DownloadListInstance.Single(i => i.DownloadType == type);
            item.DownloadAssign = true;
            return item;
        }

        private static BackgroundWorker Worker()
        {
            // Cancellation support is required: E7 calls CancelAsync, which throws
            // InvalidOperationException on a worker without it.
            return new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        }

        [Fact]
        public void E7_ProgramDownloadStoppedPartWayResumesToTheWholeVerifiedPackage()
        {
            DownloadItem item = Assign(DownloadItem.DL_type.PROGRAM);
            string file = Path.Combine(_card.DownloadFolder, item.SubFolder, "prog0200.zip");
            BackgroundWorker worker = Worker();
            // Cancelling on the first progress report stops the download after part of the package
            // has arrived.
            worker.ProgressChanged += (s, e) => worker.CancelAsync();
            DoWorkEventArgs stop = new DoWorkEventArgs(null);

            // Download runs on the test thread, given the worker and the DoWorkEventArgs a DoWork
            // handler would pass, and it reports the stop through stop.Cancel.
            _card.DownLoadMngInstance.Download(worker, stop);
            Assert.True(stop.Cancel);
            long part = new FileInfo(file).Length;
            // The partial file must be neither empty nor complete, which proves the next run has
            // something to resume.
            Assert.InRange(part, 1, _package.Length - 1);
            Assert.Equal(MapSDMng.MapSD_Status.DOWNLOAD_CANCEL, _card.EndStatus);

            // The second run continues the same file up to the full package, then writes a .status
            // file next to it.
            _card.DownLoadMngInstance.Download(Worker(), new DoWorkEventArgs(null));
            Assert.Equal(_package, File.ReadAllBytes(file));
            Assert.Equal(DownloadPackage.Download_Status.DL_FINISH, item.PkgCollection.Single().DownloadStatus);
            Assert.True(File.Exists(Path.ChangeExtension(file, ".status")));
            Assert.Equal(MapSDMng.MapSD_Status.DOWNLOAD_FINISH, _card.EndStatus);
        }

        [Fact]
        public void E7_DownloadIntoAFolderWhosePathHoldsZipIsListedAsDownloaded()
        {
            // A download folder whose path contains "zip" must still be recognised when the list
            // is fetched again by the second Assign.
            _card.DownloadFolder = Path.Combine(_dataDir, "zip", "AB1234CD00012345");
            Assign(DownloadItem.DL_type.PROGRAM);
            _card.DownLoadMngInstance.Download(Worker(), new DoWorkEventArgs(null));

            DownloadItem listed = Assign(DownloadItem.DL_type.PROGRAM);
            Assert.Equal(DownloadPackage.Download_Status.DL_FINISH, listed.PkgCollection.Single().DownloadStatus);
        }

        [Fact]
        public void E7_MapDownloadStopsAtTheRefusedLicence()
        {
            Assign(DownloadItem.DL_type.MAP);

            // The refused licence surfaces as an NMException whose code starts with R01008, and
            // the card's EndStatus records the error.
            NMException refused = Assert.Throws<NMException>(() => _card.DownLoadMngInstance.Download(Worker(), new DoWorkEventArgs(null)));
            Assert.StartsWith("R01008", refused.ErrCode);
            Assert.Equal(MapSDMng.MapSD_Status.DOWNLOAD_ERROR, _card.EndStatus);
        }

        [Fact]
        public void E9_ReservationIsSeenChangedAndCancelledAndAFullSlotRefused()
        {
            Assign(DownloadItem.DL_type.MAP);
            DlMgrMng dlmgr = _card.DlMgrMngIns;
            // Tomorrow is used so that every reserved hour lies in the future.
            DateTime day = DateTime.Today.AddDays(1);
            DownloadPackage map = _card.DownLoadMngInstance.DownloadListInstance.Single(i => i.DownloadType == DownloadItem.DL_type.MAP).PkgCollection.Single();

            // Each change is followed by AcquireMyReserved, which reads the reservation back onto
            // the map package.
            dlmgr.EntryMyReserved(day.AddHours(10));
            dlmgr.AcquireMyReserved();
            Assert.Equal(DownloadPackage.Reserved_Status.RES_FINISH, map.ReservedStatus);
            Assert.Equal(day.AddHours(10), map.ReservedFrom);
            dlmgr.GetDayReservedInfo(day);
            // With one slot, 10:00 becomes impossible once it is reserved while 11:00 stays
            // possible, and the month view marks the day as half reserved.
            Assert.Equal(TimeStatus.Status.IMPOSSIBLE, dlmgr.DayInfoIns.TimeStatusList.Single(t => t.Time == day.AddHours(10)).ReservedStatus);
            Assert.Equal(TimeStatus.Status.POSSIBLE, dlmgr.DayInfoIns.TimeStatusList.Single(t => t.Time == day.AddHours(11)).ReservedStatus);
            dlmgr.GetMonthReservedInfo(day);
            Assert.Equal(DayStatus.Status.HALF_IS_RESERVED, dlmgr.MonthInfoIns.DayStatusList.Single(d => d.Day == day).ReservedStatus);

            dlmgr.ChangeMyReserved(day.AddHours(11));
            dlmgr.AcquireMyReserved();
            Assert.Equal(day.AddHours(11), map.ReservedFrom);

            dlmgr.DelMyReserved();
            dlmgr.AcquireMyReserved();
            Assert.Equal(DownloadPackage.Reserved_Status.RES_NONE, map.ReservedStatus);

            // another device takes the only place of a slot: the reservation there is refused
            ELNENO.Srv.ValroTiaDlMgrIF other = new ELNENO.Srv.ValroTiaDlMgrIF();
            // Another device ID reserves 12:00 directly through the server interface. This fills
            // the only place, so the card's own entry there is refused with a DLMGR error.
            other.Initialize("ZZ9999ZZ00000001");
            other.RegMyReserve(new ELNENO.Srv.ReqMyReserve { Pid = "ZZ9999ZZ00000001", DisKind = "0", DataDetail = "x", MapSize = "1", StrSize = "0", Mbps = "12", ResFrom = day.AddHours(12).ToString("yyyy/MM/dd HH:mm") });
            NMException full = Assert.Throws<NMException>(() => dlmgr.EntryMyReserved(day.AddHours(12)));
            Assert.Equal(NMException.ERRKIND.DLMGR, full.ErrKind);
        }

        [Fact]
        public void E15_DeviceStartDatesAreRegisteredAndAChangeIsRefused()
        {
            _card.DownLoadMngInstance.RegistDevStartDate();
            // Registering the same start dates twice is accepted.
            _card.DownLoadMngInstance.RegistDevStartDate();     // the same dates again

            // The card is rewritten with -m dates, which it lacked when first registered, and is
            // searched and made current again. Registering a second time is then refused with the
            // error codes below.
            CtlCardTests.MakeCard(_image, "00012345", "-m 20120301,20130301,20140301,20120401,20120402,20130501");
            MapSDMng.GetInstance().MapSDSearch();
            MapSDMng.GetInstance().GetCurrentMapSD("AB1234CD00012345");
            NMException changed = Assert.Throws<NMException>(() => MapSDMng.GetInstance().CurrentMapSD.DownLoadMngInstance.RegistDevStartDate());
            Assert.StartsWith("R06101", changed.ErrCode);
            Assert.Equal("OL001E", changed.ServerErrCode);
        }

        [Fact]
        public void E8_DownloadedProgramIsSavedOntoTheCardVerifiedAndRecorded()
        {
            DownloadItem item = Assign(DownloadItem.DL_type.PROGRAM);
            _card.DownLoadMngInstance.Download(Worker(), new DoWorkEventArgs(null));
            Assert.True(_card.IsInsertMapSD());
            Assert.True(_card.MapSDFreeSpaceCheck().Enough);
            Assert.True(_card.DownloadTempFreeSpaceCheck().All(d => d.Enough));

            _card.MapSDUpdate(Worker(), new DoWorkEventArgs(null));

            // The module is saved under UPDATE/ followed by the card's ID code.
            Assert.Equal(Module, File.ReadAllBytes("/:/UPDATE/02000001/F10.102"));
            Assert.True(File.Exists("/:/UPDATE/02000001/SUB/INFO.TXT"));
            Assert.Equal(MapSDMng.MapSD_Status.MAPSD_UPD_FINISH, _card.EndStatus);
            // The downloaded package version joins the catalogue's joint "0102" and version "0400"
            // into "01020400".
            Assert.Equal("01020400", _card.PkgVersionDL);
            Assert.True(_card.IsFinish());
            Assert.False(_card.IsNaviInstall());    // saved, not yet installed by the navi
            Assert.Equal(DownloadPackage.Update_Status.SD_FINISH, item.GetUpdateStatus());
            // The update state is also written to the package's .status file in the download
            // folder.
            Assert.Contains("SD_FINISH", File.ReadAllText(Path.Combine(_card.DownloadFolder, item.SubFolder, "prog0200.status")));
        }

        [Fact]
        public void E8_SaveOntoAnUnwritableCardFolderEndsInTheErrorTheUiShows()
        {
            Assign(DownloadItem.DL_type.PROGRAM);
            _card.DownLoadMngInstance.Download(Worker(), new DoWorkEventArgs(null));
            Directory.CreateDirectory("/:/UPDATE");
            // A file named like the target folder makes the save onto the card fail.
            File.WriteAllText("/:/UPDATE/02000001", "not a folder");
            // The retry interval is shortened so that three failing saves finish quickly, and it
            // is put back in finally.
            int interval = ConfigInfo.MapSDRetryInterval;
            ConfigInfo.MapSDRetryInterval = 10;
            try
            {
                NMException error = Assert.Throws<NMException>(() => _card.MapSDUpdate(Worker(), new DoWorkEventArgs(null)));
                Assert.Equal(NmErrCode.R07001, error.ErrCode);
                Assert.Equal(MapSDMng.MapSD_Status.MAPSD_UPD_ERROR, _card.EndStatus);
                // The failure is written to the card's record file as ENDSTATUS 3.
                Assert.Contains("<ENDSTATUS>3</ENDSTATUS>", File.ReadAllText(_card.MapSDFilePath));
                // One failure is not yet the maximum: the card reaches it only after further
                // failed saves.
                Assert.False(_card.IsMaxSaveSDError());
                // the same save failing MapSDRetryCnt (3) times in all is the card's maximum
                Assert.Throws<NMException>(() => _card.MapSDUpdate(Worker(), new DoWorkEventArgs(null)));
                Assert.Throws<NMException>(() => _card.MapSDUpdate(Worker(), new DoWorkEventArgs(null)));
                Assert.True(_card.IsMaxSaveSDError());
            }
            finally { ConfigInfo.MapSDRetryInterval = interval; }
        }
    }
}
