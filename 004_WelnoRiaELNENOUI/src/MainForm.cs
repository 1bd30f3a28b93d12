/*
 * Sets up the main window and routes its child controls' events to handlers that choose which pane
 * is visible and set the tab control's process state. The current SD, read through NmuiCtlAcesr,
 * drives the flow: with an SD, the update pane reloads and the reservation timer is armed, and
 * without one, the panes are hidden and the timer stops. The _busy flag spans a download and SD
 * save, and while it is set, closing is blocked, the auto-download prompt is suppressed and timer
 * fires are retried. ArmRsvTimer schedules DwnldRsvTimer, and DwnldRsvTimer_TimerEvent either
 * re-arms it, retries later or starts the reserved automatic download.
 */
using System;
using System.Windows.Forms;
using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.UI.Properties;

namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// メイン画面（SD管理、タブ、各ペイン、設定メニューを配置し、イベントを中継する）
    /// </summary>
    public partial class MainForm : Form
    {
        #region メンバ変数
        /// <summary>
        /// Set by NotifyStartDwnldSdSave and cleared by NotifyCompleteDwnldSdSave, and read by
        /// ArmRsvTimer, the timer handler and FormClosing.
        /// </summary>
        private bool _busy = false;                 // ダウンロード・SD保存中
        #endregion

        #region コンストラクタ
        public MainForm()
        {
            InitializeComponent();

            Tab_Ctrl._ClickUpdate += TabCtrl_ClickUpdate;
            Tab_Ctrl._ClickWebLink += TabCtrl_ClickWebLink;
            SdMng_Ctrl._NotifyChangeCurrentSd += SdMngCtl_NotifyChangeCurrentSd;
            SettingMenu_Ctrl._NotifyCloseBtnClick += (sender, e) => this.Close();
            SettingMenu_Ctrl._NotifySettingClick += (sender, e) => ShowUpdatePane(true);
            UpdateFrmSvr_Ctrl._NotifyStartDwnldSdSave += UpdateFrmSvrCtrl_NotifyStartDwnldSdSave;
            UpdateFrmSvr_Ctrl._NotifyCompleteDwnldSdSave += UpdateFrmSvrCtrl_NotifyCompleteDwnldSdSave;
            UpdateFrmSvr_Ctrl._ChgDwnldRsvPnl += UpdateFrmSvrCtrl_ChgDwnldRsvPnl;
            DwnldRsv_Ctrl._DwnldRsvEvent += DwnldRsvCtrl_DwnldRsvEvent;
            DwnldRsvTimer._TimerEvent += DwnldRsvTimer_TimerEvent;

            // The form starts in the no-SD state with every pane hidden, and the SD is started
            // only once the form is shown.
            SdMng_Ctrl.InitPane();
            Tab_Ctrl.SetProcess(TabCtrl.Process.NOSD_INIT);
            HidePanes();
        }
        #endregion

        private void MainForm_Shown(object sender, EventArgs e)
        {
            SdMng_Ctrl.StartUpSd();
        }

        #region ペイン制御
        private void HidePanes()
        {
            UpdateFrmSvr_Ctrl.Hide();
            WebLink_Ctrl.Hide();
            DwnldRsv_Ctrl.Hide();
        }

        /// <summary>
        /// アップデートペインを表示する（reload:サーバから一覧を取得し直す）
        /// </summary>
        private void ShowUpdatePane(bool reload)
        {
            Tab_Ctrl.SetProcess(TabCtrl.Process.UPDATE_INIT);
            WebLink_Ctrl.Hide();
            DwnldRsv_Ctrl.Hide();
            // Settings clicks, SD changes, successful reservations and timer-started downloads
            // reload the list, while the Update tab and the reservation back button only reshow
            // it.
            if (reload)
            {
                UpdateFrmSvr_Ctrl.Show();
            }
            else
            {
                UpdateFrmSvr_Ctrl.Reshow();
            }
        }

        private void TabCtrl_ClickUpdate(object sender, EventArgs e)
        {
            ShowUpdatePane(false);
        }

        private void TabCtrl_ClickWebLink(object sender, EventArgs e)
        {
            Tab_Ctrl.SetProcess(TabCtrl.Process.WEBLINK_INIT);
            UpdateFrmSvr_Ctrl.Hide();
            DwnldRsv_Ctrl.Hide();
            WebLink_Ctrl.Show();
            WebLink_Ctrl.UpdateWebLinkLst();
        }

        private void SdMngCtl_NotifyChangeCurrentSd(object sender, EventArgs e)
        {
            // With no SD, the UI returns to the constructor's initial state and any pending
            // reserved download is dropped.
            if (NmuiCtlAcesr.CurrentSd == null)
            {
                Tab_Ctrl.SetProcess(TabCtrl.Process.NOSD_INIT);
                HidePanes();
                DwnldRsvTimer.Stop();
                return;
            }
            NmuiCtlAcesr.RegistStartDate(this);
            ShowUpdatePane(true);
            // The timer is armed on the idle queue with atChange true, so a reservation window
            // that is already open leads to the auto-download question.
            NmuiIdleTaskManager.Enqueue(() => ArmRsvTimer(true));
        }

        private void UpdateFrmSvrCtrl_NotifyStartDwnldSdSave(object sender, EventArgs e)
        {
            // The SD manager and setting menu buttons are hidden for the length of the save, so
            // the SD cannot be changed and settings cannot be opened until the complete
            // notification.
            _busy = true;
            Tab_Ctrl.SetProcess(TabCtrl.Process.UPDATE_PROCESSING);
            SdMng_Ctrl.HideAllBtn();
            SettingMenu_Ctrl.HideBtn();
        }

        private void UpdateFrmSvrCtrl_NotifyCompleteDwnldSdSave(object sender, CompleteEventArgs e)
        {
            _busy = false;
            Tab_Ctrl.SetProcess(TabCtrl.Process.UPDATE_INIT);
            SdMng_Ctrl.ShowBtn();
            SettingMenu_Ctrl.ShowBtn();
            SettingMenu_Ctrl.UpdateSettingCaptionLbl(Resources.LBL200);
            // atChange is false here, so finishing a save inside a reservation window never asks
            // about an automatic download.
            ArmRsvTimer(false);
        }

        private void UpdateFrmSvrCtrl_ChgDwnldRsvPnl(object sender, EventArgs e)
        {
            // The pane switches only when ShowMonth reports success, and otherwise the update pane
            // stays as it is.
            if (DwnldRsv_Ctrl.ShowMonth())
            {
                UpdateFrmSvr_Ctrl.Hide();
                Tab_Ctrl.SetProcess(TabCtrl.Process.DWNLDRSV_INIT);
            }
        }

        private void DwnldRsvCtrl_DwnldRsvEvent(object sender, DwnldRsvEventArgs e)
        {
            switch (e.STATUS)
            {
                case DwnldRsvEventArgs.DWNLDRSV_STATUS.RSV_BACK:
                    ShowUpdatePane(false);
                    break;
                case DwnldRsvEventArgs.DWNLDRSV_STATUS.RSV_SUCCESS:
                    ShowUpdatePane(true);
                    // After a successful reservation, the timer is re-armed so it covers the new
                    // reservation time.
                    ArmRsvTimer(false);
                    break;
                case DwnldRsvEventArgs.DWNLDRSV_STATUS.RSVDEL_SUCCESS:
                    DwnldRsvTimer.Stop();
                    break;
                default:    // 予約済み、未予約：一覧を取得し直す
                    ShowUpdatePane(true);
                    break;
            }
        }
        #endregion

        #region 予約時刻の自動ダウンロード
        /// <summary>
        /// 予約ダウンロードの監視タイマーを設定する（atChange:起動時・SD変更時）
        /// </summary>
        private void ArmRsvTimer(bool atChange)
        {
            // The timer runs only while an SD is present and it still has a reserved item that has
            // not been downloaded.
            if (NmuiCtlAcesr.CurrentSd == null || !NmuiCtlAcesr.ExistsNotDwnldDRsvItem())
            {
                DwnldRsvTimer.Stop();
                return;
            }
            switch (NmuiCtlAcesr.CheckRsvTime())
            {
                case NmuiCtlAcesr.MYRSV_TIME.BEFORE:
                    int days = NmuiCtlAcesr.GetDaysToDwnldRsvStart();
                    // Long waits are capped at TimerIntervalMaxDays, and when the cap fires the
                    // state is checked again and the timer re-armed. For example, a 20-day cap
                    // gives 20 × 86,400,000 = 1,728,000,000 ms.
                    if (days > DwnldRsvTimer.TimerIntervalMaxDays || days > NmuiCtlAcesr.GetAutoDwnldMaxDays())
                    {
                        DwnldRsvTimer.Start(NmuiCtlAcesr.CurrentPid, (int)TimeSpan.FromDays(DwnldRsvTimer.TimerIntervalMaxDays).TotalMilliseconds);
                    }
                    else
                    {
                        DwnldRsvTimer.Start(NmuiCtlAcesr.CurrentPid, NmuiCtlAcesr.GetIntervalToDwnldRsvStart());
                    }
                    break;
                case NmuiCtlAcesr.MYRSV_TIME.WITHIN:
                    DwnldRsvTimer.Stop();
                    // Inside the window no timer is needed, and the user is asked only on start-up
                    // or an SD change, never while a save is running.
                    if (atChange && !_busy)
                    {
                        UpdateFrmSvr_Ctrl.AskAutoDownloadStart();
                    }
                    break;
                default:
                    DwnldRsvTimer.Stop();
                    break;
            }
        }

        private void DwnldRsvTimer_TimerEvent(DwnldRsvTimerEventArgs e)
        {
            // A fire left over from another SD, or from a time with no SD, only re-arms the timer
            // for the current state.
            if (NmuiCtlAcesr.CurrentSd == null || e.PID != NmuiCtlAcesr.CurrentPid)
            {
                ArmRsvTimer(false);
                return;
            }
            if (NmuiCtlAcesr.MYRSV_TIME.WITHIN != NmuiCtlAcesr.CheckRsvTime())
            {
                ArmRsvTimer(false);
                return;
            }
            // 処理中（ダウンロード・SD保存、予約・WEBリンク画面表示中）は時間をおいて再確認
            if (AutoDwnldLocker.BLock || _busy || TabCtrl.Process.UPDATE_INIT != Tab_Ctrl.CurrentProcess)
            {
                // Each retry waits AutoDwnldChkInterval minutes, so an interval of 60 gives
                // 3,600,000 ms, and once RetryCnt reaches AutoDwnldChkCnt the timer gives up.
                if (DwnldRsvTimer.RetryCnt < ConfigInfo.AutoDwnldChkCnt)
                {
                    DwnldRsvTimer.Restart(e.PID, (int)TimeSpan.FromMinutes(ConfigInfo.AutoDwnldChkInterval).TotalMilliseconds);
                }
                else
                {
                    DwnldRsvTimer.Stop();
                }
                return;
            }
            // The timer is stopped before the pane reloads and the download is queued, so it
            // cannot fire again during the download.
            DwnldRsvTimer.Stop();
            ShowUpdatePane(true);
            NmuiIdleTaskManager.Enqueue(() => UpdateFrmSvr_Ctrl.AutoDownloadStart());
        }
        #endregion

        #region 終了
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused with a warning while a download or SD save is running.
            if (_busy)
            {
                NmuiUtil.Warning(this, Resources.MSGW904);
                e.Cancel = true;
                return;
            }
            // The timer is stopped and its handler detached before suspend, and the current SD's
            // PID is stored through SetLastMapSD only when an SD is present.
            DwnldRsvTimer.Stop();
            DwnldRsvTimer._TimerEvent -= DwnldRsvTimer_TimerEvent;
            NmuiUtil.BackSuspend();
            if (NmuiCtlAcesr.CurrentSd != null)
            {
                NmuiCtlAcesr._setFunc.SetLastMapSD(NmuiCtlAcesr.CurrentPid);
            }
        }
        #endregion
    }
}
