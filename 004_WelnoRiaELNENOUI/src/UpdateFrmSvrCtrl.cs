/*
 * Lists the update items a server offers for the current SD card, lets the user tick rows and
 * choose download, SD save or both, then runs those jobs on two BackgroundWorkers while a progress
 * panel shows percentages, sizes and time left. Show and the list button call DownloadLst, which
 * queues DoDownloadLst on NmuiIdleTaskManager; that fetches the list and calls LoadDwnldLst, which
 * either rebuilds the grid (UpdateDwnldLst) or refreshes the existing rows (ReloadDwnldLst). The
 * start button runs DownloadItems, whose worker's normal end chains into SaveSd when SD save is
 * ticked; each path ends in ChangeDwnldLstPanel or an error dialog. Every grid row's Tag holds its
 * index into NmuiCtlAcesr.DwnldItemLst, the status text is read back to judge completion, and the
 * check column is mirrored into each item's DownloadAssign. Each long job is bracketed by
 * _NotifyStartDwnldSdSave and _NotifyCompleteDwnldSdSave, and AutoDwnldLocker.BLock is held while
 * a list fetch or a download start is being prepared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using WelnoRia.ELNENO.Ctl;
using System.ComponentModel;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.Srv;
using System.IO;
using System.Drawing;
using WelnoRia.ELNENO.UI.Properties;
using System.Drawing.Imaging;

namespace WelnoRia.ELNENO.UI
{
    //======================================================

    public class UpdateFrmSvrCtrl : UserControl
    {
        //------------------------------------------------------
        //  リストの状態名称定数
        //------------------------------------------------------
        private const string DwnldLstStsDwnlding = "ダウンロード一時停止中";
        /// <summary>
        /// These labels are written into the status column and later compared back as text by
        /// Dgv_DwnldLst_IsDwnldCompleted, Dgv_DwnldLst_IsSdSaveCompleted and the cell painter, so
        /// changing a label's wording changes those decisions unless every comparison uses the same
        /// constant.
        /// </summary>
        private const string DwnldLstStsDwnldComplete = "ダウンロード済";
        private const string DwnldLstStsSdSaveComplete = "SDカード保存済";
        private const string DwnldLstStsReserved = "予約済";

        //------------------------------------------------------
        //  リストの列ID
        //------------------------------------------------------
        private enum eColIndex
        {
            /// <summary>
            /// The values must match the order in which InitDwnldLst adds the columns; DLTYPE and
            /// MAPTYPE are hidden columns that carry the item's download type and first map type
            /// for the sort comparer and for Dgv_DwnldLst_IsCheckedItemProg.
            /// </summary>
            ICON = 0, // アイコン
            CHECK, // チェックボックス
            FILE, // ファイル名
            SIZE, // サイズ
            STAUS, // 状態
            DETAIL, // 詳細
            DLTYPE, // ダウンロード項目種別
            MAPTYPE, // データ物種別
        }
        //------------------------------------------------------
        //  画像リスト
        //------------------------------------------------------
        private ImageList _imgLst = new ImageList();
        /// <summary>
        /// Holds the 40x30 purchase-button images; any icon key containing "buy_" is looked up
        /// here, every other key in the 16x16 _imgLst.
        /// </summary>
        private ImageList _imgLstBuy = new ImageList();


        //------------------------------------------------------
        // セル購入の制御系フィールド
        //------------------------------------------------------
        private int _rowidBuf = -1;

        //------------------------------------------------------
        //  チェックボックス画像
        //------------------------------------------------------
        private Dictionary<string, Bitmap> _bmpChkboxExplaneLst = new Dictionary<string, Bitmap>();

        //------------------------------------------------------
        //  開始ボタン画像
        //------------------------------------------------------
        private Dictionary<string, Bitmap> _bmpBtnStartLst = new Dictionary<string, Bitmap>();

        //------------------------------------------------------
        //  進行状況のフィールド
        //------------------------------------------------------
        private ulong _preSize;
        private int _prgress;
        /// <summary>
        /// Estimated SD save minutes, set by DownloadItems for a combined run or by SaveSd for an
        /// SD-only run; Bgw_SaveSd_ProgressChanged scales it by the remaining percentage.
        /// </summary>
        private ulong _sdSaveMins;
        /// <summary>
        /// Measures download time; DownloadItems resets and starts it for each run and both
        /// completion handlers stop it.
        /// </summary>
        private Stopwatch _stopWatch = new Stopwatch();
        /// <summary>
        /// Stopwatch reading taken at the last remaining-time estimate, so the next estimate
        /// measures only the time since then.
        /// </summary>
        private TimeSpan _timeSpan = new TimeSpan();
        /// <summary>
        /// Collects ticks-per-MiB samples through add and is read through get when the download's
        /// remaining time is estimated; cleared at each download start.
        /// </summary>
        private Average _ave = new Average();
        private bool _bCityMap;
        /// <summary>
        /// Day threshold in chkCityUpdate: a city licence ending fewer than this many days after
        /// the earliest full-map distribution date is accepted without asking the user.
        /// </summary>
        private int _yearDay = 365;

        //------------------------------------------------------
        //  画像アニメーション
        //------------------------------------------------------ 
        private int _iDwnldAnimaIndex;
        /// <summary>
        /// Frame index into _bmpAnimaLst for the SD save animation; 0 is the idle frame and the
        /// timer cycles from 1 upward.
        /// </summary>
        private int _iSdSaveAnimaIndex;
        /// <summary>
        /// Shared by both animations, so the download and SD save panes use the same frames.
        /// </summary>
        private List<Bitmap> _bmpAnimaLst = new List<Bitmap>();

        //------------------------------------------------------
        //  進捗状況
        //------------------------------------------------------  
        private bool _bDwnldPrgActivated;
        /// <summary>
        /// When false, Pnl_Progress_Paint draws a faded snapshot of the SD save bar instead of the
        /// live bar.
        /// </summary>
        private bool _bSdSavePrgActivated;
        private Dictionary<string, Bitmap> _bmpPrgFrameLst = new Dictionary<string, Bitmap>();

        //------------------------------------------------------
        //  ダウンロードキャンセル
        //------------------------------------------------------  
        private DwnldCancelForm _frmDwnldCancel;

        private IContainer components;
        private Panel Pnl_DwnldLst;
        private PictureBox Pct_StartBtn;
        private CheckBox Chk_SdSave;
        private CheckBox Chk_Dwnld;
        private Label Lbl_StartCaption;
        private Button Btn_UpDwnldLst;
        private Panel Pnl_Progress;
        private ProgressBar Prg_Dwnld;
        private Button Btn_Cancel;
        private Label Lbl_SdSaveTime;
        private Label Lbl_SdSavePer;
        private ProgressBar Prg_SdSave;
        private BackgroundWorker Bgw_SaveSd;
        private BackgroundWorker Bgw_Dwnld;
        private Timer Tim_DwnldAnima;
        private PictureBox Pct_SdSaveAnima;
        private Label Lbl_LstCaption;
        private PictureBox Pct_ChkDwnld;
        private PictureBox Pct_ChkSdSave;
        private PictureBox Pct_DwnldAnima;
        private Label Lbl_DwnldTime;
        private Label Lbl_DwnldSize;
        private Label Lbl_DwnldPer;
        private Label Lbl_DwnldCaption;
        private Label Lbl_SdSaveCaption;
        private PictureBox Pct_DwnldFrame;
        private PictureBox Pct_SdSaveFrame;
        private DataGridView Dgv_DwnldLst;
        private Timer Tim_SdSaveAnima;
        /// <summary>
        /// Stays at its designer value of 100 and is never shown; Pnl_Progress_Paint only renders
        /// it as the faded image of a finished SD save.
        /// </summary>
        private ProgressBar Prg_SdSave_100;
        private ProgressBar Prg_Dwnld_100;
        private Button Btn_ChangeRsv;

        /// <summary>
        /// Builds the eight grid columns in code; the constructor calls it once after
        /// InitializeComponent, and a second call would add the columns again and shift every
        /// eColIndex position.
        /// </summary>
        private void InitDwnldLst()
        {
            Dgv_DwnldLst.AllowUserToAddRows = false;
            Dgv_DwnldLst.AllowUserToDeleteRows = false;
            Dgv_DwnldLst.AllowUserToOrderColumns = false;
            Dgv_DwnldLst.AllowUserToResizeColumns = false;
            Dgv_DwnldLst.AllowUserToResizeRows = false;
            Dgv_DwnldLst.AllowUserToOrderColumns = false;
            Dgv_DwnldLst.AllowUserToResizeRows = false;
            Dgv_DwnldLst.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            Dgv_DwnldLst.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            Dgv_DwnldLst.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // Runs after InitializeComponent, so this fixed header height and DisableResizing
            // replace the designer's AutoSize header mode.
            Dgv_DwnldLst.ColumnHeadersHeight = 23;
            Dgv_DwnldLst.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            Dgv_DwnldLst.MultiSelect = false;
            Dgv_DwnldLst.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Dgv_DwnldLst.ShowCellErrors = false;
            Dgv_DwnldLst.ShowCellToolTips = false;
            Dgv_DwnldLst.ShowEditingIcon = false;
            Dgv_DwnldLst.ShowRowErrors = false;
            Dgv_DwnldLst.BackgroundColor = SystemColors.Window;
            Dgv_DwnldLst.RowHeadersVisible = false;
            Dgv_DwnldLst.AdvancedCellBorderStyle.Top = DataGridViewAdvancedCellBorderStyle.None;
            Dgv_DwnldLst.AdvancedCellBorderStyle.Bottom = DataGridViewAdvancedCellBorderStyle.Single;
            Dgv_DwnldLst.AdvancedCellBorderStyle.Left = DataGridViewAdvancedCellBorderStyle.None;
            Dgv_DwnldLst.AdvancedCellBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.None;
            Dgv_DwnldLst.ScrollBars = ScrollBars.Vertical;

            //---アイコン列---
            DataGridViewImageColumn iconColumn = new DataGridViewImageColumn();
            iconColumn.Name = "colNew";
            iconColumn.Width = 22;
            iconColumn.HeaderText = "";
            iconColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            iconColumn.ReadOnly = true;
            //---チェックボックス列---
            DataGridViewCheckBoxColumn checkColumn = new DataGridViewCheckBoxColumn();
            checkColumn.Name = "colCheck";
            checkColumn.Width = 22;
            checkColumn.HeaderText = "";
            checkColumn.ThreeState = false;
            checkColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            //---パッケージ列---
            DataGridViewTextBoxColumn fileColumn = new DataGridViewTextBoxColumn();
            fileColumn.Name = "colFile";
            fileColumn.Width = 239;
            fileColumn.HeaderText = "名称";
            fileColumn.DefaultCellStyle.Padding = new Padding(3);
            fileColumn.ReadOnly = true;
            //---サイズ列---
            DataGridViewTextBoxColumn sizeColumn = new DataGridViewTextBoxColumn();
            sizeColumn.Name = "colSize";
            sizeColumn.Width = 60;
            sizeColumn.HeaderText = "サイズ";
            sizeColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            sizeColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            sizeColumn.DefaultCellStyle.Padding = new Padding(3);
            sizeColumn.ReadOnly = true;
            //---状態列---
            DataGridViewTextBoxColumn statusColumn = new DataGridViewTextBoxColumn();
            statusColumn.Name = "colStatus";
            statusColumn.Width = 150;
            statusColumn.HeaderText = "状態";
            statusColumn.DefaultCellStyle.Padding = new Padding(3);
            statusColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            statusColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            statusColumn.ReadOnly = true;
            //---詳細リンク列---
            DataGridViewLinkColumn detailColumn = new DataGridViewLinkColumn();
            detailColumn.Name = "colDetail";
            detailColumn.Width = 70;
            detailColumn.HeaderText = "詳細";
            detailColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            detailColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            detailColumn.DefaultCellStyle.Padding = new Padding(5, 5, 5, 5);
            detailColumn.ReadOnly = true;
            //---ダウンロード項目種別列---
            DataGridViewTextBoxColumn dLitemColumn = new DataGridViewTextBoxColumn();
            // The two hidden columns have no name and are reached only by index through
            // eColIndex.DLTYPE and eColIndex.MAPTYPE.
            dLitemColumn.Visible = false;
            //---データ物種別列---
            DataGridViewTextBoxColumn mapColumn = new DataGridViewTextBoxColumn();
            mapColumn.Visible = false;

            // The order of these Add calls is what gives each column the index declared in
            // eColIndex.
            Dgv_DwnldLst.Columns.Add(iconColumn);
            Dgv_DwnldLst.Columns.Add(checkColumn);
            Dgv_DwnldLst.Columns.Add(fileColumn);
            Dgv_DwnldLst.Columns.Add(sizeColumn);
            Dgv_DwnldLst.Columns.Add(statusColumn);
            Dgv_DwnldLst.Columns.Add(detailColumn);
            Dgv_DwnldLst.Columns.Add(dLitemColumn);
            Dgv_DwnldLst.Columns.Add(mapColumn);

            foreach (DataGridViewColumn clm in Dgv_DwnldLst.Columns)
            {
                // White selection colours keep the full-row selection from looking different from
                // an unselected row.
                clm.DefaultCellStyle.SelectionBackColor = Color.White;
                clm.DefaultCellStyle.SelectionForeColor = Color.Black;
                // Users cannot sort by header; the only ordering is the one Dgv_DwnldLst_Sort
                // applies after a rebuild.
                clm.SortMode = DataGridViewColumnSortMode.NotSortable;
                clm.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            }
        }

        /// <summary>
        /// update=false keeps the current rows and the user's ticks and only refreshes icon, status
        /// and visibility; update=true clears the grid and rebuilds it from the item list. Both
        /// return the grid's row count, hidden rows included.
        /// </summary>
        private int LoadDwnldLst(bool update)
        {
            if (!update)
            {
                return ReloadDwnldLst();
            }

            return UpdateDwnldLst();
        }

        /// <summary>
        /// Refreshes each existing row from the item its Tag points to and returns the row count; a
        /// null item list returns 0 without touching the grid, and a row whose Tag is at or beyond
        /// the list's length is left as it was.
        /// </summary>
        private int ReloadDwnldLst()
        {
            if (NmuiCtlAcesr.DwnldItemLst == null)
            {
                return 0;
            }

            int idx = 0;

            foreach (DataGridViewRow row in Dgv_DwnldLst.Rows)
            {
                // Row order no longer matches list order after sorting, so the Tag index set by
                // UpdateDwnldLst is the only link from a row to its DownloadItem.
                idx = (int)row.Tag;
                if(NmuiCtlAcesr.DwnldItemLst.Count > idx)
                {
                    string icon = Dgv_DwnldLst_GetIcon(NmuiCtlAcesr.DwnldItemLst[idx]);
                    row.Cells[(int)eColIndex.ICON].Value = Dgv_DwnldLst_GetIconImage(icon);
                    row.Cells[(int)eColIndex.STAUS].Value = Dgv_DwnldLst_GetStatus(NmuiCtlAcesr.DwnldItemLst[idx]);
                    row.Visible = DwnldItemLst_IsVisibleItem(NmuiCtlAcesr.DwnldItemLst[idx]);

                    NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.PROC, "[ダウンロードリスト再読込/アイコン:{0}, 状態:{1}]", icon.ToString(), row.Cells[(int)eColIndex.STAUS].Value.ToString());

                    // The flag is cleared first and set again only for a visible, ticked row, so
                    // rows hidden by DwnldItemLst_IsVisibleItem are never assigned even if their
                    // tick stayed on.
                    NmuiCtlAcesr.DwnldItemLst[idx].DownloadAssign = false;
                    if (row.Visible && row.Cells[(int)eColIndex.CHECK].Value.Equals(true)) 
                    { 
                        NmuiCtlAcesr.DwnldItemLst[idx].DownloadAssign = true;
                    }

                    //---リカバリの時は、「中止」、「保存済」のみ
                    if (NmuiCtlAcesr.CurrentSd != null && NmuiCtlAcesr.CurrentSd.IsRecovery)
                    {
                        // In recovery mode the detail link text is blanked, and
                        // Dgv_DwnldLst_CellContentClick also ignores detail clicks then.
                        row.Cells[(int)eColIndex.DETAIL].Value = string.Empty;
                    }
                }
            }
            return Dgv_DwnldLst.Rows.Count;
        }

        /// <summary>
        /// Rebuilds the grid with one row per list item, storing the list index i in the row's Tag
        /// before sorting; returns 0 for a null list after the grid has already been cleared.
        /// </summary>
        private int UpdateDwnldLst()
        {
            Dgv_DwnldLst.Rows.Clear();

            if (NmuiCtlAcesr.DwnldItemLst == null)
            {
                return 0;
            }

            for (int i=0; i < NmuiCtlAcesr.DwnldItemLst.Count; i++)
            {
                DownloadItem item = NmuiCtlAcesr.DwnldItemLst[i];
                
                //--- 行を表示するか ---
                bool visibled = DwnldItemLst_IsVisibleItem(item);

                //--- アイコンの表示 ---
                string icon = Dgv_DwnldLst_GetIcon(item);
                Image imgIcon = Dgv_DwnldLst_GetIconImage(icon);
                imgIcon.Tag = icon;

                //--- ダウンロードチェックボックスの表示 ---
                bool check = false;
                
                // Rows already saved to SD, and rows hidden because a program-plus-map item covers
                // them, start unticked and unassigned.
                if (item.GetUpdateStatus() == DownloadPackage.Update_Status.SD_FINISH || !visibled)
                {
                    // チェックなし
                    item.DownloadAssign = check;
                }
                //（購入対象の場合は、ダウンロード対象から外す(checkはfalseのまま)）
                else if(Dgv_DwnldLst_GetIcon(item).IndexOf("buy_") > -1)
                {
                    // When licensing is not supported a purchase item gets no row at all, and its
                    // DownloadAssign keeps whatever value it had before.
                    if (!NmuiCtlAcesr.IsSupportLicence) { continue; }
                    item.DownloadAssign = false;
                    check = false;
                }
                else
                {
                    // Every remaining item starts ticked and assigned, so a fresh list defaults to
                    // updating everything that is neither saved nor for sale.
                    item.DownloadAssign = true;
                    check = true;
                }
                
                //--- ファイル名(ラベル)表示 ---
                string prgMapVersion;

                // The label text depends on the download type: program-only and map-only items
                // show one version name, anything else the combined name.
                if (item.DownloadType == DownloadItem.DL_type.PROGRAM)// 全体パッケージのみバージョンのみ
                {
                    prgMapVersion = ListDetailInfo.PrgVersionName(item);
                }
                else if (item.DownloadType == DownloadItem.DL_type.MAP)// 地図パッケージのみバージョンのみ
                {
                    prgMapVersion = ListDetailInfo.MapVersionName(item);
                }
                else// 全体＋地図パッケージバージョン
                {
                    prgMapVersion = ListDetailInfo.PrgMapVersionName(item);
                }

                //--- サイズ表示 ---
                string dwnldSize = NmuiUtil.GetFormatSizeString(UInt64.Parse(item.DownloadSize));
                
                //--- ステータス ---
                string sts = Dgv_DwnldLst_GetStatus(item);

                //--- 詳細表示 ---
                String detail = "表示";
                // The recovery rule for the detail column matches the one in ReloadDwnldLst so a
                // rebuild and a refresh agree.
                if (NmuiCtlAcesr.CurrentSd != null && NmuiCtlAcesr.CurrentSd.IsRecovery)
                {
                    detail = string.Empty;
                }


                // The values must follow the column order; the last two fill the hidden DLTYPE and
                // MAPTYPE columns that the sort comparer and Dgv_DwnldLst_IsCheckedItemProg read.
                int dix = Dgv_DwnldLst.Rows.Add(new object[] { 
                        imgIcon, check, prgMapVersion, dwnldSize, sts, detail,
                        item.DownloadType, DwnldItemLst_GetType(item)
                });

                // The purchase icon is centred vertically in Dgv_DwnldLst_CellPainting with a
                // literal 32, which relies on this row height.
                Dgv_DwnldLst.Rows[dix].Height = 32;
                // Tag is set before sorting so the row keeps pointing at list index i wherever the
                // sort moves it.
                Dgv_DwnldLst.Rows[dix].Tag = i;
                Dgv_DwnldLst.Rows[dix].Visible = visibled;

                NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.PROC, "[ダウンロードリスト更新/{0}, {1}, {2}, {3}, {4}]", imgIcon.Tag.ToString(), check.ToString(), prgMapVersion, dwnldSize, sts);

            }

            // Sorting happens once, after every row exists; after this, grid index and list index
            // differ, which is why every lookup goes through Tag.
            Dgv_DwnldLst_Sort();

            return Dgv_DwnldLst.Rows.Count;
        }

        /// <summary>
        /// Empties and disables the list: both mode checkboxes are unticked and disabled, and both
        /// buttons are hidden. When called from DoDownloadLst the finally block re-enables the grid
        /// and shows the list button again; when called from Btn_UpDwnldLst_Click nothing shows the
        /// list button again in that path.
        /// </summary>
        private void ClearDwnldLst()
        {
            HideStartBtnItems();
            Dgv_DwnldLst.Enabled = false;

            Btn_UpDwnldLst.Hide();
            Btn_ChangeRsv.Hide();

            Dgv_DwnldLst.Rows.Clear();
        }

        /// <summary>
        /// Picks the status label by precedence: saved to SD, then downloaded, then downloading
        /// (shown with the paused label), then reserved, otherwise an empty string. An empty status
        /// counts as neither downloaded nor saved in every completion check.
        /// </summary>
        private string Dgv_DwnldLst_GetStatus(DownloadItem item)
        {
            //--- 完了 ---
            if(item.GetUpdateStatus() == DownloadPackage.Update_Status.SD_FINISH)
            {
                return DwnldLstStsSdSaveComplete;
            }

            DownloadPackage.Download_Status dwnld_status = item.GetDownloadStatus();
            
            //--- ダウンロード済 ---
            if( dwnld_status == DownloadPackage.Download_Status.DL_FINISH)
            {
                return DwnldLstStsDwnldComplete;
            }
                
            //--- ダウンロード中 ---
            if( dwnld_status == DownloadPackage.Download_Status.DL_ING){
                return DwnldLstStsDwnlding;
            }
                
            //--- 予約 ---
            if( item.GetReservedStatus() == DownloadPackage.Reserved_Status.RES_FINISH)
            {
                List<DateTime> reservedList = item.GetReservedInfo();

                // With at least two reservation entries the first one is formatted in front of the
                // label, for example "<first reserved time> 予約済"; with zero or one entry only the
                // label is shown.
                if (reservedList.Count >= 2)
                {
                    string val = NmuiUtil.GetDateTimeString(reservedList[0]);
                    return val + " " + DwnldLstStsReserved;
                }
                else
                {
                    return DwnldLstStsReserved;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Counts ticked rows whose status is not saved-to-SD; Pct_StartBtn_Click refuses to start
        /// with a warning when this is 0.
        /// </summary>
        private int Dgv_DwnldLst_GetCountOfCheck()
        {
            int count = 0;

            for (int i = 0; i < Dgv_DwnldLst.Rows.Count; i++)
            {
                // The check cell always holds a boxed bool here, set by UpdateDwnldLst,
                // MarkDwnldRsvItem or a committed edit, so Equals(true) tests the tick.
                if (Dgv_DwnldLst.Rows[i].Cells[(int)eColIndex.CHECK].Value.Equals(true) && !Dgv_DwnldLst_IsSdSaveCompleted(i))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// True when every item that DwnldItemLst_IsVisibleItem accepts is downloaded or saved,
        /// ticked or not; an empty grid gives true. ShowStartBtnItems uses it to decide the
        /// download checkbox.
        /// </summary>
        private bool Dgv_DwnldLst_IsAllDwnldCompleted()
        {
            int idx;

            for (int i = 0; i < Dgv_DwnldLst.Rows.Count; i++)
            {
                idx = (int)Dgv_DwnldLst.Rows[i].Tag;
                if (DwnldItemLst_IsVisibleItem(NmuiCtlAcesr.DwnldItemLst[idx]) && !Dgv_DwnldLst_IsDwnldCompleted(i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Looks only at ticked rows, so with nothing ticked it returns true; Pct_StartBtn_Update
        /// and the row click handler use it to allow an SD-only run.
        /// </summary>
        private bool Dgv_DwnldLst_IsAllDwnldWithCheckCompleted()
        {
            for (int i = 0; i < Dgv_DwnldLst.Rows.Count; i++)
            {
                if (Dgv_DwnldLst.Rows[i].Cells[(int)eColIndex.CHECK].Value.Equals(true) && !Dgv_DwnldLst_IsDwnldCompleted(i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule as Dgv_DwnldLst_IsAllDwnldCompleted but requires the saved-to-SD status; it
        /// decides the SD save checkbox in ShowStartBtnItems.
        /// </summary>
        private bool Dgv_DwnldLst_IsAllSdSaveCompleted()
        {
            int idx;

            for (int i = 0; i < Dgv_DwnldLst.Rows.Count; i++)
            {
                idx = (int)Dgv_DwnldLst.Rows[i].Tag;
                if (DwnldItemLst_IsVisibleItem(NmuiCtlAcesr.DwnldItemLst[idx]) && !Dgv_DwnldLst_IsSdSaveCompleted(i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ticked rows only; false as soon as one ticked row is not yet saved, which is what makes
        /// the row click handler re-tick the mode checkboxes.
        /// </summary>
        private bool Dgv_DwnldLst_IsAllSdSaveWithCheckCompleted()
        {
            for (int i = 0; i < Dgv_DwnldLst.Rows.Count; i++)
            {
                if (Dgv_DwnldLst.Rows[i].Cells[(int)eColIndex.CHECK].Value.Equals(true) && !Dgv_DwnldLst_IsSdSaveCompleted(i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads completion back from the status text; a row saved to SD also counts as downloaded.
        /// </summary>
        private bool Dgv_DwnldLst_IsDwnldCompleted(int row)
        {
            if (Dgv_DwnldLst.Rows[row].Cells[(int)eColIndex.STAUS].Value.ToString().Equals(DwnldLstStsDwnldComplete) ||
                Dgv_DwnldLst.Rows[row].Cells[(int)eColIndex.STAUS].Value.ToString().Equals(DwnldLstStsSdSaveComplete))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the saved-to-SD label counts here; a row that is downloaded but not saved is still
        /// pending.
        /// </summary>
        private bool Dgv_DwnldLst_IsSdSaveCompleted(int row)
        {
            if (Dgv_DwnldLst.Rows[row].Cells[(int)eColIndex.STAUS].Value.ToString().Equals(DwnldLstStsSdSaveComplete))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sums DownloadSize over ticked rows not yet downloaded and, as a side effect, rewrites
        /// DownloadAssign on every row. Example: A ticked and pending at 100, B ticked but already
        /// downloaded, C unticked gives a total of 100 and only A assigned.
        /// </summary>
        private ulong Dgv_DwnldLst_GetDwnldSizeAndUpdateCheck()
        {
            ulong totalSize = 0;
            int idx;

            for (int i = 0; i < Dgv_DwnldLst.Rows.Count; i++)
            {
                idx = (int)Dgv_DwnldLst.Rows[i].Tag;
                if (Dgv_DwnldLst.Rows[i].Cells[(int)eColIndex.CHECK].Value.Equals(true) && !Dgv_DwnldLst_IsDwnldCompleted(i))
                {
                    NmuiCtlAcesr.DwnldItemLst[idx].DownloadAssign = true;
                    // DownloadSize is kept as a string and parsed here, so a non-numeric value
                    // throws out of DownloadItems.
                    totalSize += ulong.Parse(NmuiCtlAcesr.DwnldItemLst[idx].DownloadSize);
                }
                else
                {
                    NmuiCtlAcesr.DwnldItemLst[idx].DownloadAssign = false;
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Like Dgv_DwnldLst_GetDwnldSizeAndUpdateCheck but excludes only rows already saved to SD,
        /// so downloaded-but-unsaved rows are included, and the total is split by package kind. In
        /// DownloadItems with SD save ticked this runs after the download sum, so its assignment is
        /// the one left on the items.
        /// </summary>
        private DwnldSize Dgv_DwnldLst_GetSdSaveSizeAndUpdateCheck()
        {
            DwnldSize totalSize = new DwnldSize();
            int idx;

            for (int i = 0; i < Dgv_DwnldLst.Rows.Count; i++)
            {
                idx = (int)Dgv_DwnldLst.Rows[i].Tag;
                if (Dgv_DwnldLst.Rows[i].Cells[(int)eColIndex.CHECK].Value.Equals(true) && !Dgv_DwnldLst_IsSdSaveCompleted(i))
                {
                    NmuiCtlAcesr.DwnldItemLst[idx].DownloadAssign = true;
                    // Adds the per-kind sizes of this item into the running total through
                    // DwnldSize's + operator.
                    totalSize += GetDwnldSize(NmuiCtlAcesr.DwnldItemLst[idx]);
                }
                else
                {
                    NmuiCtlAcesr.DwnldItemLst[idx].DownloadAssign = false;
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Splits an item's package sizes into program, full map and difference map; map packages
        /// of any other MapType add nothing, and a DownloadType outside the three listed cases
        /// returns all zeros.
        /// </summary>
        private DwnldSize GetDwnldSize(DownloadItem item)
        {
            DwnldSize dlSize = new DwnldSize();
            switch (item.DownloadType)
            {
                case DownloadItem.DL_type.PROGRAM:
                case DownloadItem.DL_type.MAP:
                case DownloadItem.DL_type.PROGMAP:
                    foreach (DownloadPackage pkg in item.PkgCollection)
                    {
                        if (pkg.PackageType == DownloadPackage.Package_type.PROGRAM)
                        {
                            dlSize.prg += pkg.PackageSize;
                        }
                        else if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                        {
                            if (pkg.MapType == DownloadPackage.Map_type.ALL)
                            {
                                dlSize.all_map += pkg.PackageSize;
                            }
                            else if (pkg.MapType == DownloadPackage.Map_type.DIF)
                            {
                                dlSize.dif_map += pkg.PackageSize;
                            }
                        }
                    }
                    break;
            }
            return dlSize;
        }

        /// <summary>
        /// Sums the three per-kind SD save estimates from NmuiUtil. A total of 0 is raised to 1, so
        /// the confirmation never shows zero minutes and Bgw_SaveSd_ProgressChanged always has a
        /// nonzero base.
        /// </summary>
        private ulong GetTotalSdSaveMinutes(DwnldSize dlsize)
        {
            ulong time = NmuiUtil.GetSdSaveMinutes(dlsize.prg);
            time += NmuiUtil.GetSdSaveMinutesAllMap(dlsize.all_map);
            time += NmuiUtil.GetSdSaveMinutesDifMap(dlsize.dif_map);
            if (time == 0)
            {
                time = 1;
            }
            return time;
        }

        /// <summary>
        /// DataGridView詳細リンクボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dgv_DwnldLst_CellContentClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Only real rows in the check column are handled; purchase rows return at once because
            // their icon and check cells act as one buy button handled by the mouse events.
            if (e.ColumnIndex == (int)eColIndex.CHECK && e.RowIndex >= 0)
            {
                if (Dgv_DwnldLst_IsNeedBuyItem(e.RowIndex)) { return;}

                NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[リストチェックボックスクリック/リスト{0}行目:{1}]", (e.RowIndex+1).ToString(), Dgv_DwnldLst.Rows[e.RowIndex].Cells[(int)eColIndex.CHECK].Value.ToString());

                // リストのチェックボックスをクリックで、全てSD保存完了対象にチェックが付かない場合
                if (!Dgv_DwnldLst_IsAllSdSaveWithCheckCompleted())
                {
                    // If every ticked row is already downloaded, only SD save is ticked and the
                    // download checkbox keeps its state; otherwise both are ticked. When every
                    // ticked row is already saved nothing is changed.
                    if (Dgv_DwnldLst_IsAllDwnldWithCheckCompleted())
                    {
                        // SD保存のみチェック
                        this.Chk_SdSave.Checked = true;
                    }
                    else
                    {
                        this.Chk_Dwnld.Checked = true;
                        this.Chk_SdSave.Checked = true;
                    }
                }
                // Re-evaluates the start button, because a tick can change whether an SD-only run
                // is allowed.
                Pct_StartBtn_Update();
            }

            if (e.ColumnIndex == (int)eColIndex.DETAIL && e.RowIndex >= 0)
            {
                if (NmuiCtlAcesr.CurrentSd != null)
                {
                    //--- リカバリの時は、詳細クリックイベントで何もしない、「中止」、「保存済」のみ
                    if (NmuiCtlAcesr.CurrentSd.IsRecovery)
                    {
                        return;
                    }
                }

                NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[リスト詳細クリック/リスト:{0}行目]", (e.RowIndex + 1).ToString());

                // The row index is translated through Tag because the grid is sorted.
                int dix = (int)Dgv_DwnldLst.Rows[e.RowIndex].Tag;
                DownloadItem item = NmuiCtlAcesr.DwnldItemLst[dix];

                // Each download type opens its own DetailForm variant; any other type opens no
                // dialog.
                if (item.DownloadType == DownloadItem.DL_type.PROGRAM)
                {
                    new DetailForm().ShowDialogPrg(this, item);
                }
                else if (item.DownloadType == DownloadItem.DL_type.MAP)
                {
                    new DetailForm().ShowDialogMap(this, item);
                }
                else if (item.DownloadType == DownloadItem.DL_type.PROGMAP)
                {
                    new DetailForm().ShowDialogPrgMap(this, item);
                }
            }
        }

        /// <summary>
        /// Hides the checkbox of rows already saved to SD by painting only the background, and for
        /// purchase rows draws the icon and check cells as one wide button.
        /// </summary>
        private void Dgv_DwnldLst_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            // The saved-to-SD test reads the status text, so it tracks whatever ReloadDwnldLst
            // last wrote.
            if (e.ColumnIndex == (int)eColIndex.CHECK && e.RowIndex >= 0)
            {
                if (Dgv_DwnldLst.Rows[e.RowIndex].Cells[(int)eColIndex.STAUS].Value.ToString().Equals(DwnldLstStsSdSaveComplete))
                {
                    e.PaintBackground(e.CellBounds, false);
                    e.Handled = true;
                }
            }
            
            // A purchase row's icon cell paints over the width of both cells; the check cell then
            // paints nothing so the button is not overdrawn.
            if (Dgv_DwnldLst_IsNeedBuyItem(e.RowIndex))
            {
                // アイコン列とチェックボックス列の塗りつぶしと境界線
                if (e.ColumnIndex == (int)eColIndex.ICON)
                {
                    // 描画するセルの範囲
                    var rect = e.CellBounds;
                    // アイコンセルの隣のチェックボックスのセルを取得
                    var nextCell = Dgv_DwnldLst[e.ColumnIndex + 1, e.RowIndex];
                    // 幅をアイコンセルよりも広くする
                    rect.Width += nextCell.Size.Width;
                    // 描画範囲を微調整
                    rect.X -= 1;
                    rect.Y -= 1;

                    // 塗りつぶす色の取得
                    var fillStyle = e.CellStyle;

                    // 塗りつぶす
                    e.Graphics.FillRectangle(new SolidBrush(fillStyle.BackColor), rect); // 行の通常背景色（RowsDefaultCellStyleで指定された色)
                    // 枠の描画
                    e.Graphics.DrawRectangle(new Pen(Dgv_DwnldLst.BackgroundColor), rect);

                    // 上下の枠線
                    e.Graphics.DrawLine(new Pen(Dgv_DwnldLst.GridColor), rect.Left, rect.Top, rect.Right, rect.Top);
                    e.Graphics.DrawLine(new Pen(Dgv_DwnldLst.GridColor), rect.Left, rect.Bottom, rect.Right, rect.Bottom);

                    // ビットマップの描画
                    Image bmp = (Image)Dgv_DwnldLst[e.ColumnIndex, e.RowIndex].Value;
                    // The image is centred across both cells and against the 32-pixel row height.
                    // Example: two 22-pixel cells give a 44-pixel rectangle, so a 40x30 image is
                    // drawn 2 pixels in from the left and 1 pixel down.
                    e.Graphics.DrawImage(bmp, rect.X + (rect.Width - bmp.Width) / 2, rect.Y + (32-bmp.Height) / 2, bmp.Width, bmp.Height);

                    e.Handled = true;
                }else if (e.ColumnIndex == (int)eColIndex.CHECK)
                {
                    // Marking the check cell handled suppresses its default checkbox, leaving the
                    // image drawn by the icon cell.
                    e.Handled = true;
                } 
            }
        }

        /// <summary>
        /// Commits a check-cell edit as soon as it becomes dirty, because otherwise the value read
        /// here would lag one click behind, then copies the new tick into the item's
        /// DownloadAssign.
        /// </summary>
        private void Dgv_DwnldLst_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (Dgv_DwnldLst.CurrentCellAddress.X == (int)eColIndex.CHECK && Dgv_DwnldLst.IsCurrentCellDirty)
            {
                // Purchase rows are skipped so their check value, which Dgv_DwnldLst_SetIconImage
                // leaves false, is never committed as a tick.
                if (Dgv_DwnldLst_IsNeedBuyItem(Dgv_DwnldLst.CurrentRow.Index)) { return; }

                // これをやらないと、チェックボックスのクリックが1回ずれて反映される
                // リストのチェックボックスのクリックで、各ダウンロード項目のダウンロード対象かどうかを制御
                Dgv_DwnldLst.CommitEdit(DataGridViewDataErrorContexts.Commit);

                // The current row's Tag maps back to the list item after sorting.
                int dix = (int)Dgv_DwnldLst.CurrentRow.Tag;
                NmuiCtlAcesr.DwnldItemLst[dix].DownloadAssign = (bool)Dgv_DwnldLst.CurrentCell.Value;
            }
        }

        /// <summary>
        /// Starts a press on a purchase row's icon or check cell: the pressed image is shown and
        /// the row is remembered, so the release can open the link only when it lands on the same
        /// row.
        /// </summary>
        private void Dgv_DwnldLst_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Cleared on every press, so a press on any other cell can never open the purchase
            // link on release.
            _rowidBuf = -1;
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            if (Dgv_DwnldLst_IsNeedBuyItem(e.RowIndex))
            {
                // 押下時に画像変更
                if (e.ColumnIndex == (int)eColIndex.ICON |
                    e.ColumnIndex == (int)eColIndex.CHECK)
                {
                    // Only purchase rows ever set _rowidBuf, so the release handler can rely on it
                    // without rechecking the row type.
                    Dgv_DwnldLst_SetIconImage(e.RowIndex, "buy_pus");
                    _rowidBuf = e.RowIndex;
                }
            }
        }
        
        private void Dgv_DwnldLst_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            if (e.ColumnIndex == (int)eColIndex.ICON ||
                e.ColumnIndex == (int)eColIndex.CHECK)
            {

                // The link opens only when the release happens on the same row as the press, in
                // the icon or check column.
                if (e.RowIndex == _rowidBuf)
                {
                    string urlBuy = NmuiCtlAcesr.GetLicenceLink();

                    try
                    {
                        // A failure to open the link is reported to the user with a warning and
                        // logged; the grid state is left as is.
                        Process.Start(urlBuy);
                    }
                    catch (Exception exc)
                    {
                        NmuiUtil.Warning(this, Resources.MSGW601);
                        NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.PROC, "[例外]", exc);
                    }

                }
            }
        }

        /// <summary>
        /// Runs for any release over the grid, including outside the pressed cell, and restores the
        /// pressed image to normal so a drag-off does not leave the button drawn as pressed.
        /// </summary>
        private void Dgv_DwnldLst_MouseUp(object sender, MouseEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            if (_rowidBuf != -1)
            {
                Image imgIcon = (Image)dgv[(int)eColIndex.ICON, _rowidBuf].Value;
                // The image Tag set by Dgv_DwnldLst_SetIconImage tells which state is showing; if
                // another image has replaced the pressed one, _rowidBuf is kept.
                if (imgIcon.Tag.Equals("buy_pus")) // 押下状態を通常状態へ
                {
                    Dgv_DwnldLst_SetIconImage(_rowidBuf, "buy_nor");
                    _rowidBuf = -1;
                }
            }
        }

        /// <summary>
        /// Hovering a purchase row's icon or check cell swaps in the focus image; leaving restores
        /// the normal one.
        /// </summary>
        private void Dgv_DwnldLst_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            if (Dgv_DwnldLst_IsNeedBuyItem(e.RowIndex))
            {
                if (e.ColumnIndex == (int)eColIndex.ICON |
                    e.ColumnIndex == (int)eColIndex.CHECK)
                {
                    Dgv_DwnldLst_SetIconImage(e.RowIndex, "buy_fcs");
                }
            }
        }
        private void Dgv_DwnldLst_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            if (Dgv_DwnldLst_IsNeedBuyItem(e.RowIndex))
            {
                if (e.ColumnIndex == (int)eColIndex.ICON |
                    e.ColumnIndex == (int)eColIndex.CHECK)
                {
                    Dgv_DwnldLst_SetIconImage(e.RowIndex, "buy_nor");
                }
            }
        }

        //--- 行を対象にするか ---
        private bool DwnldItemLst_IsVisibleItem(DownloadItem item)
        {
            //--- 全体＋地図の項目がある場合、全体のみの行は表示しない ---
            
            if(item.DownloadType == DownloadItem.DL_type.PROGRAM && DwnldItemLst_ExistsItem(DownloadItem.DL_type.PROGMAP))
            {
                // A program-only row is hidden only while some program-plus-map item exists that
                // does not need buying; see DwnldItemLst_ExistsItem.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans the whole item list for the type, ignoring items ListDetailInfo.IsNeedBuyItem
        /// marks as needing purchase.
        /// </summary>
        private bool DwnldItemLst_ExistsItem(DownloadItem.DL_type type)
        {
            foreach (DownloadItem item in NmuiCtlAcesr.DwnldItemLst)
            {
                if (item.DownloadType == type && !ListDetailInfo.IsNeedBuyItem(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any ticked row's hidden DLTYPE cell is a program or program-plus-map item;
        /// Bgw_SaveSd_RunWorkerCompleted uses it to choose the message shown after saving.
        /// </summary>
        private bool Dgv_DwnldLst_IsCheckedItemProg()
        {
            for(int i = 0; i < Dgv_DwnldLst.Rows.Count; i++)
            {   
                if (Dgv_DwnldLst.Rows[i].Cells[(int)eColIndex.CHECK].Value.Equals(true))
                {
                    // The cell holds the boxed DL_type value put there by UpdateDwnldLst, so
                    // Equals compares enum values.
                    if (Dgv_DwnldLst.Rows[i].Cells[(int)eColIndex.DLTYPE].Value.Equals(DownloadItem.DL_type.PROGRAM) || 
                        Dgv_DwnldLst.Rows[i].Cells[(int)eColIndex.DLTYPE].Value.Equals(DownloadItem.DL_type.PROGMAP))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the MapType of the first map package, or UNKNOWN when the item has none; the
        /// value fills the hidden MAPTYPE column used for sorting.
        /// </summary>
        private DownloadPackage.Map_type DwnldItemLst_GetType(DownloadItem item)
        {
            foreach (DownloadPackage pkg in item.PkgCollection)
            {
                if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                {
                    return pkg.MapType;
                }
            }
            return DownloadPackage.Map_type.UNKNOWN;
        }

        //--- ダウンロードリストのソート ---
        private void Dgv_DwnldLst_Sort()
        {//差分地図・全地図・他が先頭にくるようにソート
            // The comparer receives the indices of the two hidden columns and orders rows by their
            // type values.
            Dgv_DwnldLst.Sort(new DwnldLst((int)eColIndex.DLTYPE, (int)eColIndex.MAPTYPE));
        }
        
        //--- アイコンの状態 ---
        private string Dgv_DwnldLst_GetIcon(DownloadItem item)
        {
            // Returns the icon key that the rest of the grid code keys on: "old" once saved to SD
            // or downloaded, "rsv" when reserved before or during download, "buy_nor" before
            // download when the item has no licence, otherwise "new". Any key containing "buy_" is
            // how a purchase row is recognised.
            if (item.GetUpdateStatus() == DownloadPackage.Update_Status.SD_FINISH)
            {
                //--- SD保存=>アイコンなし ---
                return "old";
                    
            }

            if (item.GetDownloadStatus() == DownloadPackage.Download_Status.DL_NONE)
            {
                //--- ダウンロード前 ---
                    
                if (item.GetReservedStatus() == DownloadPackage.Reserved_Status.RES_FINISH)
                {
                    return "rsv";
                }

                //--- 購入リンク ---
                if (! item.Licence)
                {
                    return "buy_nor";
                }
                    
                //--- new ---
                return "new";
                    
            }
            else if (item.GetDownloadStatus() == DownloadPackage.Download_Status.DL_ING)
            {
                //--- ダウンロード中 ---
                if (item.GetReservedStatus() == DownloadPackage.Reserved_Status.RES_FINISH)
                {
                    return "rsv";
                }
                    
                //--- アイコンなし ---
                return "old";
                
            }
            else
            {
                //--- ダウンロード終了 ---
                    
                //--- アイコンなし ---
                return "old";
            }
        }
        
        /// <summary>
        /// Used before an automatic download: ticks exactly the rows that
        /// NmuiCtlAcesr.IsNotDwnldDrsvItem accepts and unticks the rest. DownloadAssign is not
        /// touched here; DownloadItems recomputes it from these ticks.
        /// </summary>
        private void Dgv_DwnldLst_MarkDwnldRsvItem()
        {
            int dix;
            foreach (DataGridViewRow row in Dgv_DwnldLst.Rows)
            {
                dix = (int)row.Tag;
                if (NmuiCtlAcesr.IsNotDwnldDrsvItem(NmuiCtlAcesr.DwnldItemLst[dix]))
                {
                    row.Cells[(int)eColIndex.CHECK].Value = true;
                }
                else
                {
                    row.Cells[(int)eColIndex.CHECK].Value = false;
                }
            }
        }

        /// <summary>
        /// Drives the visibility of the reservation change button in ShowStartBtnItems.
        /// </summary>
        private bool Dgv_DwnldLst_ExistsRsvIconItem()
        {
            int dix;
            foreach (DataGridViewRow row in Dgv_DwnldLst.Rows)
            {
                dix = (int)row.Tag;
                if (Dgv_DwnldLst_GetIcon(NmuiCtlAcesr.DwnldItemLst[dix]) == "rsv")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The key must be one registered in the constructor; the "buy_" prefix chooses which image
        /// list it is looked up in.
        /// </summary>
        private Image Dgv_DwnldLst_GetIconImage(string icon)
        {
            if (icon.IndexOf("buy_") > -1)
            {
                return _imgLstBuy.Images[icon];
            }
            else
            {
                return _imgLst.Images[icon];
            }
        }

        /// <summary>
        /// Swaps a row's icon and records the key in the image Tag so the mouse handlers and
        /// Dgv_DwnldLst_IsNeedBuyItem can read the state back.
        /// </summary>
        private void Dgv_DwnldLst_SetIconImage(int rowid, string icon)
        {
            Image imgIcon = Dgv_DwnldLst_GetIconImage(icon);
            imgIcon.Tag = icon;
            Dgv_DwnldLst[0,rowid].Value = imgIcon;
            // Column 1 is the check cell; setting it true and then false always leaves a purchase
            // row unticked after its image changes.
            Dgv_DwnldLst[1, rowid].Value = true;
            Dgv_DwnldLst[1, rowid].Value = false;
        }
        

        /// <summary>
        /// Decides from the row's item when the item list and the row Tag are both available;
        /// otherwise falls back to the key stored on the icon image, and returns false when that
        /// image has no Tag.
        /// </summary>
        private bool Dgv_DwnldLst_IsNeedBuyItem(int rowid)
        {
            if (NmuiCtlAcesr.DwnldItemLst == null || Dgv_DwnldLst.Rows[rowid].Tag == null)
            {
                // リスト再読込でデータがクリアされた場合にはアイコンの文字を参照する
                Image imgIcon = (Image)Dgv_DwnldLst[0, rowid].Value;
                if(imgIcon.Tag != null && imgIcon.Tag.ToString().IndexOf("buy_")>-1)
                {
                    return true;
                }
            }
            else
            {
                int dix = (int)Dgv_DwnldLst.Rows[rowid].Tag;
                DownloadItem item = NmuiCtlAcesr.DwnldItemLst[dix];
                if (Dgv_DwnldLst_GetIcon(item).IndexOf("buy_") > -1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raised before a list fetch, a download or an SD save starts. This and the completion
        /// event are invoked directly, so a subscriber must be attached before the control is used.
        /// </summary>
        public event EventHandler _NotifyStartDwnldSdSave;

        /// <summary>
        /// Raised when a job ends; the argument is true only after a completed download-only run or
        /// SD save that the user confirmed with OK, and false on failure, cancellation and after a
        /// list fetch.
        /// </summary>
        public event CompleteDwnldSdSaveEventHandler _NotifyCompleteDwnldSdSave;

        public delegate void CompleteDwnldSdSaveEventHandler(object sender, CompleteEventArgs e);

        /// <summary>
        /// Raised by the reservation change button and by the reservation-related server errors in
        /// Bgw_Dwnld_RunWorkerCompleted.
        /// </summary>
        public event EventHandler _ChgDwnldRsvPnl;

        /// <summary>
        /// InitializeComponent must run first because it creates every control the following lines
        /// use; the grid columns are built last.
        /// </summary>
        public UpdateFrmSvrCtrl()
        {
            InitializeComponent();

            //------------------------------------------------------
            // 名称の変更
            Lbl_LstCaption.Text = Resources.LBL401;
            Lbl_StartCaption.Text = Resources.LBL402;

            //------------------------------------------------------
            //   画像リストの追加
            _imgLst.ImageSize = new Size(16, 16);
            // These keys are the values Dgv_DwnldLst_GetIcon returns.
            _imgLst.Images.Add("new", Resources.B004a);
            _imgLst.Images.Add("old", Resources.B031a);
            _imgLst.Images.Add("rsv", Resources.B092a);
            _imgLstBuy.ImageSize = new Size(40, 30);
            _imgLstBuy.Images.Add("buy_nor", Resources.B100a);
            _imgLstBuy.Images.Add("buy_fcs", Resources.B101a);
            _imgLstBuy.Images.Add("buy_pus", Resources.B102a);
            _imgLstBuy.Images.Add("buy_slc", Resources.B103a);
            _imgLstBuy.Images.Add("buy_lim", Resources.B104a);

            //------------------------------------------------------
            //   チェックボックス画像リストの追加
            _bmpChkboxExplaneLst.Add("enable_dwnld", new Bitmap( Resources.B005a));
            _bmpChkboxExplaneLst.Add("disable_dwnld", new Bitmap( Resources.B006a));
            _bmpChkboxExplaneLst.Add("enable_sdsave", new Bitmap( Resources.B007a));
            _bmpChkboxExplaneLst.Add("disable_sdsave", new Bitmap( Resources.B008a));

            // The picture beside each mode checkbox is swapped between enabled and disabled images
            // by the CheckedChanged handlers.
            Pct_ChkDwnld.Image = _bmpChkboxExplaneLst["enable_dwnld"];

            Pct_ChkSdSave.Image = _bmpChkboxExplaneLst["enable_sdsave"];

            //------------------------------------------------------
            //   スタートボタン画像リストの追加
            _bmpBtnStartLst.Add("NOR", new Bitmap(Resources.B009a));
            _bmpBtnStartLst.Add("FCS", new Bitmap(Resources.B014a));
            _bmpBtnStartLst.Add("PUS", new Bitmap(Resources.B015a));
            _bmpBtnStartLst.Add("SLC", new Bitmap(Resources.B016a));
            _bmpBtnStartLst.Add("LIM", new Bitmap(Resources.B017a));

            // The start button images are keyed NOR, FCS, PUS, SLC and LIM and switched by the
            // mouse handlers and Pct_StartBtn_Update.
            Pct_StartBtn.Image = _bmpBtnStartLst["NOR"];
            Pct_StartBtn.Show();

            //------------------------------------------------------
            //   アニメーション画像リストの追加
            // インジケータ0は、該当する処理の停止時に表示する画像
            _bmpAnimaLst.Add(new Bitmap(Resources.B020a));
            // With five images, the tick handlers cycle frames 1, 2, 3, 4 and back to 1.
            _bmpAnimaLst.Add(new Bitmap(Resources.B027a));
            _bmpAnimaLst.Add(new Bitmap(Resources.B028a));
            _bmpAnimaLst.Add(new Bitmap(Resources.B029a));
            _bmpAnimaLst.Add(new Bitmap(Resources.B030a));

            //------------------------------------------------------
            //   プログレスバーフレーム画像リストの追加
            _bmpPrgFrameLst.Add("enable_dwnld", new Bitmap(Resources.B021a));
            _bmpPrgFrameLst.Add("disable_dwnld", new Bitmap(Resources.B022a));
            _bmpPrgFrameLst.Add("enable_sdsave", new Bitmap(Resources.B023a));
            _bmpPrgFrameLst.Add("disable_sdsave", new Bitmap(Resources.B024a));

            // Both progress frames start in their disabled look until a job activates one.
            Pct_DwnldFrame.Image = _bmpPrgFrameLst["disable_dwnld"];

            Pct_SdSaveFrame.Image = _bmpPrgFrameLst["disable_sdsave"];

            // アニメーションのタイマーを停止する
            Tim_DwnldAnima.Stop();
            // The timers only run while a job is active; the job start code starts them and the
            // completion handlers stop them.
            Tim_SdSaveAnima.Stop();

            //----------------------------------------------------------------------
            InitDwnldLst();
            
        }
	    #region DataGridViewの機能             
        /// <summary>
        /// ダウンロードリスト更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_UpDwnldLst_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[画面:サーバからアップデート][ボタン押下:{0}]", ((Button)sender).Text);

            //この画面の更新を実行する前に、リカバリフラグを設定しておくこと
            NmuiCtlAcesr.CurrentSd.MngInstance.SetRecoveryFlg();

            // ライセンス有効期限が過ぎている場合は、ダウンロードリストをクリアする
            if (NmuiCtlAcesr.RegDevStartDateOK)
            {
                // The false argument marks a user-requested refresh, so DoDownloadLst shows its
                // success message when the server list is received.
                DownloadLst(false);
            }
            else
            {
                ClearDwnldLst();
            }
        }
        #endregion
        #region 開始ボタンの制御
        /// <summary>
        /// スタートボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pct_StartBtn_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[画面:サーバからアップデート][ボタン押下:スタート(DL:{0}, 保存:{1})][カレントSD:{2}]", Chk_Dwnld.Checked.ToString(), Chk_SdSave.Checked.ToString(), NmuiCtlAcesr.CurrentPid);

            // アップデート対象が見つからない場合(DL中止からの保存で、すべてのアップデート対象が保存済の場合)
            if (Dgv_DwnldLst_GetCountOfCheck() == 0)
            {
                // Zero happens when every ticked row is already saved to SD, so there is nothing
                // to run.
                NmuiUtil.Warning(this, Resources.MSGW409);
                return;
            }
            
            //この画面の更新を実行する前に、リカバリフラグを設定しておくこと
            NmuiCtlAcesr.CurrentSd.MngInstance.SetRecoveryFlg();

            //--- サーバから地図更新時の　市街地図更新対応 ---
            bool upd_city_map = false;
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.EVENT, "[画面:サーバからアップデート][チェックボックス:SD保存{0}]", Chk_SdSave.Checked.ToString());
            // The city map decision is only made when SD save is ticked; otherwise it stays false
            // and is still written to CurrentSd below.
            if (Chk_SdSave.Checked)
            {
                List<MapSDUpdateInfo> mapSDUpdateLst = null;
                mapSDUpdateLst = GetMapSDUpdateList();
                foreach (MapSDUpdateInfo mapSDUpdate in mapSDUpdateLst)
                {
                    if (mapSDUpdate.PkgInstance.PackageType == DownloadPackage.Package_type.MAP)
                    {
                        //--- 市街地図更新メッセージ表示 ---
                        upd_city_map = NmuiCtlAcesr.CurrentSd.IsUpdCityMap(mapSDUpdate);
                        if (NmuiCtlAcesr.CurrentSd.IsRecovery)
                        {
                            upd_city_map = false;

                            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[画面:サーバからアップデート][リカバリ実施]");

                            break;
                        }
                        // Both branches break, so only the first map package in the SD update list
                        // is examined; in recovery mode the result is forced to false.
                        break;
                    }
                }
            }
            //--- ライセンスに市街地図更新が未設定の場合は、更新しない ---
            if (upd_city_map)
            {
                // A positive result must still pass the licence and date check in chkCityUpdate,
                // which may ask the user.
                upd_city_map = chkCityUpdate();
            }
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[画面:サーバからアップデート][市街地図更新]{0}", upd_city_map.ToString());
            // The choice is stored on the current SD object for the later save code to read.
            NmuiCtlAcesr.CurrentSd.IsUserUpdCityMap = upd_city_map;

            // Download takes priority: a combined run starts with DownloadItems and reaches SaveSd
            // from the worker's normal end; SaveSd is called directly only for an SD-only run.
            if (Chk_Dwnld.Checked)
            {
                DownloadItems(false);
            }
            else if (Chk_SdSave.Checked)
            {
                SaveSd();
            }
        }

        private List<MapSDUpdateInfo> GetMapSDUpdateList()
        {
            return NmuiCtlAcesr.CurrentSd.GetMapSDUpdateList();
        }

        /// <summary>
        /// 地図データ更新確認
        /// </summary>
        /// <returns>true:OK、false:キャンセル</returns>
        public bool chkCityUpdate()
        {
            //市街地図更新をしない場合のダイアログボタンキャンセルフラグ
            bool ret = false;

            // Set for each licence in the loop below and true only for a valid city licence.
            bool blnCheck = false;
            // 全国地図配信日の取得初期化
            DateTime dtMin = new DateTime();
            // DateTime's default value serves as the "not yet set" marker for the minimum and
            // maximum distribution dates.
            DateTime dtMax = new DateTime();
            DateTime dtTmp = new DateTime();

            // A fresh DlMgrMng is built for the current SD and initialised before the distribution
            // schedule is read.
            DlMgrMng dlMng = new DlMgrMng(NmuiCtlAcesr.CurrentSd);

            dlMng.Initialize();
            //--- 各アプリからのスケジュール情報の読込み ---
            dlMng.GetScheduleInfo(DlMgrMng.SchKind.DISTRIBUTION);
            // Collects the earliest distribution date over all full-map notices; notices of other
            // map types are skipped.
            foreach (NoticeInfo noticeInfo in dlMng.NoticeInfoList)
            {
                switch (noticeInfo.MapType)
                {
                    case DownloadPackage.Map_type.ALL:
                        foreach (DateTime date in noticeInfo.Distribution)
                        {
                            dtTmp = date;
                            // 初回
                            if (dtMin.CompareTo(new DateTime()) == 0)
                            {
                                dtMin = dtTmp;
                            }

                            if (dtMax.CompareTo(new DateTime()) == 0)
                            {
                                dtMax = dtTmp;
                            }

                            if (dtTmp < dtMin)
                            {
                                dtMin = dtTmp;
                            }
                            if (dtMax < dtTmp)
                            {
                                dtMax = dtTmp;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }



            // Only the first licence of kind CITY whose status is true decides the
            // result, because both branches below end in break. With no such licence the result is
            // false.
            foreach(LicenceInfo license in NmuiCtlAcesr.CurrentSd.DownLoadMngInstance.LicenceListInstance)
            {
                blnCheck = false;
                if(license != null)
                {
                    switch (license.ItemName())
                    {
                        case LicenceInfo.Licence_ItemName.CITY:
                            if (license.LicenceStatus())
                            {
                                blnCheck = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
                if (blnCheck)
                {
                    DateTime dateTime = new DateTime();
                    // When the end date cannot be parsed it stays at DateTime's default, the
                    // difference below is zero or negative, and the result is true without a
                    // dialog.
                    if (DateTime.TryParse(license.LicenceEndDate, out dateTime))
                    {
                        dateTime = DateTime.Parse(license.LicenceEndDate);
                    }

                    TimeSpan mgn = dateTime - dtMin;

                    //--- 全国地図配信日数の取得 ---
                    Int32 DiffDays = mgn.Days;
                    NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.EVENT, "[画面:市街地図更新確認][残り日数]{0}", DiffDays.ToString());

                    // Example: a licence ending 200 days after the earliest distribution date
                    // gives 200, below 365, so the update is accepted silently; 400 days leads to
                    // the confirmation dialog showing the remaining count.
                    if (DiffDays < _yearDay)
                    {
                        ret = true;
                        break;
                    }


                    //--- 市街地図更新の確認ダイアログを表示 ---
                    string dmsg = string.Format(Resources.MSGQ408, license.RemainingNum());

                    // OK accepts the city update; any other answer leaves the result false.
                    if(System.Windows.Forms.DialogResult.OK == NmuiUtil.Question(this, dmsg)){
                        ret = true;
                        NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[画面:市街地図更新確認][ボタン押下:OK]");
                    }
                    else{
                        NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[画面:市街地図更新確認][ボタン押下:キャンセル]");
                    }

                    break;
                }
            }
            return ret;
        }
        #endregion
        #region 予約変更制御
        private void Btn_ChangeRsv_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[画面:サーバからアップデート][ボタン押下:{0}]", ((Button)sender).Text);
            
            // The parent switches to the reservation panel; this control does nothing else here.
            _ChgDwnldRsvPnl(this, EventArgs.Empty);
        }
        #endregion

        #region ダウンロードリスト制御
        /// <summary>
        /// ダウンロードリスト取得
        /// </summary>
        /// <param name="changesd"></param>
        private void DownloadLst(bool changesd)
        {
            // The lock is released in DoDownloadLst's finally block, after the queued fetch has
            // actually run.
            AutoDwnldLocker.BLock = true;

            HideStartBtnItems();
            Dgv_DwnldLst.Enabled = false;

            Btn_UpDwnldLst.Hide();
            Btn_ChangeRsv.Hide();

            // The start event fires before queuing, and the matching completion event fires in
            // DoDownloadLst's finally block whatever the outcome.
            _NotifyStartDwnldSdSave(this, EventArgs.Empty);
            // The fetch runs later through NmuiIdleTaskManager, so the controls stay disabled
            // until it completes.
            NmuiIdleTaskManager.Enqueue(DoDownloadLst, changesd);
        }

        /// <summary>
        /// The argument arrives boxed from the task queue and is the changesd flag from
        /// DownloadLst.
        /// </summary>
        private void DoDownloadLst(object changesd)
        {
            
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.PROC, "[リスト取得/カレントSD:{0}]", NmuiCtlAcesr.CurrentPid);
                Cursor.Current = Cursors.WaitCursor;

                bool retVal = NmuiCtlAcesr.CurrentSd.DownLoadMngInstance.ReceivedDownloadList();

                // The success message appears only for a user refresh; when Show triggers the
                // fetch it stays silent.
                if (retVal && !(bool)changesd)
                {
                    NmuiUtil.Information(this, Resources.MSGI402);
                }

                //--- SD変更 ---
                if ((bool)changesd)
                {
                    // After an SD change the grid is always rebuilt, even if the server list was
                    // not received.
                    retVal = true;
                }

                // A received list rebuilds the grid; otherwise the existing rows are only
                // refreshed.
                int count = LoadDwnldLst(retVal);


                // With no rows the start controls stay disabled from DownloadLst and only a
                // message is shown.
                if (count == 0)
                {
                    NmuiUtil.Information(this, Resources.MSGI403);
                }
                else
                {
                    ShowStartBtnItems();
                }
            }
            catch (NMException exc)
            {

                // Only NMException is caught; any other exception propagates, but the finally
                // block still re-enables the grid and releases the lock.
                NmuiUtil.Warning(this, string.Format(Resources.MSGW400, exc._errCode));

                ClearDwnldLst();

            }
            finally
            {
                // Runs after ClearDwnldLst too, so the grid ends enabled and the list button
                // visible even on failure.
                Dgv_DwnldLst.Enabled = true;
                Btn_UpDwnldLst.Show();

                _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
                AutoDwnldLocker.BLock = false;
            }
        }
        #endregion
        #region 自動ダウンロード制御
        public void AskAutoDownloadStart()
        {
            // Only OK starts the automatic download.
            if (DialogResult.OK == NmuiUtil.Question(this, Resources.MSGQ703))
            {
                AutoDownloadItems();
            }
        }
        public void AutoDownloadStart()
        {
            // The notice box is shown modally before the download starts.
            new AutoMessageBox(Resources.MSGI701, 3000).ShowDialog(this);
            AutoDownloadItems();
        }

        private void AutoDownloadItems()
        {
            Dgv_DwnldLst_MarkDwnldRsvItem();
            // Unticking SD save makes the automatic run download-only, so the map SD and SD save
            // steps in DownloadItems are skipped.
            Chk_SdSave.Checked = false;
            // auto=true skips the time confirmation dialogs.
            DownloadItems(true);
        }

        #endregion
        #region ダウンロード制御
        /// <summary>
        /// ダウンロード開始
        /// </summary>
        /// <param name="auto">true:自動ダウンロードから呼び出し</param>
        private void DownloadItems(bool auto)
        {
 
            // The lock covers only the checks and the queuing; the finally block clears it as soon
            // as this method returns, while the worker may still be running.
            AutoDwnldLocker.BLock = true;
            try
            {
                // A second start while the worker is busy returns silently.
                if (Bgw_Dwnld.IsBusy)
                {
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;

                //--- 電池駆動時チェック ---
                if (NmPCInformation.IsBatteryUse)
                {
                    // On battery power the download is refused outright.
                    NmuiUtil.Warning(this, Resources.MSGW416);
                    return;
                }

                //--- 地図SDの挿入チェック ---
                if (Chk_SdSave.Checked && !NmuiCtlAcesr.CurrentSd.IsInsertMapSD())
                {
                    //--- 戻るボタンも表示 ---
                    if (System.Windows.Forms.DialogResult.Cancel == NmuiUtil.Question(this, Resources.MSGQ400))
                    {
                        return;
                    }
                }   

                //--- ダウンロード先のマウント状態確認 ---
                if (!NmuiCtlAcesr._setFunc.IsMount(NmuiCtlAcesr._setFunc.DownloadRoot))
                {
                    // The download root must be mounted, must not be the map SD drive and must
                    // pass IsNoFAT32, checked in that order, each failure ending with a warning.
                    NmuiUtil.Warning(this, string.Format(Resources.MSGW902, "ダウンロード先"));
                    return;
                }
                //--- ダウンロード先が地図SDドライブではないことを確認 ---
                if (NmuiCtlAcesr._setFunc.IsMapSD(NmuiCtlAcesr._setFunc.DownloadRoot))
                {
                    NmuiUtil.Warning(this, string.Format(Resources.MSGW410, "ダウンロード先"));
                    return;
                }

                //--- ダウンロード先のFAT32ファイルシステムのチェック ---
                if (! NmuiCtlAcesr._setFunc.IsNoFAT32(NmuiCtlAcesr._setFunc.DownloadRoot))
                {
                    NmuiUtil.Warning(this, string.Format(Resources.MSGW411, "ダウンロード先"));
                    return;
                }

                //--- ダウンロード先の空き容量チェック ---
                ulong dl_size = Dgv_DwnldLst_GetDwnldSizeAndUpdateCheck();
                // The size call just before this has already rewritten every row's DownloadAssign,
                // so the flags change even if a later check returns.
                DiskSpaceInfo diskInfo = NmuiCtlAcesr.CurrentSd.DlFreeSpaceCheck();
                if (!diskInfo.Enough)
                {
                    string msg = Resources.MSGW404;
                    msg += string.Format(Resources.MSGW_DISK, diskInfo.DriveNo, NmuiUtil.GetFormatSizeString(diskInfo.FreeSpace),
                        NmuiUtil.GetFormatSizeString(diskInfo.RequiredSpace));
                    // Only OK on the low-space warning aborts; any other answer continues with the
                    // download.
                    if (System.Windows.Forms.DialogResult.OK == NmuiUtil.Warning(this, msg))
                    {
                        return;
                    }
                }

                // Example: 12 download minutes and 5 SD save minutes fill the combined question
                // with 17, 12 and 5.
                if (!auto)
                {
                    ulong dwnldMins = NmuiUtil.GetDwnldMinutes(dl_size);
                    if (Chk_SdSave.Checked)
                    {
                        DwnldSize sd_save_size = Dgv_DwnldLst_GetSdSaveSizeAndUpdateCheck();
                        _sdSaveMins = GetTotalSdSaveMinutes(sd_save_size);
                        string message = string.Format(Resources.MSGQ402, dwnldMins + _sdSaveMins, dwnldMins, _sdSaveMins);
                        if (DialogResult.Cancel == NmuiUtil.Question(this, message))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (DialogResult.Cancel == NmuiUtil.Question(this, string.Format(Resources.MSGQ404, dwnldMins)))
                        {
                            return;
                        }
                    }
                }

                // Shows the progress panel with the download bar at 0 and both sections reset.
                ChangeProgressPanel(false);

                Lbl_DwnldCaption.Text = Resources.LBL403;
                ActivateDwnldProgress();
                DeactivateSdSaveProgress();
                Tim_DwnldAnima.Start();
                // The estimator state is reset so remaining-time figures from an earlier run do
                // not carry over.
                _stopWatch.Reset();
                _stopWatch.Start();
                _preSize = 0;
                _timeSpan = new TimeSpan();
                _ave.clear();

                _NotifyStartDwnldSdSave(this, EventArgs.Empty);

                // RunWorkerAsync itself is queued, so the worker starts only when
                // NmuiIdleTaskManager runs it.
                NmuiIdleTaskManager.Enqueue(Bgw_Dwnld.RunWorkerAsync);
            }
            finally
            {
                AutoDwnldLocker.BLock = false;
            }
        }

        private void Bgw_Dwnld_DoWork(object sender, DoWorkEventArgs e)
        {

            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.PROC, "[ダウンロード/カレントSD:{0}]", NmuiCtlAcesr.CurrentPid);

            // The worker and its DoWorkEventArgs are handed over so the download code can report
            // progress and end the run through them.
            NmuiCtlAcesr.CurrentSd.DownLoadMngInstance.Download((BackgroundWorker)sender, e);
        }

        private void Bgw_Dwnld_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // The worker's percentage drives the bar and label directly, so it must stay
                // within the bar's 0 to 100 range.
                Prg_Dwnld.Value = e.ProgressPercentage;
                Lbl_DwnldPer.Text = e.ProgressPercentage.ToString() + "%";

                // UserState must be a ProgressReport; anything else throws and is only logged by
                // the catch below.
                ProgressReport report = (ProgressReport)e.UserState;

                if (report.ProcSize > _preSize)
                {
                    UInt64 progressSize = report.ProcSize - _preSize;
                    // A new estimate is made only after at least 1 MiB since the last one.
                    // Example: 2 MiB in 4 s adds 20,000,000 ticks per MiB; with that average and
                    // 30 MiB left the estimate is 60 s, shown as 00:01:00.
                    if (progressSize >= 1024 * 1024)
                    {
                        long progressTime = (_stopWatch.Elapsed - _timeSpan).Ticks;
                        _ave.add((UInt64)progressTime / (progressSize / (1024 * 1024)));
                        TimeSpan diffTime = new TimeSpan((Int64)(_ave.get() * ((report.TotalSize - report.ProcSize) / (1024 * 1024))));
                        // The estimate is cut to whole seconds before display.
                        TimeSpan minTime = new TimeSpan(0, 0, (int)diffTime.TotalSeconds);
                        if (minTime < TimeSpan.Zero)
                        {
                            minTime = new TimeSpan();
                        }
                        Lbl_DwnldTime.Text = "残り時間　約 " + minTime.ToString();
                        // Both reference points move forward together so the next sample covers
                        // only the new interval.
                        _timeSpan = _stopWatch.Elapsed;
                        _preSize = report.ProcSize;
                    }

                    // The display unit follows the total size, but when the processed amount is
                    // still below a unit larger than MiB, MiB is used instead so the left-hand
                    // figure does not read as zero.
                    UInt64 sizeUnitType = NmuiUtil.GetProperlySizedBlock(report.TotalSize);
                    if (sizeUnitType > 1024 * 1024 && report.ProcSize < sizeUnitType)
                    {
                        //処理済サイズが表示単位に満たない場合はMBを単位として使用する
                        sizeUnitType = 1024 * 1024;
                    }
                    Lbl_DwnldSize.Text = string.Format("{0}/{1}{2}", NmuiUtil.ConvertToSize(sizeUnitType, report.ProcSize), NmuiUtil.ConvertToSize(sizeUnitType, report.TotalSize), NmuiUtil.ConvertToUnit(sizeUnitType));
                }
                else
                {
                    // When the processed size does not grow, the baseline is resynced and neither
                    // the size nor the time label is updated.
                    _preSize = report.ProcSize;
                }
            }
            catch (Exception exc)
            {
                // Progress display errors are logged and swallowed so the download keeps running.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.PROC, "[例外]", exc);
            }
        }

        private void Bgw_Dwnld_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The animation and stopwatch stop before any dialog appears, whatever the outcome.
            Tim_DwnldAnima.Stop();
            _stopWatch.Stop();

            // A cancel dialog still held in the field is disposed here.
            if (_frmDwnldCancel != null)
            {
                _frmDwnldCancel.Dispose();
            }

            //--- 異常 ---
            if (e.Error != null)
            {
                // NMException is recognised by comparing type names, so a derived type with a
                // different name goes to the rethrow branch instead.
                if (e.Error.GetType().Name == (new NMException()).GetType().Name)
                {
                    NMException nm = (NMException)e.Error;
                    if (nm.ErrKind == NMException.ERRKIND.SETTING)
                    {
                        NmuiUtil.Warning(this, string.Format(Resources.MSGW901, NmuiUtil.GetLblSettingFolder(nm.ErrInfo)));
                    }
                    else if (NmuiUtil.IsDwnldRsvErr(nm))
                    {
                        //--- 購入権限の確認 ---
                        //--- 購入によって、ダウンロード条件を確認してください。 ---
                        if ("03020001".CompareTo(nm.ServerErrCode) == 0)
                        {
                            NmuiUtil.Warning(this, string.Format(Resources.MSGW418, ((NMException)e.Error)._errCode));
                        }
                        //--- 予約、再予約 ---
                        else if ("03020002".CompareTo(nm.ServerErrCode) == 0)
                        {
                            // The completion event fires before the question, so listeners see the
                            // run end whichever panel follows; OK hands over to the reservation
                            // panel without returning to the list.
                            _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
                            if (DialogResult.OK == NmuiUtil.Question(this, Resources.MSGQ407))
                            {
                                _ChgDwnldRsvPnl(this, EventArgs.Empty);
                                return;
                            }
                            else
                            {
                                ChangeDwnldLstPanel();
                                return;
                            }
                        }
                        //--- 自動的に予約の対象にする ---
                        else if ("03020004".CompareTo(nm.ServerErrCode) == 0)
                        {
                            _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
                            if (DialogResult.OK == NmuiUtil.Question(this, Resources.MSGQ406))
                            {
                                _ChgDwnldRsvPnl(this, EventArgs.Empty);
                                return;
                            }
                            else
                            {
                                ChangeDwnldLstPanel();
                                return;
                            }
                        }
                        //--- 分割ファイルの取得エラー ---
                        else if ("03020008".CompareTo(nm.ServerErrCode) == 0)
                        {
                            NmuiUtil.Warning(this, Resources.MSGW414);
                        }
                        //--- ダウンロード上限サイズに達した ---
                        else if ("03020010".CompareTo(nm.ServerErrCode) == 0)
                        {
                            NmuiUtil.Warning(this, Resources.MSGW415);
                        }
                        else if ("03020020".CompareTo(nm.ServerErrCode) == 0)
                        {
                            NmuiUtil.Warning(this, Resources.MSGW419);
                        }
                        //--- ダウンロード先パスが長い ---
                        else if ("03020040".CompareTo(nm.ServerErrCode) == 0)
                        {
                            NmuiUtil.Warning(this, Resources.MSGW413);
                        }
                        //--- 以下のエラーは無視して正常終了として扱う ---
                        else if ("03120001".CompareTo(nm.ServerErrCode) == 0
                                || "03120002".CompareTo(nm.ServerErrCode) == 0
                                || "03120004".CompareTo(nm.ServerErrCode) == 0
                                || "03120008".CompareTo(nm.ServerErrCode) == 0
                                || "03220001".CompareTo(nm.ServerErrCode) == 0
                            )
                        {
                            // These server codes are handled exactly like a normal end, including
                            // chaining into SD save when it is ticked.
                            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.PROC, "[ダウンロード/エラー無視 {0}", nm.ErrCode);
                            Bgw_Dwnld_RunWorkerCompleted_NomalEnd();
                            return;
                        }
                        else
                        {
                            NmuiUtil.Warning(this, string.Format(Resources.MSGW401, ((NMException)e.Error)._errCode));
                        }
                    }
                    else
                    {
                        NmuiUtil.Warning(this, string.Format(Resources.MSGW401, ((NMException)e.Error)._errCode));
                    }

                    // Every NMException path that did not return earlier goes back to the list and
                    // reports failure.
                    ChangeDwnldLstPanel();
                    _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
                    return;
                }
                else
                {
                    _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
                    // Non-NMException errors are reported as a failed run and then rethrown from
                    // the completion handler.
                    throw (e.Error);
                }
            }

            //--- キャンセル ---
            if (e.Cancelled)
            {
                // A cancellation requested through Btn_Cancel returns to the list and reports
                // failure.
                ChangeDwnldLstPanel();
                _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
            }
            else
            {
                Bgw_Dwnld_RunWorkerCompleted_NomalEnd();
            }
        }

        /// <summary>
        /// Marks the download section finished and deactivates it, then either chains into SaveSd
        /// or asks the user to acknowledge a download-only run.
        /// </summary>
        private void Bgw_Dwnld_RunWorkerCompleted_NomalEnd()
        {
            Lbl_DwnldCaption.Text = Resources.LBL404;
            Prg_Dwnld.Value = 100;
            Lbl_DwnldPer.Text = "100%";
            Lbl_DwnldTime.Text = "残り時間　約 " + new TimeSpan();
            DeactivateDwnldProgress();

            if (Chk_SdSave.Checked)
            {
                // SaveSd returns false when any precheck stops it, so the list is shown again;
                // when it returns true the SD worker's completion handler takes over.
                if (!SaveSd())
                { 
                    // SD保存エラー画面が表示され、戻/閉じるボタンが選択された場合、ダウンロードリスト画面へ遷移
                    ChangeDwnldLstPanel();
                    _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
                }
            }
            else
            {
                // Only OK returns to the list and reports success; any other answer leaves the
                // progress panel showing.
                if (DialogResult.OK == NmuiUtil.Information(this, Resources.MSGI401))
                {
                    ChangeDwnldLstPanel();
                    _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(true));
                }
            }


        }
        #endregion

        #region SD保存制御
        /// <summary>
        /// Returns true only once the SD worker has been queued; every refusal or cancellation
        /// returns false, except a failed SD info restore, which throws.
        /// </summary>
        private bool SaveSd()
        {
            if (Bgw_SaveSd.IsBusy)
            {
                // A busy SD worker makes the call fail without a message.
                return false;
            }

            Cursor.Current = Cursors.WaitCursor;

            //--- 電池駆動時チェック ---
            if (NmPCInformation.IsBatteryUse)
            {
                NmuiUtil.Warning(this, Resources.MSGW417);
                return false;
            }

            //--- 地図SDの挿入チェック ---
            while (!NmuiCtlAcesr.CurrentSd.IsInsertMapSD())
            {
                //--- 戻るボタンも表示 ---
                if (System.Windows.Forms.DialogResult.Cancel == NmuiUtil.Question(this, Resources.MSGQ405, MessageBoxDefaultButton.Button1))
                {
                    return false;
                }
            }

            //--- 自動ロールバック ---            
            if (!NmuiCtlAcesr.CurrentSd.MngInstance.RestoreSDInfo(NmuiCtlAcesr.CurrentSd.DriveNo))
            {
                // A failed restore throws rather than returning false, so the caller sees an
                // exception instead of the usual refusal.
                throw new Exception("ディーラー更新SD対応でエラーが発生しました。");
            }


            //--- 地図更新の場合、ディーラー更新でないこと ---
            try
            {
                // In an SD-only run, OK on this warning also rebuilds the list and restores the
                // start controls before refusing.
                if (NmuiCtlAcesr.CurrentSd.IsNewPackage())
                {
                    if (DialogResult.OK == NmuiUtil.Warning(this, Resources.MSGW403))
                    {
                        if (!Chk_Dwnld.Checked)
                        {
                            LoadDwnldLst(true);
                            ShowStartBtnItems();
                        }
                        return false;
                    }
                }
            }
            catch (NMException exc)
            {

                // OK on the error warning refuses; any other answer continues with the save.
                if (DialogResult.OK == NmuiUtil.Warning(this, string.Format(Resources.MSGW400, exc._errCode)))
                {
                    return false;
                }

            }

            //--- 一時ファイル保存場所のマウント状態確認 ---
            if (!NmuiCtlAcesr._setFunc.IsMount(NmuiCtlAcesr._setFunc.TempRoot))
            {
                // The temporary folder gets the same mount, not-map-SD and IsNoFAT32 checks as the
                // download root, each ending with a warning.
                NmuiUtil.Warning(this, string.Format(Resources.MSGW902, "一時ファイル保存先"));
                return false;
            }
            //--- 一時ファイル保存場所が地図SDドライブではないことを確認 ---
            if (NmuiCtlAcesr._setFunc.IsMapSD(NmuiCtlAcesr._setFunc.TempRoot))
            {
                NmuiUtil.Warning(this, string.Format(Resources.MSGW410, "一時ファイル保存先"));
                return false;
            }
            //--- 一時ファイル保存場所のFAT32ファイルシステムのチェック ---
            if (!NmuiCtlAcesr._setFunc.IsNoFAT32(NmuiCtlAcesr._setFunc.TempRoot))
            {
                NmuiUtil.Warning(this, string.Format(Resources.MSGW412, "一時ファイル保存先"));
                return false;
            }

            //--- 地図SDの空き容量チェック ---
            DwnldSize sdSize = Dgv_DwnldLst_GetSdSaveSizeAndUpdateCheck();

            DiskSpaceInfo diskInfo2 = NmuiCtlAcesr.CurrentSd.MapSDFreeSpaceCheck();
            if (!diskInfo2.Enough)
            {
                string msg2 = Resources.MSGW408;
                msg2 += string.Format(Resources.MSGW_DISK,
                        diskInfo2.DriveNo,
                        NmuiUtil.GetFormatSizeString(diskInfo2.FreeSpace),
                        NmuiUtil.GetFormatSizeString(diskInfo2.RequiredSpace));

                // As with the download space check, only OK aborts; any other answer continues.
                if (DialogResult.OK == NmuiUtil.Warning(this, msg2))
                {
                    return false;
                }
            }

            //--- 一時ファイル保存場所の空き容量チェック ---
            if (!SdSave_DownloadTempFreeSpaceCheck())
            {
                return false;
            }

            //--- ダウンロードと同時でない時は所要時間を確認 ---
            if (!Chk_Dwnld.Checked)
            {
                // In a combined run the minutes were already computed and confirmed in
                // DownloadItems, so the question is asked only for an SD-only run.
                _sdSaveMins = GetTotalSdSaveMinutes(sdSize);
                string message = string.Format(Resources.MSGQ403, _sdSaveMins);
                if (DialogResult.Cancel == NmuiUtil.Question(this, message))
                {
                    return false;
                }
            }

            //--- プログレスバーの表示 ---
            //--- ダウンロードも同時ではない時 ---
            if (!Chk_Dwnld.Checked)
            {
                // An SD-only run opens the progress panel with the download bar shown complete; in
                // a combined run the panel is already showing.
                ChangeProgressPanel(true);
            }
            Lbl_SdSaveCaption.Text = Resources.LBL406;
            ActivateSdSaveProgress();
            DeactivateDwnldProgress();
            Tim_SdSaveAnima.Start();

            _NotifyStartDwnldSdSave(this, EventArgs.Empty);

            // RunWorkerAsync is queued through NmuiIdleTaskManager, so the save starts after this
            // method has returned true.
            NmuiIdleTaskManager.Enqueue(Bgw_SaveSd.RunWorkerAsync);
            return true;
        }


        private void Bgw_SaveSd_DoWork(object sender, DoWorkEventArgs e)
        {
            
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.PROC, "[SDカード保存/カレントSD:{0}]", NmuiCtlAcesr.CurrentPid);

            // The worker and its event args are passed through so the save code can report
            // progress.
            NmuiCtlAcesr.CurrentSd.MapSDUpdate((BackgroundWorker)sender, e);
        }

        private void Bgw_SaveSd_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                Prg_SdSave.Value = e.ProgressPercentage;
                Lbl_SdSavePer.Text = e.ProgressPercentage.ToString() + "%";

                double savingMins = 0;
                if (e.ProgressPercentage < 100)
                {
                    // Remaining time is linear in the remaining percentage. Example: 10 estimated
                    // minutes at 25% gives 10×60/100×75 = 450 s, shown as 00:07:30; at 100% it
                    // shows zero.
                    savingMins = _sdSaveMins * 60d / 100d * (100 - e.ProgressPercentage);
                }

                TimeSpan minTime = new TimeSpan(0, 0, (int)savingMins);
                Lbl_SdSaveTime.Text = "残り時間　約 " + minTime.ToString();
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.PROC, "[SDカード保存：残り時間{0}]", minTime.ToString());

            }
            catch (Exception exc)
            {
                // Display errors are logged and swallowed so the save continues.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.PROC, "[例外]", exc);
            }
        }

        private void Bgw_SaveSd_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Tim_SdSaveAnima.Stop();
            // The download stopwatch is stopped here too, since a combined run ends in this
            // handler.
            _stopWatch.Stop();

            //--- 異常 ---
            if (e.Error != null)
            {
                // Like the download handler, NMException is matched by type name; IsMaxSaveSDError
                // on the current SD chooses the error dialog over the generic warning.
                if (e.Error.GetType().Name == (new NMException()).GetType().Name)
                {
                    NMException nm = (NMException)e.Error;
                    if (nm.ErrKind == NMException.ERRKIND.SETTING)
                    {
                        NmuiUtil.Warning(this, string.Format(Resources.MSGW901, NmuiUtil.GetLblSettingFolder(nm.ErrInfo)));
                    
                    }else if (NmuiCtlAcesr.CurrentSd.IsMaxSaveSDError())
                    {
                        //--- SDカード地図に収まらない ---
                        NmuiUtil.Error(this, string.Format(Resources.MSGW905, nm._errCode));
                    }else
                    {
                        NmuiUtil.Warning(this, string.Format(Resources.MSGW407, nm._errCode));
                    }

                    ChangeDwnldLstPanel();
                    _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
                    return;
                }
                else
                {
                    _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(false));
                    // Other exceptions report failure and are rethrown from the completion
                    // handler.
                    throw (e.Error);
                }
            }

            Lbl_SdSaveCaption.Text = Resources.LBL407;
            Prg_SdSave.Value = 100;
            Lbl_SdSavePer.Text = "100%";
            Lbl_SdSaveTime.Text = "残り時間　約 " + new TimeSpan();
            DeactivateSdSaveProgress();

            //--- プログラムの更新があれば、再起動メッセージを表示 ---
            string msg;
            // The message depends on whether any ticked row includes a program part.
            if (Dgv_DwnldLst_IsCheckedItemProg())
            {
                msg = Resources.MSGI400;
            }
            else
            {
                msg = Resources.MSGI404;
            }

            // Only OK returns to the list and reports success; any other answer leaves the
            // progress panel showing.
            if (DialogResult.OK == NmuiUtil.Information(this, msg))
            {
                ChangeDwnldLstPanel();
                _NotifyCompleteDwnldSdSave(this, new CompleteEventArgs(true));
            }
        }
        #endregion

        #region パネル制御
        /// <summary>
        /// This Show hides Control.Show rather than overriding it, so it runs only when called
        /// through an UpdateFrmSvrCtrl reference. It starts a rebuilding list fetch and shows the
        /// list panel at once while the fetch is still queued.
        /// </summary>
        public void Show()
        {
            base.Show();

            if (NmuiCtlAcesr.RegDevStartDateOK)
            {
                // true marks an SD change, so the grid is rebuilt even if the server list is not
                // received.
                DownloadLst(true);
            }
            else
            {
                ClearDwnldLst();
            }

            Pnl_DwnldLst.Show();
            Pnl_Progress.Hide();
        }

        /// <summary>
        /// Shows the control again without fetching, refreshing the existing rows in place.
        /// </summary>
        public void Reshow()
        {
            base.Show();
            ChangeDwnldLstPanel();
        }

        /// <summary>
        /// Refreshes rows in place, keeping the user's ticks, then recomputes both mode checkboxes
        /// before swapping panels.
        /// </summary>
        private void ChangeDwnldLstPanel()
        {
            LoadDwnldLst(false);
            ShowStartBtnItems();
            Pnl_DwnldLst.Show();
            Pnl_Progress.Hide();
        }

        /// <summary>
        /// dwnldComplete=true shows the download bar full, as used by an SD-only run.
        /// </summary>
        private void ChangeProgressPanel(bool dwnldComplete)
        {
            InitPrgControl(dwnldComplete);
            Pnl_Progress.Show();
            Pnl_DwnldLst.Hide();
        }

        /// <summary>
        /// Unticking both boxes fires their CheckedChanged handlers, which set the start button to
        /// its disabled LIM image.
        /// </summary>
        private void HideStartBtnItems()
        {
            Chk_Dwnld.Checked = false;
            Chk_Dwnld.Enabled = false;
            Chk_SdSave.Checked = false;
            Chk_SdSave.Enabled = false;
        }

        /// <summary>
        /// Download is ticked while any visible item is not downloaded, SD save while any visible
        /// item is not saved. Example: everything downloaded but nothing saved gives download off
        /// and SD save on. The reservation button appears only when some row shows the reserved
        /// icon and reservations are not handled outside.
        /// </summary>
        private void ShowStartBtnItems()
        {
            Chk_Dwnld.Enabled = true;
            if (Dgv_DwnldLst_IsAllDwnldCompleted())
            {
                Chk_Dwnld.Checked = false;
            }
            else
            {
                Chk_Dwnld.Checked = true;
            }

            Chk_SdSave.Enabled = true;
            if (Dgv_DwnldLst_IsAllSdSaveCompleted())
            {
                Chk_SdSave.Checked = false;
            }
            else
            {
                Chk_SdSave.Checked = true;
            }

            if (Dgv_DwnldLst_ExistsRsvIconItem() && ! NmuiCtlAcesr.CurrentSd.DownLoadMngInstance.OutsideReserved)
            {
                Btn_ChangeRsv.Show();
            }
            else
            {
                Btn_ChangeRsv.Hide();
            }
        }

        #endregion
        #region チェックボックスの制御
        private void Chk_Dwnld_CheckedChanged(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.PROC, "[操作チェックボックス変化/DL:{0}]", Chk_Dwnld.Checked.ToString());

            // Only the explanation image beside the box changes; the start button is then
            // re-evaluated.
            if (Chk_Dwnld.Checked)
            {
                Pct_ChkDwnld.Image = _bmpChkboxExplaneLst["enable_dwnld"];
            }
            else
            {
                Pct_ChkDwnld.Image = _bmpChkboxExplaneLst["disable_dwnld"];
            }

            Pct_StartBtn_Update();
        }

        private void Chk_SdSave_CheckedChanged(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.PROC, "[操作チェックボックス変化/SD保存:{0}]", Chk_SdSave.Checked.ToString());

            if (Chk_SdSave.Checked)
            {
                Pct_ChkSdSave.Image = _bmpChkboxExplaneLst["enable_sdsave"];
            }
            else
            {
                Pct_ChkSdSave.Image = _bmpChkboxExplaneLst["disable_sdsave"];
            }

            Pct_StartBtn_Update();
        }

        /// <summary>
        /// With neither mode ticked, or with download off while some ticked row is not yet
        /// downloaded, the button shows LIM and is disabled. Example: download off and one ticked
        /// row still pending gives LIM; ticking download again enables NOR.
        /// </summary>
        private void Pct_StartBtn_Update()
        {
            //--- 制約条件 ---
            if (!Chk_Dwnld.Checked && !Chk_SdSave.Checked)
            {
                Pct_StartBtn.Image = _bmpBtnStartLst["LIM"];
                Pct_StartBtn.Enabled = false;
            }
            //--- SD保存の場合、ダウンロードされている事が条件 ---
            else if (!Chk_Dwnld.Checked && !Dgv_DwnldLst_IsAllDwnldWithCheckCompleted())
            {
                Pct_StartBtn.Image = _bmpBtnStartLst["LIM"];
                Pct_StartBtn.Enabled = false;
            }
            else
            {
                Pct_StartBtn.Image = _bmpBtnStartLst["NOR"];
                Pct_StartBtn.Enabled = true;
            }
        }

        private void Pct_StartBtn_MouseDown(object sender, MouseEventArgs e)
        {
            // Hover and press images replace whatever image was set before, including LIM.
            Pct_StartBtn.Image = _bmpBtnStartLst["PUS"];
        }

        private void Pct_StartBtn_MouseEnter(object sender, EventArgs e)
        {
            Pct_StartBtn.Image = _bmpBtnStartLst["FCS"];
        }

        private void Pct_StartBtn_MouseLeave(object sender, EventArgs e)
        {
            Pct_StartBtn.Image = _bmpBtnStartLst["NOR"];
        }



        private void Pct_ChkDwnld_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[操作チェックボックス画像クリック/DL]");

            // Clicking the picture toggles the real checkbox only while it is enabled, so its
            // CheckedChanged handler updates both images.
            if (Chk_Dwnld.Enabled)
            {
                if (Chk_Dwnld.Checked)
                {
                    Chk_Dwnld.Checked = false;
                }
                else
                {
                    Chk_Dwnld.Checked = true;
                }
            }
        }

        private void Pct_ChkSdSave_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[操作チェックボックス画像クリック/SD保存]");

            if (Chk_SdSave.Enabled)
            {
                if (Chk_SdSave.Checked)
                {
                    Chk_SdSave.Checked = false;
                }
                else
                {
                    Chk_SdSave.Checked = true;
                }
            }
        }

        /// <summary>
        /// Gathers one line per temporary drive without enough space and shows them in one warning;
        /// only OK refuses, any other answer lets the save continue.
        /// </summary>
        private bool SdSave_DownloadTempFreeSpaceCheck()
        {
            List<DiskSpaceInfo> diskInfoList = NmuiCtlAcesr.CurrentSd.DownloadTempFreeSpaceCheck();
            string msg = string.Empty;

            foreach (var diskInfo in diskInfoList)
            {
                if (!diskInfo.Enough)
                {
                    msg += string.Format(Resources.MSGW_DISK, diskInfo.DriveNo, NmuiUtil.GetFormatSizeString(diskInfo.FreeSpace),
                        NmuiUtil.GetFormatSizeString(diskInfo.RequiredSpace));
                }
            }

            if (msg != string.Empty)
            {
                if (DialogResult.OK == NmuiUtil.Warning(this, Resources.MSGW405 + msg))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        #region ダウンロードキャンセル
        /// <summary>
        /// ダウンロードキャンセル
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.EVENT, "[画面:サーバからアップデート][ボタン押下:{0}]", ((Button)sender).Text);

            // The dialog is kept in a field so Bgw_Dwnld_RunWorkerCompleted can dispose it if it
            // is still held when the worker ends.
            _frmDwnldCancel = new DwnldCancelForm();
            if (_frmDwnldCancel.ShowDialog(this) == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;

                Btn_Cancel.Hide();
                Lbl_DwnldCaption.Text = Resources.LBL405;
                // Only a cancellation request is sent; the return to the list happens in the
                // worker's cancelled completion branch.
                Bgw_Dwnld.CancelAsync();
            }
            _frmDwnldCancel.Dispose();
        }
        #endregion
        #region アニメーションの制御
        /// <summary>
        /// 処理中アニメーション描画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pct_DwnldAnima_Paint(object sender, PaintEventArgs e)
        {
            // Draws the frame chosen by the timer; index 0 is drawn whenever the download section
            // is idle.
            if (_bmpAnimaLst.Count > 0)
            {
                e.Graphics.DrawImage(_bmpAnimaLst[_iDwnldAnimaIndex], 0, 0);
            }
        }

        /// <summary>
        /// SD保存処理中アニメーション描画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pct_SdSaveAnima_Paint(object sender, PaintEventArgs e)
        {
            if (_bmpAnimaLst.Count > 0)
            {
                e.Graphics.DrawImage(_bmpAnimaLst[_iSdSaveAnimaIndex], 0, 0);
            }
        }

        /// <summary>
        /// ダウンロードアニメーション
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tim_DwnldAnima_Tick(object sender, EventArgs e)
        {
            // Frame 0 is skipped while running, so the idle image appears only after
            // DeactivateDwnldProgress resets the index.
            _iDwnldAnimaIndex += 1;

            // アニメーションの最大数に達した場合は、1(index0は停止時に表示する画像)を表示する
            if (_iDwnldAnimaIndex >= _bmpAnimaLst.Count)
            {
                _iDwnldAnimaIndex = 1;
            }

            // Invalidate triggers Pct_DwnldAnima_Paint, which draws the new frame.
            Pct_DwnldAnima.Invalidate();
        }

        /// <summary>
        /// SD保存アニメーション
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tim_SdSaveAnima_Tick(object sender, EventArgs e)
        {
            // Same cycle as the download timer, using its own index over the same frames.
            _iSdSaveAnimaIndex += 1;

            // アニメーションの最大数に達した場合は、1(index0は停止時に表示する画像)を表示する
            if (_iSdSaveAnimaIndex >= _bmpAnimaLst.Count)
            {
                _iSdSaveAnimaIndex = 1;
            }

            Pct_SdSaveAnima.Invalidate();
        }
        #endregion
        #region プログレスバー制御
        /// <summary>
        /// プログレスバー初期化
        /// </summary>
        /// <param name="dwnldComplete">true、DL分完了後にSD保存済</param>
        private void InitPrgControl(bool dwnldComplete)
        {
            // Resets both sections to a cleared, inactive look; a download bar at 100 later makes
            // Pnl_Progress_Paint choose the full-bar image.
            Prg_Dwnld.Minimum = 0;
            Prg_Dwnld.Maximum = 100;
            if (!dwnldComplete)
            {
                Prg_Dwnld.Value = 0;
            }
            else
            {
                Prg_Dwnld.Value = 100;
            }
            Lbl_DwnldCaption.Text = "";
            Lbl_DwnldPer.Text = Prg_Dwnld.Value.ToString() + "%";
            Lbl_DwnldSize.Text = "";
            Lbl_DwnldTime.Text = "";

            // プログレスバーの背景
            Pct_DwnldFrame.Image = _bmpPrgFrameLst["disable_dwnld"];

            Prg_SdSave.Minimum = 0;
            Prg_SdSave.Maximum = 100;
            Prg_SdSave.Value = 0;
            Lbl_SdSaveCaption.Text = "";
            Lbl_SdSavePer.Text = Prg_SdSave.Value.ToString() + "%";
            Lbl_SdSaveTime.Text = "";

            // プログレスバーの背景
            Pct_SdSaveFrame.Image = _bmpPrgFrameLst["disable_sdsave"];
        }

        /// <summary>
        /// プログレスバー、アニメーションのアクティベイト処理
        /// </summary>
        private void ActivateDwnldProgress()
        {
            // プログレスバーの背景
            Pct_DwnldFrame.Image = _bmpPrgFrameLst["enable_dwnld"];

            Lbl_DwnldCaption.Enabled = true;
            Lbl_DwnldPer.Enabled = true;
            Lbl_DwnldSize.Enabled = true;
            Lbl_DwnldTime.Enabled = true;
            Btn_Cancel.Show();
            // Clearing this flag is what makes Pnl_Progress_Paint draw a faded copy in place of
            // the live bar.
            _bDwnldPrgActivated = true;
            Prg_Dwnld.Show();
            Prg_Dwnld_100.Hide();
        }

        /// <summary>
        /// プログレスバー、アニメーションの非アクティベイト処理
        /// </summary>
        private void DeactivateDwnldProgress()
        {
            // プログレスバーの背景
            Pct_DwnldFrame.Image = _bmpPrgFrameLst["disable_dwnld"];

            // プログレスバー
            Lbl_DwnldCaption.Enabled = false;
            Lbl_DwnldPer.Enabled = false;
            Lbl_DwnldSize.Enabled = false;
            Lbl_DwnldTime.Enabled = false;
            Btn_Cancel.Hide();
            _bDwnldPrgActivated = false;
            Prg_Dwnld.Hide();
            // Both real bars are hidden; the panel's paint handler draws their faded image
            // instead.
            Prg_Dwnld_100.Hide();

            // アニメーション
            _iDwnldAnimaIndex = 0;
            // Resetting to frame 0 and invalidating shows the idle image immediately.
            Pct_DwnldAnima.Invalidate();

            // パネルを直ちに再描画する
            Pnl_Progress.Update();
        }

        /// <summary>
        /// プログレスバー、アニメーションのアクティベイト処理(SD保存)
        /// </summary>
        private void ActivateSdSaveProgress()
        {
            // プログレスバーの背景
            Pct_SdSaveFrame.Image = _bmpPrgFrameLst["enable_sdsave"];

            Lbl_SdSaveCaption.Enabled = true;
            Lbl_SdSavePer.Enabled = true;
            Lbl_SdSaveTime.Enabled = true;
            _bSdSavePrgActivated = true;
            Prg_SdSave.Show();
            Prg_SdSave_100.Hide();
        }

        /// <summary>
        /// プログレスバー、アニメーションの非アクティベイト処理(SD保存)
        /// </summary>
        private void DeactivateSdSaveProgress()
        {
            // プログレスバーの背景
            Pct_SdSaveFrame.Image = _bmpPrgFrameLst["disable_sdsave"];

            Lbl_SdSaveCaption.Enabled = false;
            Lbl_SdSavePer.Enabled = false;
            Lbl_SdSaveTime.Enabled = false;
            _bSdSavePrgActivated = false;
            Prg_SdSave.Hide();
            Prg_SdSave_100.Hide();

            // アニメーション
            _iSdSaveAnimaIndex = 0;
            // Same reset as the download section, using the SD animation index.
            Pct_SdSaveAnima.Invalidate();

            // パネルを直ちに再描画する
            Pnl_Progress.Update();
        }

        /// <summary>
        /// ダウンロードにより、Progerss100%になった時のために、
        /// Progress100%のBarを描画する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Pnl_Progress_Paint(object sender, PaintEventArgs e)
        {
            // Each inactive section gets a faded snapshot: the fixed 100 bar when its live bar
            // reached 100, otherwise the live bar at its current value.
            if (!_bDwnldPrgActivated)
            {
                if (Prg_Dwnld.Value == 100)
                {
                    DeactivateProgressBar(Prg_Dwnld_100, e);
                }
                else
                {
                    DeactivateProgressBar(Prg_Dwnld, e);
                }
            }
            if (!_bSdSavePrgActivated)
            {
                if (Prg_SdSave.Value == 100)
                {
                    DeactivateProgressBar(Prg_SdSave_100, e);
                }
                else
                {
                    DeactivateProgressBar(Prg_SdSave, e);
                }
            }
        }
        #endregion

        /// <summary>
        /// Renders the bar into a 32-bit ARGB bitmap, covers it with a colour of alpha 203 out of
        /// 255, and draws the result at the bar's location on the panel being painted.
        /// </summary>
        private void DeactivateProgressBar(ProgressBar prg, PaintEventArgs e)
        {
            //  プログレスバーの画像を取得

            int width = prg.Width;
            int height = prg.Height;

            using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                Rectangle rect = new Rectangle(0, 0, width, height);
                prg.DrawToBitmap(bmp, rect);

                //  プログレスバーの画像を半透明にして描画
                using (Graphics g = Graphics.FromImage(bmp))
                using (SolidBrush brh = new SolidBrush(Color.FromArgb(203, 221, 225, 233)))
                {
                    // The overlay is painted onto the snapshot, not the panel, so only the bar's
                    // rectangle looks faded.
                    g.FillRectangle(brh, rect);
                    e.Graphics.DrawImage(bmp, prg.Left, prg.Top);
                }
            }
        }	
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container, which holds both animation timers.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Pnl_DwnldLst = new System.Windows.Forms.Panel();
            this.Btn_ChangeRsv = new System.Windows.Forms.Button();
            this.Dgv_DwnldLst = new System.Windows.Forms.DataGridView();
            this.Pct_ChkSdSave = new System.Windows.Forms.PictureBox();
            this.Pct_ChkDwnld = new System.Windows.Forms.PictureBox();
            this.Lbl_LstCaption = new System.Windows.Forms.Label();
            this.Pct_StartBtn = new System.Windows.Forms.PictureBox();
            this.Chk_SdSave = new System.Windows.Forms.CheckBox();
            this.Chk_Dwnld = new System.Windows.Forms.CheckBox();
            this.Lbl_StartCaption = new System.Windows.Forms.Label();
            this.Btn_UpDwnldLst = new System.Windows.Forms.Button();
            this.Pnl_Progress = new System.Windows.Forms.Panel();
            this.Prg_SdSave_100 = new System.Windows.Forms.ProgressBar();
            this.Prg_Dwnld_100 = new System.Windows.Forms.ProgressBar();
            this.Lbl_SdSaveCaption = new System.Windows.Forms.Label();
            this.Lbl_DwnldCaption = new System.Windows.Forms.Label();
            this.Pct_SdSaveAnima = new System.Windows.Forms.PictureBox();
            this.Lbl_SdSaveTime = new System.Windows.Forms.Label();
            this.Pct_DwnldAnima = new System.Windows.Forms.PictureBox();
            this.Lbl_SdSavePer = new System.Windows.Forms.Label();
            this.Lbl_DwnldTime = new System.Windows.Forms.Label();
            this.Prg_Dwnld = new System.Windows.Forms.ProgressBar();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.Prg_SdSave = new System.Windows.Forms.ProgressBar();
            this.Lbl_DwnldSize = new System.Windows.Forms.Label();
            this.Lbl_DwnldPer = new System.Windows.Forms.Label();
            this.Pct_SdSaveFrame = new System.Windows.Forms.PictureBox();
            this.Pct_DwnldFrame = new System.Windows.Forms.PictureBox();
            this.Bgw_SaveSd = new System.ComponentModel.BackgroundWorker();
            this.Bgw_Dwnld = new System.ComponentModel.BackgroundWorker();
            this.Tim_DwnldAnima = new System.Windows.Forms.Timer(this.components);
            this.Tim_SdSaveAnima = new System.Windows.Forms.Timer(this.components);
            this.Pnl_DwnldLst.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Dgv_DwnldLst)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_ChkSdSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_ChkDwnld)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_StartBtn)).BeginInit();
            this.Pnl_Progress.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_SdSaveAnima)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DwnldAnima)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_SdSaveFrame)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DwnldFrame)).BeginInit();
            this.SuspendLayout();
            // 
            // Pnl_DwnldLst
            // 
            this.Pnl_DwnldLst.BackgroundImage = Resources.B010a;
            this.Pnl_DwnldLst.Controls.Add(this.Btn_ChangeRsv);
            this.Pnl_DwnldLst.Controls.Add(this.Dgv_DwnldLst);
            this.Pnl_DwnldLst.Controls.Add(this.Pct_ChkSdSave);
            this.Pnl_DwnldLst.Controls.Add(this.Pct_ChkDwnld);
            this.Pnl_DwnldLst.Controls.Add(this.Lbl_LstCaption);
            this.Pnl_DwnldLst.Controls.Add(this.Pct_StartBtn);
            this.Pnl_DwnldLst.Controls.Add(this.Chk_SdSave);
            this.Pnl_DwnldLst.Controls.Add(this.Chk_Dwnld);
            this.Pnl_DwnldLst.Controls.Add(this.Lbl_StartCaption);
            this.Pnl_DwnldLst.Controls.Add(this.Btn_UpDwnldLst);
            this.Pnl_DwnldLst.Location = new System.Drawing.Point(0, 0);
            this.Pnl_DwnldLst.Name = "Pnl_DwnldLst";
            this.Pnl_DwnldLst.Size = new System.Drawing.Size(615, 418);
            this.Pnl_DwnldLst.TabIndex = 0;
            // 
            // Btn_ChangeRsv
            // 
            this.Btn_ChangeRsv.AutoEllipsis = true;
            this.Btn_ChangeRsv.ForeColor = System.Drawing.Color.Black;
            this.Btn_ChangeRsv.Location = new System.Drawing.Point(514, 363);
            this.Btn_ChangeRsv.Name = "Btn_ChangeRsv";
            this.Btn_ChangeRsv.Size = new System.Drawing.Size(84, 21);
            this.Btn_ChangeRsv.TabIndex = 40;
            this.Btn_ChangeRsv.Text = "予約変更";
            this.Btn_ChangeRsv.UseVisualStyleBackColor = true;
            this.Btn_ChangeRsv.Click += new System.EventHandler(this.Btn_ChangeRsv_Click);
            // 
            // Dgv_DwnldLst
            // 
            this.Dgv_DwnldLst.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Dgv_DwnldLst.Location = new System.Drawing.Point(15, 64);
            this.Dgv_DwnldLst.Name = "Dgv_DwnldLst";
            this.Dgv_DwnldLst.RowTemplate.Height = 21;
            this.Dgv_DwnldLst.Size = new System.Drawing.Size(583, 183);
            this.Dgv_DwnldLst.TabIndex = 0;
            this.Dgv_DwnldLst.TabStop = false;
            this.Dgv_DwnldLst.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.Dgv_DwnldLst_CellMouseUp);
            this.Dgv_DwnldLst.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.Dgv_DwnldLst_CellMouseLeave);
            this.Dgv_DwnldLst.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.Dgv_DwnldLst_CellMouseDown);
            this.Dgv_DwnldLst.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Dgv_DwnldLst_MouseUp);
            this.Dgv_DwnldLst.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.Dgv_DwnldLst_CellMouseEnter);
            this.Dgv_DwnldLst.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.Dgv_DwnldLst_CellPainting);
            this.Dgv_DwnldLst.CurrentCellDirtyStateChanged += new System.EventHandler(this.Dgv_DwnldLst_CurrentCellDirtyStateChanged);
            this.Dgv_DwnldLst.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Dgv_DwnldLst_CellContentClick);
            // 
            // Pct_ChkSdSave
            // 
            this.Pct_ChkSdSave.BackColor = System.Drawing.Color.Transparent;
            this.Pct_ChkSdSave.Image = Resources.B007a;
            this.Pct_ChkSdSave.Location = new System.Drawing.Point(68, 362);
            this.Pct_ChkSdSave.Name = "Pct_ChkSdSave";
            this.Pct_ChkSdSave.Size = new System.Drawing.Size(222, 22);
            this.Pct_ChkSdSave.TabIndex = 39;
            this.Pct_ChkSdSave.TabStop = false;
            this.Pct_ChkSdSave.Click += new System.EventHandler(this.Pct_ChkSdSave_Click);
            // 
            // Pct_ChkDwnld
            // 
            this.Pct_ChkDwnld.BackColor = System.Drawing.Color.Transparent;
            this.Pct_ChkDwnld.Image = Resources.B005a;
            this.Pct_ChkDwnld.Location = new System.Drawing.Point(68, 330);
            this.Pct_ChkDwnld.Name = "Pct_ChkDwnld";
            this.Pct_ChkDwnld.Size = new System.Drawing.Size(222, 22);
            this.Pct_ChkDwnld.TabIndex = 38;
            this.Pct_ChkDwnld.TabStop = false;
            this.Pct_ChkDwnld.Click += new System.EventHandler(this.Pct_ChkDwnld_Click);
            // 
            // Lbl_LstCaption
            // 
            this.Lbl_LstCaption.AutoEllipsis = true;
            this.Lbl_LstCaption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_LstCaption.ForeColor = System.Drawing.Color.Black;
            this.Lbl_LstCaption.Location = new System.Drawing.Point(15, 256);
            this.Lbl_LstCaption.Name = "Lbl_LstCaption";
            this.Lbl_LstCaption.Size = new System.Drawing.Size(480, 13);
            this.Lbl_LstCaption.TabIndex = 0;
            this.Lbl_LstCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Pct_StartBtn
            // 
            this.Pct_StartBtn.BackColor = System.Drawing.Color.Transparent;
            this.Pct_StartBtn.Location = new System.Drawing.Point(375, 316);
            this.Pct_StartBtn.Name = "Pct_StartBtn";
            this.Pct_StartBtn.Size = new System.Drawing.Size(120, 80);
            this.Pct_StartBtn.TabIndex = 35;
            this.Pct_StartBtn.TabStop = false;
            this.Pct_StartBtn.Visible = false;
            this.Pct_StartBtn.MouseLeave += new System.EventHandler(this.Pct_StartBtn_MouseLeave);
            this.Pct_StartBtn.Click += new System.EventHandler(this.Pct_StartBtn_Click);
            this.Pct_StartBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_StartBtn_MouseDown);
            this.Pct_StartBtn.MouseEnter += new System.EventHandler(this.Pct_StartBtn_MouseEnter);
            // 
            // Chk_SdSave
            // 
            this.Chk_SdSave.BackColor = System.Drawing.Color.Transparent;
            this.Chk_SdSave.Checked = true;
            this.Chk_SdSave.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Chk_SdSave.Location = new System.Drawing.Point(42, 365);
            this.Chk_SdSave.Name = "Chk_SdSave";
            this.Chk_SdSave.Size = new System.Drawing.Size(13, 13);
            this.Chk_SdSave.TabIndex = 0;
            this.Chk_SdSave.TabStop = false;
            this.Chk_SdSave.UseVisualStyleBackColor = false;
            this.Chk_SdSave.CheckedChanged += new System.EventHandler(this.Chk_SdSave_CheckedChanged);
            // 
            // Chk_Dwnld
            // 
            this.Chk_Dwnld.BackColor = System.Drawing.Color.Transparent;
            this.Chk_Dwnld.Checked = true;
            this.Chk_Dwnld.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Chk_Dwnld.Location = new System.Drawing.Point(42, 333);
            this.Chk_Dwnld.Name = "Chk_Dwnld";
            this.Chk_Dwnld.Size = new System.Drawing.Size(13, 13);
            this.Chk_Dwnld.TabIndex = 0;
            this.Chk_Dwnld.TabStop = false;
            this.Chk_Dwnld.UseVisualStyleBackColor = false;
            this.Chk_Dwnld.CheckedChanged += new System.EventHandler(this.Chk_Dwnld_CheckedChanged);
            // 
            // Lbl_StartCaption
            // 
            this.Lbl_StartCaption.AutoEllipsis = true;
            this.Lbl_StartCaption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_StartCaption.ForeColor = System.Drawing.Color.Black;
            this.Lbl_StartCaption.Location = new System.Drawing.Point(25, 304);
            this.Lbl_StartCaption.Name = "Lbl_StartCaption";
            this.Lbl_StartCaption.Size = new System.Drawing.Size(573, 13);
            this.Lbl_StartCaption.TabIndex = 0;
            this.Lbl_StartCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Btn_UpDwnldLst
            // 
            this.Btn_UpDwnldLst.AutoEllipsis = true;
            this.Btn_UpDwnldLst.ForeColor = System.Drawing.Color.Black;
            this.Btn_UpDwnldLst.Location = new System.Drawing.Point(514, 252);
            this.Btn_UpDwnldLst.Name = "Btn_UpDwnldLst";
            this.Btn_UpDwnldLst.Size = new System.Drawing.Size(84, 21);
            this.Btn_UpDwnldLst.TabIndex = 1;
            this.Btn_UpDwnldLst.Text = "リスト更新";
            this.Btn_UpDwnldLst.UseVisualStyleBackColor = true;
            this.Btn_UpDwnldLst.Visible = false;
            this.Btn_UpDwnldLst.Click += new System.EventHandler(this.Btn_UpDwnldLst_Click);
            // 
            // Pnl_Progress
            // 
            this.Pnl_Progress.BackgroundImage = Resources.B019a;
            this.Pnl_Progress.Controls.Add(this.Prg_SdSave_100);
            this.Pnl_Progress.Controls.Add(this.Prg_Dwnld_100);
            this.Pnl_Progress.Controls.Add(this.Lbl_SdSaveCaption);
            this.Pnl_Progress.Controls.Add(this.Lbl_DwnldCaption);
            this.Pnl_Progress.Controls.Add(this.Pct_SdSaveAnima);
            this.Pnl_Progress.Controls.Add(this.Lbl_SdSaveTime);
            this.Pnl_Progress.Controls.Add(this.Pct_DwnldAnima);
            this.Pnl_Progress.Controls.Add(this.Lbl_SdSavePer);
            this.Pnl_Progress.Controls.Add(this.Lbl_DwnldTime);
            this.Pnl_Progress.Controls.Add(this.Prg_Dwnld);
            this.Pnl_Progress.Controls.Add(this.Btn_Cancel);
            this.Pnl_Progress.Controls.Add(this.Prg_SdSave);
            this.Pnl_Progress.Controls.Add(this.Lbl_DwnldSize);
            this.Pnl_Progress.Controls.Add(this.Lbl_DwnldPer);
            this.Pnl_Progress.Controls.Add(this.Pct_SdSaveFrame);
            this.Pnl_Progress.Controls.Add(this.Pct_DwnldFrame);
            this.Pnl_Progress.Location = new System.Drawing.Point(0, 0);
            this.Pnl_Progress.Name = "Pnl_Progress";
            this.Pnl_Progress.Size = new System.Drawing.Size(615, 418);
            this.Pnl_Progress.TabIndex = 0;
            this.Pnl_Progress.Paint += new System.Windows.Forms.PaintEventHandler(this.Pnl_Progress_Paint);
            // 
            // Prg_SdSave_100
            // 
            this.Prg_SdSave_100.Location = new System.Drawing.Point(155, 316);
            this.Prg_SdSave_100.Name = "Prg_SdSave_100";
            this.Prg_SdSave_100.Size = new System.Drawing.Size(303, 16);
            this.Prg_SdSave_100.TabIndex = 0;
            this.Prg_SdSave_100.Value = 100;
            // 
            // Prg_Dwnld_100
            // 
            this.Prg_Dwnld_100.Location = new System.Drawing.Point(155, 140);
            this.Prg_Dwnld_100.Name = "Prg_Dwnld_100";
            this.Prg_Dwnld_100.Size = new System.Drawing.Size(303, 16);
            this.Prg_Dwnld_100.TabIndex = 0;
            this.Prg_Dwnld_100.Value = 100;
            // 
            // Lbl_SdSaveCaption
            // 
            this.Lbl_SdSaveCaption.AutoEllipsis = true;
            this.Lbl_SdSaveCaption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdSaveCaption.ForeColor = System.Drawing.Color.Black;
            this.Lbl_SdSaveCaption.Location = new System.Drawing.Point(155, 362);
            this.Lbl_SdSaveCaption.Name = "Lbl_SdSaveCaption";
            this.Lbl_SdSaveCaption.Size = new System.Drawing.Size(303, 13);
            this.Lbl_SdSaveCaption.TabIndex = 0;
            this.Lbl_SdSaveCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Lbl_DwnldCaption
            // 
            this.Lbl_DwnldCaption.AutoEllipsis = true;
            this.Lbl_DwnldCaption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_DwnldCaption.ForeColor = System.Drawing.Color.Black;
            this.Lbl_DwnldCaption.Location = new System.Drawing.Point(155, 186);
            this.Lbl_DwnldCaption.Name = "Lbl_DwnldCaption";
            this.Lbl_DwnldCaption.Size = new System.Drawing.Size(303, 13);
            this.Lbl_DwnldCaption.TabIndex = 0;
            this.Lbl_DwnldCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Pct_SdSaveAnima
            // 
            this.Pct_SdSaveAnima.BackColor = System.Drawing.Color.Transparent;
            this.Pct_SdSaveAnima.Location = new System.Drawing.Point(231, 245);
            this.Pct_SdSaveAnima.Name = "Pct_SdSaveAnima";
            this.Pct_SdSaveAnima.Size = new System.Drawing.Size(150, 61);
            this.Pct_SdSaveAnima.TabIndex = 32;
            this.Pct_SdSaveAnima.TabStop = false;
            this.Pct_SdSaveAnima.Paint += new System.Windows.Forms.PaintEventHandler(this.Pct_SdSaveAnima_Paint);
            // 
            // Lbl_SdSaveTime
            // 
            this.Lbl_SdSaveTime.AutoEllipsis = true;
            this.Lbl_SdSaveTime.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdSaveTime.ForeColor = System.Drawing.Color.Black;
            this.Lbl_SdSaveTime.Location = new System.Drawing.Point(341, 336);
            this.Lbl_SdSaveTime.Name = "Lbl_SdSaveTime";
            this.Lbl_SdSaveTime.Size = new System.Drawing.Size(117, 13);
            this.Lbl_SdSaveTime.TabIndex = 0;
            this.Lbl_SdSaveTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Pct_DwnldAnima
            // 
            this.Pct_DwnldAnima.BackColor = System.Drawing.Color.Transparent;
            this.Pct_DwnldAnima.Location = new System.Drawing.Point(231, 69);
            this.Pct_DwnldAnima.Name = "Pct_DwnldAnima";
            this.Pct_DwnldAnima.Size = new System.Drawing.Size(150, 61);
            this.Pct_DwnldAnima.TabIndex = 31;
            this.Pct_DwnldAnima.TabStop = false;
            this.Pct_DwnldAnima.Paint += new System.Windows.Forms.PaintEventHandler(this.Pct_DwnldAnima_Paint);
            // 
            // Lbl_SdSavePer
            // 
            this.Lbl_SdSavePer.AutoEllipsis = true;
            this.Lbl_SdSavePer.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdSavePer.ForeColor = System.Drawing.Color.Black;
            this.Lbl_SdSavePer.Location = new System.Drawing.Point(111, 319);
            this.Lbl_SdSavePer.Name = "Lbl_SdSavePer";
            this.Lbl_SdSavePer.Size = new System.Drawing.Size(40, 13);
            this.Lbl_SdSavePer.TabIndex = 0;
            this.Lbl_SdSavePer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Lbl_DwnldTime
            // 
            this.Lbl_DwnldTime.AutoEllipsis = true;
            this.Lbl_DwnldTime.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_DwnldTime.ForeColor = System.Drawing.Color.Black;
            this.Lbl_DwnldTime.Location = new System.Drawing.Point(341, 160);
            this.Lbl_DwnldTime.Name = "Lbl_DwnldTime";
            this.Lbl_DwnldTime.Size = new System.Drawing.Size(117, 13);
            this.Lbl_DwnldTime.TabIndex = 0;
            this.Lbl_DwnldTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Prg_Dwnld
            // 
            this.Prg_Dwnld.Location = new System.Drawing.Point(155, 140);
            this.Prg_Dwnld.Name = "Prg_Dwnld";
            this.Prg_Dwnld.Size = new System.Drawing.Size(303, 16);
            this.Prg_Dwnld.TabIndex = 0;
            // 
            // Btn_Cancel
            // 
            this.Btn_Cancel.ForeColor = System.Drawing.Color.Black;
            this.Btn_Cancel.Location = new System.Drawing.Point(494, 182);
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.Size = new System.Drawing.Size(73, 21);
            this.Btn_Cancel.TabIndex = 0;
            this.Btn_Cancel.TabStop = false;
            this.Btn_Cancel.Text = "一時停止";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            this.Btn_Cancel.Click += new System.EventHandler(this.Btn_Cancel_Click);
            // 
            // Prg_SdSave
            // 
            this.Prg_SdSave.Location = new System.Drawing.Point(155, 316);
            this.Prg_SdSave.Name = "Prg_SdSave";
            this.Prg_SdSave.Size = new System.Drawing.Size(303, 16);
            this.Prg_SdSave.TabIndex = 0;
            // 
            // Lbl_DwnldSize
            // 
            this.Lbl_DwnldSize.AutoEllipsis = true;
            this.Lbl_DwnldSize.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_DwnldSize.ForeColor = System.Drawing.Color.Black;
            this.Lbl_DwnldSize.Location = new System.Drawing.Point(154, 160);
            this.Lbl_DwnldSize.Name = "Lbl_DwnldSize";
            this.Lbl_DwnldSize.Size = new System.Drawing.Size(100, 13);
            this.Lbl_DwnldSize.TabIndex = 0;
            this.Lbl_DwnldSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Lbl_DwnldPer
            // 
            this.Lbl_DwnldPer.AutoEllipsis = true;
            this.Lbl_DwnldPer.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_DwnldPer.ForeColor = System.Drawing.Color.Black;
            this.Lbl_DwnldPer.Location = new System.Drawing.Point(111, 143);
            this.Lbl_DwnldPer.Name = "Lbl_DwnldPer";
            this.Lbl_DwnldPer.Size = new System.Drawing.Size(40, 13);
            this.Lbl_DwnldPer.TabIndex = 0;
            this.Lbl_DwnldPer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Pct_SdSaveFrame
            // 
            this.Pct_SdSaveFrame.BackColor = System.Drawing.Color.Transparent;
            this.Pct_SdSaveFrame.Location = new System.Drawing.Point(24, 227);
            this.Pct_SdSaveFrame.Name = "Pct_SdSaveFrame";
            this.Pct_SdSaveFrame.Size = new System.Drawing.Size(567, 166);
            this.Pct_SdSaveFrame.TabIndex = 42;
            this.Pct_SdSaveFrame.TabStop = false;
            // 
            // Pct_DwnldFrame
            // 
            this.Pct_DwnldFrame.BackColor = System.Drawing.Color.Transparent;
            this.Pct_DwnldFrame.Location = new System.Drawing.Point(24, 51);
            this.Pct_DwnldFrame.Name = "Pct_DwnldFrame";
            this.Pct_DwnldFrame.Size = new System.Drawing.Size(567, 166);
            this.Pct_DwnldFrame.TabIndex = 41;
            this.Pct_DwnldFrame.TabStop = false;
            // 
            // Bgw_SaveSd
            // 
            this.Bgw_SaveSd.WorkerReportsProgress = true;
            this.Bgw_SaveSd.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Bgw_SaveSd_DoWork);
            this.Bgw_SaveSd.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Bgw_SaveSd_RunWorkerCompleted);
            this.Bgw_SaveSd.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.Bgw_SaveSd_ProgressChanged);
            // 
            // Bgw_Dwnld
            // 
            this.Bgw_Dwnld.WorkerReportsProgress = true;
            this.Bgw_Dwnld.WorkerSupportsCancellation = true;
            this.Bgw_Dwnld.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Bgw_Dwnld_DoWork);
            this.Bgw_Dwnld.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Bgw_Dwnld_RunWorkerCompleted);
            this.Bgw_Dwnld.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.Bgw_Dwnld_ProgressChanged);
            // 
            // Tim_DwnldAnima
            // 
            this.Tim_DwnldAnima.Interval = 600;
            this.Tim_DwnldAnima.Tick += new System.EventHandler(this.Tim_DwnldAnima_Tick);
            // 
            // Tim_SdSaveAnima
            // 
            this.Tim_SdSaveAnima.Interval = 600;
            this.Tim_SdSaveAnima.Tick += new System.EventHandler(this.Tim_SdSaveAnima_Tick);
            // 
            // UpdateFrmSvrCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Pnl_DwnldLst);
            this.Controls.Add(this.Pnl_Progress);
            this.Name = "UpdateFrmSvrCtrl";
            this.Size = new System.Drawing.Size(615, 418);
            this.Pnl_DwnldLst.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Dgv_DwnldLst)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_ChkSdSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_ChkDwnld)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_StartBtn)).EndInit();
            this.Pnl_Progress.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_SdSaveAnima)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DwnldAnima)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_SdSaveFrame)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DwnldFrame)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
