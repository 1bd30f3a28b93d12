/*
 * Lets the user choose a mapped internal SD card that has a drive letter and detach it through
 * NmuiCtlAcesr, listing each card's nickname and drive with its Pid kept in the item's Tag.
 * ShowDialog reloads the list first and opens the window only when two or more cards are listed;
 * with one card it goes straight to the confirm-and-detach step. LoadSdLst rebuilds the rows and
 * shows or hides the stop button, and DetachSd asks for confirmation and reports success or
 * failure in a message box. Column widths set by InitSdLst are held fixed while the user drags a
 * divider.
 */
using System;
using System.IO.Pipes;
using System.Windows.Forms;
using System.Drawing;

using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    public partial class SdDetachForm : Form
    {
        //--------------------------
        // メンバ
        //--------------------------
        private ImageList _imgLst = new ImageList();

        //--------------------------
        // メソッド
        //--------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <remarks></remarks>
        public SdDetachForm()
        {
            // ユーザコントロール初期化
            InitializeComponent();

            // 各テキスト設定
            Lbl_Caption.Text = Properties.Resources.LBL303;

            // ImageList設定
            _imgLst.ImageSize = new Size(16, 16);
            // Every row is created with image index 0, which is this first image, so adding images
            // ahead of it would change the icon each row shows.
            _imgLst.Images.Add("sd", Properties.Resources.B011a);
            Lvw_SdLst.SmallImageList = _imgLst;

            // SDリスト初期化
            InitSdLst();
        }

        /// <summary>
        /// フォームがモーダルダイアログボックスとして表示する
        /// アップデート(SD取り外し)動作の内蔵SD一覧チェック後にSD取り外し画面を呼ぶように変更
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            // ロギング
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.DISP, "[画面表示:SD取り外し]");

            // SDリスト更新
            LoadSdLst();

            // マップされている内蔵SD数が0件の場合
            if (Lvw_SdLst.Items.Count == 0)
            {
                // These early returns run only when the call is made through an SdDetachForm
                // reference, since ShowDialog hides rather than overrides the Form method. With no
                // card carrying a drive letter, the window is never shown and OK is returned.
                return DialogResult.OK;
            }

            // マップされている内蔵SD数が1件の場合
            if (Lvw_SdLst.Items.Count == 1)
            {
                // SD取り外し処理
                DetachSd(Lvw_SdLst.Items[0].Index);

                // OK is returned whatever the user answered to the confirmation and whether the
                // detach succeeded, so the caller cannot tell these outcomes apart from the
                // result.
                return DialogResult.OK;
            }

            // マップされている内蔵SD数が2件以上の場合はベースのダイアログ表示処理を実施
            return base.ShowDialog(owner);
        }

        /// <summary>
        /// 停止ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Btn_Stop_Click(object sender, EventArgs e)
        {
            // ロギング
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CLICK, "[画面:SD取り外し][ボタン押下:{0}]", ((Button)sender).Text);

            // リストから項目が1つ以上選択されていれば処理
            if (Lvw_SdLst.SelectedItems.Count > 0)
            {
                // SD取り外し処理
                DetachSd(Lvw_SdLst.SelectedItems[0].Index);

                // SDリストを更新
                LoadSdLst();
            }
        }

        /// <summary>
        /// SDリスト初期化
        /// </summary>
        /// <remarks></remarks>
        private void InitSdLst()
        {
            // AdpLst_Col0
            ColumnHeader C0 = new ColumnHeader();
            C0.Text = "ニックネーム";
            // This must match the 283 forced in Lvw_SdLst_ColumnWidthChanging; 283 plus 60 is 343,
            // which fits inside the 347-pixel list.
            C0.Width = 283;
            Lvw_SdLst.Columns.Add(C0);

            // AdpLst_Col1
            ColumnHeader C1 = new ColumnHeader();
            C1.Text = "ドライブ";
            C1.Width = 60;
            Lvw_SdLst.Columns.Add(C1);
        }

        /// <summary>
        /// 内蔵SD情報リスト更新
        /// </summary>
        /// <remarks></remarks>
        private void LoadSdLst()
        {
            // The list is rebuilt from scratch on each call, so after Btn_Stop_Click it shows
            // exactly what NmuiCtlAcesr.InternalSdLst holds at that moment.
            Lvw_SdLst.Items.Clear();

            foreach (MapSDListInfo mapSdInfo in NmuiCtlAcesr.InternalSdLst)
            {
                // ドライブ文字が付いたものだけ処理（ドライブ復帰していないNMSDは対象外）
                if (!string.IsNullOrEmpty(mapSdInfo.DriveLetter))
                {
                    // The string array fills the Details columns in order, nickname then drive
                    // letter; DetachSd reads the drive letter back from SubItems[1] for its
                    // question text.
                    ListViewItem sdLstInfo = Lvw_SdLst.Items.Add(new ListViewItem(new string[] { mapSdInfo.NickName, mapSdInfo.DriveLetter }, 0));
                    // DetachSd casts this Pid to string and passes it to NmuiCtlAcesr.DetachSd, so
                    // the row text is used only for display.
                    sdLstInfo.Tag = mapSdInfo.Pid;

                    // ロギング
                    NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.DISP, "[SDリスト表示/PID:{0}, ニックネーム:{1}, {2}]", mapSdInfo.Pid, mapSdInfo.NickName, mapSdInfo.DriveLetter);
                }
            }

            // Selecting the first item also raises ItemSelectionChanged, which shows the button;
            // the explicit Show and Hide keep the button correct when the list ends up empty.
            if (Lvw_SdLst.Items.Count > 0)
            {
                // ドライブ名で昇順に並び替え
                NmuiUtil.AscendingSort(Lvw_SdLst, 0, 1);

                // 先頭を選択
                Lvw_SdLst.Items[0].Selected = true;

                // 停止ボタンを表示
                Btn_Stop.Show();
            }
            else
            {
                // 停止ボタンを非表示
                Btn_Stop.Hide();
            }
        }

        /// <summary>
        /// SD取り外し処理
        /// </summary>
        /// <param name="index"></param>
        /// <remarks></remarks>
        private void DetachSd(int index)
        {
            // リストから項目が1つ以上選択されていれば処理
            if (Lvw_SdLst.Items.Count > index && Lvw_SdLst.Items[index].SubItems.Count > 1
                && DialogResult.OK == NmuiUtil.Question(this, string.Format(Properties.Resources.MSGQ300, Lvw_SdLst.Items[index].SubItems[1].Text)))
            {
                // This runs only after both bounds checks and an OK answer to the question naming
                // the drive; the returned bool chooses between the information box and the warning
                // box.
                if (NmuiCtlAcesr.DetachSd((string)Lvw_SdLst.Items[index].Tag))
                {
                    // SDを取り外すアラートメッセージ
                    NmuiUtil.Information(this, Properties.Resources.MSGI300);
                }
                else
                {
                    // SDの取り外しに失敗しました
                    NmuiUtil.Warning(this, Properties.Resources.MSGW300);
                }
            }
        }

        /// <summary>
        /// リスト選択時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Lvw_SdLst_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // 行が選択されていなかったら
            if (Lvw_SdLst.SelectedItems.Count == 0)
            {
                // With MultiSelect off, the count is 0 or 1; while it is 0, the stop button stays
                // hidden until a row is selected again.
                Btn_Stop.Hide();
                return;
            }

            // 停止ボタンを表示
            Btn_Stop.Show();
        }

        /// <summary>
        /// 閉じるボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            // ロギング
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CLICK, "[画面:SD取り外し][ボタン押下:{0}]", ((Button)sender).Text);

            // Esc also ends here, since the designer makes Btn_Cancel the CancelButton; Enter goes
            // to Btn_Stop as the AcceptButton.
            Close();
        }

        /// <summary>
        /// リストの列の幅が変わる時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Lvw_SdLst_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // NewWidth is forced back to the InitSdLst widths and Cancel is then set, so dragging
            // a divider leaves both columns unchanged.
            if (e.ColumnIndex == 0)
            {
                e.NewWidth = 283;
            }
            else if (e.ColumnIndex == 1)
            {
                e.NewWidth = 60;
            }
            // 線を隙間で動かすのはキャンセル
            e.Cancel = true;
        }
    }
}
