/*
 * Each test drives the program's real main window inside a fresh AppDomain from UiDomain.Run. The
 * constructor fills a private data folder from CoudServerData, resets the folders under Sau,
 * restores VersionInfo.xml, builds a card image and starts a CoudServer on UiDomain.Port; Dispose
 * undoes each step. Inside the domain a test starts the program with Ui.Start, which must come
 * first because Ui.Main is only set once the watcher thread finds the ready main window. It then
 * acts on the UI thread, checks the message-box texts the watcher collected (Ui.Messages) and
 * files under Sau, and ends with Ui.Close.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WelnoRia.ELNENO.UI;
using WelnoRia.Stubs;
using Xunit;

namespace WelnoRia.Tests
{
    /// <summary>Jobs E1-E16 through the real main window and its controls on Xvfb, against the stand-ins.</summary>
    public class UiTests : IDisposable
    {
        /// <summary>
        /// Root of the settings, map SD, download and temp folders, shared with CtlCardTests; the
        /// program in the test domain writes into the same tree.
        /// </summary>
        private static readonly string Sau = CtlCardTests.Sau;
        /// <summary>
        /// Each test instance gets its own GUID-named data folder and card image, so parallel or
        /// leftover runs do not share files.
        /// </summary>
        private readonly string _dataDir = Path.Combine(Path.GetTempPath(), "coud" + Guid.NewGuid().ToString("N"));
        private readonly string _image = Path.Combine(Path.GetTempPath(), "card" + Guid.NewGuid().ToString("N") + ".img");
        private readonly CoudServer _server;
        /// <summary>
        /// The folders reset both before and after every test.
        /// </summary>
        private static readonly string[] SauFolders = { "/Launcher", "/Settings/MapSD", "/Download", "/Temp" };

        public UiTests()
        {
            // the run data the stand-in server ships, and the version file the Launcher saved before the start
            Directory.CreateDirectory(_dataDir);
            foreach (string file in Directory.GetFiles(LauncherHarness.BinDir + "CoudServerData"))
                File.Copy(file, Path.Combine(_dataDir, Path.GetFileName(file)));
            // Clearing removes /Launcher as well, so it is created again before VersionInfo.xml is
            // copied into it.
            CtlCardTests.Clear(SauFolders);
            Directory.CreateDirectory(Sau + "/Launcher");
            File.Copy(LauncherHarness.BinDir + "VersionInfo.xml", Sau + "/Launcher/VersionInfo.xml", true);
            // The serial given here ends the id the tests expect, such as "AB1234CD00012345" on
            // the nickname label and in the map file names.
            CtlCardTests.MakeCard(_image, "00012345");
            // UiDomain.Run rewrites ":8080/" in the program's config to this same port, so the
            // program reaches this server rather than the configured one.
            _server = new CoudServer(UiDomain.Port, _dataDir);
            _server.Start();
        }

        /// <summary>
        /// Runs after the domain has been unloaded or left; the "/:" folder is removed only if a
        /// test created it.
        /// </summary>
        public void Dispose()
        {
            _server.Stop();
            Card.Remove();
            File.Delete(_image);
            Directory.Delete(_dataDir, true);
            if (Directory.Exists("/:")) Directory.Delete("/:", true);
            CtlCardTests.Clear(SauFolders);
        }

        /// <summary>
        /// Callers use this only inside Ui.Do or WaitUntil conditions, which run on the UI thread
        /// that owns the grid.
        /// </summary>
        private static DataGridView UpdateList()
        {
            return Ui.Find<DataGridView>(Ui.Main, "Dgv_DwnldLst");
        }

        [Fact]
        public void E1_E2_E6_StartOpensTheWindowWithTheCardAndItsUpdateList()
        {
            // Passes the argument through Program.Main, then waits up to 90 seconds for a visible
            // list with at least one row before checking the title, the nickname label and the map
            // record named "<id>_<nickname>.xml".
            UiDomain.Run(() =>
            {
                Ui.Start(new[] { "ivan-fpg" });
                Assert.True(Ui.WaitUntil(() => UpdateList().Visible && UpdateList().Rows.Count > 0, 90));
                Assert.Equal("WelnoRia", Ui.Do(() => Ui.Main.Text));
                Assert.Equal("AB1234CD00012345", Ui.Do(() => Ui.Find<Label>(Ui.Main, "Lbl_SdNickname").Text));
                Assert.True(File.Exists(Sau + "/Settings/MapSD/AB1234CD00012345_AB1234CD00012345.xml"));
                Assert.True(Ui.Close());
            });
        }

        [Fact]
        public void E1_WithoutItsArgumentTheProgramExitsSilently()
        {
            UiDomain.Run(() =>
            {
                // Program.Main runs here on the test's own thread with no watcher; when it returns
                // and no form is open, the other argument made it leave without showing anything.
                typeof(MainForm).Assembly.GetType("WelnoRia.ELNENO.UI.Program")
                    .GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .Invoke(null, new object[] { new[] { "other" } });
                Assert.Empty(Ui.OpenForms());
            });
        }

        /// <summary>
        /// Start(null) skips Program.Main: NmuiCtlAcesr.Init, then Application.Run of a new
        /// MainForm.
        /// </summary>
        private static void StartWithList()
        {
            Ui.Start(null);
            Assert.True(Ui.WaitUntil(() => UpdateList().Visible && UpdateList().Rows.Count > 0, 90));
        }

        [Fact]
        public void E7_CheckedProgramIsDownloadedFromTheWindow()
        {
            UiDomain.Run(() =>
            {
                StartWithList();
                // Here the download folder lies on the card's drive "/": with the card out, it is not on the map SD card.
                Card.Remove();
                Ui.Do(() =>
                {
                    // Column 1 is the check box; a row is checked when its column 2 text starts
                    // with "プログラム", and row 0 is always checked.
                    foreach (DataGridViewRow row in UpdateList().Rows)
                        row.Cells[1].Value = row.Cells[2].Value.ToString().StartsWith("プログラム") || row.Index == 0;
                    Ui.Find<CheckBox>(Ui.Main, "Chk_Dwnld").Checked = true;
                    Ui.Find<CheckBox>(Ui.Main, "Chk_SdSave").Checked = false;
                });
                // Posted without waiting, so the test thread stays free to poll the message texts
                // while the download runs and its message boxes are answered.
                Ui.Main.BeginInvoke(new MethodInvoker(() => Ui.Click(Ui.Find<Control>(Ui.Main, "Pct_StartBtn"))));
                // The second argument prints every captured message if MSGI401 never shows.
                Assert.True(Ui.WaitUntil(() => Ui.Messages().Contains(WelnoRia.ELNENO.UI.Properties.Resources.MSGI401), 90),
                    string.Join("|", Ui.Messages()));
                // The package may sit in any subfolder of the card's download folder.
                Assert.True(Directory.GetFiles(Sau + "/Download/AB1234CD00012345", "prog0400.zip", SearchOption.AllDirectories).Any());
                Assert.True(Ui.Close());
            });
        }

        [Fact]
        public void E11_WebLinksTabListsTheLinksForTheCardsTarget()
        {
            UiDomain.Run(() =>
            {
                StartWithList();
                // Switching the tab opens no dialog, so a blocking Invoke is enough here.
                Ui.Do(() => Ui.Click(Ui.Find<Control>(Ui.Main, "Pct_WebLinkBtn")));
                DataGridView links = Ui.Do(() => Ui.Find<DataGridView>(Ui.Main, "Dgv_WebLinkLst"));
                Assert.True(Ui.Do(() => links.Visible));
                // the group's title row and its links; blank rows pad the rest of the list
                Assert.Equal(new[] { "サポート情報", "よくある質問", "更新の手順", "" },
                    Ui.Do(() => links.Rows.Cast<DataGridViewRow>().Take(4).Select(r => (string)r.Cells[0].Value ?? "").ToArray()));
                // Row 2 is the "更新の手順" link; its URL is kept in the row's Tag, not in a cell.
                Assert.Equal("http://127.0.0.1:8080/support/update.html", Ui.Do(() => (string)links.Rows[2].Tag));
                Assert.True(Ui.Close());
            });
        }

        [Fact]
        public void E13_VersionWindowOpensFromTheMenuBar()
        {
            UiDomain.Run(() =>
            {
                StartWithList();
                // BeginInvoke, because the click opens VersionForm; the test then polls for it.
                Ui.Main.BeginInvoke(new MethodInvoker(() => Ui.Click(Ui.Find<Control>(Ui.Main, "Btn_Version"))));
                Assert.True(Ui.WaitUntil(() => Ui.OpenForms().Any(f => f is VersionForm && f.Visible)));
                Form version = Ui.OpenForms().First(f => f is VersionForm);
                Assert.Equal(WelnoRia.ELNENO.UI.Properties.Resources.Application_Version, (string)version.Invoke(new Func<string>(() => Ui.Find<Label>(version, "Lbl_AplVer").Text)));
                version.Invoke(new MethodInvoker(version.Close));
                Assert.True(Ui.Close());
            });
        }

        [Fact]
        public void E16_MenuBarClosesTheProgramAndKeepsTheCardAsTheLastOne()
        {
            UiDomain.Run(() =>
            {
                StartWithList();
                // Btn_Close starts the shutdown; Ui.Close then only waits, and returns true once
                // Main is disposed.
                Ui.Do(() => Ui.Click(Ui.Find<Control>(Ui.Main, "Btn_Close")));
                Assert.True(Ui.Close());
                Assert.Contains("AB1234CD00012345", File.ReadAllText(Sau + "/Settings/ELNENOSettings.xml"));
            });
        }

        [Fact]
        public void E3_E4_RegisteredListRenamesRefusingAnEmptyNicknameAndDeletes()
        {
            UiDomain.Run(() =>
            {
                StartWithList();
                // RegSdLstForm opens from the click, so it is clicked later and fetched with
                // WaitForm, which returns only a ready, visible form.
                Ui.ClickLater(Ui.Main, "Btn_SdLst");
                RegSdLstForm list = Ui.WaitForm<RegSdLstForm>();
                list.Invoke(new MethodInvoker(() => Ui.Find<ListView>(list, "Lvw_SdLst").Items[0].Selected = true));
                Ui.ClickLater(list, "Btn_ChgNickname");
                NicknameChgForm nickname = Ui.WaitForm<NicknameChgForm>();
                // An empty nickname gives MSGW301, which the watcher answers with OK; the same
                // dialog is then filled in and confirmed.
                nickname.Invoke(new MethodInvoker(() => Ui.Click(Ui.Find<Control>(nickname, "Btn_OK"))));
                Assert.Contains(WelnoRia.ELNENO.UI.Properties.Resources.MSGW301, Ui.Messages());
                nickname.Invoke(new MethodInvoker(() =>
                {
                    Ui.Find<TextBox>(nickname, "Txt_NewNickname").Text = "くるま";
                    Ui.Click(Ui.Find<Control>(nickname, "Btn_OK"));
                }));
                // The map record file takes the new nickname after the card id.
                Assert.True(File.Exists(Sau + "/Settings/MapSD/AB1234CD00012345_くるま.xml"));

                // The first item is selected again before the delete button is clicked.
                list.Invoke(new MethodInvoker(() => Ui.Find<ListView>(list, "Lvw_SdLst").Items[0].Selected = true));
                list.Invoke(new MethodInvoker(() => Ui.Click(Ui.Find<Control>(list, "Btn_DelSd"))));
                Assert.False(File.Exists(Sau + "/Settings/MapSD/AB1234CD00012345_くるま.xml"));
                list.Invoke(new MethodInvoker(list.Close));
                Assert.True(Ui.Close());
            });
        }

        [Fact]
        public void E5_DetachTakesTheCardOff()
        {
            UiDomain.Run(() =>
            {
                StartWithList();
                Ui.Do(() => Ui.Click(Ui.Find<Control>(Ui.Main, "Btn_DetachSd")));
                Assert.Contains(WelnoRia.ELNENO.UI.Properties.Resources.MSGI300, Ui.Messages());
                // With the card detached, the native check on its drive reports no map SD card.
                Assert.False(new WelnoRia.ELNENO.Util.NmNativeIF().CheckMapSD(Card.Drive));
                Assert.True(Ui.Close());
            });
        }

        [Fact]
        public void E12_SettingsRefuseAFolderOnTheMapSdMoveTheFoldersAndGoBackToTheDefaults()
        {
            UiDomain.Run(() =>
            {
                // The first OK with the card present is refused with MSGW206, formatted with the
                // label naming both folders.
                const string root = "/tmp/elneno-settings-test";
                Directory.CreateDirectory(root);
                try
                {
                    StartWithList();
                    Ui.ClickLater(Ui.Main, "Btn_Setting");
                    SettingForm setting = Ui.WaitForm<SettingForm>();
                    setting.Invoke(new MethodInvoker(() =>
                    {
                        Ui.Find<TextBox>(setting, "Txt_DwnldFolder").Text = root;
                        Ui.Find<TextBox>(setting, "Txt_TmpFolder").Text = root;
                        Ui.Click(Ui.Find<Control>(setting, "Btn_OK"));
                    }));
                    Assert.Contains(string.Format(WelnoRia.ELNENO.UI.Properties.Resources.MSGW206, "ダウンロード先および一時ファイル保存先"), Ui.Messages());

                    // here every folder lies on the card's drive "/": with the card out, the folders are accepted
                    Card.Remove();
                    setting.Invoke(new MethodInvoker(() => Ui.Click(Ui.Find<Control>(setting, "Btn_OK"))));
                    // WaitUntil, because the window may hide after the Invoke returns.
                    Assert.True(Ui.WaitUntil(() => !setting.Visible));
                    Assert.Contains("path=\"" + root + "\"", File.ReadAllText(Sau + "/Settings/ELNENOSettings.xml"));

                    Ui.ClickLater(Ui.Main, "Btn_Setting");
                    setting = Ui.WaitForm<SettingForm>();
                    setting.Invoke(new MethodInvoker(() =>
                    {
                        // The two default buttons and OK together leave no trace of root in the
                        // saved settings.
                        Ui.Click(Ui.Find<Control>(setting, "Btn_SetDwnldDefaultPath"));
                        Ui.Click(Ui.Find<Control>(setting, "Btn_SetTempDefaultPath"));
                        Ui.Click(Ui.Find<Control>(setting, "Btn_OK"));
                    }));
                    Assert.True(Ui.WaitUntil(() => !setting.Visible));
                    Assert.DoesNotContain(root, File.ReadAllText(Sau + "/Settings/ELNENOSettings.xml"));
                    Assert.True(Ui.Close());
                }
                finally { Directory.Delete(root, true); }
            });
        }

        [Fact]
        public void E9_CongestedDownloadLeadsToTheReservationMonthAndDayViewsAndAReservation()
        {
            UiDomain.Run(() =>
            {
                StartWithList();
                Card.Remove();
                Ui.Do(() =>
                {
                    foreach (DataGridViewRow row in UpdateList().Rows)
                        row.Cells[1].Value = row.Cells[2].Value != null && row.Cells[2].Value.ToString().Contains("地図");
                    Ui.Find<CheckBox>(Ui.Main, "Chk_Dwnld").Checked = true;
                    Ui.Find<CheckBox>(Ui.Main, "Chk_SdSave").Checked = false;
                });
                Ui.ClickLater(Ui.Main, "Pct_StartBtn");
                // Fetched once on the UI thread; later reads of its Visible run inside WaitUntil,
                // so they too run on the UI thread.
                Control reservation = Ui.Do(() => Ui.Find<Control>(Ui.Main, "DwnldRsv_Ctrl"));
                Assert.True(Ui.WaitUntil(() => reservation.Visible && Ui.Find<Control>(reservation, "Pnl_Month").Visible, 90), "month view");
                // MSGQ406 is answered with the default OK, which leads to the month view.
                Assert.Contains(WelnoRia.ELNENO.UI.Properties.Resources.MSGQ406, Ui.Messages());

                // ClickCell needs an enabled cell whose Date_time equals this value exactly, and
                // clicks two pixels inside the cell's Coord, since the handler reads the mouse
                // position.
                DateTime day = DateTime.Today.AddDays(1);
                Assert.True(Ui.Do(() => Ui.ClickCell(reservation, "Pct_MCalender", "_Mcldr_cells", day)));
                Assert.True(Ui.WaitUntil(() => Ui.Find<Control>(reservation, "Pnl_Day").Visible), "day view");
                // The 14:00 cell of the same day, posted without waiting because it opens the
                // DwnldRsvForm confirmation.
                reservation.BeginInvoke(new MethodInvoker(() => Ui.ClickCell(reservation, "Pct_DPCalender", "_DPcldr_cells", day.AddHours(14))));
                DwnldRsvForm confirm = Ui.WaitForm<DwnldRsvForm>();
                confirm.Invoke(new MethodInvoker(() => Ui.Click(Ui.Find<Control>(confirm, "Btn_OK"))));
                Assert.True(Ui.WaitUntil(() => !reservation.Visible && UpdateList().Visible, 60), "back to the list");
                // Read through the MapSDMng singleton inside the domain: exactly one MAP package
                // must exist, reserved from 14:00 tomorrow.
                Assert.Equal(day.AddHours(14), Ui.Do(() => WelnoRia.ELNENO.Ctl.MapSDMng.GetInstance().CurrentMapSD.DownLoadMngInstance.DownloadListInstance
                    .SelectMany(i => i.PkgCollection).Single(p => p.PackageType == WelnoRia.ELNENO.Ctl.DownloadPackage.Package_type.MAP).ReservedFrom));
                Assert.True(Ui.Close());
            }, serverCongested: true);
        }

        [Fact]
        public void E10_ReservedTimeAsksAndStartsTheDownload()
        {
            // the card was registered before; now it is out (its download folder then is not on the map SD card)
            WelnoRia.ELNENO.Ctl.MapSDMng.GetInstance().MapSDSearch();
            // Runs in the test's own domain; what it records stays on disk for the program started
            // in the new domain below.
            Card.Remove();
            UiDomain.Run(() =>
            {
                WelnoRia.ELNENO.Srv.ValroTiaDlMgrIF dlmgr = new WelnoRia.ELNENO.Srv.ValroTiaDlMgrIF();
                dlmgr.Initialize("AB1234CD00012345");
                // ResFrom is the current hour with minutes cut to 00, for example 10:37 becomes
                // "…10:00", so the reservation is already due when the program starts.
                dlmgr.RegMyReserve(new WelnoRia.ELNENO.Srv.ReqMyReserve { Pid = "AB1234CD00012345", DisKind = "0", DataDetail = "0000013000013000",
                    MapSize = "16384", StrSize = "0", Mbps = "12", ResFrom = DateTime.Now.ToString("yyyy/MM/dd HH:00") });

                Ui.Start(null);
                // MSGQ703 is the question asked about the due reservation; the watcher answers it
                // with OK.
                Assert.True(Ui.WaitUntil(() => Ui.Messages().Contains(WelnoRia.ELNENO.UI.Properties.Resources.MSGQ703), 90));
                // the reserved map's download starts and stops at the licence, which the stand-in refuses
                Assert.True(Ui.WaitUntil(() => Ui.Messages().Any(m => m.StartsWith("ダウンロードできませんでした。") && m.Contains("[R01008")), 90));
                Assert.True(Ui.Close());
            });
        }

        [Fact]
        public void E14_HelpOpensThroughTheSystemOrWarns()
        {
            UiDomain.Run(() =>
            {
                StartWithList();
                // The click opens no dialog of the program's own, so Invoke returns after the
                // warning box has been answered.
                Ui.Do(() => Ui.Click(Ui.Find<Control>(Ui.Main, "Btn_Help")));
                // no desktop opener here to open the help file with: the program warns
                Assert.Contains(WelnoRia.ELNENO.UI.Properties.Resources.MSGW200, Ui.Messages());
                Assert.True(Ui.Close());
            });
        }
    }
}
