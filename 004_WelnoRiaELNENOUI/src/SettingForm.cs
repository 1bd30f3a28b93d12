/*
 * Shows the current download and temporary folders, lets the user change or reset either one, and
 * applies them on OK through a background worker. A path picked in the folder dialog is checked on
 * its own by CheckFbdPath, and the dialog reopens until the path passes or the user cancels. On
 * OK, CheckSetteingPath checks both folders together, the user confirms, and Set disables the
 * form, sets AutoDwnldLocker.BLock and starts Bgw_Setting. When the worker finishes, the handler
 * closes the form on success or re-enables the controls after a folder-access error, and it always
 * clears the lock. While _bSetting is true, FormClosing cancels any close.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.UI.Properties;

namespace WelnoRia.ELNENO.UI
{
    public partial class SettingForm : Form
    {

        /// <summary>
        /// Set makes this true and the worker-completed handler clears it. While it is true,
        /// SettingForm_FormClosing cancels every close request, so the form stays open until the
        /// result has been handled.
        /// </summary>
        private bool _bSetting = false;

        //Tooltip
        private ToolTip _tDwnld = new ToolTip();
        /// <summary>
        /// There is one tooltip per text box. Each place that changes a box's text also calls
        /// SetToolTip, so the tooltip always shows the full current path.
        /// </summary>
        private ToolTip _tTmp = new ToolTip();

        //フォルダーブラウザーダイアログ
        FolderBrowserDialog _fbd = new FolderBrowserDialog();

        //-----------------------------------
        // コンストラクタ
        //-----------------------------------
        public SettingForm()
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.TRACKING, "[画面表示:設定]");
            InitializeComponent();
        }

        //-----------------------------------
        // DL先「参照」ボタンのクリックイベント
        //-----------------------------------
        private void Btn_RefDwnldFolder_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.EVENT, "[画面:設定][ボタン押下:{0}(DL先)]", ((Button)sender).Text);

            // The loop reopens the dialog while DwnlodFbdShow returns false, which happens only
            // when the user pressed OK on a path that CheckFbdPath rejected. Cancelling the dialog
            // returns true and ends the loop with the text box unchanged. The empty body is
            // intended.
            while (!DwnlodFbdShow())
            {
                //Nothing to do
            }
        }

        //-----------------------------------
        // 一時先「参照」ボタンのクリックイベント
        //-----------------------------------
        private void Btn_RefTmpFolder_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.EVENT, "[画面:設定][ボタン押下:{0}(一時先)]", ((Button)sender).Text);

            // Same retry loop as for the download folder, using TmpFbdShow.
            while (!TmpFbdShow())
            {
                //Nothing to do
            }
        }
        //-----------------------------------
        // フォルダ選択ダイアログ DL先
        //-----------------------------------
        private bool DwnlodFbdShow()
        {
            // _fbd is shared by both folder pickers, so its Description and starting SelectedPath
            // must be reset on every call. Otherwise it would open with the other picker's label
            // and path.
            _fbd.Description = Resources.LBL202;
            _fbd.SelectedPath = Txt_DwnldFolder.Text;

            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.TRACKING, "[画面表示:DL先参照]");

            if (DialogResult.OK == _fbd.ShowDialog(this))
            {
                if(CheckFbdPath(_fbd.SelectedPath))
                {
                    Txt_DwnldFolder.Text = _fbd.SelectedPath;
                    _tDwnld.SetToolTip(Txt_DwnldFolder, Txt_DwnldFolder.Text);
                    return true;
                }
                else
                {
                    _fbd.SelectedPath = _fbd.SelectedPath;
                    // The warning has already been shown inside CheckFbdPath. Returning false
                    // makes the caller's loop open the dialog again.
                    return false;
                }

            }
            else
            {
                // True here means "stop retrying", not "path accepted". The text box keeps its
                // previous value.
                return true;
            }
        }

        //-----------------------------------
        // フォルダ選択ダイアログ 一時先
        //-----------------------------------
        private bool TmpFbdShow()
        {
            // The shared dialog is reset for the temporary folder, starting from the current text
            // of Txt_TmpFolder.
            _fbd.Description = Resources.LBL203;
            _fbd.SelectedPath = Txt_TmpFolder.Text;

            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.TRACKING, "[画面表示:一時先フォルダ参照]");

            if (DialogResult.OK == _fbd.ShowDialog(this))
            {
                if (CheckFbdPath(_fbd.SelectedPath))
                {
                    Txt_TmpFolder.Text = _fbd.SelectedPath;
                    _tTmp.SetToolTip(Txt_TmpFolder, Txt_TmpFolder.Text);
                    return true;
                }
                else
                {
                    _fbd.SelectedPath = _fbd.SelectedPath;
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        //-----------------------------------
        // Drive存在チェック
        //-----------------------------------
        private bool CheckFbdPath(string path)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.TRACKING, "[ドライブチェック/{0}]", path);

            // The checks run in order, and the first one that fails shows its own warning and
            // returns. So each attempt shows at most one warning. An empty path is rejected
            // without any warning.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Uri throws UriFormatException for a string it cannot parse as an absolute URI. A
            // path such as \\server\share gives IsUnc true and is rejected by the check below.
            var uri = new Uri(path);

            if (uri.IsUnc)
            {
                NmuiUtil.Warning(this, Resources.MSGW207);
                return false;
            }

            // MSGW902 is formatted with the chosen path here. CheckSetteingPath reuses the same
            // message with a folder label instead of the path.
            if (false == NmuiCtlAcesr._setFunc.IsMount(path))
            {
                NmuiUtil.Warning(this, string.Format(Resources.MSGW902, path));
                return false;
            }

            // The senses differ between checks: IsMapSD rejects when it returns true, while
            // IsMount and IsNoFAT32 reject when they return false.
            if (true == NmuiCtlAcesr._setFunc.IsMapSD(path))
            {
                NmuiUtil.Warning(this, Resources.MSGW205);
                return false;
            }

            if(false == NmuiCtlAcesr._setFunc.IsNoFAT32(path))
            {
                NmuiUtil.Warning(this, Resources.MSGW209);
                return false;
            }

            // The comparison is strict. For example, with MaxPathLength 10, a 10-character path
            // passes and an 11-character path fails.
            if (path.Length > ConfigInfo.MaxPathLength)
            {
                NmuiUtil.Warning(this, Resources.MSGW210);
                return false;
            }

            return true;
        }

        //-----------------------------------
        // 「OK」ボタンのクリックイベント
        //-----------------------------------
        private void Btn_OK_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.EVENT, "[画面:設定][ボタン押下:{0}]", ((Button)sender).Text);

            // A failed validation or a declined confirmation leaves the form open and unchanged.
            // Set runs only when both pass.
            if (CheckSetteingPath()) 
            {                
                if (DialogResult.OK == NmuiUtil.Question(this, Resources.MSGQ200))
                {
                    Set();
                }
            }
        }



        //-----------------------------------
        //	設定フォルダチェック
        //-----------------------------------
        private bool CheckSetteingPath()
        {
            // Both mount results are computed before any warning is shown. This lets a single
            // message name the download folder, the temporary folder, or both. For example, if
            // only the download folder is unmounted, the message names the download folder alone.
            bool downloadMount = NmuiCtlAcesr._setFunc.IsMount(Txt_DwnldFolder.Text);
            bool tempMount = NmuiCtlAcesr._setFunc.IsMount(Txt_TmpFolder.Text);

            if(false == downloadMount)
            {
                if (false == tempMount)
                {
                    NmuiUtil.Warning(this, string.Format(Resources.MSGW902, "ダウンロード先および一時ファイル保存先"));
                    return false;
                }

                NmuiUtil.Warning(this, string.Format(Resources.MSGW902, "ダウンロード先"));
                return false;
            }

            if (false == tempMount)
            {
                NmuiUtil.Warning(this, string.Format(Resources.MSGW902, "一時ファイル保存先"));
                return false;
            }

            // This check is reached only when both folders passed the mount check. It uses the
            // same one-or-both message pattern, with MSGW206.
            bool downloadMapSD = NmuiCtlAcesr._setFunc.IsMapSD(Txt_DwnldFolder.Text);
            bool tempMapSD = NmuiCtlAcesr._setFunc.IsMapSD(Txt_TmpFolder.Text);


            if (true == downloadMapSD)
            {
                if (true == tempMapSD)
                {
                    NmuiUtil.Warning(this, string.Format(Resources.MSGW206,"ダウンロード先および一時ファイル保存先"));
                    return false;
                }

                NmuiUtil.Warning(this, string.Format(Resources.MSGW206,"ダウンロード先"));
                return false;
            }

            if (true == tempMapSD)
            {
                NmuiUtil.Warning(this, string.Format(Resources.MSGW206, "一時ファイル保存先"));
                return false;
            }

            string format;
            // CheckFileSystem checks both folders in one call and returns a format string through
            // its out parameter. That string fills MSGW208 when the check fails.
            bool fsres;
            //パラメータ：ダウンロード先、一時ファイルパス、ファイルフォーマット（返し値）
            fsres = NmuiCtlAcesr.CheckFileSystem(Txt_DwnldFolder.Text, Txt_TmpFolder.Text, out format);

            if (false == fsres)
            {
                NmuiUtil.Warning(this, string.Format(Resources.MSGW208, format));
                return false;
            }

            // When the free-space check fails, DiskSpaceList is read after the call. One MSGW_DISK
            // line is appended for each entry whose Enough is false, giving its drive plus its
            // free and required sizes.
            if (false == NmuiCtlAcesr._setFunc.IsDiskFreeSpace(Txt_DwnldFolder.Text, Txt_TmpFolder.Text))
            {
                string msg = Resources.MSGW201;

                foreach (DiskSpaceInfo info in NmuiCtlAcesr._setFunc.DiskSpaceList)
                {
                    if (false == info.Enough)
                    {
                        msg += string.Format(Resources.MSGW_DISK, info.DriveNo, NmuiUtil.GetFormatSizeString(info.FreeSpace), NmuiUtil.GetFormatSizeString(info.RequiredSpace));
                    }
                }

                NmuiUtil.Warning(this, msg);
                return false;
           }


            // Every check passed, so Btn_OK_Click may ask for confirmation and call Set.
            return true;
        }
        //-----------------------------------
        // フォルダ設定
        //-----------------------------------
        private void Set()
        {
            //Workerが稼動中ならば終了
            if (Bgw_Setting.IsBusy)
            {
                // If the worker is already running, Set returns before touching the lock, the flag
                // or any control, so the running job's state is left as it is.
                return;
            }

            // The lock is released only in the finally block of Bgw_Setting_RunWorkerCompleted.
            AutoDwnldLocker.BLock = true;

            _bSetting = true;


            // Every input is disabled so the paths cannot change while the worker reads the text
            // boxes in DoWork. Cancel is disabled too, because closing is blocked anyway.
            Txt_DwnldFolder.Enabled = false;
            Txt_TmpFolder.Enabled = false;
            Btn_RefDwnldFolder.Enabled = false;
            Btn_RefTmpFolder.Enabled = false;
            Btn_OK.Enabled = false;
            Btn_Cancel.Enabled = false;            
            Btn_SetDwnldDefaultPath.Enabled = false;
            Btn_SetTempDefaultPath.Enabled = false;

            
            this.UseWaitCursor = true;
            // RunWorkerAsync is handed to NmuiIdleTaskManager as a delegate rather than called
            // here, so that manager decides when the worker starts.
            NmuiIdleTaskManager.Enqueue(Bgw_Setting.RunWorkerAsync);
        }

        //-----------------------------------
        // フォルダ設定/スレッド側
        //-----------------------------------
        private void Bgw_Setting_DoWork(object sender, DoWorkEventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.TRACKING, "[フォルダ設定/DL先:{0}, 一時先:{1}]", Txt_DwnldFolder.Text, Txt_TmpFolder.Text);
            // SetFolder receives the worker and the DoWork arguments. Any exception it throws
            // reaches Bgw_Setting_RunWorkerCompleted as e.Error, as BackgroundWorker always does.
            NmuiCtlAcesr._setFunc.SetFolder((BackgroundWorker)sender, e, Txt_DwnldFolder.Text, Txt_TmpFolder.Text);
        }

        //-----------------------------------
        // フォルダ設定結果取得
        //-----------------------------------
        private void Bgw_Setting_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (null != e.Error)
                {
                    // The type is matched by its simple Name, so a subclass of NMException would
                    // not match and would be rethrown.
                    if (e.Error.GetType().Name == new NMException().GetType().Name)
                    {
                        var error = (NMException)e.Error;

                        // Only a FOLACCE error is treated as recoverable. It shows MSGW901 with a
                        // folder label built from ErrInfo and then re-enables the form so the user
                        // can choose again. Any other error is rethrown before the controls are
                        // re-enabled and _bSetting is cleared, so only the finally block below
                        // runs.
                        if (error.ErrKind == NMException.ERRKIND.FOLACCE)
                        {
                            NmuiUtil.Warning(this, string.Format(Resources.MSGW901, NmuiUtil.GetLblSettingFolder(error.ErrInfo)));
                        }
                        else
                        {
                            throw e.Error;
                        }
                    }
                    else
                    {
                        throw e.Error;
                    }

                    Txt_DwnldFolder.Enabled = true;
                    Txt_TmpFolder.Enabled = true;
                    Btn_RefDwnldFolder.Enabled = true;
                    Btn_RefTmpFolder.Enabled = true;
                    Btn_OK.Enabled = true;
                    Btn_Cancel.Enabled = true;
                    
                    Btn_SetDwnldDefaultPath.Enabled = true;
                    Btn_SetTempDefaultPath.Enabled = true;

                    this.UseWaitCursor = false;

                    _bSetting = false;
                }
                else
                {
                    // The flag must be cleared before Close. Otherwise SettingForm_FormClosing
                    // would cancel this close.
                    _bSetting = false;
                    Close();
                }
            }
            finally
            {
                // This runs on every outcome, including a rethrown error, so BLock never stays set
                // after the worker completes.
                AutoDwnldLocker.BLock = false;
            }
        }

        //-----------------------------------
        // 閉じる時に呼ばれる
        //-----------------------------------
        private void SettingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // During setting this cancels every close request, including the title-bar close
            // button, because the form's own buttons are disabled.
            if (_bSetting)
            {
                e.Cancel = true;
            }
        }

        //-----------------------------------
        // 「キャンセル」ボタンのクリックイベント
        //-----------------------------------
        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.EVENT, "[画面:設定][ボタン押下:{0}]", ((Button)sender).Text);
            // Closing here applies nothing. Any paths chosen in the text boxes are discarded.
            this.Close();
        }

        //-----------------------------------
        // DL先「既定の場所に戻す」ボタン
        //-----------------------------------
        private void Btn_SetDwnldDefaultPath_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.EVENT, "[画面:設定][ボタン押下:{0}(DL先)]", ((Button)sender).Text);

            // The default comes from _folderMng.DownloadFolder, not from the current DownloadRoot
            // used at load time. It skips CheckFbdPath and is validated only by CheckSetteingPath
            // when OK is pressed.
            Txt_DwnldFolder.Text = NmuiCtlAcesr._folderMng.DownloadFolder;
            _tDwnld.SetToolTip(Txt_DwnldFolder, Txt_DwnldFolder.Text);
        }

        //-----------------------------------
        // 一時先「既定の場所に戻す」ボタン
        //-----------------------------------
        private void Btn_SetTempDefaultPath_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.EVENT, "[画面:設定][ボタン押下:{0}(一時先)]", ((Button)sender).Text);

            // Same as the download reset, using _folderMng.TempFolder. This value is also checked
            // only on OK.
            Txt_TmpFolder.Text = NmuiCtlAcesr._folderMng.TempFolder;
            _tTmp.SetToolTip(Txt_TmpFolder, Txt_TmpFolder.Text);
        }

        private void SettingForm_Load(object sender, EventArgs e)
        {
            // The text boxes start from the currently applied roots held by _setFunc.
            this.Txt_DwnldFolder.Text = NmuiCtlAcesr._setFunc.DownloadRoot;
            _tDwnld.SetToolTip(Txt_DwnldFolder, Txt_DwnldFolder.Text);

            this.Txt_TmpFolder.Text = NmuiCtlAcesr._setFunc.TempRoot;
            _tTmp.SetToolTip(Txt_TmpFolder, Txt_TmpFolder.Text);

            // The recovery check runs only on Load. If it is true, OK stays disabled for the life
            // of the form, while browsing and resetting still work.
            if (NmuiCtlAcesr.IsRecoveryCheck())
            {
                this.Btn_OK.Enabled = false;
                return;
            }

            this.Btn_OK.Enabled = true;
        }
    }
}
