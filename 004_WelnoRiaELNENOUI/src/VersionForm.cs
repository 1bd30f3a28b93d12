/*
 * Three modal dialogs are defined here: a version screen, a download-reservation confirmation, and
 * an item detail viewer. The version screen fills its two labels from resource strings after
 * layout is built. The reservation dialog works in four steps. Its custom ShowDialog writes the
 * reservation text and detail text, then blocks on the base dialog. The 「はい」 handler registers or
 * changes the reservation through NmuiCtlAcesr.CurrentSd.DlMgrMngIns. The outcome comes back
 * through the shared _status field. The reservation and detail dialogs both store a link string
 * from ListDetailInfo while building text, and their click handlers later hand it back to
 * ListDetailInfo.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
	/// <summary>
	/// バージョン情報表示画面
	/// </summary>
	public class VersionForm : Form
	{
		private System.ComponentModel.IContainer components;
		private Label Lbl_AplName;
		private Label Lbl_AplVer;
		private Button Btn_OK;
		
		/// <summary>
		/// When disposing is true, the component container is released if one exists; base cleanup
		/// always runs afterwards.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.Lbl_AplName = new System.Windows.Forms.Label();
			this.Lbl_AplVer = new System.Windows.Forms.Label();
			this.Btn_OK = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.Lbl_AplName.BackColor = Color.Transparent;
			this.Lbl_AplName.Font = new System.Drawing.Font("MS UI Gothic", 11, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Lbl_AplName.ForeColor = System.Drawing.Color.Black;
			this.Lbl_AplName.Location = new System.Drawing.Point(163, 54);
			this.Lbl_AplName.Name = "Lbl_AplName";
			this.Lbl_AplName.Size = new System.Drawing.Size(184, 17);
			this.Lbl_AplName.TabIndex = 0;
			this.Lbl_AplName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			                      
			this.Lbl_AplVer.BackColor = Color.Transparent;
			this.Lbl_AplVer.Font = new System.Drawing.Font("MS UI Gothic", 11, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Lbl_AplVer.ForeColor = System.Drawing.Color.Black;
			this.Lbl_AplVer.Location = new System.Drawing.Point(163, 78);
			this.Lbl_AplVer.Name = "Lbl_AplVer";
			this.Lbl_AplVer.Size = new System.Drawing.Size(184, 17);
			this.Lbl_AplVer.TabIndex = 0;
			this.Lbl_AplVer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			
			this.Btn_OK.Location = new System.Drawing.Point(303, 173);
			this.Btn_OK.Name = "Btn_OK";
			this.Btn_OK.Size = new System.Drawing.Size(73, 21);
			this.Btn_OK.TabIndex = 0;
			this.Btn_OK.Text = "OK";
			this.Btn_OK.UseVisualStyleBackColor = true;
			this.Btn_OK.Click += new System.EventHandler(this.Btn_OK_Click);

			this.AcceptButton = this.Btn_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B013a;	// 背景画像
			this.CancelButton = this.Btn_OK;
			this.ClientSize = new System.Drawing.Size(405, 210);
			this.Controls.Add(this.Btn_OK);
			this.Controls.Add(this.Lbl_AplVer);
			this.Controls.Add(this.Lbl_AplName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = global::WelnoRia.ELNENO.UI.Properties.Resources.apl_ico;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VersionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "バージョン情報";

			this.ResumeLayout(false);
		}
		/// <summary>
		/// Logs the screen opening before any control exists, then builds the layout and only then
		/// assigns label text.
		/// </summary>
		public VersionForm()
		{
			//フォームのイベント
			//	このフォームの Load() と Closing() が未定義であるのは
			//	特に使用していないからである
			NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_O, "[画面表示:バージョン]");
			InitializeComponent();
			// These assignments must stay after InitializeComponent, because the label fields are
			// null until it creates them.
			Lbl_AplName.Text = global::WelnoRia.ELNENO.UI.Properties.Resources.Application_Name;
			Lbl_AplVer.Text = global::WelnoRia.ELNENO.UI.Properties.Resources.Application_Version;
		}
		#endregion

		#region Private Events
		//OKボタンのクリック
		private void Btn_OK_Click(object sender,EventArgs e)
		{
			// Btn_OK is both AcceptButton and CancelButton, so Enter and Esc also come through
			// this handler, log, and close the form.
			NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_C, "[画面:バージョン][ボタン押下:{0}]", ((Button)sender).Text);
			this.Close();
		}
		#endregion
	}

	/// <summary>
	/// ダウンロード予約画面
	/// </summary>
	public class DwnldRsvForm : Form
    {
        /// <summary>
        /// Filled as an out value by ListDetailInfo.GetMapDetail in ShowDialog and later passed to
        /// TxtboxLink_Click when the detail box is clicked.
        /// </summary>
        private string _link = null;

        #region 子コンポーネント
        private System.ComponentModel.IContainer components;
        private Button Btn_Cancel;
        private RichTextBox Txt_Detail;
        private Label Lbl_Caption;
        private Button Btn_OK;
        private Label Lbl_Caption2;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.Txt_Detail = new System.Windows.Forms.RichTextBox();
            this.Lbl_Caption = new System.Windows.Forms.Label();
            this.Btn_OK = new System.Windows.Forms.Button();
            this.Lbl_Caption2 = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.Btn_Cancel.Location = new System.Drawing.Point(303, 291);
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.Size = new System.Drawing.Size(73, 21);
            this.Btn_Cancel.TabIndex = 0;
            this.Btn_Cancel.Text = "いいえ";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            this.Btn_Cancel.Click += new System.EventHandler(this.Btn_Cancel_Click);

            this.Txt_Detail.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Txt_Detail.Location = new System.Drawing.Point(29, 48);
            this.Txt_Detail.Name = "Txt_Detail";
            this.Txt_Detail.ReadOnly = true;
            this.Txt_Detail.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.Txt_Detail.Size = new System.Drawing.Size(347, 233);
            this.Txt_Detail.TabIndex = 0;
            this.Txt_Detail.TabStop = false;
            this.Txt_Detail.Text = "";
			this.Txt_Detail.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Txt_Detail_MouseUp);
			this.Txt_Detail.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Txt_Detail_MouseMove);
            this.Txt_Detail.Click += new System.EventHandler(this.Txt_Detail_Click);

            this.Lbl_Caption.AutoEllipsis = true;
            this.Lbl_Caption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_Caption.Location = new System.Drawing.Point(37, 14);
            this.Lbl_Caption.Name = "Lbl_Caption";
            this.Lbl_Caption.Size = new System.Drawing.Size(339, 13);
            this.Lbl_Caption.TabIndex = 0;

            this.Btn_OK.Location = new System.Drawing.Point(220, 291);
            this.Btn_OK.Name = "Btn_OK";
            this.Btn_OK.Size = new System.Drawing.Size(73, 21);
            this.Btn_OK.TabIndex = 1;
            this.Btn_OK.Text = "はい";
            this.Btn_OK.UseVisualStyleBackColor = true;
            this.Btn_OK.Click += new System.EventHandler(this.Btn_OK_Click);

            this.Lbl_Caption2.AutoEllipsis = true;
            this.Lbl_Caption2.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_Caption2.Location = new System.Drawing.Point(37, 28);
            this.Lbl_Caption2.Name = "Lbl_Caption2";
            this.Lbl_Caption2.Size = new System.Drawing.Size(339, 13);
            this.Lbl_Caption2.TabIndex = 0;
			
			this.AcceptButton = this.Btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B093a;	// 背景画像
            this.CancelButton = this.Btn_Cancel;
            this.ClientSize = new System.Drawing.Size(399, 332);
            this.Controls.Add(this.Lbl_Caption2);
            this.Controls.Add(this.Btn_OK);
            this.Controls.Add(this.Lbl_Caption);
            this.Controls.Add(this.Txt_Detail);
            this.Controls.Add(this.Btn_Cancel);

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = global::WelnoRia.ELNENO.UI.Properties.Resources.apl_ico;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DwnldRsvForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "予約確認";
			this.Load += new System.EventHandler(this.DwnldRsvForm_Load);
            this.ResumeLayout(false);
        }
        #endregion

        #region private data
        /// <summary>
        /// 予約日時を設定する
        /// </summary>
        private DateTime _newDateTime = new DateTime();

        /// <summary>
        /// 予約日時の設定をした結果
        /// </summary>
        private DwnldRsvCtrl.RSV_STATUS _status = DwnldRsvCtrl.RSV_STATUS.FAIL_OTHER;
        #endregion

        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DwnldRsvForm()
        {
            // The caption depends on controls created by InitializeComponent, so it is set
            // afterwards. Lbl_Caption2 is filled per call in ShowDialog instead.
            InitializeComponent();

			//表示文言の変更はここで行う
			Lbl_Caption.Text = global::WelnoRia.ELNENO.UI.Properties.Resources.LBL701;	// 詳細
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// 呼び出し画面のセンターに配置
        /// </summary>
        /// <param name="owner">ウインドウ</param>
        /// <returns>予約結果 DwnldRsvCtrl.RSV_STATUS</returns>
        public DwnldRsvCtrl.RSV_STATUS ShowDialog(IWin32Window owner, DateTime newDateTime, DateTime crtDateTime)
        {
			//表示文言の変更はここで行う
            if (!NmuiCtlAcesr.ExistsDRsvItem())	// ダウンロード予約アイテムが存在しない場合(未予約)
            {
                // This branch is the not-yet-reserved case: the header uses LBL702 and the detail
                // describes the item from GetMapItem.
                Lbl_Caption2.Text = global::WelnoRia.ELNENO.UI.Properties.Resources.LBL702;

				// One line is built from LBL702_RSV with newDateTime formatted by
				// NmuiUtil.GetDateTimeString and ends with CRLF. The map detail text is then
				// appended after it.
				string strDrsv = string.Format(global::WelnoRia.ELNENO.UI.Properties.Resources.LBL702_RSV, NmuiUtil.GetDateTimeString(newDateTime)) + "\r\n";
				Txt_Detail.Text = strDrsv;
				//バージョン情報
				Txt_Detail.Text += ListDetailInfo.GetMapDetail(NmuiCtlAcesr.GetMapItem(), out _link);
            }
            else	// ダウンロード予約アイテムが存在する場合(予約済)
            {
                // This branch is the already-reserved case: the header uses LBL703 and the detail
                // describes the reserved item from GetDRsvedItem.
                Lbl_Caption2.Text = global::WelnoRia.ELNENO.UI.Properties.Resources.LBL703;

				// LBL703_NOW with crtDateTime comes first and LBL703_NEW with newDateTime follows
				// directly. Only the second gets the trailing CRLF before the map detail.
				string strDrsv = string.Format(global::WelnoRia.ELNENO.UI.Properties.Resources.LBL703_NOW, NmuiUtil.GetDateTimeString(crtDateTime));
				strDrsv += string.Format(global::WelnoRia.ELNENO.UI.Properties.Resources.LBL703_NEW, NmuiUtil.GetDateTimeString(newDateTime)) + "\r\n";
				Txt_Detail.Text = strDrsv;
				//バージョン情報
				Txt_Detail.Text += ListDetailInfo.GetMapDetail(NmuiCtlAcesr.GetDRsvedItem(), out _link);
            }
            // The status is reset before showing, so closing by 「いいえ」, Esc or the title bar
            // returns FAIL_OTHER. It also keeps a previous call's result from leaking into a
            // reused form.
            _status = DwnldRsvCtrl.RSV_STATUS.FAIL_OTHER;
            // The Yes handler reads this field, not a parameter, so it must be set before
            // base.ShowDialog blocks.
            _newDateTime = newDateTime;

            NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_O, "[画面表示:予約確認][\r\n{0}]", Txt_Detail.Text);

            // The base DialogResult is discarded; the caller gets the reservation outcome only
            // through _status.
            base.ShowDialog(owner);

            return _status;
        }
        #endregion

        #region Private Events
        /// <summary>
        /// 「はい」ボタンのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_OK_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_C, "[画面:予約確認][ボタン押下:{0}]", ((Button)sender).Text);
            // On battery power a warning is shown and the method returns without closing, so the
            // dialog stays open for another choice.
            if (NmPCInformation.IsBatteryUse)	// バッテリに電源供給中の場合は警告終了
            {
				NmuiUtil.Warning(this, global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW712);
                return;
            }
            // Close runs after RsvDwnld whatever the outcome, because errors are reported inside
            // RsvDwnld by warnings rather than thrown.
            RsvDwnld(_newDateTime);
            Close();
        }

        /// <summary>
        /// 「いいえ」ボタンのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_C, "[画面:予約確認][ボタン押下:{0}]", ((Button)sender).Text);
            Close();
        }

        /// <summary>
        /// ダウンロード予約登録処理
        /// </summary>
        /// <param name="newDateTime"></param>
        private void RsvDwnld(DateTime newDateTime)
        {
            // Only NMException is caught here; any other exception leaves this method and
            // Btn_OK_Click.
            try
            {
                // Both buttons are disabled so the request cannot be sent twice while it runs.
                // They are never re-enabled here, because the caller closes the form right after.
                Btn_OK.Enabled = false;		//「はい」ボタンは無効・表示
                Btn_Cancel.Enabled = false;	//「いいえ」ボタンは無効・表示

                // Existence is checked again at click time, so the change-or-entry choice follows
                // the current state rather than the text shown at open.
                Cursor.Current = Cursors.WaitCursor;

				//予約済ならば変更・未予約ならば登録
                if (NmuiCtlAcesr.ExistsDRsvItem())
                {
					//予約変更
                    NmuiCtlAcesr.CurrentSd.DlMgrMngIns.ChangeMyReserved(newDateTime);
                }
                else
                {
					//予約登録
                    NmuiCtlAcesr.CurrentSd.DlMgrMngIns.EntryMyReserved(newDateTime);
                }

				NmuiUtil.Information(this, global::WelnoRia.ELNENO.UI.Properties.Resources.MSGI703);
                // SUCCESS is set only after the server call and the information message both
                // return without throwing.
                _status = DwnldRsvCtrl.RSV_STATUS.SUCCESS;
            }
            catch (NMException ex)
            {
                // Errors that IsDwnldRsvErr rejects skip the code table and get the generic
                // MSGW701 warning with ErrCode.
                if (NmuiUtil.IsDwnldRsvErr(ex))
                {
                    // Each branch compares ServerErrCode by CompareTo against one or two codes.
                    // Only this branch and the two status-setting branches below change _status;
                    // the others warn and leave FAIL_OTHER.
                    if (ex.ServerErrCode.CompareTo("02120001") == 0 || ex.ServerErrCode.CompareTo("02320001") == 0)	// 日時が古い
                    {
                        NmuiUtil.Warning(this, global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW704);
                        _status = DwnldRsvCtrl.RSV_STATUS.FAIL_OLD;
                    }
                    else if (ex.ServerErrCode.CompareTo("02120004") == 0 || ex.ServerErrCode.CompareTo("02320008") == 0)	// 20日間を経過
                    {
                        // The warning is shown but _status stays FAIL_OTHER.
                        NmuiUtil.Warning(this, global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW706);
                    }
                    else if (ex.ServerErrCode.CompareTo("02120008") == 0 || ex.ServerErrCode.CompareTo("02320010") == 0)	// 「自動計算」が適用されていない
                    {
                        // The warning is shown but _status stays FAIL_OTHER.
                        NmuiUtil.Warning(this, global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW705);
                    }
                    else if (ex.ServerErrCode.CompareTo("02120002") == 0)	// 既に予約されている場合
                    {
                        NmuiUtil.Warning(this, global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW707);
                        _status = DwnldRsvCtrl.RSV_STATUS.FAIL_ALREADY_RSVD;
                    }
                    else if (ex.ServerErrCode.CompareTo("02320002") == 0)	// 変更予約されていない場合
                    {
                        NmuiUtil.Warning(this, global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW710);
                        _status = DwnldRsvCtrl.RSV_STATUS.FAIL_NOT_RSVD;
                    }
                    else if (ex.ServerErrCode.CompareTo("02320004") == 0)	// 稼働中なので、処理中断
                    {
                        // The warning is shown but _status stays FAIL_OTHER.
                        NmuiUtil.Warning(this, global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW711);
                    }
                    else
                    {
						// Any unmatched server code falls back to MSGW701, formatted with ErrCode
						// rather than ServerErrCode.
						NmuiUtil.Warning(this, string.Format(global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW701, ex.ErrCode));
                    }
                }
                else
                {
					NmuiUtil.Warning(this, string.Format(global::WelnoRia.ELNENO.UI.Properties.Resources.MSGW701, ex.ErrCode));
                }
            }
        }
		
		//--------------------------------------------
		//デザインビューからのイベントハンドラ
		#region デザインビューからのイベントハンドラ
		//--------------------------------------
		private void DwnldRsvForm_Load(object sender, EventArgs e)
		{
			// Load fires inside base.ShowDialog, after ShowDialog has already set Txt_Detail.Text,
			// so ListDetailInfo works on the final text.
			ListDetailInfo.Txtbox_SetLinkStr(this.Txt_Detail);
		}

		private void Txt_Detail_Click(object sender, EventArgs e)
		{
			// Passes the _link stored by ShowDialog; this overload takes the link before sender
			// and e.
			ListDetailInfo.TxtboxLink_Click(this, this.Txt_Detail, this._link, sender, e);
		}

		private void Txt_Detail_MouseMove(object sender, MouseEventArgs e)
		{
			ListDetailInfo.Txtbox_MouseMove(this.Txt_Detail, sender, e);
		}

		private void Txt_Detail_MouseUp(object sender, MouseEventArgs e)
		{
			ListDetailInfo.Txtbox_MouseUp(this.Txt_Detail, sender, e);
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// 詳細情報表示画面
	/// </summary>
	public class DetailForm : Form
	{
		/// <summary>
		/// Set by ShowDialogMap and ShowDialogPrgMap through out values; ShowDialogPrg leaves both
		/// link fields as they were.
		/// </summary>
		private string _link = null;
		private string linkLicence = null;
		#region Constructor
		public DetailForm()
		{
			InitializeComponent();
		}
		#endregion

		#region Private Events
		//OKボタンのクリック
		private void Btn_OK_Click(object sender,EventArgs e)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_C, "[画面:詳細情報][ボタン押下:{0}]", ((Button)sender).Text);
			this.Close();
		}
		#endregion

		#region 公開メソッド
		/// <summary>
		/// 呼び出し画面のセンターに配置(プログラム向け)
		/// </summary>
		/// <param name="owner">ウインドウ</param>
		/// <param name="item">ダウンロードアイテム</param>
		/// <returns></returns>
		public DialogResult ShowDialogPrg(IWin32Window owner, DownloadItem item)
		{
			// Program items get only the program detail text: no reservation line and no link
			// values.
			Txt_Detail.Text = ListDetailInfo.GetPrgDetail(item);

			NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_O, "[画面表示:詳細情報][\r\n{0}]", Txt_Detail.Text);
			return ShowDialog(owner);
		}

		/// <summary>
		/// 呼び出し画面のセンターに配置(地図向け)
		/// </summary>
		/// <param name="owner">ウインドウ</param>
		/// <param name="item">ダウンロードアイテム</param>
		/// <returns></returns>
		public DialogResult ShowDialogMap(IWin32Window owner, DownloadItem item)
		{
			string strDrsv = string.Empty;

			// When IsNotDwnldDrsvItem is true for the item, the reservation date string from
			// GetDRsvDateTimeStr is put first, followed by a blank line.
			if (NmuiCtlAcesr.IsNotDwnldDrsvItem(item))
			{
				strDrsv += string.Format(global::WelnoRia.ELNENO.UI.Properties.Resources.LBL_RSV, NmuiCtlAcesr.GetDRsvDateTimeStr()) + "\r\n\r\n";
			}

			// Both link fields are filled here so that Txt_Detail_Click can pass them back later.
			strDrsv += ListDetailInfo.GetMapDetail(item, out _link, out linkLicence);
			Txt_Detail.Text = strDrsv;

			NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_O, "[画面表示:詳細情報][\r\n{0}]", Txt_Detail.Text);
			return ShowDialog(owner);
		}
		/// <summary>
		/// 呼び出し画面のセンターに配置(プログラム追加ダウンロード向け)
		/// </summary>
		/// <param name="owner">ウインドウ</param>
		/// <param name="item">ダウンロードアイテム</param>
		/// <returns></returns>
		public DialogResult ShowDialogPrgMap(IWin32Window owner, DownloadItem item)
		{
			string strDrsv = string.Empty;

			if (NmuiCtlAcesr.IsNotDwnldDrsvItem(item))
			{
				strDrsv += string.Format(global::WelnoRia.ELNENO.UI.Properties.Resources.LBL_RSV, NmuiCtlAcesr.GetDRsvDateTimeStr()) + "\r\n\r\n";
			}

			strDrsv += ListDetailInfo.GetPrgMapDetail(item, out _link, out linkLicence);
			Txt_Detail.Text = strDrsv;

			NMLOG.WriteLog(NMLOG.LOGTYPE.I, NMLOG.FUNCTYPE.FM_O, "[画面表示:詳細情報][\r\n{0}]", Txt_Detail.Text);
			return ShowDialog(owner);
		}
		#endregion

		#region InitializeComponent

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button Btn_OK;
		private System.Windows.Forms.RichTextBox Txt_Detail;
		#region デザインビューからのイベントハンドラ
		//--------------------------------------
		private void Txt_Detail_Click(object sender, EventArgs e)
		{
			// Uses the overload that takes sender and e first, then both the link and the licence
			// link.
			ListDetailInfo.TxtboxLink_Click(this, this.Txt_Detail, sender, e, this._link, this.linkLicence);
		}

		private void Txt_Detail_MouseMove(object sender, MouseEventArgs e)
		{
			ListDetailInfo.Txtbox_MouseMove(this.Txt_Detail, sender, e);
		}

		private void Txt_Detail_MouseUp(object sender, MouseEventArgs e)
		{
			ListDetailInfo.Txtbox_MouseUp(this.Txt_Detail, sender, e);
		}
		//--------------------------------------
		private void DetailForm_Load(object sender, EventArgs e)
		{
			// Runs inside ShowDialog after the ShowDialog* method has set the text, so the link
			// strings are applied to the final content.
			ListDetailInfo.Txtbox_SetLinkStr(Txt_Detail);
		}
		#endregion
		
		protected override void Dispose(bool disposing)
		{
			if( disposing ) {
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
			this.Btn_OK = new System.Windows.Forms.Button();
			this.Txt_Detail = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();

			this.Btn_OK.Location = new System.Drawing.Point(303, 173);
			this.Btn_OK.Name = "Btn_OK";
			this.Btn_OK.Size = new System.Drawing.Size(73, 21);
			this.Btn_OK.TabIndex = 0;
			this.Btn_OK.Text = "OK";
			this.Btn_OK.UseVisualStyleBackColor = true;
			this.Btn_OK.Click += new System.EventHandler(this.Btn_OK_Click);

			this.Txt_Detail.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.Txt_Detail.Location = new System.Drawing.Point(29, 26);
			this.Txt_Detail.Name = "Txt_Detail";
			this.Txt_Detail.ReadOnly = true;
			this.Txt_Detail.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.Txt_Detail.Size = new System.Drawing.Size(347, 124);
			this.Txt_Detail.TabIndex = 0;
			this.Txt_Detail.TabStop = false;
			this.Txt_Detail.Text = "";
			this.Txt_Detail.MouseUp   += new System.Windows.Forms.MouseEventHandler(this.Txt_Detail_MouseUp);
			this.Txt_Detail.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Txt_Detail_MouseMove);
			this.Txt_Detail.Click += new System.EventHandler(this.Txt_Detail_Click);

			this.AcceptButton = this.Btn_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B012a;	// 背景画像
			this.CancelButton = this.Btn_OK;
			this.ClientSize = new System.Drawing.Size(405, 210);
			this.Controls.Add(this.Txt_Detail);
			this.Controls.Add(this.Btn_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = global::WelnoRia.ELNENO.UI.Properties.Resources.apl_ico;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DetailForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "詳細";
			this.Load += new System.EventHandler(this.DetailForm_Load);

			this.ResumeLayout(false);
		}
		#endregion
	}
}
