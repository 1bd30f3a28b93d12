/*
 * A user control that shows the current SD card's nickname, whether it is inserted, its software
 * name, its program, differential and city map versions, and its map update period, all read from
 * NmuiCtlAcesr. StartUpSd and the Update button first have NmuiCtlAcesr detect cards. UpdatePane
 * then rebuilds every label, button and picture from that state, and the parent is told through
 * _NotifyChangeCurrentSd. The list and detach buttons open modal dialogs and redraw the pane when
 * those close. Bitmaps for the card picture and for the licence buy button's states are loaded
 * once in the constructor and swapped by key.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    public partial class SdMngCtl : UserControl
    {
        #region イベント
        /// <summary>
        /// StartUpSd, the Update button and a true result from the list dialog raise this without a
        /// null check, so a handler must be attached before any of those run.
        /// </summary>
        public event EventHandler _NotifyChangeCurrentSd;   // カレントSD変更
        #endregion

        #region フィールド
        /// <summary>
        /// Keyed by inserted_sd and not_inserted_sd; InitPane and UpdatePane pick the Pct_Sd image
        /// from it by those keys.
        /// </summary>
        private Dictionary<string, Bitmap> _bmpSdLst = new Dictionary<string, Bitmap>();        //SDカードの状態に応じたビットマップリスト
        /// <summary>
        /// NOR, FCS and PUS are the rest, hover and press images set by UpdatePane and the mouse
        /// handlers; SLC and LIM are also loaded here.
        /// </summary>
        private Dictionary<string, Bitmap> _bmpBtnLicenceBuyLst = new Dictionary<string, Bitmap>();            //ライセンス購入ボタン

        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンス変数の初期化処理文作成
        /// </summary>
        public SdMngCtl()
        {
            // InitializeComponent must run before the dictionaries are filled and before any pane
            // method, so that the child controls exist.
            InitializeComponent();
            _bmpSdLst.Add("inserted_sd", new Bitmap(Properties.Resources.B001a));
            _bmpSdLst.Add("not_inserted_sd", new Bitmap(Properties.Resources.B002a));

            _bmpBtnLicenceBuyLst.Add("NOR", new Bitmap(Properties.Resources.B105a));
            _bmpBtnLicenceBuyLst.Add("FCS", new Bitmap(Properties.Resources.B106a));
            _bmpBtnLicenceBuyLst.Add("PUS", new Bitmap(Properties.Resources.B107a));
            _bmpBtnLicenceBuyLst.Add("SLC", new Bitmap(Properties.Resources.B108a));
            _bmpBtnLicenceBuyLst.Add("LIM", new Bitmap(Properties.Resources.B109a));
        }
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// SDカード管理パネルのイベントハンドラ(登録済みSD一覧押下時)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_SdLst_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP, NMLOG.FUNCTYPE.START, "[画面:SDカード管理][ボタン押下:{0}]", ((Button)sender).Text);
            // This ShowDialog is the dialog's own method returning a bool; only true raises the
            // change event, but the pane is redrawn either way.
            if(new RegSdLstForm().ShowDialog(this))
            {
                _NotifyChangeCurrentSd(this, EventArgs.Empty);
            }
            UpdatePane();
        }

        /// <summary>
        /// SDカード管理パネルのイベントハンドラ（更新押下時）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_UpdateSd_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP, NMLOG.FUNCTYPE.START, "[画面:SDカード管理][ボタン押下:{0}]", ((Button)sender).Text);
            // Detection runs before UpdatePane so the labels show the freshly read card, and the
            // event is raised last so listeners see that same state; StartUpSd passes true here
            // instead of false.
            NmuiCtlAcesr.DetectSd(this, false);
            UpdatePane();
            _NotifyChangeCurrentSd(this, EventArgs.Empty);
        }

        /// <summary>
        /// SDカード管理パネルのイベントハンドラ（取外し押下時）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_DetachSd_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP, NMLOG.FUNCTYPE.START, "[画面:SDカード管理][ボタン押下:{0}]", ((Button)sender).Text);
            // The dialog's result is not used; the pane is always redrawn so the detach button and
            // card picture follow the new insert count.
            new SdDetachForm().ShowDialog(this);
            UpdatePane();
        }
        #endregion

        #region メソッド

        /// <summary>
        /// SDカード管理コントロールを初期表示状態にする。
        /// </summary>
        public void InitPane()
        {
            // Puts the control into its blank state; UpdatePane later rebuilds it from
            // NmuiCtlAcesr.
            Lbl_SdNickname.Text = string.Empty;
            InitVerLbls();
            Lbl_SdStatus.Text = string.Empty;

            Btn_DetachSd.Hide();
            Btn_UpdateSd.Hide();
            Btn_SdLst.Hide();

            Pct_Sd.Image = _bmpSdLst["not_inserted_sd"];
            Pct_LicenceBuyBtn.Hide();
        }

        /// <summary>
        /// 起動時SDカード情報を反映する
        /// </summary>
        public void StartUpSd()
        {   
            // Same detect, redraw, notify order as the Update button, differing only in the true
            // argument.
            NmuiCtlAcesr.DetectSd(this, true);
            UpdatePane();
            _NotifyChangeCurrentSd(this, EventArgs.Empty);
            return;
        }

        /// <summary>
        /// SDカード管理パネルを情報に応じて更新する
        /// </summary>
        public void UpdatePane()
        {
            // The nickname is set before the branch so it is written even when there is no current
            // card; in that case only the detail labels are cleared, and the buttons and status
            // below still update.
            Lbl_SdNickname.Text = NmuiCtlAcesr.CurrentNickname;

            //登録済みのSDがない場合は詳細表示しない
            if (!NmuiCtlAcesr.ExistsCurrentSd())
            {
                InitVerLbls();
            }
            else
            {
                Lbl_SoftwareName.Text = NmuiCtlAcesr.CurrentSd.SoftwareName;
                Lbl_SdPrgVerTitle.Text = "・プログラム更新データ :";
                //バージョンがFFFFFFFFのときはハイフンで表示する
                if (NmuiCtlAcesr.CurrentPrgVer.CompareTo("FFFFFFFF") == 0)
                {
                    Lbl_SdPrgVer.Text = "Ver.--------";
                }
                else
                {
                    Lbl_SdPrgVer.Text = "Ver." + NmuiCtlAcesr.CurrentPrgVer;
                }
                
                //Melledor以外の場合文字を「差分地図：」に書き換える
                if (NmuiCtlAcesr.GetCurrentModelMaker() == NmUtil.MODELMAKER.MELLEDOR)
                {
                    // Only MELLEDOR models get this title; every other maker gets the differential
                    // map title.
                    Lbl_SdDiffMapVerTitle.Text = "・ホリデイ・スポット :";
                }
                else
                {
                    Lbl_SdDiffMapVerTitle.Text = "・差分地図 : ";
                }
                //差分がない場合はBaseMapのバージョンを表示
                if (!string.IsNullOrEmpty(NmuiCtlAcesr.CurrentDiffMapVer) && NmuiCtlAcesr.CurrentDiffMapVer.CompareTo("00000000") != 0)
                {
                    // An empty or 00000000 differential version falls back to the base map
                    // version, e.g. diff "00000000" with base "12345678" shows Ver.12345678.
                    Lbl_SdDiffMapVer.Text = "Ver." + NmuiCtlAcesr.CurrentDiffMapVer;
                }
                else
                {
                    Lbl_SdDiffMapVer.Text = "Ver." + NmuiCtlAcesr.CurrentBaseMapVer;
                }
                
                Lbl_SdMapVerTitle.Text = "・市街地図 :";
                Lbl_SdMapVer.Text = "Ver." + NmuiCtlAcesr.CurrentInitMapVer;
                //未サポートライセンスのチェック
                NmuiCtlAcesr.ChkUnsupportedLicence();

                //地図更新可能期間表示
                Lbl_SdDateMapVerTitle.Text = "・地図更新可能期間 :";

                // When IsSdDateMapVer is true, the start and end dates are shown as yyyy-MM-dd
                // joined by a full-width tilde; otherwise dashes are shown.
                if (NmuiCtlAcesr.IsSdDateMapVer())
                {
                    DateTime startdt = NmuiCtlAcesr.MapStartDate;
                    DateTime enddt = NmuiCtlAcesr.MapEndDate;
                    Lbl_SdDateMapVer.Text = startdt.ToString("yyyy-MM-dd") + " ～ " +
                      enddt.ToString("yyyy-MM-dd");
                }
                else
                {
                    Lbl_SdDateMapVer.Text = "--------";
                }

                //SDのライセンスに応じてボタンを表示する
                if (NmuiCtlAcesr.IsLicenceBuyBtn())
                {
                    // The buy button is only shown here, starting with its NOR image; hiding it is
                    // left to InitPane and HideAllBtn, so once shown it stays visible through
                    // later refreshes until one of those runs.
                    Pct_LicenceBuyBtn.Image = _bmpBtnLicenceBuyLst["NOR"];
                    Pct_LicenceBuyBtn.Show();
                }
            }
            
            // Lbl_SdStatus still holds the previous refresh's text at this point, because it is
            // rewritten further down.
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP, NMLOG.FUNCTYPE.NONE, "[SDニックネーム:{0}, SD状態:{1}, ソフトウェア名称:{2}, {3}{4}]", Lbl_SdNickname.Text, Lbl_SdStatus.Text, Lbl_SoftwareName.Text, Lbl_SdPrgVerTitle.Text, Lbl_SdPrgVer.Text);
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP, NMLOG.FUNCTYPE.NONE, "[{0}{1}, {2}{3}]",  Lbl_SdDiffMapVerTitle.Text, Lbl_SdDiffMapVer.Text, Lbl_SdMapVerTitle.Text, Lbl_SdMapVer.Text,"");

			//挿入中のSDがない場合は取外しボタンを非表示にする
			if (NmuiCtlAcesr.GetCountOfInsertedSd() == 0)
			{
				// Detach visibility follows how many cards are inserted, not whether the current
				// card is registered.
				Btn_DetachSd.Hide();
			}
			else
			{
				Btn_DetachSd.Show();
			}

            //更新ボタンは未登録SDでも押下可能なため常時表示
			Btn_UpdateSd.Show();

			//未登録SDはSD一覧を非表示
			if (!NmuiCtlAcesr.ExistsCurrentSd())
			{
				Btn_SdLst.Hide();
			}
			else
			{
				Btn_SdLst.Show();
			}

			//SD挿入中、非挿入中で表示を変える
			if (NmuiCtlAcesr.IsCurrentSdInserted())
			{
				//ビットマップの配置、ドライブパスを表示
				Pct_Sd.Image = _bmpSdLst["inserted_sd"];
				//ドライブパス挿入中
				Lbl_SdStatus.Text = string.Format(Properties.Resources.LBL301, NmuiCtlAcesr.CurrentDrive); 
			}
			else
			{
				//ビットマップの配置、非挿入中と表示
				Pct_Sd.Image = _bmpSdLst["not_inserted_sd"];
				//非挿入中
				Lbl_SdStatus.Text = Properties.Resources.LBL300;
			}
			
            // Invalidate repaints the control, including its background image, after the picture
            // and labels change.
            this.Invalidate();
        }

        /// <summary>
        /// 更新メソッドを呼んでボタンを表示する
        /// </summary>
        public void ShowBtn()
        {
            // The buttons come back through a full refresh, so their visibility again follows the
            // card state instead of all being shown.
            UpdatePane();
        }

        /// <summary>
        /// ボタンを全て非表示にする
        /// </summary>
        public void HideAllBtn()
        {
            // Labels and the card picture are left as they are; ShowBtn or UpdatePane bring the
            // buttons back.
            Btn_DetachSd.Hide();
            Btn_UpdateSd.Hide();
            Btn_SdLst.Hide();
            Pct_LicenceBuyBtn.Hide();
        }

        /// <summary>
        /// SD情報ラベル初期化
        /// </summary>
        private void InitVerLbls()
        {
            // Titles are cleared along with values, so with no current card the detail area is
            // blank; the nickname, status and buttons are left to the callers.
            Lbl_SoftwareName.Text = string.Empty;
            Lbl_SdPrgVerTitle.Text = string.Empty;
            Lbl_SdPrgVer.Text = string.Empty;
            Lbl_SdDiffMapVerTitle.Text = string.Empty;
            Lbl_SdDiffMapVer.Text = string.Empty;
			Lbl_SdMapVerTitle.Text = string.Empty;
			Lbl_SdMapVer.Text = string.Empty;
			Lbl_SdDateMapVerTitle.Text = string.Empty;
			Lbl_SdDateMapVer.Text = string.Empty;
        }
        #endregion

        #region その他
        private void SdMngCtl_Load(object sender, EventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Enter, press and leave switch among the FCS, PUS and NOR images; with no release
        /// handler, the pressed image stays until the pointer leaves.
        /// </summary>
        private void Pct_LicenceBuyBtn_MouseDown(object sender, MouseEventArgs e)
        {
            //PUS
            Pct_LicenceBuyBtn.Image = _bmpBtnLicenceBuyLst["PUS"];
        }

        private void Pct_LicenceBuyBtn_MouseEnter(object sender, EventArgs e)
        {
            //FCS
            Pct_LicenceBuyBtn.Image = _bmpBtnLicenceBuyLst["FCS"];
        }

        private void Pct_LicenceBuyBtn_MouseLeave(object sender, EventArgs e)
        {
            //NOR
            Pct_LicenceBuyBtn.Image = _bmpBtnLicenceBuyLst["NOR"];
        }

        /// <summary>
        /// The link from NmuiCtlAcesr is opened through Process.Start; any exception shows warning
        /// MSGW601 and is written to the error log instead of being passed on.
        /// </summary>
        private void Pct_LicenceBuyBtn_Click(object sender, EventArgs e)
        {
            //URL作成
            string url = NmuiCtlAcesr.GetLicenceLink();

            try
            {
                Process.Start(url);
            }
            catch (Exception e1)
            {
                NmuiUtil.Warning(this, Properties.Resources.MSGW601);
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.NONE, "[例外]", e1);
            }
        }
    }
}
