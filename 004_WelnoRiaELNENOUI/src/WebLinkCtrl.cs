/*
 * Shows the web links for the current target in a three-column grid and passes a link's Url to
 * Process.Start when its link cell is clicked. InitWebLinkLst, run from the constructor, builds
 * the fixed, non-sortable columns. UpdateWebLinkLst refills the rows from NmuiCtlAcesr.WebLinkLst,
 * keeping only entries whose TargetID equals NmuiCtlAcesr.GetCurrentTargetId(). Each group gives a
 * heading row with its contents type, followed by one row per link whose Tag holds the Url. Short
 * lists are padded with blank rows, and selection colors are matched to the row colors so a
 * selection shows no highlight.
 */
using System;
using System.IO.Pipes;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    public partial class WebLinkCtrl : UserControl
    {
        /// <summary>
        /// UpdateWebLinkLst adds blank rows until this many rows exist, but it never removes rows
        /// above this count.
        /// </summary>
        private const int MAX_LISTROWSCOUNT = 10;
        /// <summary>
        /// Every added row, data or padding, gets this fixed height, since AutoSizeRowsMode is
        /// None.
        /// </summary>
        private const int LST_ROW_HEIGHT = 31;

        /// <summary>
        /// These two colors serve twice: as the normal and alternating row backgrounds in
        /// InitWebLinkLst, and as per-row selection backgrounds in
        /// Dgv_WebLinkLst_CurrentCellChanged. Changing one without the other makes selected rows
        /// stand out.
        /// </summary>
        private Color _LstRowsBackColor = Color.FromArgb(246, 250, 255);
        private Color _LstAlternatingRowsBackColor = Color.FromArgb(225, 231, 242);

        /// <summary>
        /// リストの列インデックス
        /// </summary>
        /// <remarks></remarks>
        private enum eColIndex
        {
            /// <summary>
            /// The values must follow the order in which InitWebLinkLst adds the columns (contents,
            /// detail, link), since they index Cells and are compared with e.ColumnIndex.
            /// </summary>
            CONTENTS = 0,
            DETAIL,
            LINK
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <remarks></remarks>
        public WebLinkCtrl()
        {
            // This must run before InitWebLinkLst, which configures the grid the designer creates
            // here.
            InitializeComponent();

            // 各テキスト設定
            Lbl_Caption.Text = Properties.Resources.LBL600;

            // リスト初期化
            InitWebLinkLst();
        }


        /// <summary>
        /// データグリッド初期化
        /// </summary>
        /// <remarks></remarks>
        public void InitWebLinkLst()
        {
            // カラムを全て削除
            Dgv_WebLinkLst.Columns.Clear();

            // 各設定
            Dgv_WebLinkLst.AllowUserToAddRows = false;                                      // ユーザーによるレコードの追加
            Dgv_WebLinkLst.AllowUserToDeleteRows = false;                                   // ユーザーによるレコードの削除
            Dgv_WebLinkLst.AllowUserToOrderColumns = false;                                 // ユーザーによる列の並び替え
            Dgv_WebLinkLst.AllowUserToResizeColumns = true;                                 // ユーザーによる全ての列のサイズ変更を許可
            Dgv_WebLinkLst.AllowUserToResizeRows = false;                                   // ユーザーによる列のサイズ変更禁止
            Dgv_WebLinkLst.AllowUserToOrderColumns = false;                                 // ユーザーによる列移動
            Dgv_WebLinkLst.AllowUserToResizeRows = false;                                   // ユーザーによるレコードのサイズ変更禁止
            Dgv_WebLinkLst.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;      // 列サイズの自動調節
            Dgv_WebLinkLst.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;            // レコードサイズの自動調節
            // The mode is switched away from the designer's AutoSize before the height is set,
            // because under AutoSize the grid sizes the headers itself and the 23 would not hold.
            Dgv_WebLinkLst.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;  // ヘッダーの高さサイズ変更許可タイプ
            Dgv_WebLinkLst.ColumnHeadersHeight = 23;        // ヘッダーの高さ(値は既定値からの取得できなかったので取得した値を設定)
            Dgv_WebLinkLst.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;   // ヘッダー セルの境界線のスタイル(値は既定値からの取得できなかったので取得した値を設定)
            Dgv_WebLinkLst.MultiSelect = false;                                             // 複数のレコードを選択可能にするかどうか
            Dgv_WebLinkLst.SelectionMode = DataGridViewSelectionMode.FullRowSelect;         // レコードの選択方法
            Dgv_WebLinkLst.ShowCellErrors = false;                                          // セルのエラー情報表示可否
            Dgv_WebLinkLst.ShowCellToolTips = false;                                        // セルのツールチップを表示するかどうか
            Dgv_WebLinkLst.ShowEditingIcon = false;                                         // ユーザーが編集している行を示すエディタ表示可否
            Dgv_WebLinkLst.ShowRowErrors = false;                                           // 行のエラー情報表示可否
            Dgv_WebLinkLst.BackgroundColor = SystemColors.Window;                           // リストの背景色
            Dgv_WebLinkLst.RowHeadersVisible = false;                                       // レコードヘッダー表示可否

            // 線を設定
            Dgv_WebLinkLst.AdvancedCellBorderStyle.Top = DataGridViewAdvancedCellBorderStyle.None;       // セルの境界線のスタイル(上，セル)
            Dgv_WebLinkLst.AdvancedCellBorderStyle.Bottom = DataGridViewAdvancedCellBorderStyle.Single;  // セルの境界線のスタイル(下，列見出し)
            Dgv_WebLinkLst.AdvancedCellBorderStyle.Left = DataGridViewAdvancedCellBorderStyle.None;      // セルの境界線のスタイル(左，フォーム)
            Dgv_WebLinkLst.AdvancedCellBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.None;     // セルの境界線のスタイル(右，フォーム)
            Dgv_WebLinkLst.GridColor = Color.FromArgb(255, 255, 255);                       // セル境界線の色

            // スクロールバー
            Dgv_WebLinkLst.ScrollBars = ScrollBars.Both;    // 水平方向/垂直方向の両方のスクロールバー

            // カラム設定
            DataGridViewTextBoxColumn colContents = new DataGridViewTextBoxColumn();        // コンテンツ
            colContents.Name = "colContents";
            // The minimum widths add up to 160 + 320 + 80 = 560, within the 583-pixel grid; users
            // may resize columns but cannot shrink them below these values.
            colContents.MinimumWidth = 160;
            colContents.HeaderText = "コンテンツ";
            colContents.DefaultCellStyle.Padding = new Padding(3);                          // セルの空白
            colContents.ReadOnly = true;
            DataGridViewTextBoxColumn colDetail = new DataGridViewTextBoxColumn();          // 説明
            colDetail.Name = "colDetail";
            colDetail.MinimumWidth = 320;
            colDetail.HeaderText = "説明";
            colDetail.DefaultCellStyle.Padding = new Padding(3);                            // セルの空白
            colDetail.ReadOnly = true;
            DataGridViewLinkColumn colLink = new DataGridViewLinkColumn();                  // リンク
            colLink.Name = "colLink";
            colLink.MinimumWidth = 80;
            colLink.HeaderText = "リンク";
            colLink.DefaultCellStyle.Padding = new Padding(3);                              // セルの空白
            colLink.ReadOnly = true;

            // カラム追加
            Dgv_WebLinkLst.Columns.Add(colContents);
            Dgv_WebLinkLst.Columns.Add(colDetail);
            Dgv_WebLinkLst.Columns.Add(colLink);
            // Monoでは一覧に追加してから設定する（追加前の設定は例外になる）
            colLink.LinkBehavior = LinkBehavior.NeverUnderline;                             // セル内テキストのリンク表示のフォント形式

            // ソートを全て不可
            foreach (DataGridViewColumn column in Dgv_WebLinkLst.Columns)
            {
                // Sorting stays off because UpdateWebLinkLst depends on row order: heading rows
                // come before their links, and padding rows come last.
                column.SortMode = DataGridViewColumnSortMode.NotSortable;   // ソート
                column.DefaultCellStyle.WrapMode = DataGridViewTriState.False;  // テキストの折り返し表示 (列デフォルト)
            }

            // 交互の背景色
            Dgv_WebLinkLst.RowsDefaultCellStyle.BackColor = _LstRowsBackColor;
            // The grid applies the alternating style to odd row indexes (1, 3, ...), the same
            // parity Dgv_WebLinkLst_CurrentCellChanged uses.
            Dgv_WebLinkLst.AlternatingRowsDefaultCellStyle.BackColor = _LstAlternatingRowsBackColor;
        }


        /// <summary>
        /// データグリッド更新
        /// </summary>
        /// <remarks></remarks>
        public void UpdateWebLinkLst()
        {
            // 全て削除
            Dgv_WebLinkLst.Rows.Clear();
            // 表示
            for (int i = 0; i < NmuiCtlAcesr.WebLinkLst.Count; i++)
            {
                // 対象IDが同じだったら
                if (NmuiCtlAcesr.WebLinkLst[i].TargetID == NmuiCtlAcesr.GetCurrentTargetId())
                {
                    // For a matching target, each WebLinkInfo gives one heading row and then one
                    // row per LinkInfoList entry; if several WebLinkLst entries match, their rows
                    // are appended in list order.
                    for (int j = 0; j < NmuiCtlAcesr.WebLinkLst[i].WebLinkInfoList.Count; j++)
                    {
                        // コンテンツ行
                        ArrayList array1 = new ArrayList();
                        // Only the first cell is filled, so a heading row shows its contents type
                        // with empty description and link cells, and it carries no Tag.
                        array1.Add(NmuiCtlAcesr.WebLinkLst[i].WebLinkInfoList[j].ContentsType);

                        // Rows.Add returns the new row's index, which is used to set the height
                        // and to read the cells for logging.
                        int row = Dgv_WebLinkLst.Rows.Add(array1.ToArray());
                        Dgv_WebLinkLst.Rows[row].Height = LST_ROW_HEIGHT;

                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.DISP, "[WEBリンクリスト更新/{0}]", Dgv_WebLinkLst.Rows[row].Cells[(int)eColIndex.CONTENTS].Value.ToString());

                        // リスト
                        for (int k = 0; k < NmuiCtlAcesr.WebLinkLst[i].WebLinkInfoList[j].LinkInfoList.Count; k++)
                        {
                            ArrayList array2 = new ArrayList();
                            array2.Add(NmuiCtlAcesr.WebLinkLst[i].WebLinkInfoList[j].LinkInfoList[k].Name);
                            array2.Add(NmuiCtlAcesr.WebLinkLst[i].WebLinkInfoList[j].LinkInfoList[k].Description);
                            // Every link row shows the same fixed text in the link column; the
                            // address itself is kept in the row's Tag.
                            array2.Add("サイトへ");

                            row = Dgv_WebLinkLst.Rows.Add(array2.ToArray());
                            Dgv_WebLinkLst.Rows[row].Height = LST_ROW_HEIGHT;
                            // Dgv_WebLinkLst_CellContentClick reads this Tag back by row index and
                            // hands it to Process.Start.
                            Dgv_WebLinkLst.Rows[row].Tag = NmuiCtlAcesr.WebLinkLst[i].WebLinkInfoList[j].LinkInfoList[k].Url;

                            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.DISP, 
                                            "[WEBリンクリスト更新/{0},{1},{2}({3})]{4}",
                                            Dgv_WebLinkLst.Rows[row].Cells[(int)eColIndex.CONTENTS].Value.ToString(),
                                            Dgv_WebLinkLst.Rows[row].Cells[(int)eColIndex.DETAIL].Value.ToString(),
                                            Dgv_WebLinkLst.Rows[row].Cells[(int)eColIndex.LINK].Value.ToString(),
                                            Dgv_WebLinkLst.Rows[row].Tag.ToString(),
                                            "");
                        }
                    }
                }
            }

            // 生成した数
            int cntAdd = Dgv_WebLinkLst.Rows.Count;
            // 残みの数
            int cntZan = MAX_LISTROWSCOUNT - cntAdd;
            // Example: one heading row and three link rows give cntAdd 4 and cntZan 6, so six
            // blank rows follow; with 12 rows, cntZan is -2 and nothing is added.
            if (cntZan > 0)
            {
                // 表が常に最大LISTROWSCOUNT行になる位まで表生成
                for (int i = 0; i < cntZan; i++)
                {
                    ArrayList array = new ArrayList();
                    array.Add("");
                    // Padding rows fill only an empty first cell and carry no Tag.
                    int row = Dgv_WebLinkLst.Rows.Add(array.ToArray());
                    Dgv_WebLinkLst.Rows[row].Height = LST_ROW_HEIGHT;
                }
            }

            // リストの件数が0件の場合
            if (cntAdd == 0)
            {
                // 警告メッセージを出す
                NmuiUtil.Warning(this, Properties.Resources.MSGW600);
            }
        }

        /// <summary>
        /// リスト行セルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Dgv_WebLinkLst_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // 選択時にリンクへ飛ぶ
            if (e.ColumnIndex == (int)eColIndex.LINK && e.RowIndex >= 0)
            {
                // ロギング
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CLICK, "[WEBリンククリック/リスト:{0}行目]", (e.RowIndex + 1).ToString());

                // Any exception from Process.Start is caught here, shown with the MSGW601 warning
                // and logged as an error, so it does not leave the event handler.
                try
                {
                    // The row's Tag is cast to string and passed on; e.RowIndex is 0-based, while
                    // the log line above reports it 1-based.
                    System.Diagnostics.Process.Start((string)Dgv_WebLinkLst.Rows[(e.RowIndex)].Tag);
                }
                catch (Exception ex)
                {
                    NmuiUtil.Warning(this, Properties.Resources.MSGW601);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.DISP, "[例外]", ex);
                }
            }
        }

        /// <summary>
        /// 現在の選択セルの色を黒にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Dgv_WebLinkLst_CurrentCellChanged(object sender, EventArgs e)
        {
            // CurrentCell can be null, for example after Rows.Clear in UpdateWebLinkLst, and this
            // event still fires then.
            if (Dgv_WebLinkLst.Rows.Count > 0 && Dgv_WebLinkLst.CurrentCell != null)
            {
                // Example: row 4 is even and gets _LstRowsBackColor; row 3 is odd and gets
                // _LstAlternatingRowsBackColor, each matching its own background.
                int row = Dgv_WebLinkLst.CurrentCell.RowIndex;
                // 行の色に合わせる
                if (((row) % 2) == 0)
                {
                    Dgv_WebLinkLst.Rows[row].DefaultCellStyle.SelectionBackColor = _LstRowsBackColor;
                }
                else
                {
                    Dgv_WebLinkLst.Rows[row].DefaultCellStyle.SelectionBackColor = _LstAlternatingRowsBackColor;
                }

                // Black text replaces the default selection foreground, so with the matching
                // background a selected row looks like an unselected one; the style stays on the
                // row after the selection moves on.
                Dgv_WebLinkLst.Rows[row].DefaultCellStyle.SelectionForeColor = Color.Black;
            }
        }

    }
}
