/*
 * TabCtrl is a strip of image tabs for switching between an update-from-server view and a web-link
 * view, plus a download-reservation banner that replaces both. SetProcess stores the current
 * state, picks each tab's image from a bitmap table and shows or hides the tabs. The mouse
 * handlers swap in hover and pressed images only on the tab that can currently be selected, and
 * MouseLeave restores the state's images by calling SetProcess again. A valid click raises
 * _ClickUpdate or _ClickWebLink to the hosting form. AutoMessageBox is a small dialog with an
 * information icon and a caption that closes itself when its timer first ticks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;

using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.UI.Properties;

namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// ELNENO:UI タブ制御コンポーネント
    /// </summary>
    public partial class TabCtrl : UserControl
    {
        /// <summary>
        /// プロセス状態
        /// </summary>
        public enum Process
        {
            NOSD_INIT,          // システム設計書:初期状態
            UPDATE_INIT,        // アップデートタブ:初期状態       
            UPDATE_PROCESSING,  // アップデートタブ:処理中
            WEBLINK_INIT,       // WEBリンクタブ:初期状態
            DWNLDRSV_INIT,      // ダウンロード予約:初期状態
        }

        /// <summary>
        /// イベントハンドラ(タブ押下：アップデート)
        /// </summary>
        public event EventHandler _ClickUpdate;

        /// <summary>
        /// イベントハンドラ(タブ押下：WEBリンク)
        /// </summary>
        public event EventHandler _ClickWebLink;

        #region メンバ変数
        /// <summary>
        /// Until SetProcess is called this holds NOSD_INIT, the enum's zero value, while the
        /// constructor shows the NOR images; the first MouseLeave then applies the NOSD_INIT
        /// images.
        /// </summary>
        private TabCtrl.Process _process;

        /// <summary>
        /// Tab images keyed by three-letter codes; SetProcess and the mouse handlers look them up
        /// with the indexer, so a key not added in the constructor would throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Bitmap> _bmpBtnLst =
            new Dictionary<string, Bitmap>();

        /// <summary>
        /// Assigned to both tab picture boxes in the constructor, replacing the Transparent back
        /// colour set by the designer.
        /// </summary>
        private Color PctBackColoer = Color.FromArgb(243, 245, 248); // 黒フォント用

        #endregion

        #region プロパティ
        /// <summary>
        /// 現在のタブ状態プロセス
        /// </summary>
        public TabCtrl.Process CurrentProcess { get { return this._process; } }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TabCtrl()
        {
            // Must run first, because the controls used below are created here.
            InitializeComponent();
            Pct_UpdateFrmSvrBtn.BackColor = PctBackColoer;
            Pct_WebLinkBtn.BackColor = PctBackColoer;

            // Each entry is a new Bitmap built from the resource image; Add throws on a repeated
            // key, so each code can be registered only once.
            this._bmpBtnLst.Add("NOR", new Bitmap(Resources.B033a));
            this._bmpBtnLst.Add("FCS", new Bitmap(Resources.B034a));
            this._bmpBtnLst.Add("PUS", new Bitmap(Resources.B035a));
            this._bmpBtnLst.Add("SLC", new Bitmap(Resources.B036a));
            this._bmpBtnLst.Add("LIM", new Bitmap(Resources.B037a));
            this._bmpBtnLst.Add("CHK", new Bitmap(Resources.B038a));

            // Both tabs start with the NOR image whatever the state, until the host calls
            // SetProcess.
            Pct_UpdateFrmSvrBtn.Image = this._bmpBtnLst["NOR"];
            Pct_WebLinkBtn.Image = this._bmpBtnLst["NOR"];
        }

        /// <summary>
        /// タブのを制御
        /// </summary>
        /// <param name="process">プロセス状態</param>
        public void SetProcess(TabCtrl.Process process)
        {
            // Stored before the images change, because the click and mouse handlers decide what to
            // do by reading this field.
            this._process = process;

            // For example, UPDATE_INIT marks the update tab CHK and the web tab NOR, and then only
            // the web tab reacts to hover, press and click. DWNLDRSV_INIT changes only visibility,
            // so the hidden tabs keep their last images. A value outside the enum matches no case
            // and only triggers the repaint.
            switch (process)
            {
                case Process.NOSD_INIT:         // システム設計書:初期表示
                    Pct_UpdateFrmSvrBtn.Image = this._bmpBtnLst["LIM"];
                    Pct_WebLinkBtn.Image = this._bmpBtnLst["LIM"];
                    Pct_UpdateFrmSvrBtn.Show();
                    Pct_WebLinkBtn.Show();
                    Pct_DwnldRsv.Hide();
                    break;
                case Process.UPDATE_INIT:       // アップデートタブ:初期状態
                    Pct_UpdateFrmSvrBtn.Image = this._bmpBtnLst["CHK"];
                    Pct_WebLinkBtn.Image = this._bmpBtnLst["NOR"];
                    Pct_UpdateFrmSvrBtn.Show();
                    Pct_WebLinkBtn.Show();
                    Pct_DwnldRsv.Hide();
                    break;
                case Process.UPDATE_PROCESSING: // アップデートタブ:処理中
                    Pct_UpdateFrmSvrBtn.Image = this._bmpBtnLst["CHK"];
                    Pct_WebLinkBtn.Image = this._bmpBtnLst["LIM"];
                    Pct_UpdateFrmSvrBtn.Show();
                    Pct_WebLinkBtn.Show();
                    Pct_DwnldRsv.Hide();
                    break;
                case Process.WEBLINK_INIT:      // WEBリンクタブ:初期状態
                    Pct_UpdateFrmSvrBtn.Image = this._bmpBtnLst["NOR"];
                    Pct_WebLinkBtn.Image = this._bmpBtnLst["CHK"];
                    Pct_UpdateFrmSvrBtn.Show();
                    Pct_WebLinkBtn.Show();
                    Pct_DwnldRsv.Hide();
                    break;
                case Process.DWNLDRSV_INIT:     // ダウンロード予約:初期状態
                    Pct_UpdateFrmSvrBtn.Hide();
                    Pct_WebLinkBtn.Hide();
                    Pct_DwnldRsv.Show();
                    break;
            }
            // Forces an immediate repaint so the new images appear even while the caller keeps the
            // UI thread busy.
            this.Refresh();
        }

        #region プロセスタブ操作設定

        /// <summary>
        /// [サーバからアップデートタブ]クリック
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Pct_UpdateFrmSvrBtn_Click(object sender, EventArgs e)
        {
            // WEBリンクタブがアクティブの時のみ有効
            if (this._process == TabCtrl.Process.WEBLINK_INIT)
            {
                // Reached only from WEBLINK_INIT, so clicks on the already selected tab, or during
                // UPDATE_PROCESSING or NOSD_INIT, are ignored. The label inside the tab is wired
                // to this same handler.
                NMLOG.WriteLog(NMLOG.LOGTYPE.APICALL,
                                    NMLOG.FUNCTYPE.UI,
                                    "[タブ押下:サーバからアップデート]");
                // [アップデートタブ]押下時は親フォームにイベントを投げる
                this._ClickUpdate(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// [WEBリンクタブ]クリック
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Pct_WebLinkBtn_Click(object sender, EventArgs e)
        {
            // アップデートタブがアクティブの時のみ有効
            if (this._process == TabCtrl.Process.UPDATE_INIT)
            {
                // Reached only from UPDATE_INIT, so the web tab cannot be chosen while an update
                // is processing.
                NMLOG.WriteLog(NMLOG.LOGTYPE.APICALL,
                                    NMLOG.FUNCTYPE.UI,
                                    "[タブ押下:WEBリンク]");
                // [WEBリンクタブ]押下時は親フォームにイベントを投げる
                this._ClickWebLink(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// [サーバからアップデートタブ]チェック状態変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Pct_UpdateFrmSvrBtn_MouseEnter(object sender, EventArgs e)
        {
            // WEBリンクタブがアクティブの時のみ有効
            if (this._process == TabCtrl.Process.WEBLINK_INIT)
            {
                // Hover image for the selectable tab; in any other state the tab keeps the image
                // SetProcess gave it.
                Pct_UpdateFrmSvrBtn.Image = this._bmpBtnLst["FCS"];
            }
        }

        /// <summary>
        /// [WEBリンクタブ]チェック状態変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Pct_WebLinkBtn_MouseEnter(object sender, EventArgs e)
        {
            // アップデートタブがアクティブの時のみ有効
            if (this._process == TabCtrl.Process.UPDATE_INIT)
            {
                // Same hover rule as the update tab, applied when the update tab is the active
                // one.
                Pct_WebLinkBtn.Image = this._bmpBtnLst["FCS"];
            }
        }

        /// <summary>
        /// [サーバからアップデートタブ]チェック状態変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Pct_UpdateFrmSvrBtn_MouseLeave(object sender, EventArgs e)
        {
            // Reapplying the stored state discards any FCS or PUS image. Moving from the tab onto
            // its child label fires this and then the label's MouseEnter, so the hover image comes
            // straight back.
            SetProcess(this._process);
        }

        /// <summary>
        /// [WEBリンクタブ]チェック状態変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Pct_WebLinkBtn_MouseLeave(object sender, EventArgs e)
        {
            // Restores the web tab's image, and the other tab's, for the current state.
            SetProcess(this._process);
        }

        /// <summary>
        /// [サーバからアップデートタブ]選択状態変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Pct_UpdateFrmSvrBtn_MouseDown(object sender, MouseEventArgs e)
        {
            // WEBリンクタブがアクティブの時のみ有効
            if (this._process == TabCtrl.Process.WEBLINK_INIT)
            {
                // The pressed image stays until MouseLeave or the host's next SetProcess replaces
                // it.
                Pct_UpdateFrmSvrBtn.Image = this._bmpBtnLst["PUS"];
            }
        }

        /// <summary>
        /// [WEBリンクタブ]選択状態変更
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベント引数</param>
        private void Pct_WebLinkBtn_MouseDown(object sender, MouseEventArgs e)
        {
            // アップデートタブがアクティブの時のみ有効
            if (this._process == TabCtrl.Process.UPDATE_INIT)
            {
                // Pressed image for the web tab, under the same UPDATE_INIT guard as its click.
                Pct_WebLinkBtn.Image = this._bmpBtnLst["PUS"];
            }
        }
        #endregion
    }

    /// <summary>
    /// ELNENO:UI 自動で閉じるメッセージボックス
    /// </summary>
    public partial class AutoMessageBox : Form
    {
        #region メンバ変数
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and can close the form directly.
        /// </summary>
        private Timer _timer = new Timer();
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoMessageBox()
        {
            // The Tick handler is attached here, but only the two-argument constructor starts the
            // timer, so a box built this way stays open until closed by other code.
            InitializeComponent();
            this.Text = Resources.Application_Name;
            Pct_Question.Image = SystemIcons.Information.ToBitmap();

            this._timer.Tick += new EventHandler(TimerEventProcessor);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="caption">表示メッセージ</param>
        /// <param name="timuout">タイムアウト(ミリ秒)</param>
        public AutoMessageBox(string caption, int timuout) : this()
        {
            // Logs the caption and timeout before any UI change, so each auto-closing dialog is
            // recorded.
            NMLOG.WriteLog(NMLOG.LOGTYPE.APICALL,
                    NMLOG.FUNCTYPE.DIALOG,
                    "[確認:{0}(タイムアウト {1})]",
                    caption,
                    timuout.ToString());

            Lbl_Caption.Text = caption;
            // Milliseconds; for example 3000 closes the box about three seconds after
            // construction. A Windows Forms timer rejects values below 1 with
            // ArgumentOutOfRangeException.
            this._timer.Interval = timuout;
            this._timer.Start();
        }
        #endregion

        /// <summary>
        /// タイムアウトして、自働で閉じる
        /// </summary>
        private void TimerEventProcessor(Object sender, EventArgs e)
        {
            // Runs on the first tick, one interval after the timer started.
            this.Close();
        }
    }
}
