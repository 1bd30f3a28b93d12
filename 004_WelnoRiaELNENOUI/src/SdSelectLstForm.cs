/*
 * Lists the internal SD cards from NmuiCtlAcesr.InternalSdLst so the user can pick one, and on
 * closing registers that choice with NmuiCtlAcesr.SetCurrentSd. The constructor builds the fixed
 * columns and icon list, the Load handler fills the rows, and FormClosing reads the selection
 * back. Unlike the detach window, this one lists every entry, including those with an empty drive
 * letter.
 */
using System;
using System.IO.Pipes;
using System.Windows.Forms;
using System.Drawing;

using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    public partial class SdSelectLstForm : Form
    {

        //--------------------------
        // メンバ
        //--------------------------
        private ImageList _imgLst = new ImageList();
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <remarks></remarks>
        public SdSelectLstForm()
        {
            // ロギング
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.DISP, "[画面表示:SD選択]");

            // ユーザコントロール初期化
            InitializeComponent();

            // 各テキスト設定
            Lbl_Caption.Text = Properties.Resources.LBL302;

            // ImageList設定
            _imgLst.ImageSize = new Size(16, 16);
            _imgLst.Images.Add("sd", Properties.Resources.B011a);
            Lvw_SdLst.SmallImageList = _imgLst;

            // SDリスト初期化
            InitSdLst();
        }

        /// <summary>
        /// 読込処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void SdSelectLstForm_Load(object sender, EventArgs e)
        {
            // SDリスト更新
            LoadSdLst();
        }

        /// <summary>
        /// OKボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Btn_OK_Click(object sender, EventArgs e)
        {
            // ロギング
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CLICK, "[画面:SD選択][ボタン押下:{0}]", ((Button)sender).Text);

            // The designer makes Btn_OK both the AcceptButton and the CancelButton, so Enter and
            // Esc also end here; the choice itself is recorded in SdSelectLstForm_FormClosing.
            Close();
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
            Lvw_SdLst.Items.Clear();

            foreach (MapSDListInfo mapSdInfo in NmuiCtlAcesr.InternalSdLst)
            {
                // There is no DriveLetter filter here, so a card without a drive letter appears
                // with an empty drive column.
                ListViewItem sdLstInfo = Lvw_SdLst.Items.Add(new ListViewItem(new string[] { mapSdInfo.NickName, mapSdInfo.DriveLetter }, 0));
                // SdSelectLstForm_FormClosing passes this Pid to SetCurrentSd.
                sdLstInfo.Tag = mapSdInfo.Pid;

                // ロギング
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.DISP, "[SDリスト表示/PID:{0}, ニックネーム:{1}, {2}]", mapSdInfo.Pid, mapSdInfo.NickName, mapSdInfo.DriveLetter);
            }

            // The first sorted row is preselected, so OK is visible from the start, and closing
            // without touching the list picks that row.
            if (Lvw_SdLst.Items.Count > 0)
            {
                // ドライブ名で昇順に並び替え
                NmuiUtil.AscendingSort(Lvw_SdLst, 0, 1);

                // 先頭を選択
                Lvw_SdLst.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// リスト選択時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Lvw_SdSelect_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // 行が選択されていなかったら
            if (Lvw_SdLst.SelectedItems.Count == 0)
            {
                // OK stays hidden while nothing is selected, but closing from the title bar still
                // reaches FormClosing, which then falls back to the first row.
                Btn_OK.Hide();
                return;
            }

            // OKボタンを表示
            Btn_OK.Show();
        }

        /// <summary>
        /// 画面が閉じられる時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void SdSelectLstForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // 内部で持っているSD情報に現在のSDを登録
            if (Lvw_SdLst.SelectedItems.Count > 0)
            {
                // Closing by any route runs this handler, so whenever the list has rows, some card
                // is registered as the current one.
                NmuiCtlAcesr.SetCurrentSd((string)Lvw_SdLst.SelectedItems[0].Tag);
            }
            else
            {
                if (Lvw_SdLst.Items.Count > 0)
                {
                    // When the selection was cleared, the first row after sorting becomes current;
                    // with an empty list, SetCurrentSd is never called.
                    NmuiCtlAcesr.SetCurrentSd((string)Lvw_SdLst.Items[0].Tag);
                }
            }
        }

        /// <summary>
        /// リストの列の幅が変わる時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Lvw_SdLst_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // These are the same fixed widths as in InitSdLst, and Cancel leaves the columns
            // unchanged, so users cannot resize them.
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
