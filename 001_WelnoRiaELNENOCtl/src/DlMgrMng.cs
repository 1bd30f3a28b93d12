/*
 * Sends requests to the download manager through a ValroTiaDlMgrIF object and copies each reply
 * into this class's exposed state or into the packages of the MapSDInfo download list passed to
 * the constructor. Most public request methods wrap one exchange in a do-while retry loop. An
 * NMException is counted and handed to SrvException, which lets connection errors retry after a
 * sleep and throws every other kind. In the public methods that call IsErrCodeValid, the codes it
 * rejects end the loop without an exception. Successful replies, and in the public methods any
 * error whose code starts with R051, overwrite the server time held in SrvTimesMngIns. A download
 * must be begun through ReqDownloadReq before DownloadFinish can end it, because the end request
 * takes its id from the stored begin reply.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Collections.Generic;

using WelnoRia.ELNENO.Srv;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>
    /// DLMGRと通信を行うクラス
    /// </summary>
    public class DlMgrMng
    {
        #region 定数

        /// <summary>
        /// クラス名
        /// </summary>
        private const string STR_CLASSNAME = "DlMgrMng";

        /// <summary>
        /// 例外発生時のメッセージ
        /// </summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";

        /// <summary>
        /// DLMGR通信速度：12Mbps固定
        /// </summary>
        private const string DLMGR_12MBPS = "12";

        /// <summary>
        /// 1GB
        /// </summary>
        private const UInt64 UNIT_GB = 1073741824;

        /// <summary>
        /// DLMGR主体のエラーコード先頭文字列
        /// </summary>
        private const string R051 = "R051";

        /// <summary>
        /// 日付型の日付Null型
        /// </summary>
        public static readonly DateTime DATETIME_NULL = new DateTime(1900, 1, 1);

        #endregion

        #region メンバ変数

        /// <summary>
        /// MAP-SDクラスのインスタンス
        /// </summary>
        private MapSDInfo _mapSDInstance = null;

        /// <summary>
        /// ValroTia ダウンロードマネージャのインターフェースクラス
        /// </summary>
        private ValroTiaDlMgrIF _dlmgrIF = null;

        /// <summary>
        /// お知らせ情報を保存
        /// </summary>
        private List<NoticeInfo> _noticeInfoList = null;

        /// <summary>
        /// 時刻管理クラスのインスタンス
        /// ValroTia、DL-Manager通信による本製品の時刻を管理
        /// </summary>
        private SrvTimesMng _srvTimesMngIns = null;

        /// <summary>
        /// ダウンロード情報クラスのインスタンス
        /// </summary>
        private DlInfo _dlInfoIns = null;

        /// <summary>
        /// 月次情報クラスのインスタンス
        /// </summary>
        private MonthInfo _monthInfoIns = null;

        /// <summary>
        /// 日次情報クラスのインスタンス
        /// </summary>
        private DayInfo _dayInfoIns = null;

        /// <summary>
        /// サーバ混雑デバッグ用
        /// </summary>
        private bool _srvConfusion = false;

        #endregion

        #region 外部公開プロパティ

        /// <summary>
        /// お知らせ情報
        /// </summary>
        public List<NoticeInfo> NoticeInfoList
        {
            // Null until GetScheduleInfo first runs; each attempt there assigns a fresh list, so a
            // list reference a caller kept from an earlier call is not updated by later requests.
            get { return this._noticeInfoList; }
        }

        /// <summary>
        /// 時刻管理クラスのインスタンス
        /// ValroTia、DL-Manager通信による本製品の時刻を管理
        /// </summary>
        public SrvTimesMng SrvTimesMngIns
        {
            // Created once in the constructor and never replaced, so callers may keep the
            // reference; its SrvTime is overwritten after replies that carry a server date.
            get { return this._srvTimesMngIns; }
        }

        /// <summary>
        /// ダウンロード情報クラスのインスタンス
        /// </summary>
        public DlInfo DlInfoIns
        {
            // Null until ReqDownloadReq completes a begin request; DownloadFinish reads its DlId
            // for the end request and does not reset it, so a second finish call reuses the same
            // id until another download begins.
            get { return this._dlInfoIns; }
        }

        /// <summary>
        /// 月次情報クラスのインスタンス
        /// </summary>
        public MonthInfo MonthInfoIns
        {
            // Null until GetMonthReservedInfo succeeds with a target package; when no package
            // qualifies the method returns early and the previous month result stays here.
            get { return this._monthInfoIns; }
        }

        /// <summary>
        /// 日次情報クラスのインスタンス
        /// </summary>
        public DayInfo DayInfoIns
        {
            // Same life cycle as MonthInfoIns, filled only by a successful GetDayReservedInfo; an
            // early return for a missing package keeps the older day result.
            get { return this._dayInfoIns; }
        }

        #endregion

        #region 定義

        /// <summary>
        /// スケジュール取得種別
        /// </summary>
        public enum SchKind
        {
            /// <summary>
            /// 実施スケジュール
            /// </summary>
            NOTICE = 0,
            /// <summary>
            /// 予約スケジュール
            /// </summary>
            RESERVED = 1,
            /// <summary>
            /// 配信スケジュール
            /// </summary>
            DISTRIBUTION = 2,
            /// <summary>
            /// 全スケジュール
            /// </summary>
            ALL = 9,
        }

        /// <summary>
        /// 配信単位
        /// </summary>
        public enum DisKind
        {
            /// <summary>
            /// 全都市地図
            /// </summary>
            ALL = 0,
            /// <summary>
            /// 地図更新データブック
            /// </summary>
            DIF = 1
        }

        /// <summary>
        /// ダウンロード完了通知の更新区分
        /// </summary>
        public enum UpdKind
        {
            /// <summary>
            /// ダウンロード終了
            /// </summary>
            FINISH = 1,

            /// <summary>
            /// キャンセル時
            /// </summary>
            CANCEL = 2
        }

        #endregion

        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DlMgrMng(object obj)
        {
            // 本体クラスのインスタンスを取得
            this._mapSDInstance = (MapSDInfo)obj;

            // 時刻管理クラスのインスタンスを生成
            this._srvTimesMngIns = new SrvTimesMng();

            // DLMGR通信クラスのインスタンスを生成
            this._dlmgrIF = new ValroTiaDlMgrIF();

            // サーバ混雑デバック
            string strSrvConfusion = ConfigurationSettings.AppSettings["SrvConfusion"];
            // The switch is on only when the SrvConfusion app setting is exactly "true": the
            // comparison is ordinal and case-sensitive, so "True" or a missing key leaves it off.
            // When on, DownloadReq cancels every download it starts and reports a server error.
            if (!string.IsNullOrEmpty(strSrvConfusion) && strSrvConfusion.Equals("true"))
            {
                this._srvConfusion = true;
            }
        }

        #endregion

        #region 外部公開メソッド

        /// <summary>
        /// DL-Managerとの通信を初期化処理
        /// </summary>
        public void Initialize()
        {
            // DLMGRに対して初期化要求をする
            this._dlmgrIF.Initialize(this._mapSDInstance.Pid);
        }

        /// <summary>
        /// 配信スケジュール情報要求
        /// </summary>
        /// <param name="schKind">スケジュール取得種別</param>
        public void GetScheduleInfo(SchKind schKind)
        {
            // Retry pattern shared by most public request methods: cnt counts failed attempts and
            // the loop runs while cnt <= ConfigInfo.CommunicateRetryCnt. With a limit of 2 and a
            // connection error each time, failures one and two set cnt to 1 and 2 and SrvException
            // sleeps and returns. The third failure sets cnt to 3 and SrvException throws, so
            // three requests are sent in total. A successful attempt reaches the final break.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:GetScheduleInfo() call.");

            // リトライ回数
            int cnt = 0;
            // continue inside a do-while jumps to the while condition, not to the top, so cnt is
            // tested against the limit before each retry.
            do
            {
                try
                {
                    // The kind is logged by enum name, but the request sends its numeric value, so
                    // ALL goes out as 9.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "配信スケジュール情報取得：期間区分[{0}]", schKind.ToString());

                    // Replaced before the request so that, if the request fails before
                    // SetNoticeInfo runs, NoticeInfoList is an empty list rather than the schedule
                    // from an earlier call.
                    this._noticeInfoList = new List<NoticeInfo>();

                    // 配信スケジュール情報要求
                    this._dlmgrIF.GetScheduleInfo((int)schKind);

                    // お知らせ情報を保存
                    NoticeInfo.SetNoticeInfo(this._dlmgrIF.ScheduleInfoInstance, this._noticeInfoList);

                    // サーバ時刻を保存
                    this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.ScheduleInfoInstance.SvrDate);
                }
                catch (NMException nmEx)
                {
                    // For codes starting with R051 the server date is still read from the schedule
                    // reply object, so SrvTime is updated even on manager-side errors. If that
                    // date cannot be converted, the conversion exception leaves the method
                    // directly, because an exception thrown inside a catch clause is not caught by
                    // its sibling clauses.
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.ScheduleInfoInstance.SvrDate);
                    }

                    // IsErrCodeValid returns false only for a fixed set of R051 server codes; for
                    // those the loop breaks and the error is swallowed. For example, server code
                    // 01020001 ends the call normally with NoticeInfoList empty. Every other
                    // NMException goes to SrvException, which retries only connection errors.
                    if (IsErrCodeValid(nmEx))
                    {
                        // cnt is raised before SrvException so the first failure counts as 1,
                        // matching the retry number it logs and its test cnt >
                        // CommunicateRetryCnt.
                        ++cnt;
                        SrvException(nmEx, cnt);
                        continue;
                    }
                    else
                    {
                        // The caller gets no exception here and can tell this outcome from success
                        // only by the state left behind.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors that are not NMException, such as a failed date conversion in the try
                    // body, are logged and rethrown at once with no retry.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:GetScheduleInfo():例外発生", ex);
                    throw ex;
                }
                // Reached only after a successful exchange; without it the do-while would repeat
                // the request while cnt stays 0.
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// 月単位予約情報要求
        /// </summary>
        /// <param name="dtMonth">年月指定</param>
        public void GetMonthReservedInfo(DateTime dtMonth)
        {
            // The target package is the first reserved one or, failing that, the first unreserved
            // map package still to download; its map type decides the distribution kind sent along
            // with the month.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:GetMonthReservedInfo() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                try
                {
                    // In a custom format "/" is the current culture's date separator, so the month
                    // text uses a slash only under a culture whose separator is a slash.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "月単位予約情報取得：年月[{0}]", dtMonth.ToString("yyyy/MM"));

                    // GetUpdTargetPackage is tried first so that a package already reserved is
                    // queried in preference to a new one.
                    DownloadPackage targetPkg = GetUpdTargetPackage();
                    if (targetPkg == null)
                    {
                        // 予約対象パッケージを取得
                        targetPkg = GetNewTargetPackage();
                    }

                    // With no package in either state nothing is sent and the method returns
                    // without an exception; MonthInfoIns and SrvTime keep their previous values.
                    if (targetPkg != null)
                    {
                        // 月単位利用可能配信情報要求
                        this._dlmgrIF.GetAvailMonthInfo((int)ToDLMGRDef(targetPkg.MapType), dtMonth.ToString("yyyy/MM"));

                        // The new MonthInfo is assigned only after the request returned, so a
                        // failed request leaves the old result in place.
                        this._monthInfoIns = new MonthInfo();
                        MonthInfo.SetMonthInfo(this._dlmgrIF.AvailMonthInfoInstance, this._monthInfoIns);

                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.AvailMonthInfoInstance.SvrDate);
                    }
                    else
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.CONNECT, "月単位予約情報取得：対象パッケージがありません。");
                        return;
                    }
                }
                catch (NMException nmEx)
                {
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.AvailMonthInfoInstance.SvrDate);
                    }

                    // Unlike GetScheduleInfo this loop does not consult IsErrCodeValid. Every
                    // NMException goes to SrvException, which throws for anything but a connection
                    // error, so server codes that other methods swallow reach the caller here.
                    ++cnt;
                    SrvException(nmEx, cnt);

                    // リトライ
                    continue;
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:GetMonthReservedInfo():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// 日単位予約情報要求
        /// </summary>
        /// <param name="dtDate">年月日指定</param>
        public void GetDayReservedInfo(DateTime dtDate)
        {
            // Works like GetMonthReservedInfo for a single day, but the request also carries the
            // package size, its split size and the fixed 12 Mbps speed.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:GetDayReservedInfo() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                try
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "日単位予約情報取得：年月日[{0}]", dtDate.ToString("yyyy/MM/dd"));

                    DownloadPackage targetPkg = GetUpdTargetPackage();
                    if (targetPkg == null)
                    {
                        // 予約対象パッケージを取得
                        targetPkg = GetNewTargetPackage();
                    }

                    if (targetPkg != null)
                    {
                        // All fields are sent as strings: DisKind becomes "0" or "1" from the
                        // DisKind enum, the sizes use their default ToString, and the date uses
                        // yyyy/MM/dd with the culture's date separator.
                        ReqAvailDayInfo availDayInfo = new ReqAvailDayInfo();
                        availDayInfo.DisKind = ((int)ToDLMGRDef(targetPkg.MapType)).ToString();
                        availDayInfo.MapSize = targetPkg.PackageSize.ToString();
                        availDayInfo.StrSize = targetPkg.PkgBreakSize.ToString();
                        availDayInfo.Mbps = DLMGR_12MBPS;
                        availDayInfo.Date = dtDate.ToString("yyyy/MM/dd");

                        // 日単位利用可能配信情報要求
                        this._dlmgrIF.GetAvailDayInfo(availDayInfo);

                        // Replaced only after GetAvailDayInfo returned, so a failed request leaves
                        // the earlier day result.
                        this._dayInfoIns = new DayInfo();
                        DayInfo.SetDayInfo(this._dlmgrIF.AvailDayInfoInstance, this._dayInfoIns);

                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.AvailDayInfoInstance.SvrDate);
                    }
                    else
                    {
                        // No request is made, so no exception reaches the caller; only this
                        // warning records that nothing happened.
                        NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.CONNECT, "日単位予約情報取得：対象パッケージがありません。");
                        return;
                    }
                }
                catch (NMException nmEx)
                {
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.AvailDayInfoInstance.SvrDate);
                    }

                    // As in GetMonthReservedInfo, each NMException is passed straight to
                    // SrvException with no IsErrCodeValid check.
                    ++cnt;
                    SrvException(nmEx, cnt);

                    // リトライ
                    continue;
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:GetDayReservedInfo():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// ダウンロード要求
        /// </summary>
        public void DownloadReq(DownloadPackage targetPkg, string strUrl)
        {
            // Each attempt sends a begin request through ReqDownloadReq, which replaces DlInfoIns
            // with the reply; DownloadFinish depends on that for the download id. Retries follow
            // the same loop as GetScheduleInfo.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadReq() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                //--------------------------
                // DLMGR通信
                //--------------------------
                try
                {
                    // ダウンロード開始要求
                    ReqDownloadReq(targetPkg, strUrl);

                    // Debug path: the begin request has already succeeded, so the download is
                    // ended with CANCEL and then a DLMGR-kind NMException with an R051 code is
                    // thrown to act as a busy server.
                    if (this._srvConfusion)
                    {
                        // デバッグ等で強制的にサーバ混雑する場合
                        NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "デバッグ用で強制的にサーバ混雑状況とします。");
                        // DownloadFinish runs its own retry loop and uses the DlInfoIns set just
                        // above; if the package is unreserved it also deletes the reservation on
                        // the server.
                        DownloadFinish(targetPkg, UpdKind.CANCEL);
                        // This throw is caught by the NMException clause below: the R051 prefix
                        // updates SrvTime from the begin reply, and SrvException throws for the
                        // DLMGR kind, so unless IsErrCodeValid rejects the code the caller
                        // receives this error on the first attempt.
                        throw new NMException("R05108", NMException.ERRKIND.DLMGR, "03020004");
                    }
                }
                catch (NMException nmEx)
                {
                    // The server date is read from the begin reply object even though the request
                    // failed.
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.DownloadBeginInstance.SvrDate);
                    }

                    // Non-retryable codes end the loop silently, leaving DlInfoIns as set by the
                    // last successful begin request, if any.
                    if (IsErrCodeValid(nmEx))
                    {
                        ++cnt;
                        SrvException(nmEx, cnt);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadReq():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// ダウンロード完了通知
        /// </summary>
        public void DownloadFinish(DownloadPackage targetPkg, UpdKind updKind)
        {
            // Ends the download whose id is in DlInfoIns and then decides whether the server-side
            // reservation goes too. targetPkg's PackageName is read inside the try, so a null
            // argument raises NullReferenceException, which the general catch logs and rethrows.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadFinish() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                //--------------------------
                // DLMGR通信
                //--------------------------
                try
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "ダウンロード完了通知：パッケージ名[{0}],更新区分[{1}]", targetPkg.PackageName, updKind.ToString());

                    // Without a prior successful ReqDownloadReq there is no download id, so no end
                    // request is sent, no reservation is deleted and the method returns without an
                    // exception.
                    if (this._dlInfoIns != null)
                    {
                        // ダウンロード終了要求
                        ReqDownloadEnd downloadEnd = new ReqDownloadEnd();
                        // The id is sent as text from the DlInfo filled by the begin reply; the
                        // update kind goes as its number, 1 for FINISH and 2 for CANCEL.
                        downloadEnd.Pid = this._mapSDInstance.Pid;
                        downloadEnd.UpdKind = ((int)updKind).ToString();
                        downloadEnd.DlId = this._dlInfoIns.DlId.ToString();

                        this._dlmgrIF.DownloadEndReq(downloadEnd);

                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.DownloadEndInstance.SvrDate);

                        // Clean-up rule: an unreserved package (RES_NONE) triggers DelMyReserved
                        // whatever the update kind; a reserved package (RES_FINISH) triggers it
                        // only with FINISH, so a CANCEL keeps the reservation.
                        if (targetPkg.ReservedStatus.Equals(DownloadPackage.Reserved_Status.RES_NONE))
                        {
                            // 未予約の場合
                            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "ダウンロード完了通知：未予約のため、予約削除します。");

                            // 予約削除
                            DelMyReserved();
                        }
                        else if (targetPkg.ReservedStatus.Equals(DownloadPackage.Reserved_Status.RES_FINISH)
                            && updKind.Equals(UpdKind.FINISH))
                        {
                            // 予約済み且つDL完了の場合
                            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "ダウンロード完了通知：予約済み、ダウンロード完了のため、予約削除します。");

                            // 予約削除
                            DelMyReserved();
                        }
                    }
                    else
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.CONNECT, "ダウンロード完了通知：ダウンロード情報クラスがありません。");
                    }
                }
                catch (NMException nmEx)
                {
                    // For R051 codes the server date is read from the end reply object, as in the
                    // other methods.
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.DownloadEndInstance.SvrDate);
                    }

                    // DelMyReserved runs inside this try, so an NMException it throws after its
                    // own retries lands here too. If that is a connection error within the limit,
                    // the whole end request, not just the delete, is sent again.
                    if (IsErrCodeValid(nmEx))
                    {
                        ++cnt;
                        SrvException(nmEx, cnt);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadFinish():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// 接続通知を行う
        /// </summary>
        public void DownloadConnect()
        {
            // Sends the product id as a connection notice and stores the server date from its
            // reply; retries follow the loop of GetScheduleInfo.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadConnect() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                //--------------------------
                // DLMGR通信
                //--------------------------
                try
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "接続通知");

                    // 接続通知要求
                    this._dlmgrIF.ConnectNotice(this._mapSDInstance.Pid);
                    // サーバ時刻を保存
                    this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.ConnectNoticInstance.SvrDate);
                }
                catch (NMException nmEx)
                {
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.ConnectNoticInstance.SvrDate);
                    }

                    // Server code 03220001 is among those IsErrCodeValid rejects, so a notice sent
                    // while nothing is downloading ends quietly instead of throwing.
                    if (IsErrCodeValid(nmEx))
                    {
                        ++cnt;
                        SrvException(nmEx, cnt);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadConnect():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// My予約登録を行う
        /// </summary>
        public void EntryMyReserved(DateTime dtResFrom)
        {
            // Registers a reservation for the first new target package, starting at dtResFrom;
            // when no package qualifies, ReqEntryMyReserved only logs a warning and the call
            // completes with nothing sent.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:EntryMyReserved() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                //--------------------------
                // DLMGR通信
                //--------------------------
                try
                {
                    // My予約登録要求
                    ReqEntryMyReserved(dtResFrom);
                }
                catch (NMException nmEx)
                {
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.MyReserveRegInstance.SvrDate);
                    }

                    // Every NMException is counted and handed to SrvException with no
                    // IsErrCodeValid check, so only connection errors are retried and all other
                    // kinds reach the caller.
                    ++cnt;
                    SrvException(nmEx, cnt);

                    // リトライ
                    continue;
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:EntryMyReserved():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// My予約修正を行う
        /// </summary>
        public void ChangeMyReserved(DateTime dtResFrom)
        {
            // Same flow as EntryMyReserved, but ReqChangeMyReserved works on the first package
            // already marked reserved, so it has an effect only after a reservation was registered
            // or fetched.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ChangeMyReserved() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                //--------------------------
                // DLMGR通信
                //--------------------------
                try
                {
                    // My予約修正要求
                    ReqChangeMyReserved(dtResFrom);
                }
                catch (NMException nmEx)
                {
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.MyReserveChgInstance.SvrDate);
                    }

                    // As in EntryMyReserved, every NMException goes to SrvException unfiltered.
                    ++cnt;
                    SrvException(nmEx, cnt);

                    // リトライ
                    continue;
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ChangeMyReserved():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// My予約削除を行う
        /// </summary>
        public void DelMyReserved()
        {
            // Deletes the product's reservation on the server; on success ReqDelMyReserved also
            // clears the local reservation fields of the first reserved package.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DelMyReserved() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                //--------------------------
                // DLMGR通信
                //--------------------------
                try
                {
                    // My予約削除要求
                    ReqDelMyReserved();
                }
                catch (NMException nmEx)
                {
                    // On R05106 with server code 02220001, ReqDelMyReserved threw before clearing
                    // the local state, so it is cleared here to match the server's report that
                    // there is nothing to delete. The && keeps ServerErrCode from being read for
                    // other codes.
                    if (nmEx.ErrCode.StartsWith("R05106") && nmEx.ServerErrCode.Equals("02220001"))
                    {
                        // 予約日時取消対策

                        DownloadPackage targetPkg = GetUpdTargetPackage();
                        // The reset goes to the package GetUpdTargetPackage returns; DATETIME_NULL
                        // stands for no date, and RES_NONE lets GetNewTargetPackage pick this
                        // package again.
                        if (targetPkg != null)
                        {
                            targetPkg.ReservedFrom = DATETIME_NULL;
                            targetPkg.ReservedTo = DATETIME_NULL;
                            targetPkg.DlTime = string.Empty;
                            targetPkg.ReservedStatus = DownloadPackage.Reserved_Status.RES_NONE;
                        }
                    }

                    // R05106 also begins with R051, so the server date is saved in the
                    // nothing-to-delete case as well.
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.MyReserveDelInstance.SvrDate);
                    }

                    // 02220001 is rejected by IsErrCodeValid, so that case ends with the local
                    // reservation cleared and no exception.
                    if (IsErrCodeValid(nmEx))
                    {
                        ++cnt;
                        SrvException(nmEx, cnt);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DelMyReserved():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        /// My予約取得を行う
        /// </summary>
        public void AcquireMyReserved()
        {
            // Reloads the reservation from the server into the package list; connection errors
            // retry as in GetScheduleInfo.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:AcquireMyReserved() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                //--------------------------
                // DLMGR通信
                //--------------------------
                try
                {
                    // My予約取得要求
                    ReqAcquireMyReserved();
                }
                catch (NMException nmEx)
                {
                    if (nmEx.ErrCode.StartsWith(R051))
                    {
                        // サーバ時刻を保存
                        this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.MyReserveInfoInstance.SvrDate);
                    }

                    // Server code 02020001 is rejected, so when the server holds no reservation
                    // the call ends quietly; ReqAcquireMyReserved has already cleared the local
                    // reservation by then, so no package stays marked reserved.
                    if (IsErrCodeValid(nmEx))
                    {
                        ++cnt;
                        SrvException(nmEx, cnt);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:AcquireMyReserved():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.CommunicateRetryCnt);
        }

        #endregion

        #region 内部メソッド

        /// <summary>
        /// My予約登録を行う
        /// </summary>
        private void ReqEntryMyReserved(DateTime dtResFrom)
        {
            // Builds a register request for the first new target package and copies the start, end
            // and download time from the reply into that package.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ReqEntryMyReserved() call.");
            
            // My予約登録要求
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約登録：予約開始日時[{0}]", dtResFrom.ToString("yyyy/MM/dd HH:mm"));

            // Only a package in RES_NONE can be registered; once it is marked RES_FINISH below,
            // GetNewTargetPackage skips it and GetUpdTargetPackage finds it.
            DownloadPackage targetPkg = GetNewTargetPackage();
            if (targetPkg != null)
            {
                // Package id, distribution kind, sizes and speed are sent as strings, and the
                // requested start uses yyyy/MM/dd HH:mm; the window stored below comes from the
                // reply, not from dtResFrom.
                ReqMyReserve reqMyReserve = new ReqMyReserve();
                reqMyReserve.Pid = this._mapSDInstance.Pid;
                reqMyReserve.DisKind = ((int)ToDLMGRDef(targetPkg.MapType)).ToString();
                reqMyReserve.DataDetail = targetPkg.MapId;
                reqMyReserve.MapSize = targetPkg.PackageSize.ToString();
                reqMyReserve.StrSize = targetPkg.PkgBreakSize.ToString();
                reqMyReserve.Mbps = DLMGR_12MBPS;
                reqMyReserve.ResFrom = dtResFrom.ToString("yyyy/MM/dd HH:mm");

                // My予約登録要求
                this._dlmgrIF.RegMyReserve(reqMyReserve);
                

                // パッケージの予約情報を保存
                targetPkg.ReservedFrom = Convert.ToDateTime(this._dlmgrIF.MyReserveRegInstance.ResFrom);
                // The reply dates are parsed with Convert.ToDateTime under the current culture; if
                // one cannot be parsed, FormatException is thrown after RegMyReserve has returned
                // but before ReservedStatus is set.
                targetPkg.ReservedTo = Convert.ToDateTime(this._dlmgrIF.MyReserveRegInstance.ResTo);
                targetPkg.DlTime = this._dlmgrIF.MyReserveRegInstance.DlTime;
                // Setting RES_FINISH last means the package is marked reserved only once every
                // reply field was copied.
                targetPkg.ReservedStatus = DownloadPackage.Reserved_Status.RES_FINISH;

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約登録：予約開始日時[{0}], 予約終了日時[{1}], DL時間[{2}]", targetPkg.ReservedFrom.ToString("yyyy/MM/dd HH:mm"), targetPkg.ReservedTo.ToString("yyyy/MM/dd HH:mm"), targetPkg.DlTime);

                // サーバ時刻を保存
                this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.MyReserveRegInstance.SvrDate);
            }
            else
            {
                // Falls through without throwing, so EntryMyReserved treats this case as success.
                NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.CONNECT, "My予約登録：対象パッケージがありません。");
            }
        }

        /// <summary>
        /// My予約修正要求を行う
        /// </summary>
        private void ReqChangeMyReserved(DateTime dtResFrom)
        {
            // Same steps as ReqEntryMyReserved, but on the first already reserved package and
            // through the change request and its reply object.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ReqChangeMyReserved() call.");

            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約変更：予約開始日時[{0}]", dtResFrom.ToString("yyyy/MM/dd HH:mm"));

            DownloadPackage targetPkg = GetUpdTargetPackage();
            if (targetPkg != null)
            {
                ReqMyReserve reqMyReserve = new ReqMyReserve();
                reqMyReserve.Pid = this._mapSDInstance.Pid;
                reqMyReserve.DisKind = ((int)ToDLMGRDef(targetPkg.MapType)).ToString();
                reqMyReserve.DataDetail = targetPkg.MapId;
                reqMyReserve.MapSize = targetPkg.PackageSize.ToString();
                reqMyReserve.StrSize = targetPkg.PkgBreakSize.ToString();
                reqMyReserve.Mbps = DLMGR_12MBPS;
                reqMyReserve.ResFrom = dtResFrom.ToString("yyyy/MM/dd HH:mm");

                // My予約修正要求
                this._dlmgrIF.ChangeMyReserve(reqMyReserve);

                // パッケージの予約情報を保存
                targetPkg.ReservedFrom = Convert.ToDateTime(this._dlmgrIF.MyReserveChgInstance.ResFrom);
                targetPkg.ReservedTo = Convert.ToDateTime(this._dlmgrIF.MyReserveChgInstance.ResTo);
                targetPkg.DlTime = this._dlmgrIF.MyReserveChgInstance.DlTime;
                // The package keeps RES_FINISH, so it stays the one GetUpdTargetPackage returns.
                targetPkg.ReservedStatus = DownloadPackage.Reserved_Status.RES_FINISH;

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約変更：予約開始日時[{0}], 予約終了日時[{1}], DL時間[{2}]", targetPkg.ReservedFrom.ToString("yyyy/MM/dd HH:mm"), targetPkg.ReservedTo.ToString("yyyy/MM/dd HH:mm"), targetPkg.DlTime);

                // サーバ時刻を保存
                this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.MyReserveChgInstance.SvrDate);
            }
            else
            {
                // With no reserved package the change is skipped with only this warning.
                NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.CONNECT, "My予約変更：対象パッケージがありません。");
            }
        }

        /// <summary>
        /// My予約取得要求を行う
        /// </summary>
        private void ReqAcquireMyReserved()
        {
            // Order matters: the local reservation is cleared before the server is asked, so if
            // the fetch fails or the server has none, no package is left marked reserved from
            // earlier data.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ReqAcquireMyReserved() call.");

            // My予約取得
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約取得");

            DownloadPackage targetPkg = GetUpdTargetPackage();
            if (targetPkg != null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約取得：予約情報を一旦削除します。商品ID[{0}]", targetPkg.MapId);

                // 予約日時取消対策
                targetPkg.ReservedFrom = DATETIME_NULL;
                // DlTime is emptied here and the fetch step below copies only the start and end,
                // so after a fetch DlTime stays empty.
                targetPkg.ReservedTo = DATETIME_NULL;
                targetPkg.DlTime = string.Empty;
                targetPkg.ReservedStatus = DownloadPackage.Reserved_Status.RES_NONE;
            }

            // If this request throws, the clearing above has already happened and the server date
            // at the end is not saved.
            this._dlmgrIF.GetMyReserveInfo(this._mapSDInstance.Pid);

            // The package is matched by MapId against the reply, so it may differ from the one
            // just cleared, and it is searched in every item with or without DownloadAssign.
            DownloadPackage targetReservedPkg = GetRsvTargetPackage();
            if (targetReservedPkg != null)
            {
                // パッケージの予約情報を保存
                targetReservedPkg.ReservedFrom = Convert.ToDateTime(this._dlmgrIF.MyReserveInfoInstance.ResFrom);
                targetReservedPkg.ReservedTo = Convert.ToDateTime(this._dlmgrIF.MyReserveInfoInstance.ResTo);

                // Marking RES_FINISH makes this package the one GetUpdTargetPackage returns for
                // later change and delete calls.
                targetReservedPkg.ReservedStatus = DownloadPackage.Reserved_Status.RES_FINISH;

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約取得：予約情報を取得しました。商品ID[{0}]", targetReservedPkg.MapId);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約取得：予約開始日時[{0}], 予約終了日時[{1}]", targetReservedPkg.ReservedFrom.ToString("yyyy/MM/dd HH:mm"), targetReservedPkg.ReservedTo.ToString("yyyy/MM/dd HH:mm"));
            }
            else
            {
                // When no local package matches the reply nothing is marked reserved, but the
                // server date is still saved.
                NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.CONNECT, "My予約取得：予約済みパッケージがありません。");
            }

            // サーバ時刻を保存
            this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.MyReserveInfoInstance.SvrDate);
        }

        /// <summary>
        /// My予約削除要求を行う
        /// </summary>
        private void ReqDelMyReserved()
        {
            // Server first, local second: if DeleteMyReserve throws, the package keeps its
            // reservation unless the caller handles the not-found case, as DelMyReserved does.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DelMyReserved() call.");

            // My予約削除
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約削除");

            this._dlmgrIF.DeleteMyReserve(this._mapSDInstance.Pid);

            // サーバ時刻を保存
            this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.MyReserveDelInstance.SvrDate);


            // The reset goes to the package GetUpdTargetPackage returns, the same one change
            // requests use.
            DownloadPackage targetPkg = GetUpdTargetPackage();
            if (targetPkg != null)
            {
                // パッケージの予約情報を削除
                targetPkg.ReservedFrom = DATETIME_NULL;
                targetPkg.ReservedTo = DATETIME_NULL;
                targetPkg.DlTime = string.Empty;
                targetPkg.ReservedStatus = DownloadPackage.Reserved_Status.RES_NONE;
            }
        }

        /// <summary>
        /// ダウンロード要求
        /// </summary>
        private void ReqDownloadReq(DownloadPackage targetPkg, string strUrl)
        {
            // Builds a begin request for targetPkg and the given URL; a null targetPkg fails at
            // the log line below with NullReferenceException.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ReqDownloadReq() call.");

            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "ダウンロード要求：パッケージ名[{0}]", targetPkg.PackageName);

            // ダウンロード開始要求
            ReqDownloadBegin downloadBegin = new ReqDownloadBegin();
            // Same field encoding as the reservation requests, plus the download URL; DisKind
            // comes from ToDLMGRDef.
            downloadBegin.Pid = this._mapSDInstance.Pid;
            downloadBegin.DisKind = ((int)ToDLMGRDef(targetPkg.MapType)).ToString();
            downloadBegin.DataDetail = targetPkg.MapId;
            downloadBegin.MapSize = targetPkg.PackageSize.ToString();
            downloadBegin.StrSize = targetPkg.PkgBreakSize.ToString();
            downloadBegin.Mbps = DLMGR_12MBPS;
            downloadBegin.Url = strUrl;

            this._dlmgrIF.DownloadBeginReq(downloadBegin);

            // DlInfoIns is replaced only after DownloadBeginReq returned, so a failed begin keeps
            // the id of the previous download, which DownloadFinish then uses.
            this._dlInfoIns = new DlInfo();
            DlInfo.SetDlInfo(this._dlmgrIF.DownloadBeginInstance, this._dlInfoIns);

            // サーバ時刻を保存
            this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.DownloadBeginInstance.SvrDate);
        }

        /// <summary>
        /// My予約登録を行う
        /// </summary>
        private void EntryMyReservedFor02120002(DateTime dtResFrom)
        {
            // Recovery sequence: delete the reservation, then register it again at dtResFrom. A
            // retryable failure in either step restarts from the delete, and the loop limit is
            // ConfigInfo.DlmgrErrRetryCnt.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:EntryMyReservedFor02120002() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                // The inner try blocks decide per step; the outer catch clauses receive what the
                // inner ones rethrow or what SrvExceptionReturned throws, log that recovery
                // failed, and rethrow.
                try
                {
                    //--------------------------
                    // My予約削除
                    //--------------------------

                    try
                    {
                        // My予約削除を行う
                        ReqDelMyReserved();
                    }
                    catch (NMException nmEx)
                    {
                        // An error IsErrCodeValid rejects is swallowed and control falls through
                        // to the register step; for example, an R051 error with server code
                        // 02220001 still leads to registration.
                        if (IsErrCodeValid(nmEx))
                        {
                            ++cnt;
                            // SrvExceptionReturned either sleeps and returns, so continue starts
                            // the sequence again, or throws once cnt passes DlmgrErrRetryCnt or
                            // the error is not one it retries.
                            SrvExceptionReturned(nmEx, cnt, "02120002");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions go on to the outer catch(Exception), which logs and
                        // rethrows them.
                        throw ex;
                    }

                    //--------------------------
                    // My予約登録
                    //--------------------------
                    try
                    {
                        // My予約登録要求
                        ReqEntryMyReserved(dtResFrom);
                    }
                    catch (NMException nmEx)
                    {
                        // A rejected code in the register step is swallowed too, and the loop ends
                        // at the final break.
                        if (IsErrCodeValid(nmEx))
                        {
                            ++cnt;
                            SrvExceptionReturned(nmEx, cnt, "02120002");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                catch (NMException nmEx)
                {
                    // Reached when SrvExceptionReturned gives up or refuses a DLMGR code; the
                    // error is logged as a failed recovery and rethrown.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "My予約登録：状態を復帰できませんでした。：[{0}]", nmEx.ErrCode);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:EntryMyReservedFor02120002():例外発生", nmEx);
                    throw nmEx;
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:EntryMyReservedFor02120002():例外発生", ex);
                    throw ex;
                }
                // Reached after both steps complete or are skipped as non-retryable.
                break;
            } while (cnt <= ConfigInfo.DlmgrErrRetryCnt);
        }

        /// <summary>
        /// My予約変更を行う
        /// </summary>
        private void ChangeMyReservedFor02320002(DateTime dtResFrom)
        {
            // Refreshes the reservation through ReqAcquireMyReserved; attempts count against
            // DlmgrErrRetryCnt, but SrvException tests CommunicateRetryCnt and sleeps
            // RetryInterval.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ChangeMyReservedFor02320002() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                try
                {
                    // My予約取得要求
                    ReqAcquireMyReserved();
                }
                catch (NMException nmEx)
                {
                    // With repeated connection errors the smaller limit decides: if
                    // DlmgrErrRetryCnt is 1 and CommunicateRetryCnt is 3, two attempts are made
                    // and the loop condition then ends the method without an exception.
                    if (IsErrCodeValid(nmEx))
                    {
                        ++cnt;
                        SrvException(nmEx, cnt);
                        continue;
                    }
                    else
                    {
                        // Rejected codes, such as 02020001, end the loop quietly.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ChangeMyReservedFor02320002():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.DlmgrErrRetryCnt);
        }

        /// <summary>
        /// My予約変更を行う
        /// </summary>
        private void ChangeMyReservedFor02320004(DateTime dtResFrom)
        {
            // Recovery sequence: send a FINISH end request without a download id, then the
            // reservation change at dtResFrom; a retryable failure restarts from the end request.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ChangeMyReservedFor02320004() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                try
                {
                    //--------------------------
                    // ダウンロード完了通知
                    //--------------------------
                    try
                    {
                        // ダウンロード完了通知を行う
                        DlFinishReturned(UpdKind.FINISH);
                    }
                    catch (NMException nmEx)
                    {
                        // An end request rejected with a code listed in IsErrCodeValid, for
                        // instance 03120001, is swallowed so the change step still runs.
                        if (IsErrCodeValid(nmEx))
                        {
                            ++cnt;
                            // SrvExceptionReturned retries connection errors, and DLMGR errors
                            // only when the server code equals 02320004; any other DLMGR error is
                            // thrown to the outer catch.
                            SrvExceptionReturned(nmEx, cnt, "02320004");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    //--------------------------
                    // My予約変更
                    //--------------------------
                    try
                    {
                        // My予約修正要求を行う
                        ReqChangeMyReserved(dtResFrom);
                    }
                    catch (NMException nmEx)
                    {
                        // Failures of the change step follow the same rule and restart from the
                        // end request.
                        if (IsErrCodeValid(nmEx))
                        {
                            ++cnt;
                            SrvExceptionReturned(nmEx, cnt, "02320004");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                catch (NMException nmEx)
                {
                    // Logged as a failed recovery before the exception reaches the caller.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "My予約変更：状態を復帰できませんでした。：[{0}]", nmEx.ErrCode);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ChangeMyReservedFor02320004():例外発生", nmEx);
                    throw nmEx;
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:ChangeMyReservedFor02320004():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.DlmgrErrRetryCnt);
        }

        /// <summary>
        /// My予約削除を行う
        /// </summary>
        private void DelMyReservedFor02220002()
        {
            // Recovery sequence: a FINISH end request without download id, then a reservation
            // delete; the server code that SrvExceptionReturned may retry here is 02120002.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DelMyReservedFor02220002() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                try
                {
                    //--------------------------
                    // ダウンロード完了通知
                    //--------------------------
                    try
                    {
                        // ダウンロード完了通知を行う
                        DlFinishReturned(UpdKind.FINISH);
                    }
                    catch (NMException nmEx)
                    {
                        // A rejected end-notice code is swallowed, so the delete is still
                        // attempted.
                        if (IsErrCodeValid(nmEx))
                        {
                            ++cnt;
                            SrvExceptionReturned(nmEx, cnt, "02120002");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    //--------------------------
                    // My予約削除
                    //--------------------------
                    try
                    {
                        // My予約削除を行う
                        ReqDelMyReserved();
                    }
                    catch (NMException nmEx)
                    {
                        // A retryable delete failure restarts the sequence from the end request.
                        if (IsErrCodeValid(nmEx))
                        {
                            ++cnt;
                            SrvExceptionReturned(nmEx, cnt, "02120002");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                catch (NMException nmEx)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "My予約登録：状態を復帰できませんでした。：[{0}]", nmEx.ErrCode);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DelMyReservedFor02220002():例外発生", nmEx);
                    throw nmEx;
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DelMyReservedFor02220002():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.DlmgrErrRetryCnt);
        }

        /// <summary>
        /// ダウンロード要求
        /// </summary>
        private void DownloadReqFor03020020(DownloadPackage targetPkg, string strUrl)
        {
            // Recovery sequence for a begin request: a FINISH end request without download id,
            // then a new begin through ReqDownloadReq, which replaces DlInfoIns on success; DLMGR
            // retries happen only for server code 03020020.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadReqFor03020020() call.");

            // リトライ回数
            int cnt = 0;
            do
            {
                try
                {
                    //--------------------------
                    // ダウンロード完了通知
                    //--------------------------
                    try
                    {
                        // ダウンロード完了通知を行う
                        DlFinishReturned(UpdKind.FINISH);
                    }
                    catch (NMException nmEx)
                    {
                        // Swallowing a rejected end-notice code lets the begin request follow.
                        if (IsErrCodeValid(nmEx))
                        {
                            ++cnt;
                            SrvExceptionReturned(nmEx, cnt, "03020020");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    //--------------------------
                    // ダウンロード要求
                    //--------------------------
                    try
                    {
                        // ダウンロード要求
                        ReqDownloadReq(targetPkg, strUrl);
                    }
                    catch (NMException nmEx)
                    {
                        // A retryable begin failure sends the end request again before the begin
                        // is retried.
                        if (IsErrCodeValid(nmEx))
                        {
                            ++cnt;
                            SrvExceptionReturned(nmEx, cnt, "03020020");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                catch (NMException nmEx)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "ダウンロード要求：状態を復帰できませんでした。：[{0}]", nmEx.ErrCode);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadReqFor03020020():例外発生", nmEx);
                    throw nmEx;
                }
                catch (Exception ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DownloadReqFor03020020():例外発生", ex);
                    throw ex;
                }
                break;
            } while (cnt <= ConfigInfo.DlmgrErrRetryCnt);
        }

        /// <summary>
        /// ダウンロード完了通知を行う
        /// </summary>
        private void DlFinishReturned(UpdKind updKind)
        {
            // Sends an end request that does not depend on DlInfoIns: the download id is sent
            // empty, so no prior begin reply is needed, and no local package or reservation state
            // is changed.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INNER_CALL, NMLOG.FUNCTYPE.CONNECT, "DlMgrMng:DlFinishReturned() call.");

            // ダウンロード終了要求
            ReqDownloadEnd downloadEnd = new ReqDownloadEnd();
            downloadEnd.Pid = this._mapSDInstance.Pid;
            downloadEnd.UpdKind = ((int)updKind).ToString();
            downloadEnd.DlId = "";

            this._dlmgrIF.DownloadEndReq(downloadEnd);

            // サーバ時刻を保存
            this._srvTimesMngIns.SrvTime = Convert.ToDateTime(this._dlmgrIF.DownloadEndInstance.SvrDate);
        }

        /// <summary>
        /// 予約対象となる新規パッケージを取得
        /// </summary>
        private DownloadPackage GetNewTargetPackage()
        {
            // Walks the download list in order and returns the first match, so list order decides
            // which package is reserved or queried.
            foreach (DownloadItem item in this._mapSDInstance.DownLoadMngInstance.DownloadListInstance)
            {
                // Only items with DownloadAssign set are considered for new reservations.
                if (item.DownloadAssign)
                {
                    foreach (DownloadPackage pkg in item.PkgCollection)
                    {
                        // A candidate must be a MAP package, not yet finished downloading and not
                        // reserved; for example, an item with a finished MAP package followed by
                        // an unfinished unreserved one yields the second.
                        if (pkg.PackageType.Equals(DownloadPackage.Package_type.MAP)
                            && !pkg.DownloadStatus.Equals(DownloadPackage.Download_Status.DL_FINISH)
                            && pkg.ReservedStatus.Equals(DownloadPackage.Reserved_Status.RES_NONE))
                        {
                            return pkg;
                        }
                    }
                }
            }

            // Null when nothing qualifies; every caller checks for it and skips its request.
            return null;
        }

        /// <summary>
        /// 予約変更対象となる予約済みパッケージを取得
        /// </summary>
        private DownloadPackage GetUpdTargetPackage()
        {
            // Unlike GetNewTargetPackage, all items are scanned regardless of DownloadAssign, and
            // the first RES_FINISH package in list order is returned.
            foreach (DownloadItem item in this._mapSDInstance.DownLoadMngInstance.DownloadListInstance)
            {
                foreach (DownloadPackage pkg in item.PkgCollection)
                {
                    if (pkg.ReservedStatus.Equals(DownloadPackage.Reserved_Status.RES_FINISH))
                    {
                        return pkg;
                    }
                }
            }

            // Null means no package is reserved locally.
            return null;
        }

        /// <summary>
        /// DLMGRからMy予約対象パッケージを取得
        /// </summary>
        private DownloadPackage GetRsvTargetPackage()
        {
            // Matches on MapId against the DataDetail of the last fetch reply, so it has to run
            // after GetMyReserveInfo has returned.
            foreach (DownloadItem item in this._mapSDInstance.DownLoadMngInstance.DownloadListInstance)
            {
                foreach (DownloadPackage pkg in item.PkgCollection)
                {
                    // Status is not checked; the first package with the same id wins.
                    if (pkg.MapId == this._dlmgrIF.MyReserveInfoInstance.DataDetail)
                    {
                        return pkg;
                    }
                }
            }

            // Null when the reserved id is not in the local list.
            return null;
        }

        /// <summary>
        /// Byte型のため1GB未満を切捨ててGB表示
        /// </summary>
        private string ToGB(UInt64 ulValue)
        {
            // Divides by 1073741824 bytes, which is 1024 cubed, in floating point; for example,
            // 1610612736 bytes gives 1.5.
            double dValue = ulValue / (double)UNIT_GB;
            // F1 rounds to one decimal instead of cutting off, so 1181116006 bytes, just under
            // 1.1, shows as 1.1; the decimal separator follows the current culture.
            return dValue.ToString("F1");
        }

        /// <summary>
        /// DLMGR通信等で発生した例外処理
        /// 上位層で例外にするかリトライ指示を行うかの
        /// 制御をおこなう
        /// </summary>
        private void SrvException(NMException nEx, int iRetryCnt)
        {
            // Decides per error kind whether the caller's loop may retry: returning means retry,
            // throwing ends the loop. Only CONNECTION errors can return.
            if (nEx.ErrKind.Equals(NMException.ERRKIND.CONNECTION))
            {
                // 通信異常の場合
                if (iRetryCnt > ConfigInfo.CommunicateRetryCnt)
                {
                    // cnt has passed the limit: with CommunicateRetryCnt 2 this happens on the
                    // third failure, which is rethrown.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "リトライ回数を超えました。：[{0}]", nEx.ErrCode, nEx);
                    throw nEx;
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "通信障害が発生しました。リトライします。[{0}回目]", iRetryCnt.ToString(), nEx);
                // Blocks the calling thread for ConfigInfo.RetryInterval before the loop retries.
                System.Threading.Thread.Sleep(ConfigInfo.RetryInterval);
            }
            else if (nEx.ErrKind.Equals(NMException.ERRKIND.DLMGR))
            {
                // DLMGR通信 or DL処理でエラーが発生した場合
                if (nEx.ErrCode.StartsWith(R051))
                {
                    // DLMGRエラーコードの場合
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "DLMGRでエラーが発生しました。：[{0}]", nEx.ErrCode, nEx);
                }
                else
                {
                    // DL処理中にエラーが発生した場合
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "通信障害が発生しました。：[{0}]", nEx.ErrCode, nEx);
                }

                // それ以外はそのまま上位層へ
                throw nEx;
            }
            else
            {
                // 通信や配信で発生したエラー以外はそのまま上位層へ
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "通信障害以外のエラーが発生しました。：[{0}]", nEx.ErrCode, nEx);
                // Errors of any other kind are rethrown at once, like the DLMGR branch above,
                // which only chooses its log text by the R051 prefix; neither branch retries.
                throw nEx;
            }
        }

        /// <summary>
        /// DLMGR通信等で発生した例外処理
        /// 上位層で例外にするかリトライ指示を行うかの
        /// 制御をおこなう
        /// </summary>
        private void SrvExceptionReturned(NMException nEx, int iRetryCnt, string strSrvErrCode)
        {
            // Variant for the recovery sequences: connection errors retry against DlmgrErrRetryCnt
            // and DlmgrErrInterval, and a DLMGR error retries too when its code starts with R051
            // and its server code equals strSrvErrCode.
            if (nEx.ErrKind.Equals(NMException.ERRKIND.CONNECTION))
            {

                // 通信異常の場合
                if (iRetryCnt > ConfigInfo.DlmgrErrRetryCnt)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "リトライ回数を超えました。：[{0}]", nEx.ErrCode, nEx);
                    throw nEx;
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "通信障害が発生しました。リトライします。[{0}回目]", iRetryCnt.ToString(), nEx);
                // Waits ConfigInfo.DlmgrErrInterval, not RetryInterval, between recovery attempts.
                System.Threading.Thread.Sleep(ConfigInfo.DlmgrErrInterval);
            }
            else if (nEx.ErrKind.Equals(NMException.ERRKIND.DLMGR))
            {
                // DLMGRでエラーが発生した場合
                if (nEx.ErrCode.StartsWith(R051) && nEx.ServerErrCode == strSrvErrCode)
                {
                    // Matching server errors share one counter with connection errors; with
                    // DlmgrErrRetryCnt 2, the third failure of either sort is thrown.
                    if (iRetryCnt > ConfigInfo.DlmgrErrRetryCnt)
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "リトライ回数を超えました。：[{0}]", nEx.ErrCode, nEx);
                        throw nEx;
                    }
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "強制的に状態を復帰中です。リトライします。[{0}回目]", iRetryCnt.ToString(), nEx);
                    System.Threading.Thread.Sleep(ConfigInfo.DlmgrErrInterval);
                    // Returning lets the caller's continue run the whole sequence again.
                    return;
                }
                else
                {
                    // A DLMGR error with any other code is logged as failing during recovery and
                    // thrown below.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "状態復帰中にDLMGRでエラーが発生しました。：[{0}]", nEx.ErrCode, nEx);
                }
                throw nEx;
            }
            else
            {
                // 通信や配信で発生したエラー以外はそのまま上位層へ
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CONNECT, "通信障害以外のエラーが発生しました。：[{0}]", nEx.ErrCode, nEx);
                throw nEx;
            }
        }

        /// <summary>
        /// DLMGR側の定義の値に変換して返す
        /// </summary>
        private DisKind ToDLMGRDef(DownloadPackage.Map_type pkgType)
        {
            // Maps the package map type onto the kind the manager requests carry; callers send
            // (int) of the result, so ALL becomes "0" and DIF "1".
            switch (pkgType)
            {
                case DownloadPackage.Map_type.ALL:
                    return DisKind.ALL;

                case DownloadPackage.Map_type.DIF:
                    return DisKind.DIF;

                // Unknown map types are logged and sent as DIF, so a request still goes out
                // instead of failing.
                default:
                    NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.CONNECT, "未登録の列挙値です。:[{0}]", pkgType.ToString());
                    return DisKind.DIF;
            }
        }

        /// <summary>
        /// リトライ可能なエラーであるかを判定
        /// </summary>
        private bool IsErrCodeValid(NMException nmEx)
        {
            // Retryable by default: any code not starting with R051, and any R051 code with an
            // unlisted server code, returns true and goes on to SrvException, which still retries
            // only connection errors.
            bool val = true;

            if (nmEx.ErrCode.StartsWith(R051))
            {
                // A switch on a null string matches no case, so a null server code leaves the
                // result true.
                switch (nmEx.ServerErrCode)
                {
                    // The eight listed server codes return false; the public callers then break
                    // their loop and return without an exception, while the recovery sequences
                    // move on to their next step.
                    case "01020001":
                        // 配信スケジュールなし後は変化がないので
                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "配信スケジュール:配信スケジュールがありません。：[{0}]", nmEx.ErrCode);
                        val = false;
                        break;

                    case "02020001":
                        // My予約が存在しない場合
                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約取得:予約情報がありません。：[{0}]", nmEx.ErrCode);
                        val = false;
                        break;

                    case "02220001":
                        // 削除対象データがない場合
                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "My予約削除:削除対象データがありません。：[{0}]", nmEx.ErrCode);
                        val = false;
                        break;

                    case "03120001":
                        // ダウンロード処理を開始していない場合
                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "ダウンロード完了通知:ダウンロード処理を開始していません。：[{0}]", nmEx.ErrCode);
                        val = false;
                        break;

                    case "03120002":
                        // 既に完了のダウンロードを完了通知しようとした時
                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "ダウンロード完了通知:ダウンロードをしているが、既に完了しています。：[{0}]", nmEx.ErrCode);
                        val = false;
                        break;

                    case "03120004":
                        // 既にキャンセルのダウンロードを完了通知しようとした時
                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "ダウンロード完了通知:ダウンロードをしているが、既にキャンセルしています。：[{0}]", nmEx.ErrCode);
                        val = false;
                        break;

                    case "03120008":
                        // ダウンロードは完了したが、通知を行うまえにネットワークが切断されてしまった場合
                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "ダウンロード完了通知:ダウンロードをしているが、既に切断されています。：[{0}]", nmEx.ErrCode);
                        val = false;
                        break;

                    case "03220001":
                        // 接続通知する時に、ダウンロード中のものがない場合
                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CONNECT, "接続通知:ダウンロード中のものがありません。：[{0}]", nmEx.ErrCode);
                        val = false;
                        break;
                }
            }

            return val;
        }

        #endregion
    }
}
