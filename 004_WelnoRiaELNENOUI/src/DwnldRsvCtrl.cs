/*
 * Runs a download reservation calendar with two panels: a month grid of day cells and a day view
 * of morning and afternoon half-hour slots. Every fetch goes through GetMRsvInfo or GetDRsvInfo,
 * which reset the shared retry counter, query the download manager, copy the results into the
 * Cldr_CellInfo arrays via SetMCalenderInfo or SetDCalenderInfo, and reset the arrow buttons in a
 * finally block. Paint handlers only read those arrays, while click handlers hit-test the same
 * coordinates to switch panels or open the reservation dialog and report outcomes to the owner
 * through _DwnldRsvEvent. DateTime(0) in _Mcldr_datetime or _Dcldr_datetime means nothing is
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.UI.Properties;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    /// <summary>ダウンロード予約画面用カレンダ制御クラス</summary>
    public partial class DwnldRsvCtrl : UserControl
    {
        //[V1.4.2] 最大再試行回数追加
        private const int MAX_RETRYCNT = 3;

        // 再試行回数
        private int _retryCnt;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DwnldRsvCtrl()
        {
            // Loads the arrow images and precomputes the pixel position of every cell; these
            // coordinates never change afterwards, while dates and statuses are refilled on each
            // fetch.
            InitializeComponent();

            // Keys starting with P go on the previous-arrows and keys starting with N on the
            // next-arrows; the LIM entries also serve as the disabled flag, because the arrow
            // handlers compare the current Image by reference against these exact instances, so
            // they must be reused rather than recreated.
            _bmpBtnLst.Add("PNOR", new Bitmap(Properties.Resources.B041a));
            _bmpBtnLst.Add("PPUS", new Bitmap(Properties.Resources.B042a));
            _bmpBtnLst.Add("PLIM", new Bitmap(Properties.Resources.B043a));
            _bmpBtnLst.Add("NNOR", new Bitmap(Properties.Resources.B044a));
            _bmpBtnLst.Add("NPUS", new Bitmap(Properties.Resources.B045a));
            _bmpBtnLst.Add("NLIM", new Bitmap(Properties.Resources.B046a));

            // Both arrows start in their NOR image and respond to clicks until the first fetch's
            // finally block recomputes them.
            Pct_BtnPrvMth.Image = _bmpBtnLst["PNOR"];
            Pct_BtnNextMth.Image = _bmpBtnLst["NNOR"];

            Pct_BtnPrvDay.Image = _bmpBtnLst["PNOR"];
            Pct_BtnNextDay.Image = _bmpBtnLst["NNOR"];

            Lbl_DayCaption.Text = Resources.LBL700;

            // The month grid has 7 x 6 = 42 cells. The first 35 form five rows 51 px tall starting
            // 17 px down, and the seven sixth-row cells sit in the lower half of row five at y =
            // 17 + 4*51 + 25 = 246, so a month spilling into a sixth row splits its last row.
            // Example: i = 10 gives x = 1 + 3*83 = 250, y = 17 + 51 = 68; i = 36 gives x = 84, y =
            // 246.
            int cell_info_num = _Mcldr_X_CellInfoNum * _Mcldr_Y_CellInfoNum;
            _Mcldr_cells = new Cldr_CellInfo[cell_info_num];
            for (int i = 0; i < cell_info_num; i++)
            {
                if (i < _Mcldr_X_CellNum * _Mcldr_Y_CellNum)
                {
                    _Mcldr_cells[i].Coord = new Coord((1 + (i % _Mcldr_X_CellInfoNum) * _Mcldr_X_cellsize), (17 + (i / _Mcldr_X_CellInfoNum) * _Mcldr_Y_cellsize));
                }
                else
                {
                    _Mcldr_cells[i].Coord = new Coord((1 + (i % _Mcldr_X_CellInfoNum) * _Mcldr_X_cellsize), (17 + ((_Mcldr_Y_CellNum - 1) * _Mcldr_Y_cellsize) + _Mcldr_Y_cellsize_S));
                }
            }

            // Each day strip has 12 x 2 = 24 half-hour slots, 41 px wide and 51 px tall. The
            // morning and afternoon arrays get identical coordinates because each is drawn inside
            // its own PictureBox. Example: i = 13 is column 1, row 1, so x = 42, y = 52.
            cell_info_num = _Dcldr_X_CellInfoNum * _Dcldr_Y_CellInfoNum;
            _DAcldr_cells = new Cldr_CellInfo[cell_info_num];
            _DPcldr_cells = new Cldr_CellInfo[cell_info_num];
            _DcldrLbls = new Label[cell_info_num * 2];
            for (int i = 0; i < cell_info_num; i++)
            {
                _DAcldr_cells[i].Coord = new Coord((1 + (i % _Dcldr_X_CellInfoNum) * _Dcldr_X_cellsize), (1 + (i / _Dcldr_X_CellInfoNum) * _Dcldr_Y_cellsize));
                _DPcldr_cells[i].Coord = new Coord((1 + (i % _Dcldr_X_CellInfoNum) * _Dcldr_X_cellsize), (1 + (i / _Dcldr_X_CellInfoNum) * _Dcldr_Y_cellsize));
            }
        }

        /// <summary>月単位予約状況画面を表示します</summary>
        /// <returns>true:成功、false:失敗</returns>
        public bool ShowMonth()
        {
            // Loads the month containing the server's current time with retries enabled; the
            // control and month panel are shown only on SUCCESS, and any other result leaves
            // visibility unchanged and returns false.
            switch (GetMRsvInfo(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, true))
            {
                case RSV_STATUS.SUCCESS:
                    Show();
                    Pnl_Month.Show();
                    Pnl_Day.Hide();
                    return true;
            }
            return false;
        }

        /// <summary>月単位予約状況[キャンセル]ボタンイベントハンドラ メソッド</summary>
        private void Btn_RsvCancel_Click(object sender, EventArgs e)
        {
            // Logs the button text, then asks for confirmation showing the start time of the
            // current reservation; any answer other than OK leaves the reservation untouched.
            NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:月単位予約状況画面][ボタン押下:{0}]", ((Button)sender).Text);

            if (DialogResult.OK != NmuiUtil.Question(this, string.Format(Resources.MSGQ700, NmuiUtil.GetDateTimeString(NmuiCtlAcesr.GetStartDRsvDateTime()))))
            {
                return;
            }

            CancelRsv();
        }

        /// <summary> 予約取消し</summary>
        private void CancelRsv()
        {
            // The wait cursor is set before the server calls. Only NMException is caught here, so
            // any other exception leaves this method to the caller.
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Deletes this client's reservation on the server and confirms it to the user
                // before the month is refreshed.
                NmuiCtlAcesr.CurrentSd.DlMgrMngIns.DelMyReserved();

                NmuiUtil.Information(this, Resources.MSGI700);

                // Reloads the month on display, or the server month if none is loaded, so the grid
                // reflects the deletion before the owner is notified.
                UpdateMonth();

                // イベント通知
                _DwnldRsvEvent(this, new DwnldRsvEventArgs(DwnldRsvEventArgs.DWNLDRSV_STATUS.RSVDEL_SUCCESS));
            }
            catch (NMException nmexp)
            {
                // ダウンロード予約用エラーか？
                if (NmuiUtil.IsDwnldRsvErr(nmexp))
                {
                    // 指定日時で予約が存在しない9件以上の場合)
                    if (nmexp.ServerErrCode.CompareTo("02220001") == 0)
                    {
                        NmuiUtil.Warning(this, Resources.MSGW708);
                    }
                    // 処理中のファイルが存在する
                    else if (nmexp.ServerErrCode.CompareTo("02220002") == 0)
                    {
                        NmuiUtil.Warning(this, Resources.MSGW709);
                    }
                    // ダウンロード予約エラー
                    else
                    {
                        // Any other reservation error, and any NMException that is not a
                        // reservation error below, shows the generic failure message with the
                        // exception's ErrCode.
                        NmuiUtil.Warning(this, string.Format(Properties.Resources.MSGW701, nmexp.ErrCode));
                    }
                }
                else
                {
                    NmuiUtil.Warning(this, string.Format(Properties.Resources.MSGW701, nmexp.ErrCode));
                }
            }
        }

        /// <summary>月単位予約状況[更新]ボタンイベントハンドラ メソッド</summary>
        private void Btn_UpdateMonth_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:月単位予約状況画面][ボタン押下:{0}]", ((Button)sender).Text);

            // 月単位予約状況更新
            UpdateMonth();
        }

        /// <summary>月単位予約状況更新</summary>
        private void UpdateMonth()
        {
            // DateTime(0) marks an empty month view, as left by the reset path of
            // SetMCalenderInfo, so the server month is loaded in its place. Both calls retry, so a
            // stale-data error falls back to the server month.
            if (_Mcldr_datetime == new DateTime(0))
            {
                GetMRsvInfo(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, true);
            }
            else
            {
                GetMRsvInfo(_Mcldr_datetime, true);
            }
        }

        /// <summary>月単位予約状況[戻る]ボタンイベントハンドラ メソッド</summary>
        private void Btn_BackFrmMRsv_Click(object sender, EventArgs e)
        {
            // Leaving the month view is handed to the owner through RSV_BACK; this control changes
            // no panel itself.
            NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:月単位予約状況画面][ボタン押下:{0}]", ((Button)sender).Text);

            _DwnldRsvEvent(this, new DwnldRsvEventArgs(DwnldRsvEventArgs.DWNLDRSV_STATUS.RSV_BACK));
        }

        /// <summary>日単位予約状況[更新]ボタンイベントハンドラ メソッド</summary>
        private void Btn_UpdateDay_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:日単位予約状況画面][ボタン押下:{0}]", ((Button)sender).Text);

            // 日単位予約状況更新
            if (_Dcldr_datetime == new DateTime(0))
            {
                // Same rule as UpdateMonth: an empty day view loads the server's current day,
                // otherwise the displayed day is fetched again.
                GetDRsvInfo(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, true);
            }
            else
            {
                GetDRsvInfo(_Dcldr_datetime, true);
            }
        }

        /// <summary>日単位予約状況[戻る]ボタンイベントハンドラ メソッド</summary>
        private void Btn_BackFrmDRsv_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:日単位予約状況画面][ボタン押下:{0}]", ((Button)sender).Text);

            // Loads the month of the displayed day without retry. Only FAIL_OLD gets a second
            // attempt: the day view is reloaded for the server's current time, and the month panel
            // is shown only if that reload ends in FAIL_OTHER, so on success the user stays on the
            // refreshed day view. Any other month result, FAIL_OTHER included, switches to the
            // month panel.
            if (GetMRsvInfo(_Dcldr_datetime, false) == RSV_STATUS.FAIL_OLD)
            {
                if (GetDRsvInfo(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, true) == RSV_STATUS.FAIL_OTHER)
                {
                    Show();
                    Pnl_Month.Show();
                    Pnl_Day.Hide();
                }
            }
            else
            {
                Show();
                Pnl_Month.Show();
                Pnl_Day.Hide();
            }
        }

        #region [月単位予約状況画面]

        /// <summary>[前月]ボタン押下処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">マウス情報</param>
        private void Pct_BtnPrvMth_MouseDown(object sender, MouseEventArgs e)
        {
            // The PLIM image is the disabled state set by UpdateMBtns; the reference comparison
            // works because the same dictionary instances are assigned everywhere.
            if (Pct_BtnPrvMth.Image != _bmpBtnLst["PLIM"])
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:月単位予約状況画面][ボタン押下:月戻り]");
                // The pressed image is painted at once with Refresh because the fetch below runs
                // synchronously in this handler; the finally block of GetMRsvInfoSimple then
                // replaces it with PNOR or PLIM.
                Pct_BtnPrvMth.Image = _bmpBtnLst["PPUS"];
                Pct_BtnPrvMth.Refresh();
                // AddMonths clamps the day when the target month is shorter, e.g. the 31st becomes
                // the 30th; SetMCalenderInfo lays out the grid from year and month only, so the
                // day does not affect the result.
                GetMRsvInfo(_Mcldr_datetime.AddMonths(-1), true);
            }
        }

        /// <summary>[次月]ボタン押下処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">マウス情報</param>
        private void Pct_BtnNextMth_MouseDown(object sender, MouseEventArgs e)
        {
            // UpdateMBtns sets NNOR after every month fetch, so this check passes after any
            // completed fetch.
            if (Pct_BtnNextMth.Image != _bmpBtnLst["NLIM"])
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:月単位予約状況画面][ボタン押下:月送り]");
                Pct_BtnNextMth.Image = _bmpBtnLst["NPUS"];
                Pct_BtnNextMth.Refresh();
                GetMRsvInfo(_Mcldr_datetime.AddMonths(1), true);
            }
        }

        /// <summary>月単位カレンダー クリック処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">マウス情報</param>
        private void Pct_MCalender_Click(object sender, EventArgs e)
        {
            // A PictureBox clicked with the mouse raises Click with MouseEventArgs, which this
            // cast relies on to get the position in the PictureBox's own coordinates.
            var args = (MouseEventArgs)e;

            NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[月単位予約状況画面/セル:{0},{1}]", args.X.ToString(), args.Y.ToString());

            // Hit-tests every cell without stopping at the first match. Cells in either split
            // state use the 25 px half height, so in a split column the upper day covers y 221–245
            // and the sixth-row day covers 246–270 without overlapping.
            foreach (Cldr_CellInfo info in _Mcldr_cells)
            {
                int y_size = _Mcldr_Y_cellsize;
                if (info.Split_sts != 0)
                {
                    // 当月の分割月末
                    y_size = _Mcldr_Y_cellsize_S;
                }
                if ((info.Coord.X <= args.X) && (args.X < info.Coord.X + _Mcldr_X_cellsize) &&
                    (info.Coord.Y <= args.Y) && (args.Y < info.Coord.Y + y_size))
                {
                    // 過去日でなく予約取消し状態でないか
                    if (info.B_enable && (info.Drsv_sts != DayStatus.Status.ALL_RESERVED))
                    {
                        // Only enabled cells, which SetMCalenderInfo sets for non-past days found
                        // in the status list, and that are not fully reserved reach this call. The
                        // day is loaded without retry: FAIL_OLD means stale data, so the month is
                        // reloaded for the server time and the month panel stays up; any other
                        // result, FAIL_OTHER included, swaps to the day panel.
                        if (GetDRsvInfo(info.Date_time, false) == RSV_STATUS.FAIL_OLD)
                        {
                            GetMRsvInfo(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, true);
                        }
                        else
                        {
                            Pnl_Month.Hide();
                            Pnl_Day.Show();
                        }
                    }
                }
            }
        }

        /// <summary>月単位カレンダー 描画処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">描画情報</param>
        private void Pct_MCalender_Paint(object sender, PaintEventArgs e)
        {
            DrawMCalender(e);
        }

        /// <summary>月単位カレンダー描画</summary>
        /// <param name="e">描画情報</param>
        private void DrawMCalender(PaintEventArgs e)
        {
            Image img;

            // Draws each cell in layers: enabled cells get a background and a status icon, cells
            // with a date get their day-number image, and SPLIT_UNDER cells get a final overlay.
            // Each layer is drawn from a new Bitmap copy that is disposed right after drawing.
            foreach (Cldr_CellInfo info in _Mcldr_cells)
            {
                // セル情報
                if (info.B_enable)
                {
                    // The background depends on two things: reserved versus open, and full height
                    // versus the half-height image used for both split states.
                    if (info.B_rsvd)
                    {
                        // 予約日
                        if (info.Split_sts == SplitStatus.NORMAL)
                        {
                            // 当月末
                            img = new Bitmap(Resources.B083a);
                        }
                        else
                        {
                            // 当月の分割月末
                            img = new Bitmap(Resources.B095a);
                        }
                    }
                    else
                    {
                        if (info.Split_sts == SplitStatus.NORMAL)
                        {
                            // 当月末
                            img = new Bitmap(Resources.B082a);
                        }
                        else
                        {
                            // 当月の分割月末
                            img = new Bitmap(Resources.B094a);
                        }
                    }
                    e.Graphics.DrawImage(img, info.Coord.X, info.Coord.Y, img.Width, img.Height);
                    img.Dispose();

                    // _bmpStsLst indexes 0–2 serve full cells and 3–5 split cells, one per
                    // DayStatus, with unknown statuses falling to the fully reserved icon; split
                    // cells also move the icon from 24 to 43 px right. Example: a split cell with
                    // HALF_IS_RESERVED draws index 4 at x + 43.
                    int sts = 2;;
                    int xpos = 24;

                    if (info.Split_sts == SplitStatus.NORMAL)
                    {
                        // 当月末
                        switch (info.Drsv_sts)
                        {
                            case DayStatus.Status.HALF_CAN_RESERVED:
                                sts = 0;
                                break;
                            case DayStatus.Status.HALF_IS_RESERVED:
                                sts = 1;
                                break;
                            case DayStatus.Status.ALL_RESERVED:
                            default:
                                sts = 2;
                                break;
                        };
                    }
                    else
                    {
                        // 当月の分割月末
                        switch (info.Drsv_sts)
                        {
                            case DayStatus.Status.HALF_CAN_RESERVED:
                                sts = 3;
                                break;
                            case DayStatus.Status.HALF_IS_RESERVED:
                                sts = 4;
                                break;
                            case DayStatus.Status.ALL_RESERVED:
                            default:
                                sts = 5;
                                break;
                        }
                        xpos = 43;
                    }
                    img = new Bitmap(_bmpStsLst[sts]);
                    e.Graphics.DrawImage(img, info.Coord.X + xpos, info.Coord.Y, img.Width, img.Height);
                    img.Dispose();
                }
                // 日付
                if (info.Date_time != new DateTime(0))
                {
                    // Days 1–31 map to _bmpDayLst indexes 0–30, matching its 31 entries, and the
                    // range check skips drawing instead of throwing. Cells outside the shown month
                    // keep DateTime(0) and get no number.
                    int day = info.Date_time.Day;
                    if ((day - 1 >= 0) && (day - 1 < _bmpDayLst.Length))
                    {
                        img = new Bitmap(_bmpDayLst[info.Date_time.Day - 1]);
                        e.Graphics.DrawImage(img, info.Coord.X, info.Coord.Y, img.Width, img.Height);
                        img.Dispose();
                    }
                }
                // 分割月末の空セル
                if (info.Split_sts == SplitStatus.SPLIT_UNDER)
                {
                    // 当月の分割月末
                    img = new Bitmap(Resources.B099a);
                    // Drawn last, so this overlay sits over the background, icon and day number of
                    // the sixth-row cell.
                    e.Graphics.DrawImage(img, info.Coord.X, info.Coord.Y, img.Width, img.Height);
                    img.Dispose();
                }
            }
        }

        /// <summary>月単位予約状況情報取得</summary>
        /// <param name="month">使用月</param>
        /// <param name="retry">再取得するかどうか</param>
        /// <returns>取得結果</returns>
        private RSV_STATUS GetMRsvInfo(DateTime month, bool retry)
        {
            // Each user-triggered fetch starts a fresh retry budget; the recursive retries call
            // GetMRsvInfoSimple directly so the counter is not reset between them.
            _retryCnt = 0;
            return GetMRsvInfoSimple(month, retry);
        }

        /// <summary>
        /// Performs one month fetch and handles its NMException. On server code 01120001 with retry
        /// set, it warns and calls itself for the server's current month, not the requested one,
        /// while _retryCnt is below MAX_RETRYCNT, so at most four fetches run (counter 0, 1, 2, 3)
        /// before the generic warning ends in FAIL_OTHER. Without retry the same code returns
        /// FAIL_OLD for the caller to handle.
        /// </summary>
        private RSV_STATUS GetMRsvInfoSimple(DateTime month, bool retry)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // SetMCalenderInfo reads MonthInfoIns from the same manager, so it runs only after
                // the fetch; if the fetch throws, the grid keeps its previous contents.
                NmuiCtlAcesr.CurrentSd.DlMgrMngIns.GetMonthReservedInfo(month);
                SetMCalenderInfo(month, NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, NmuiCtlAcesr.GetStartDRsvDateTime());

                return RSV_STATUS.SUCCESS;
            }
            catch (NMException nmexp)
            {
                // FAIL_OTHER is the result of every branch that does not set another state.
                RSV_STATUS state = RSV_STATUS.FAIL_OTHER;

                // ダウンロード予約用エラーか？
                if (NmuiUtil.IsDwnldRsvErr(nmexp))
                {
                    // 古い情報から更新できないか？
                    if (nmexp.ServerErrCode.CompareTo("01120001") == 0)
                    {
                        if (retry)
                        {
                            //再取得
                            if (_retryCnt < MAX_RETRYCNT)
                            {
                                NmuiUtil.Warning(this, Resources.MSGW704);
                                _retryCnt++;
                                // The nested call's result, with its own warnings and button
                                // update, becomes this call's result.
                                state = GetMRsvInfoSimple(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, retry);
                            }
                            else
                            {
                                NmuiUtil.Warning(this, string.Format(Properties.Resources.MSGW700, nmexp.ErrCode));
                            }
                        }
                        else
                        {
                            NmuiUtil.Warning(this, Resources.MSGW704);
                            state = RSV_STATUS.FAIL_OLD;
                        }
                    }
                    // テンポラリファイルが存在しない場合
                    else if (nmexp.ServerErrCode.CompareTo("01120002") == 0)
                    {
                        NmuiUtil.Warning(this, Resources.MSGW703);
                    }
                    // ダウンロード予約情報取得失敗
                    else
                    {
                        NmuiUtil.Warning(this, string.Format(Properties.Resources.MSGW700, nmexp.ErrCode));
                    }
                }
                else
                {
                    NmuiUtil.Warning(this, string.Format(Properties.Resources.MSGW700, nmexp.ErrCode));
                }
                return state;
            }
            finally
            {
                // Runs after success and failure alike, and once per nested retry, so the arrows
                // and cancel button match the final _Mcldr_datetime and the pressed arrow image is
                // replaced.
                UpdateMBtns();
            }
        }

        /// <summary>月単位予約状況情報をカレンダー情報に反映</summary>
        /// <param name="month">使用月</param>
        /// <param name="today">現在の日時</param>
        /// <param name="reserved">予約情報</param>
        private void SetMCalenderInfo(DateTime month, DateTime today, DateTime reserved)
        {
            // リセットの場合はテーブルリセットして戻る
            if (month == new DateTime(0))
            {
                // Reset path for month == DateTime(0): clears dates and flags, leaving Split_sts
                // as it was, blanks the header, limits both arrows and hides the cancel button.
                // UpdateMBtns in the caller's finally block runs afterwards and sets the arrows
                // again.
                for (int index = 0; index < _Mcldr_cells.Length; index++)
                {
                    _Mcldr_cells[index].Date_time = new DateTime(0);
                    _Mcldr_cells[index].B_enable = false;
                    _Mcldr_cells[index].B_rsvd = false;
                    _Mcldr_cells[index].Drsv_sts = DayStatus.Status.ALL_RESERVED;
                }
                Lbl_DCHeader.Text = string.Empty;
                // Storing DateTime(0) marks the view as empty, which UpdateMonth checks.
                _Mcldr_datetime = month;

                Pct_BtnPrvMth.Image = _bmpBtnLst["PLIM"];
                Pct_BtnNextMth.Image = _bmpBtnLst["NLIM"];
                Btn_RsvCancel.Hide();

                Pnl_Month.Refresh();
                return;
            }
            // 1日のデフォルト位置を求める
            var dtm = new DateTime(month.Year, month.Month, 1);
            // Columns run Monday to Sunday, so the 1st lands at index 0 for a Monday through 6 for
            // a Sunday; the default branch is never reached for valid DayOfWeek values.
            int index_base;
            switch (dtm.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    index_base = 0;
                    break;
                case DayOfWeek.Tuesday:
                    index_base = 1;
                    break;
                case DayOfWeek.Wednesday:
                    index_base = 2;
                    break;
                case DayOfWeek.Thursday:
                    index_base = 3;
                    break;
                case DayOfWeek.Friday:
                    index_base = 4;
                    break;
                case DayOfWeek.Saturday:
                    index_base = 5;
                    break;
                case DayOfWeek.Sunday:
                    index_base = 6;
                    break;
                default:
                    index_base = 0;
                    break;
            }

            // 末日のデフォルト位置を求める
            int index_end = index_base + System.DateTime.DaysInMonth(month.Year, month.Month) - 1;

            // index_end is the cell of the last day. Example: a 31-day month starting on a Sunday
            // has index_base 6 and index_end 36, so its 30th and 31st land in sixth-row cells 35
            // and 36, under the 23rd and 24th in cells 28 and 29.
            var day = new DateTime(month.Year, month.Month, 1);
            // Every cell is cleared first, so cells outside index_base..index_end keep
            // DateTime(0), stay disabled and draw nothing, and day advances only inside that
            // range. Cldr_CellInfo is a struct, so fields are set through the array element;
            // writing to a copy would leave the grid unchanged.
            for (int index = 0; index < _Mcldr_cells.Length; index++)
            {
                _Mcldr_cells[index].Date_time = new DateTime(0);
                _Mcldr_cells[index].B_enable = false;
                _Mcldr_cells[index].B_rsvd = false;
                _Mcldr_cells[index].Drsv_sts = DayStatus.Status.ALL_RESERVED;
                _Mcldr_cells[index].Split_sts = SplitStatus.NORMAL;

                if ((index_base <= index) && (index <= index_end))
                {
                    DayStatus.Status status;

                    // 日付入力
                    _Mcldr_cells[index].Date_time = day;

                    // 過去日でなければ
                    if (_Mcldr_cells[index].Date_time.Date >= today.Date)
                    {
                        // 月情報が存在すれば
                        if (NmuiCtlAcesr.CurrentSd.DlMgrMngIns.MonthInfoIns != null && SearchDayStatus(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.MonthInfoIns.DayStatusList, _Mcldr_cells[index].Date_time, out status))
                        {
                            // 日付情報入力
                            _Mcldr_cells[index].B_enable = true;
                            // A cell is enabled only when its date is not before today's date and
                            // SearchDayStatus finds it; a null MonthInfoIns or a missing entry
                            // leaves it disabled with the ALL_RESERVED default. The reserved mark
                            // compares dates only, ignoring any time part of reserved.
                            _Mcldr_cells[index].Drsv_sts = status;

                            // 予約日付と一致していれば
                            if (_Mcldr_cells[index].Date_time.Date == reserved.Date)
                            {
                                // 予約日付設定
                                _Mcldr_cells[index].B_rsvd = true;
                            }
                        }
                        // Indexes 35 and above are the sixth-row cells. The cell seven places
                        // earlier, directly above, becomes SPLIT_OVER and this one SPLIT_UNDER,
                        // which halves both for drawing and hit-testing; the >= 0 guard always
                        // holds here since index is at least 35.
                        if (index >= _Mcldr_X_CellNum * _Mcldr_Y_CellNum)
                        {
                            // 翌月の分割月末
                            if (index - _Mcldr_X_CellInfoNum >= 0)
                            {
                                _Mcldr_cells[index - 7].Split_sts = SplitStatus.SPLIT_OVER;
                            }
                            // 当月の分割月末
                            _Mcldr_cells[index].Split_sts = SplitStatus.SPLIT_UNDER;
                        }
                    }
                    day = day.AddDays(1);
                }
            }

            // ヘッダー作成
            Lbl_DCHeader.Text = string.Format("{0}年 {1}月", month.Year, month.Month);
            // The passed date is stored as given, not moved to the 1st; the arrow handlers and
            // IsMcldrAfterNextMonth use only its year and month.
            _Mcldr_datetime = month;
            // Refresh repaints the panel and its children at once so Pct_MCalender_Paint draws the
            // new cell data.
            Pnl_Month.Refresh();
        }

        /// <summary>月単位予約状況更新時アクティブボタン設定</summary>
        private void UpdateMBtns()
        {
            // 翌月より先であれば[前月]ボタンを有効
            if (IsMcldrAfterNextMonth())
            {
                // The previous arrow is enabled only while the shown month is later than the
                // server's current month, so paging back stops at the current month.
                Pct_BtnPrvMth.Image = _bmpBtnLst["PNOR"];
            }
            else
            {
                Pct_BtnPrvMth.Image = _bmpBtnLst["PLIM"];
            }

            // 常時[次月]ボタンを有効
            Pct_BtnNextMth.Image = _bmpBtnLst["NNOR"];

            // 予約情報が存在すれば[キャンセル]ボタンを有効
            if (NmuiCtlAcesr.ExistsDRsvItem())
            {
                // Cancel button visibility follows NmuiCtlAcesr.ExistsDRsvItem after every month
                // fetch, successful or not.
                Btn_RsvCancel.Show();
            }
            else
            {
                Btn_RsvCancel.Hide();
            }
        }

        /// <summary>カレンダーの月情報が現在月より翌月より先か判定</summary>
        /// <returns>翌月より先：true、翌月以前：false</returns>
        private bool IsMcldrAfterNextMonth()
        {
            // Compares first-of-month values, so only year and month matter. Example: server time
            // in month M with month M+1 displayed gives true; with month M displayed it gives
            // false.
            var now = NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime;

            // カレンダーの月情報より現在の年月が前の場合
            if (new DateTime(now.Year, NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime.Month, 1) < new DateTime(_Mcldr_datetime.Year, _Mcldr_datetime.Month, 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>指定日付情報から状態を取得</summary>
        /// <param name="list">日付情報</param>
        /// <param name="dt">対象日付</param>
        /// <param name="status">対象日付の状態</param>
        /// <returns>true:日付の状態情報取得成功</returns>
        private bool SearchDayStatus(List<DayStatus> list, DateTime dt, out DayStatus.Status status)
        {
            //[問合せ表B024S]No.2 対処のため処理を追加
            status = DayStatus.Status.ALL_RESERVED;
            // A null list or a date with no entry returns false with ALL_RESERVED, which leaves
            // the cell disabled.
            if (list == null) return false;

            // Matches on the date part only; if several entries share a date, the first one wins.
            var res = list.Find(dayStatus => dayStatus.Day.Date == dt.Date);
            if (res == null) return false;

            status = res.ReservedStatus;
            return true;
        }
        #endregion

        #region [日単位予約状況画面]
        /// <summary>[前日]ボタン押下処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">マウス情報</param>
        private void Pct_BtnPrvDay_MouseDown(object sender, MouseEventArgs e)
        {
            // Same disabled-image check as the month arrows; the day moves back one with
            // AddDays(-1), and the finally block of GetDRsvInfoSimple restores the arrow image.
            if (Pct_BtnPrvDay.Image != _bmpBtnLst["PLIM"])
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:日単位予約状況画面][ボタン押下:日戻り]");
                Pct_BtnPrvDay.Image = _bmpBtnLst["PPUS"];
                Pct_BtnPrvDay.Refresh();
                GetDRsvInfo(_Dcldr_datetime.AddDays(-1), true);
            }
        }

        /// <summary>[次日]ボタン押下処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">マウス情報</param>
        private void Pct_BtnNextDay_MouseDown(object sender, MouseEventArgs e)
        {
            if (Pct_BtnNextDay.Image != _bmpBtnLst["NLIM"])
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[画面:日単位予約状況画面][ボタン押下:日送り]");
                Pct_BtnNextDay.Image = _bmpBtnLst["NPUS"];
                Pct_BtnNextDay.Refresh();
                GetDRsvInfo(_Dcldr_datetime.AddDays(1), true);
            }
        }

        /// <summary>日単位カレンダー 描画処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">描画情報</param>
        private void Pct_DACalender_Paint(object sender, PaintEventArgs e)
        {
            // Morning and afternoon strips share one drawing routine; only the cell array differs.
            DrawDCalender(e, _DAcldr_cells);
        }

        /// <summary>日単位カレンダー 描画処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">描画情報</param>
        private void Pct_DPCalender_Paint(object sender, PaintEventArgs e)
        {
            DrawDCalender(e, _DPcldr_cells);
        }

        /// <summary>
        /// 日単位カレンダー描画
        /// </summary>
        /// <param name="e">描画情報</param>
        /// <param name="cldr">カレンダー情報</param>
        private void DrawDCalender(PaintEventArgs e, Cldr_CellInfo[] cldr)
        {
            Image img;

            // Enabled slots get a reserved or open background and a status icon, and every slot,
            // enabled or not, gets its start time as H:mm text, so disabled and past slots still
            // show their time.
            foreach (Cldr_CellInfo info in cldr)
            {
                // セル情報
                if (info.B_enable)
                {
                    if (info.B_rsvd)
                    {
                        img = new Bitmap(Resources.B089a);
                    }
                    else
                    {
                        img = new Bitmap(Resources.B088a);
                    }
                    e.Graphics.DrawImage(img, info.Coord.X, info.Coord.Y, img.Width, img.Height);
                    img.Dispose();

                    int sts = 2;;
                    // Only POSSIBLE gets image 0; every other slot status uses image 2.
                    switch (info.Trsv_sts)
                    {
                        case WelnoRia.ELNENO.Ctl.TimeStatus.Status.POSSIBLE:
                            sts = 0;
                            break;
                        case WelnoRia.ELNENO.Ctl.TimeStatus.Status.RSV_ENABLE:
                        case WelnoRia.ELNENO.Ctl.TimeStatus.Status.IMPOSSIBLE:
                        default:
                            sts = 2;
                            break;
                    };
                    img = new Bitmap(_bmpStsLst[sts]);
                    // The icon is drawn from the shared _bmpStsLst entry; the copy in img supplies
                    // only the width and height and is then disposed.
                    e.Graphics.DrawImage(_bmpStsLst[sts], info.Coord.X, info.Coord.Y, img.Width, img.Height);
                    img.Dispose();
                }
                // 時刻
                using (var font = new System.Drawing.Font("MS UI Gothic", 9f))
                {
                    // The font is created and disposed per cell, while the SystemBrushes brush is
                    // shared by the framework and so is not disposed here.
                    var brsh = SystemBrushes.FromSystemColor(SystemColors.ControlText);
                    // Text starts 2 px inside the cell's top-left corner. Example: morning cell 13
                    // starts at 0:00 + 13 x 30 min and shows 6:30 at (44, 54).
                    e.Graphics.DrawString(info.Date_time.ToString("H:mm"), font, brsh, info.Coord.X + 2, info.Coord.Y + 2);
                }
            }
        }

        /// <summary>日単位予約状況情報取得</summary>
        /// <param name="day">使用日</param>
        /// <param name="retry">再取得するかどうか</param>
        /// <returns>取得結果</returns>
        private RSV_STATUS GetDRsvInfo(DateTime day, bool retry)
        {
            // Same fresh retry budget as GetMRsvInfo, reused by the nested day retries.
            _retryCnt = 0;
            return GetDRsvInfoSimple(day, retry);
        }


        /// <summary>
        /// Day counterpart of GetMRsvInfoSimple for server codes 01220001 and 01220002, with the
        /// same warnings, the same limit shared through _retryCnt, and retries that fetch the
        /// server's current day rather than the requested one.
        /// </summary>
        private RSV_STATUS GetDRsvInfoSimple(DateTime day, bool retry)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // The reserved list from NmuiCtlAcesr.GetDRsvDateTime must not be null, since
                // SetCalenderInfoCommon reads its Count on this path; DayInfoIns is read after the
                // fetch, and a thrown fetch leaves both strips unchanged.
                NmuiCtlAcesr.CurrentSd.DlMgrMngIns.GetDayReservedInfo(day);
                SetDCalenderInfo(day, NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, NmuiCtlAcesr.GetDRsvDateTime());

                return RSV_STATUS.SUCCESS;
            }
            catch (NMException nmexp)
            {
                RSV_STATUS state = RSV_STATUS.FAIL_OTHER;
            
                // ダウンロード予約用エラーか？
                if (NmuiUtil.IsDwnldRsvErr(nmexp))
                {
                    // 古い情報から更新できないか？
                    if (nmexp.ServerErrCode.CompareTo("01220001") == 0)
                    {
                        if (retry)
                        {
                            //再取得
                            if (_retryCnt < MAX_RETRYCNT)
                            {
                                NmuiUtil.Warning(this, Resources.MSGW704);
                                _retryCnt++;
                                state = GetDRsvInfoSimple(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, retry);
                            }
                            else
                            {
                                NmuiUtil.Warning(this, string.Format(Properties.Resources.MSGW700, nmexp.ErrCode));
                            }
                        }
                        else
                        {
                            NmuiUtil.Warning(this, Resources.MSGW704);
                            state = RSV_STATUS.FAIL_OLD;
                        }
                    }
                    // テンポラリファイルが存在しない場合
                    else if (nmexp.ServerErrCode.CompareTo("01220002") == 0)
                    {
                        NmuiUtil.Warning(this, Resources.MSGW703);
                    }
                    // ダウンロード予約情報取得失敗
                    else
                    {
                        NmuiUtil.Warning(this, string.Format(Properties.Resources.MSGW700, nmexp.ErrCode));
                    }
                }
                else
                {
                    NmuiUtil.Warning(this, string.Format(Properties.Resources.MSGW700, nmexp.ErrCode));
                }
                return state;
            }
            finally
            {
                // Runs on every attempt, so the previous-day arrow follows the final
                // _Dcldr_datetime and the pressed image is replaced.
                UpdateDBtns();
            }
        }

        /// <summary>日単位予約状況情報をカレンダー情報に反映</summary>
        /// <param name="day">使用日</param>
        /// <param name="now">現在の日時</param>
        /// <param name="reserved">予約情報</param>
        private void SetDCalenderInfo(DateTime day, DateTime now, List<DateTime> reserved)
        {
            // リセットの場合はテーブルリセットして戻る
            if (day == new DateTime(0))
            {
                // Reset path for day == DateTime(0): passing DateTime(0) as now sends both strips
                // down the reset branch of SetCalenderInfoCommon, which lays out times from
                // DateTime(0) and disables every slot.
                Lbl_MCHeader.Text = string.Empty;

                SetCalenderInfoCommon(new DateTime(0), null, _DAcldr_cells, new DateTime(0));
                SetCalenderInfoCommon(new DateTime(0), null, _DPcldr_cells, new DateTime(0));
      
                _Dcldr_datetime = day;

                Pct_BtnPrvDay.Image = _bmpBtnLst["PLIM"];
                Pct_BtnNextDay.Image = _bmpBtnLst["NLIM"];
            }
            else
            {
                // ヘッダー作成
                Lbl_MCHeader.Text = string.Format("{0}年 {1}月{2}日", day.Year, day.Month, day.Day);

                // The morning strip starts at 0:00 and the afternoon strip at 12:00, so 24
                // half-hour slots each cover the whole day, ending with the 11:30 and 23:30 slots.
                SetCalenderInfoCommon(now, reserved, _DAcldr_cells, new DateTime(day.Year, day.Month, day.Day, 0, 0, 0));
                SetCalenderInfoCommon(now, reserved, _DPcldr_cells, new DateTime(day.Year, day.Month, day.Day, 12, 0, 0));

                _Dcldr_datetime = day;
            }
            // One Refresh repaints the header and both strips.
            Pnl_Day.Refresh();
        }

        /// <summary>日単位予約状況更新時アクティブボタン設定</summary>
        private void UpdateDBtns()
        {
            // 翌日より先であれば[前日]ボタンを有効
            if (IsDcldrAfterNextDay())
            {
                // Enabled only while the shown day's date is after the server's date; the next-day
                // arrow has no limit here.
                Pct_BtnPrvDay.Image = _bmpBtnLst["PNOR"];
            }
            else
            {
                Pct_BtnPrvDay.Image = _bmpBtnLst["PLIM"];
            }

            // 常時[次日]ボタンを有効
            Pct_BtnNextDay.Image = _bmpBtnLst["NNOR"];
        }
        #endregion

        /// <summary>日単位カレンダー クリック処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">マウス情報</param>
        private void Pct_DACalender_Click(object sender, EventArgs e)
        {
            Pct_DCalender_Click(e, _DAcldr_cells);
        }

        /// <summary>日単位カレンダー クリック処理</summary>
        /// <param name="sender">イベント送信オブジェクト</param>
        /// <param name="e">マウス情報</param>
        private void Pct_DPCalender_Click(object sender, EventArgs e)
        {
            Pct_DCalender_Click(e, _DPcldr_cells);
        }

        /// <summary>
        /// 日単位カレンダー クリック処理
        /// </summary>
        /// <param name="e">マウス情報</param>
        /// <param name="cldr">カレンダー情報</param>
        private void Pct_DCalender_Click(EventArgs e, Cldr_CellInfo[] cldr)
        {
            // Same MouseEventArgs cast and full-cell hit test as the month grid, using the fixed
            // 41 x 51 slot size.
            var args = (MouseEventArgs)e;

            NMLOG.WriteLog(NMLOG.LOGTYPE.Normal, NMLOG.FUNCTYPE.Operation, @"[日単位予約状況画面/セル:{0},{1}]", args.X.ToString(), args.Y.ToString());

            foreach (Cldr_CellInfo info in cldr)
            {
                if ((info.Coord.X <= args.X) && (args.X < info.Coord.X + _Dcldr_X_cellsize) &&
                    (info.Coord.Y <= args.Y) && (args.Y < info.Coord.Y + _Dcldr_Y_cellsize))
                {
                    // Enabled slots whose status is not IMPOSSIBLE open DwnldRsvForm modally with
                    // the slot time and the current reservation start; the using block disposes
                    // the dialog once it closes.
                    if (info.B_enable && (info.Trsv_sts != TimeStatus.Status.IMPOSSIBLE))
                    {
                        using (var dlg = new DwnldRsvForm())
                        {
                            // SUCCESS, FAIL_ALREADY_RSVD and FAIL_NOT_RSVD are forwarded to the
                            // owner, FAIL_OLD reloads the day view for the server's current day,
                            // and FAIL_OTHER does nothing.
                            switch (dlg.ShowDialog(this, info.Date_time, NmuiCtlAcesr.GetStartDRsvDateTime()))
                            {
                                case RSV_STATUS.SUCCESS:
                                    _DwnldRsvEvent(this, new DwnldRsvEventArgs(DwnldRsvEventArgs.DWNLDRSV_STATUS.RSV_SUCCESS));
                                    break;

                                case RSV_STATUS.FAIL_OLD:
                                    GetDRsvInfo(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime, true);
                                    break;

                                case RSV_STATUS.FAIL_ALREADY_RSVD:
                                    _DwnldRsvEvent(this, new DwnldRsvEventArgs(DwnldRsvEventArgs.DWNLDRSV_STATUS.RSV_FAIL_ALREADY_RSVED));
                                    break;

                                case RSV_STATUS.FAIL_NOT_RSVD:
                                    _DwnldRsvEvent(this, new DwnldRsvEventArgs(DwnldRsvEventArgs.DWNLDRSV_STATUS.RSV_FAIL_NOT_RSVED));
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>日情報が存在するかつ年月日時が現時刻以降、予約状態が予約取消しで無い情報を表示対象にセットする</summary>
        /// <param name="now">現在日時</param>
        /// <param name="reserved">予約日時</param>
        /// <param name="cldr">カレンダー情報</param>
        /// <param name="hour">年月日時</param>
        private void SetCalenderInfoCommon(DateTime now, List<DateTime> reserved, Cldr_CellInfo[] cldr, DateTime hour)
        {
            // リセットの場合はテーブルリセットして戻る
            if (now == new DateTime(0))
            {
                // Reset branch, chosen when now is DateTime(0): slot times still advance from hour
                // in 30-minute steps, but every slot ends disabled, unreserved and IMPOSSIBLE.
                // reserved is not read, so a null list is accepted only here.
                for (int index = 0; index < cldr.Length; index++)
                {
                    cldr[index].Date_time = hour;
                    cldr[index].B_enable = false;
                    cldr[index].B_rsvd = false;
                    cldr[index].Trsv_sts = TimeStatus.Status.IMPOSSIBLE;
                    hour = hour.AddMinutes(30);
                }
                return;
            }

            // Both bounds stay DateTime(0) unless the list has at least two entries; then the
            // range test below can never pass, so no slot is marked reserved.
            DateTime rsv_x = new DateTime(0);
            DateTime rsv_y = new DateTime(0);

            // 予約時間の設定
            if (reserved.Count >= 2)
            {
                // Only the first two entries are used: the first is the inclusive start and the
                // second the exclusive end of the reserved range.
                rsv_x = reserved[0];
                rsv_y = reserved[1];
            }
            
            // now is rounded down to the start of its half hour. Example: at 10:40 block is 10:30,
            // so the 10:30 slot is not after block and stays disabled, and 11:00 is the first slot
            // that can be enabled; on a later day every slot is after block.
            DateTime block;
            if (0 <= now.Minute && now.Minute < 30)
            {
                block = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
            }
            else
            {
                block = new DateTime(now.Year, now.Month, now.Day, now.Hour, 30, 0);
            }
            // Each slot is reset first, then enabled only when it starts after block and
            // SearchTimeStatus finds it in DayInfoIns; hour advances 30 minutes per slot whatever
            // the outcome.
            for (int index = 0; index < cldr.Length; index++)
            {
                cldr[index].Date_time = hour;
                cldr[index].B_enable = false;
                cldr[index].B_rsvd = false;
                cldr[index].Trsv_sts = TimeStatus.Status.IMPOSSIBLE;

                TimeStatus.Status status;
                if (cldr[index].Date_time > block) // 現時刻に対し後の時間で
                {
                    // 日情報が存在すれば
                    if (NmuiCtlAcesr.CurrentSd.DlMgrMngIns.DayInfoIns != null && SearchTimeStatus(NmuiCtlAcesr.CurrentSd.DlMgrMngIns.DayInfoIns.TimeStatusList, cldr[index].Date_time, out status))
                    {
                        // 日付情報入力
                        cldr[index].B_enable = true;
                        // Example: with reserved entries of 9:00 and 10:30 on the shown day, the
                        // 9:00 and 9:30 slots are marked reserved and 10:30 is not.
                        cldr[index].Trsv_sts = status;

                        // 予約日付と一致していれば
                        if (rsv_x <= cldr[index].Date_time && cldr[index].Date_time < rsv_y)
                        {
                            // 予約日付設定
                            cldr[index].B_rsvd = true;
                        }
                    }
                }
                hour = hour.AddMinutes(30);
            }
        }

        /// <summary>指定日時を取得</summary>
        /// <param name="list">日時情報</param>
        /// <param name="dt">対象日付</param>
        /// <param name="status">対象日付の状態</param>
        /// <returns>true:日付の状態情報取得成功</returns>
        private bool SearchTimeStatus(List<TimeStatus> list, DateTime dt, out TimeStatus.Status status)
        {
            //[問合せ表B024S]No.2 対処のため処理を追加
            status = TimeStatus.Status.IMPOSSIBLE;
            // A null list or a missing time returns false with IMPOSSIBLE, leaving the slot
            // disabled.
            if (list == null) return false;

            // Matches hour and minute only, not the date, so the list is read as the slots of
            // whichever day was fetched last; the first match wins.
            var res = list.Find(timeStatus => timeStatus.Time.Hour == dt.Hour && timeStatus.Time.Minute == dt.Minute);
            if (res == null) return false;

            status = res.ReservedStatus;
            return true;
        }

        /// <summary>カレンダーの日情報が現在日より翌日より先か判定</summary>
        /// <returns>翌日より先：true、翌日以前：false</returns>
        private bool IsDcldrAfterNextDay()
        {
            // Date-only comparison: true once the shown day is at least one day after the server's
            // date, which is when the previous-day arrow may be used.
            if (NmuiCtlAcesr.CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime.Date < _Dcldr_datetime.Date)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Immutable pixel position of a cell's top-left corner inside its PictureBox, set once in
        /// the constructor.
        /// </summary>
        private struct Coord
        {
            private int _X;
            private int _Y;

            public int X
            {
                get { return _X; }
            }

            public int Y
            {
                get { return _Y; }
            }

            public Coord(int X, int Y)
            {
                this._X = X;
                this._Y = Y;
            }
        }

        /// <summary>
        /// Display state of one cell. As a mutable struct held in arrays, it must be changed
        /// through the array element; the foreach loops in this class only read copies.
        /// </summary>
        private struct Cldr_CellInfo
        {
            private Coord _coord;
            /// <summary>
            /// Whether the cell is drawn with a background and status icon and reacts to clicks.
            /// </summary>
            private bool _b_enable;
            /// <summary>
            /// Whether the cell falls on the current reservation: the same date in the month view,
            /// inside the reserved range in the day view.
            /// </summary>
            private bool _b_rsvd;
            /// <summary>
            /// Day of a month cell or start time of a day slot; DateTime(0) marks a month cell
            /// outside the shown month.
            /// </summary>
            private DateTime _date_time;
            /// <summary>
            /// Used by the month view only; cleared cells hold ALL_RESERVED.
            /// </summary>
            private DayStatus.Status _drsv_sts;
            /// <summary>
            /// Used by the day view only; cleared slots hold IMPOSSIBLE.
            /// </summary>
            private TimeStatus.Status _trsv_sts;
            /// <summary>
            /// Month view only; reset to NORMAL at the start of each SetMCalenderInfo pass.
            /// </summary>
            private SplitStatus _split_sts;

            public Coord Coord
            {
                get { return _coord; }
                set { _coord = value; }
            }

            public bool B_enable
            {
                get { return _b_enable; }
                set { _b_enable = value; }
            }

            public bool B_rsvd
            {
                get { return _b_rsvd; }
                set { _b_rsvd = value; }
            }

            public DateTime Date_time
            {
                get { return _date_time; }
                set { _date_time = value; }
            }

            public DayStatus.Status Drsv_sts
            {
                get { return _drsv_sts; }
                set { _drsv_sts = value; }
            }

            public TimeStatus.Status Trsv_sts
            {
                get { return _trsv_sts; }
                set { _trsv_sts = value; }
            }

            public SplitStatus Split_sts
            {
                get { return _split_sts; }
                set { _split_sts = value; }
            }
        }

        /// <summary>予約イベントハンドラ</summary>
        public delegate void DwnldRsvEventHandler(object sender, DwnldRsvEventArgs e);

        /// <summary>予約状況取得結果</summary>
        public enum RSV_STATUS : int
        {
            /// <summary>
            /// ShowMonth treats only SUCCESS as shown. FAIL_OLD reports stale server data, which
            /// callers answer with a reload for the server's current time.
            /// </summary>
            SUCCESS = 0,
            FAIL_OLD = 1,
            FAIL_ALREADY_RSVD = 2,
            FAIL_NOT_RSVD = 3,
            FAIL_OTHER = 4,
        }

        /// <summary>月末分割状態</summary>
        public enum SplitStatus : int
        {
            /// <summary>
            /// NORMAL cells use full height. SPLIT_OVER is the upper cell whose lower half hosts a
            /// sixth-row day, and SPLIT_UNDER is that sixth-row cell; both hit-test at 25 px and
            /// use the split images.
            /// </summary>
            NORMAL = 0,
            SPLIT_OVER = 1,
            SPLIT_UNDER = 2,
        }
    }
}
