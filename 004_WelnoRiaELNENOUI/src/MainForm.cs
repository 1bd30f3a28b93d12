using System;
using System.Drawing;
using System.Windows.Forms;
using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.UI.Properties;

namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// メイン画面（SD管理、タブ、各ペイン、設定メニューを配置し、イベントを中継する）
    /// </summary>
    public class MainForm : Form
    {
        #region メンバ変数
        private SdMngCtl _sdMngCtl = new SdMngCtl();
        private TabCtrl _tabCtrl = new TabCtrl();
        private UpdateFrmSvrCtrl _updateFrmSvrCtrl = new UpdateFrmSvrCtrl();
        private WebLinkCtrl _webLinkCtrl = new WebLinkCtrl();
        private DwnldRsvCtrl _dwnldRsvCtrl = new DwnldRsvCtrl();
        private SettingMenuCtrl _settingMenuCtrl = new SettingMenuCtrl();
        private bool _busy = false;                 // ダウンロード・SD保存中
        #endregion

        #region コンストラクタ
        public MainForm()
        {
            this.Text = Resources.Application_Name;
            this.Icon = Resources.apl_ico;
            this.BackgroundImage = Resources.B003a;
            this.ClientSize = new Size(810, 480);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;

            _sdMngCtl.Location = new Point(0, 0);
            _tabCtrl.Location = new Point(195, 0);
            _updateFrmSvrCtrl.Location = new Point(195, 0);
            _webLinkCtrl.Location = new Point(195, 0);
            _dwnldRsvCtrl.Location = new Point(195, 0);
            _settingMenuCtrl.Location = new Point(0, 418);
            // タブは各ペインの前面
            this.Controls.AddRange(new Control[] { _tabCtrl, _updateFrmSvrCtrl, _webLinkCtrl, _dwnldRsvCtrl, _sdMngCtl, _settingMenuCtrl });

            _tabCtrl._ClickUpdate += TabCtrl_ClickUpdate;
            _tabCtrl._ClickWebLink += TabCtrl_ClickWebLink;
            _sdMngCtl._NotifyChangeCurrentSd += SdMngCtl_NotifyChangeCurrentSd;
            _settingMenuCtrl._NotifyCloseBtnClick += (sender, e) => this.Close();
            _settingMenuCtrl._NotifySettingClick += (sender, e) => ShowUpdatePane(true);
            _updateFrmSvrCtrl._NotifyStartDwnldSdSave += UpdateFrmSvrCtrl_NotifyStartDwnldSdSave;
            _updateFrmSvrCtrl._NotifyCompleteDwnldSdSave += UpdateFrmSvrCtrl_NotifyCompleteDwnldSdSave;
            _updateFrmSvrCtrl._ChgDwnldRsvPnl += UpdateFrmSvrCtrl_ChgDwnldRsvPnl;
            _dwnldRsvCtrl._DwnldRsvEvent += DwnldRsvCtrl_DwnldRsvEvent;
            DwnldRsvTimer._TimerEvent += DwnldRsvTimer_TimerEvent;

            _sdMngCtl.InitPane();
            _tabCtrl.SetProcess(TabCtrl.Process.NOSD_INIT);
            HidePanes();

            this.Shown += (sender, e) => _sdMngCtl.StartUpSd();
            this.FormClosing += MainForm_FormClosing;
        }
        #endregion

        #region ペイン制御
        private void HidePanes()
        {
            _updateFrmSvrCtrl.Hide();
            _webLinkCtrl.Hide();
            _dwnldRsvCtrl.Hide();
        }

        /// <summary>
        /// アップデートペインを表示する（reload:サーバから一覧を取得し直す）
        /// </summary>
        private void ShowUpdatePane(bool reload)
        {
            _tabCtrl.SetProcess(TabCtrl.Process.UPDATE_INIT);
            _webLinkCtrl.Hide();
            _dwnldRsvCtrl.Hide();
            if (reload)
            {
                _updateFrmSvrCtrl.Show();
            }
            else
            {
                _updateFrmSvrCtrl.Reshow();
            }
        }

        private void TabCtrl_ClickUpdate(object sender, EventArgs e)
        {
            ShowUpdatePane(false);
        }

        private void TabCtrl_ClickWebLink(object sender, EventArgs e)
        {
            _tabCtrl.SetProcess(TabCtrl.Process.WEBLINK_INIT);
            _updateFrmSvrCtrl.Hide();
            _dwnldRsvCtrl.Hide();
            _webLinkCtrl.Show();
            _webLinkCtrl.UpdateWebLinkLst();
        }

        private void SdMngCtl_NotifyChangeCurrentSd(object sender, EventArgs e)
        {
            if (NmuiCtlAcesr.CurrentSd == null)
            {
                _tabCtrl.SetProcess(TabCtrl.Process.NOSD_INIT);
                HidePanes();
                DwnldRsvTimer.Stop();
                return;
            }
            NmuiCtlAcesr.RegistStartDate(this);
            ShowUpdatePane(true);
            NmuiIdleTaskManager.Enqueue(() => ArmRsvTimer(true));
        }

        private void UpdateFrmSvrCtrl_NotifyStartDwnldSdSave(object sender, EventArgs e)
        {
            _busy = true;
            _tabCtrl.SetProcess(TabCtrl.Process.UPDATE_PROCESSING);
            _sdMngCtl.HideAllBtn();
            _settingMenuCtrl.HideBtn();
        }

        private void UpdateFrmSvrCtrl_NotifyCompleteDwnldSdSave(object sender, CompleteEventArgs e)
        {
            _busy = false;
            _tabCtrl.SetProcess(TabCtrl.Process.UPDATE_INIT);
            _sdMngCtl.ShowBtn();
            _settingMenuCtrl.ShowBtn();
            _settingMenuCtrl.UpdateSettingCaptionLbl(Resources.LBL200);
            ArmRsvTimer(false);
        }

        private void UpdateFrmSvrCtrl_ChgDwnldRsvPnl(object sender, EventArgs e)
        {
            if (_dwnldRsvCtrl.ShowMonth())
            {
                _updateFrmSvrCtrl.Hide();
                _tabCtrl.SetProcess(TabCtrl.Process.DWNLDRSV_INIT);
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
            if (NmuiCtlAcesr.CurrentSd == null || !NmuiCtlAcesr.ExistsNotDwnldDRsvItem())
            {
                DwnldRsvTimer.Stop();
                return;
            }
            switch (NmuiCtlAcesr.CheckRsvTime())
            {
                case NmuiCtlAcesr.MYRSV_TIME.BEFORE:
                    int days = NmuiCtlAcesr.GetDaysToDwnldRsvStart();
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
                    if (atChange && !_busy)
                    {
                        _updateFrmSvrCtrl.AskAutoDownloadStart();
                    }
                    break;
                default:
                    DwnldRsvTimer.Stop();
                    break;
            }
        }

        private void DwnldRsvTimer_TimerEvent(DwnldRsvTimerEventArgs e)
        {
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
            if (AutoDwnldLocker.BLock || _busy || TabCtrl.Process.UPDATE_INIT != _tabCtrl.CurrentProcess)
            {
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
            DwnldRsvTimer.Stop();
            ShowUpdatePane(true);
            NmuiIdleTaskManager.Enqueue(() => _updateFrmSvrCtrl.AutoDownloadStart());
        }
        #endregion

        #region 終了
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_busy)
            {
                NmuiUtil.Warning(this, Resources.MSGW904);
                e.Cancel = true;
                return;
            }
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
