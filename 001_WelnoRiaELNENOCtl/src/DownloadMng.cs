using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ComponentModel;
using System.Text;
using System.Threading;

using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.Srv;

namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>
    /// ダウンロードクラス
    /// </summary>
    public class DownloadMng
    {
        #region コンストラクタ
        /// <summary>
        /// The argument is cast to MapSDInfo, so any other non-null type throws
        /// InvalidCastException here. The three communication interfaces are created once and
        /// reused for every server call this instance makes.
        /// </summary>
        public DownloadMng(object obj)
        {
            // SDカード情報クラスのインスタンス生成
            _mapSDInstance = (MapSDInfo)obj;

            _valroTiaIF = new ValroTiaIF();
            _cicAccessIF = new CICAccessIF();
            _saOpconLmgrIF = new ValroTiaOpconLmgrIF();
            
            //更新情報取得可否設定
            string GetDlList = ConfigurationSettings.AppSettings["GetDlList"];
            if (!string.IsNullOrEmpty(GetDlList))
            {
                // Only the exact lowercase text "false" turns off server list retrieval; a missing
                // or empty setting, "False" or any other value leaves _getDlList true.
                if ("false".Equals(GetDlList))
                {
                    _getDlList = false;
                }
            }

        }
        #endregion

        #region 変数定義
        private const string STR_CLASSNAME = "DownloadMng";
        /// <summary>
        /// Appended after the class and method name in CRITICAL log lines.
        /// </summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";

        //通信IFクラス
        private ValroTiaIF _valroTiaIF = null;
        private CICAccessIF _cicAccessIF = null;
        private ValroTiaOpconLmgrIF _saOpconLmgrIF = null;
        
        //SDカード情報クラス
        private MapSDInfo _mapSDInstance = null;

        //ダウンロードリスト情報コレクション
        private List<DownloadItem> _itemCollection = null;
        /// <summary>
        /// Holds the item list from before the last server fetch, for IsNewPackage to compare
        /// against. It starts as an empty list, so on the first fetch any server item makes the
        /// counts differ and the result is true.
        /// </summary>
        private List<DownloadItem> _itemCollectionTemp = new List<DownloadItem>();

        // UI層Noticeイベント呼び出し
        private BackgroundWorker _bgWorker = null;
        /// <summary>
        /// The worker, its event args and the two size totals are set by PackageDownload or
        /// ResumeDownload before each transfer and are read by the progress callbacks.
        /// _ulDlFinishSize is the bytes of packages finished earlier in this run, and
        /// _ulDlTotalSize is the run total from GetDownloadSize.
        /// </summary>
        private DoWorkEventArgs _doWorkEvent = null;
        private ulong _ulDlFinishSize = 0;
        private ulong _ulDlTotalSize = 0;

        #endregion

        #region プロパティ
        /// <summary> ダウンロードリスト情報クラス インスタンス取得</summary>
        public List<DownloadItem> DownloadListInstance
        {
            // Returns the live list, not a copy; it stays null until GetUpdateInfo or
            // GetPCDownloadInfo has run.
            get { return _itemCollection; }
        }
        /// <summary> 外部予約済み有無</summary>
        public bool OutsideReserved
        {
            // Reset and set only by DelOutsidePkgInfo, so it reflects the last server fetch.
            get { return _outsideReserved; }
        }
        /// <summary> ライセンス情報インスタンス取得</summary>
        public List<LicenceInfo> LicenceListInstance
        {
            // Null until GetDevLicenceList has run; it is replaced by a new list on every call of
            // that method.
            get { return _licenceCollection; }
        }
        
        /// <summary> ダウンロードでサーバ通信するとき、ダウンロードリスト情報クラス インスタンス取得</summary>
        private DownloadPackage _downloadPackage = null;
        /// <summary>
        /// Both thread fields are non-null only between ThreadControl START and END, and END uses
        /// them to stop and join the keep-alive thread.
        /// </summary>
        private Thread _dlConnectThread = null;
        private DlConnectThread _dlThread = null;
        private enum ThreadCtl
        {
            START,
            END
        }

        //外部予約フラグ
        private bool _outsideReserved = false;

        //ライセンス情報コレクション
        private List<LicenceInfo> _licenceCollection = null;

        //DLリスト情報取得可否判定用
        private bool _getDlList = true;

        #endregion

        #region 公開メソッド
        /// <summary>
        /// サーバから取得したダウンロードリスト(INFO.XML)をクラスへ登録。
        /// </summary>
        /// <returns></returns>
        public bool ReceivedDownloadList()
        {
            // The licence list is loaded first because GetUpdateInfo calls SetLicenceValid and
            // SetLicenceRemain, which iterate _licenceCollection and would fail on a null list.
            // The server fetch replaces _itemCollection, and DelOutsidePkgInfo filters that fresh
            // server list before the PC-side info is merged into it.
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "ReceivedDownloadList() call.");

                // MapSD_Information更新
                GetDevLicenceList();
                if (_getDlList)
                {
                    // サーバから取得
                    GetSrvUpdateInfo();
                    // 外部でダウンロード済みpackageをItemCollectionから削除
                    DelOutsidePkgInfo();
                }

                // PCから取得
                GetPCDownloadInfo();

                // Items left with Place PC are deleted together with their folders only after a
                // server fetch; with the setting off, PC-only items and folders are kept.
                if (_getDlList)
                {
                    // サーバ側の削除状態をPCへ反映
                    DelDownloadFile();
                }

                // 新着データの確認
                return IsNewPackage();
            }
            catch (NMException nEx)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "ReceivedDownloadList()" + STR_EXCEPTION_STRING, nEx);
                // Both handlers log at CRITICAL and rethrow, so the caller receives the exception
                // after it is logged.
                throw nEx;
            }
            catch (Exception ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "ReceivedDownloadList()" + STR_EXCEPTION_STRING, ex);
                throw ex;
            }
        }

        /// <summary>
        /// ダウンロードを行う
        /// </summary>
        /// <param name="bgWorker"></param>
        /// <param name="e"></param>
        public void Download(BackgroundWorker bgWorker, DoWorkEventArgs e)
        {
            try
            {
                // PC state is merged again first, so packages finished in an earlier run are
                // counted as done by IsDownloadFinish.
                NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "Download() call.");
                
                // PCから取得
                GetPCDownloadInfo();

                // When every assigned package already passes IsPackageEqual, the method returns
                // without changing the end status; the finally block still runs BackSuspend.
                if (IsDownloadFinish())
                {
                    return;
                }

                // スタンバイ抑止解除
                NmPCInformation.CancelSuspend();

                // DownloadStart sets e.Cancel when the worker's cancellation is seen, and that
                // flag chooses the end status recorded next.
                DownloadStart(bgWorker, e);

                if (e.Cancel)
                {
                    SetEndStatus(MapSDMng.MapSD_Status.DOWNLOAD_CANCEL);
                }
                else
                {
                    SetEndStatus(MapSDMng.MapSD_Status.DOWNLOAD_FINISH);
                }
                
            }
            catch (IOException ioEx)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "Download()" + STR_EXCEPTION_STRING, ioEx);

                // GetHRForException returns the exception's HRESULT. One specific code becomes a
                // DIALOG error that carries the destination name, and any other IOException
                // becomes an ABORT error; both use code R02008. This path leaves the end status
                // unchanged, unlike the two handlers below.
                uint code = (uint)System.Runtime.InteropServices.Marshal.GetHRForException(ioEx);
                if (0x80070013u == code)
                {
                    List<string> lstNames = new List<string>();
                    lstNames.Add("ダウンロード先");
                    throw new NMException("R02008", NMException.ERRKIND.DIALOG, lstNames, ioEx);
                }
                throw new NMException("R02008", NMException.ERRKIND.ABORT, ioEx);
               
            }
            catch (NMException nEx)
            {
                // DOWNLOAD_ERROR is recorded before rethrowing; SetEndStatus writes to the card
                // file only when the status actually changes.
                SetEndStatus(MapSDMng.MapSD_Status.DOWNLOAD_ERROR);
                NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "Download()" + STR_EXCEPTION_STRING, nEx);
                throw nEx;
            }
            catch (Exception ex)
            {
                SetEndStatus(MapSDMng.MapSD_Status.DOWNLOAD_ERROR);
                NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "Download()" + STR_EXCEPTION_STRING, ex);
                throw ex;
            }
            finally
            {
                // スタンバイ抑止解除を保存
                NmPCInformation.BackSuspend();
            }
        }

        /// <summary>
        /// ダウンロード対象ファイルのサイズ取得
        /// </summary>
        /// <returns></returns>
        public ulong GetDownloadSize()
        {
            // Sums PackageSize over packages not yet DL_FINISH in items with DownloadAssign set,
            // and a partly downloaded package counts at its full size. Example: an assigned item
            // holding a finished 100-byte package and a 250-byte DL_ING package gives 250.
            ulong ret = 0;
            foreach (DownloadItem item in _itemCollection)
            {
                if (item.DownloadAssign)
                {
                    foreach (DownloadPackage pkg in item.PkgCollection)
                    {
                        if (pkg.DownloadStatus != DownloadPackage.Download_Status.DL_FINISH)
                        {
                            ret += pkg.PackageSize;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// ファイルが全て存在しているか判定
        /// </summary>
        /// <param name="pkg"></param>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public bool IsPackageEqual(DownloadPackage pkg, string strPath)
        {
            // Tells whether a package is fully present in strPath. For ZIP status the file must
            // exist, have no resume break point and match PackageSize exactly, and a PROGRAM
            // package must also pass the SHA-256 check. For UNZIP status only MAP packages are
            // checked, by the total size of the MapId folder. Any other status or type leaves the
            // result false.
            bool isRet = false;
            string strFile = Path.Combine(strPath, pkg.PackageName);
            switch (pkg.PackageStatus)
            {
                case DownloadPackage.Package_Status.ZIP:
                    if (File.Exists(strFile))
                    {
                        // レジュームダウンロード判定
                        if (pkg.PkgBreakSize != 0)
                        {
                            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION, "レジュームダウンロード中。ファイル名：[{0}]",strFile);
                            // A non-zero PkgBreakSize marks a partial transfer, so the file counts
                            // as incomplete without its size being read.
                            return false;
                        }
                        
                        // ファイルサイズチェック（念のため）
                        FileInfo fInfo = new FileInfo(strFile);
                        // The file length must equal PackageSize exactly; a shorter or longer file
                        // makes the package incomplete.
                        if (!pkg.PackageSize.Equals((ulong)(fInfo.Length)))
                        {
                            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "ファイルサイズ異常。ファイル名[{0}],パッケージサイズ[{1}],ファイルサイズ[{2}]", strFile,pkg.PackageSize.ToString(),fInfo.Length.ToString());
                            return false;
                        }

                        // チェックサムチェック
                        if (DownloadPackage.Package_type.PROGRAM.Equals(pkg.PackageType))
                        {
                            // Only PROGRAM packages have a checksum to compare; map zips pass on
                            // size alone.
                            if (!CheckSumCheck(pkg, strPath))
                            {
                                NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "チェックサム値異常。ファイル名：[{0}]",strFile);
                                return false;
                            }
                        }

                        NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION, "ダウンロード済みファイル名：[{0}]", strFile);

                        isRet = true;
                    }
                    break;
                case DownloadPackage.Package_Status.UNZIP:
                    if (DownloadPackage.Package_type.MAP.Equals(pkg.PackageType))
                    {
                        // An unzipped map lives in a folder named after MapId, and the size of
                        // that whole folder is compared with PackageSize.
                        DirectoryInfo dInfo = new DirectoryInfo(Path.Combine(strPath, pkg.MapId));
                        ulong ulPkgSize = pkg.PackageSize;
                        if (!ulPkgSize.Equals(((ulong)NmPCInformation.GetFolderSize(dInfo))))
                        {
                            //ファイルサイズチェック
                            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "地図データ解凍後フォルダサイズ異常。フォルダ名：[{0}]", dInfo.Name);
                            return false;
                        }
                        NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION, "地図データ解凍後フォルダ名：[{0}]", dInfo.Name);
                        isRet = true;
                    }
                    break;
            }
            // The status file and, for maps, the licence file must sit beside the package. The
            // status file swaps the package's extension for ".status", the licence file's name is
            // made by replacing "zip" in the path, and a missing one makes the package incomplete
            // even when the data checks pass.
            if (!File.Exists(Path.ChangeExtension(strFile, ".status")))
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "ステータスファイル登録無し。ファイル名：[{0}]", Path.ChangeExtension(strFile, ".status"));
                isRet = false;
            }
            
            // MAPのライセンスステータスファイル確認
            if (DownloadPackage.Package_type.MAP.Equals(pkg.PackageType))
            {
                // Replace changes every "zip" in the full path, folder names included. For
                // example, a path ending in \m1.zip is checked as \m1.licence.
                if (!File.Exists(strFile.Replace("zip", "licence")))
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "ライセンスファイル登録無し。ファイル名：[{0}]", strFile.Replace("zip", "licence"));
                    isRet = false;
                }
            }
            return isRet;
        }

        /// <summary>
        /// ファイルレジューム状態か判定
        /// </summary>
        /// <param name="pkg"></param>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public bool IsResumePackage(DownloadPackage pkg, string strPath)
        {
            // True only when the file exists, has a non-zero break point equal to its current
            // length, and the status file and, for maps, the licence file exist. Example:
            // PkgBreakSize 4096 with a 4096-byte file can resume, while a 4000-byte file cannot.
            bool isRet = false;
            string strFile = Path.Combine(strPath, pkg.PackageName);
            if (File.Exists(strFile))
            {
                if (0 == pkg.PkgBreakSize)
                {
                    return false;
                }
                // ファイルサイズチェック
                FileInfo fInfo = new FileInfo(strFile);
                ulong ulPkgBreakSize = pkg.PkgBreakSize;
                if (ulPkgBreakSize.Equals((ulong)fInfo.Length))
                {
                    isRet = true;
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "レジューム確認 ファイルサイズ異常。ファイル名[{0}],パッケージサイズ[{1}],ファイルサイズ[{2}]", strFile, pkg.PkgBreakSize.ToString(), fInfo.Length.ToString());
                    isRet = false;
                }
            }
            // Even a size match is rejected without the status file, because resuming relies on
            // the recorded state.
            if (!File.Exists(Path.ChangeExtension(strFile, ".status")))
            {
                isRet = false;
            }

            // MAPのライセンスステータスファイル確認
            if (DownloadPackage.Package_type.MAP.Equals(pkg.PackageType))
            {
                if (!File.Exists(strFile.Replace("zip", "licence")))
                {
                    isRet = false;
                }
            }
            return isRet;
        }

        /// <summary>
        /// 初回起動日登録
        /// </summary>
        public void RegistDevStartDate()
        {
            // Copies the card's MapUpdInfo entries into a RegStartDateData and sends it with
            // RegStartDate, using the shared retry loop.
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "RegistDevStartDate() call.");
            
            // iRetryCnt counts failed attempts, and SrvException throws once it exceeds
            // CommunicateRetryCnt. With a setting of 3, an SDR_ERRORMSG error allows at most 4
            // attempts; any other error kind ends the loop on the first failure.
            int iRetryCnt = 0;
            do
            {
                try
                {
                    RegStartDateData recoveryStartUpdData = new RegStartDateData();

                    // リカバリ情報設定
                    recoveryStartUpdData.Pid = _mapSDInstance.Pid;
                    recoveryStartUpdData.ActivateDate = _mapSDInstance.MapUpdInfo["ACTIVATEDATE"].ToString();
                    recoveryStartUpdData.FreeUpdateDate = _mapSDInstance.MapUpdInfo["FREEUPDATEDATE"].ToString();
                    recoveryStartUpdData.PaidUpdateDate = _mapSDInstance.MapUpdInfo["PAIDUPDATEDATE"].ToString();
                    recoveryStartUpdData.WebUpdateDate = _mapSDInstance.MapUpdInfo["WEBUPDATEDATE"].ToString();
                    recoveryStartUpdData.WebUpdateAdminDate = _mapSDInstance.MapUpdInfo["WEBUPDATEADMINDATE"].ToString();
                    recoveryStartUpdData.MarketDevStartDate = _mapSDInstance.MapUpdInfo["MARKETDEVSTARTDATE"].ToString();
                    recoveryStartUpdData.Reserve1 = _mapSDInstance.MapUpdInfo["RESERVE1"].ToString();
                    recoveryStartUpdData.Reserve2 = _mapSDInstance.MapUpdInfo["RESERVE2"].ToString();
                    recoveryStartUpdData.DetectionKey = _mapSDInstance.MapUpdInfo["DETECTIONKEY"].ToString();

                    // 通信処理
                    _saOpconLmgrIF.RegStartDate(recoveryStartUpdData);
                    // Success leaves the loop at once, so the while condition is reached only
                    // after a failure.
                    break;
                }
                catch (NMException e)
                {
                    iRetryCnt++;
                    SrvException(e, iRetryCnt);
                    // Goes to the while condition, which is still true because SrvException would
                    // already have thrown past the limit.
                    continue;   // リトライ
                }
                catch (Exception e)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "RegistDevStartDate()" + STR_EXCEPTION_STRING, e);
                    // Exceptions other than NMException are not retried.
                    throw e;
                }
            } while (iRetryCnt <= ConfigInfo.CommunicateRetryCnt);
            
        }

        /// <summary>
        /// デバイスライセンスリストの取得
        /// </summary>
        public void GetDevLicenceList()
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "GetDevLicenceList() call.");

            int iRetryCnt = 0;
            do
            {
                try
                {
                    string strPid = _mapSDInstance.Pid;

                    // A new list is created for each attempt, so entries from a failed attempt are
                    // dropped. This list is the one IsLicenceValid and SetLicenceRemain read
                    // later.
                    _licenceCollection = new List<LicenceInfo>();

                    // 通信処理
                    _saOpconLmgrIF.GetLicenceInfo(strPid, _licenceCollection);
                    break;
                }
                catch (NMException e)
                {
                    iRetryCnt++;
                    SrvException(e, iRetryCnt);
                    continue;   // リトライ
                }
                catch (Exception e)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "GetDevLicenceList()" + STR_EXCEPTION_STRING, e);
                    throw e;
                }
            } while (iRetryCnt <= ConfigInfo.CommunicateRetryCnt);
        }

        /// <summary>
        ///  ライセンスの状態確認しライセンスフラグをセット
        /// </summary>
        /// <param name="item"></param>
        public void SetLicenceValid(DownloadItem item)
        {
            // Starts true and becomes false at the first MAP package whose licence check fails:
            // ALL map packages need a valid ALL licence and DIF packages a valid PART licence.
            // Items with no map packages, or with other map types, stay true.
            item.Licence = true;    //初期化

            foreach(DownloadPackage pkg in item.PkgCollection)
            {
                if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                {
                    switch(pkg.MapType)
                    {
                        case DownloadPackage.Map_type.ALL:
                            if (!IsLicenceValid(LicenceInfo.Licence_ItemName.ALL))
                            {
                                item.Licence = false;
                                return;
                            }
                            break;
                        case DownloadPackage.Map_type.DIF:
                            if (!IsLicenceValid(LicenceInfo.Licence_ItemName.PART))
                            {
                                item.Licence = false;
                                return;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// マップのライセンスチェック
        /// </summary>
        /// <param name="licName"></param>
        /// <returns></returns>
        public bool IsLicenceValid(LicenceInfo.Licence_ItemName licName)
        {
            // True when any entry has the given item name and a true LicenceStatus(); an empty
            // list gives false.
            bool isRet = false;

            foreach (LicenceInfo info in _licenceCollection)
            {
                if ((info.ItemName() == licName) && info.LicenceStatus())
                {
                    isRet = true;
                    break;
                }
            }
            return isRet;
        }
        #endregion

        #region プライベート関数
        /// <summary>
        /// Webサーバから更新情報を取得
        /// </summary>
        private void GetSrvUpdateInfo()
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "GetSrvUpdateInfo() call.");

            // Same retry loop as the other server calls, wrapped around GetUpdateInfo.
            int iRetryCnt = 0;
            do
            {
                try
                {
                    GetUpdateInfo();
                    break;
                }
                catch (NMException e)
                {
                    iRetryCnt++;
                    SrvException(e, iRetryCnt);
                    continue;   // リトライ
                }
                catch (Exception e)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "GetSrvUpdateInfo()" + STR_EXCEPTION_STRING, e);
                    throw e;
                }
            } while (iRetryCnt <= ConfigInfo.CommunicateRetryCnt);
        }
        
        /// <summary>
        /// 更新情報取得
        /// </summary>
        private void GetUpdateInfo()
        {
            // Builds the update request from card values, calls the service, then rebuilds
            // _itemCollection from its response and sets each item's licence flag and city-licence
            // remainder.
            UpdateInfoRequestData param = new UpdateInfoRequestData();
            param.ModelNo = _mapSDInstance.ModelNo;
            param.SerialNo = _mapSDInstance.SerialNo;
            param.TargetId = _mapSDInstance.TargetId;
            param.ProgPackVer = _mapSDInstance.PkgVersion;  //更新システムバージョン
            param.IdCode = _mapSDInstance.IdCode;
            param.MapVerAll = _mapSDInstance.AllMapId;
            param.MapVerDiff = _mapSDInstance.DifMapId;
            // When no downloaded package version is recorded, the versions registered on the card
            // are sent.
            if (_mapSDInstance.PkgVersionDL.Equals(String.Empty))
            {
                //サーバから最新取得できない場合は、SDに登録されている値を利用する
                param.ProgPackVer = _mapSDInstance.PkgVersion;  //更新システムバージョン
                param.ModuleInfo = _mapSDInstance.ProgramVersion;  //プログラムバージョン
            }
            else
            {
                //F05xxなので、"F"を外して比較
                if (_mapSDInstance.PkgVersion.Replace("F", "").CompareTo(_mapSDInstance.PkgVersionDL.Replace("F", "")) >= 0)
                {
                    // 最新が取得できている場合
                    param.ProgPackVer = _mapSDInstance.PkgVersion;  //更新システムバージョン
                    // Versions are compared as text after every "F" is removed. Example: card
                    // "F0512" against DL "F0510" compares "0512" with "0510", which is not lower,
                    // so the card's own values are sent. Against DL "F0520" the card value is
                    // lower, and the downloaded versions are sent instead.
                    param.ModuleInfo = _mapSDInstance.ProgramVersion;  //プログラムバージョン
                }
                else
                {
                    // 過去の最新が取得できている場合
                    param.ProgPackVer = _mapSDInstance.PkgVersionDL;  //更新システムバージョン
                    param.ModuleInfo = _mapSDInstance.ProgramVersionDL;  //プログラムバージョン
                }
            }

            param.InitItemId = _mapSDInstance.InitMapId;
            // Free space on the card is sent as text.
            param.SdFreeSpace = _mapSDInstance.MapSDFreeSpace.ToString();

            //IF処理実行
            if (!_mapSDInstance.IsRecovery)
            {
                // Outside recovery, both file path arguments are empty strings. In recovery, two
                // XML files in the card's temp back folder are passed instead.
                _valroTiaIF.GetUpdateInfo(param, String.Empty, String.Empty);
            }
            else
            {
                string strTempBackFld = FolderMng.GetInstance().TempBackFolder(SetFunc.GetInstance().TempFolder, _mapSDInstance.Pid);
                _valroTiaIF.GetUpdateInfo(param, Path.Combine(strTempBackFld, "UdugInfo.xml"), Path.Combine(strTempBackFld, "ProgmgrDetail.xml"));
            }
            // The previous list is kept for IsNewPackage before it is replaced. If there was none,
            // the earlier value, at first an empty list, stays.
            if (_itemCollection != null)
            {
                _itemCollectionTemp = _itemCollection;
            }

            //ダウンロードリスト情報コレクション初期化
            _itemCollection = new List<DownloadItem>();

            //インスタンス取得
            DownloadItem.SetItemInfo(_valroTiaIF.UpdateInfoInstance, _itemCollection);

            // Each item's flags are set from _licenceCollection, which GetDevLicenceList must have
            // loaded first.
            foreach (DownloadItem item in _itemCollection)
            {
                //ライセンス状態を確認
                SetLicenceValid(item);
                //市街地図残数
                SetLicenceRemain(item);
            }
        }

        /// <summary>
        /// ダウンロード済み情報取得
        /// </summary>
        private void GetPCDownloadInfo()
        {
            //ダウンロードリスト情報コレクション初期化
            if (_itemCollection == null)
            {
                // A list is created only when none exists. Otherwise the existing list, which may
                // already hold server items from GetUpdateInfo, is passed on.
                _itemCollection = new List<DownloadItem>();
            }

            // The PC-side info is added to the current list rather than to a new one.
            DownloadItem.SetItemInfo(_mapSDInstance, _itemCollection);
        }

        /// <summary>
        /// ダウンロード状態確認
        /// </summary>
        /// <returns></returns>
        private bool IsDownloadFinish()
        {
            // True when every package of every assigned item passes IsPackageEqual in
            // DownloadFolder\SubFolder, and it stops at the first failure. With no assigned items
            // it returns true, so Download does nothing.
            bool isFinish = true;
            
            foreach (DownloadItem item in _itemCollection)
            {
                if (item.DownloadAssign)
                {
                    string strFld = Path.Combine(_mapSDInstance.DownloadFolder, item.SubFolder);
                    foreach (DownloadPackage pkg in item.PkgCollection)
                    {
                        if (!IsPackageEqual(pkg, strFld))
                        {
                            isFinish = false;
                            return isFinish;
                        }
                    }
                }
            }
            return isFinish;
        }

        /// <summary>
        /// チェックサムの確認
        /// </summary>
        /// <param name="pkg"></param>
        /// <param name="strDlFld"></param>
        /// <returns></returns>
        private bool CheckSumCheck(DownloadPackage pkg, string strDlFld)
        {
            // For PROGRAM packages it computes SHA-256 through NmZip, writes each byte as two
            // lowercase hex digits and compares the result with PackageSum using exact,
            // case-sensitive equality. Bytes 0x0A and 0xFF become "0aff". A missing file fails,
            // map packages always pass, and any other type fails.
            bool isRet = false;
            if (pkg.PackageType == DownloadPackage.Package_type.PROGRAM)
            {
                string strFile = Path.Combine(strDlFld, pkg.PackageName);
                if (File.Exists(strFile))
                {
                    NmZip zip = new NmZip(strFile);
                    byte[] hash = zip.Sha256HashVal;
                    string fileSum = string.Empty;
                    foreach (byte b in hash)
                    {
                        fileSum += b.ToString("x2");
                    }

                    // プログラムのチェックサムチェック
                    if (pkg.PackageSum.Equals(fileSum))
                    {
                        isRet = true;
                    }
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION, "ダウンロード済みファイルがありません。：[{0}]", strFile);
                }
            }
            else if (pkg.PackageType == DownloadPackage.Package_type.MAP)
            {
                // 地図はチェックサム確認なし
                isRet = true;
            }
            return isRet;
        }

        /// <summary>
        /// ダウンロード開始
        /// </summary>
        /// <param name="e"></param>
        private void DownloadStart(BackgroundWorker bgWorker, DoWorkEventArgs e)
        {
            // フォルダ作成
            FolderMng.GetInstance().CreateFolder(_mapSDInstance.DownloadFolder);

            // ダウンロード対象ファイルのサイズ取得
            ulong ulTotalSize = GetDownloadSize();
            // ulDlSize adds up the sizes of packages finished during this call. Together with
            // ulTotalSize it is the base for progress, e.g. after a 300-byte package finishes, 120
            // bytes into the next of a 1000-byte run reports 42%.
            ulong ulDlSize = 0;

            foreach (DownloadItem item in _itemCollection)
            {
                if (item.DownloadAssign)
                {
                    string strDlFld = Path.Combine(_mapSDInstance.DownloadFolder, item.SubFolder);
                    // Each assigned item gets its own subfolder under the download folder.
                    FolderMng.GetInstance().CreateFolder(strDlFld);

                    //フォルダが存在しレジュームダウンロードでディレクトリが未作成かつ属性が読取専用の場合ディレクトリ属性に通常属性を付与
                    DirectoryInfo dlFolder = new DirectoryInfo(strDlFld);
                    if (dlFolder.Exists)
                    {
                        // Clears a read-only attribute left on the folder, so that files inside it
                        // can be written or deleted.
                        FolderMng.GetInstance().RemoveReadonlyAttribute(dlFolder, FileAttributes.Normal);
                    }
                    
                    // ダウンロード対象ファイルループ
                    foreach (DownloadPackage pkg in item.PkgCollection)
                    {
                        // Finished packages are skipped, and their size stays out of ulTotalSize
                        // too.
                        if (pkg.DownloadStatus != DownloadPackage.Download_Status.DL_FINISH)
                        {
                            // レジュームダウンロードパッケージののダウンロード再開場所設定
                            SetResumeSize(pkg);

                            //ダウンロードサーバURL
                            string strUrl = string.Empty;

                            // ダウンロード要求を送信
                            strUrl = DlReqToDlmgr(pkg, strUrl);

                            // ライセンスファイルのダウンロード
                            try
                            {
                                // If getting the licence fails, the download manager is told the
                                // download ended before rethrowing. This also stops the keep-alive
                                // thread that DlReqToDlmgr may have started.
                                GetMapLicence(pkg, strDlFld);
                            }
                            catch (NMException nEx)
                            {
                                // ダウンロード終了を送信
                                DlFinishToDlmgr(pkg);
                                throw nEx;
                            }
                            catch (Exception ex)
                            {
                                // ダウンロード終了を送信
                                DlFinishToDlmgr(pkg);
                                throw ex;
                            }

                            int iRetryCnt = 0;      // リトライ回数
                            // The retry counter is reset whenever a failed attempt moved
                            // PkgBreakSize past its value at the last reset, so only attempts that
                            // made no progress count toward CommunicateRetryCnt.
                            ulong ulRetryBreakSize = pkg.PkgBreakSize;
                            
                            do
                            {
                                try
                                {
                                    // A positive PkgDlSize, set for instance by SetResumeSize,
                                    // selects chunked transfer; otherwise one request covers the
                                    // whole package or its remainder.
                                    if (pkg.PkgDlSize > 0)
                                    {
                                        ResumeDownload(bgWorker, e, pkg, ulDlSize, ulTotalSize, strDlFld, strUrl);
                                    }
                                    else
                                    {
                                        PackageDownload(bgWorker, e, pkg, ulDlSize, ulTotalSize, strDlFld, strUrl);
                                    }

                                    // Cancellation is checked before the checksum, so a partial
                                    // file is kept and its state exported for a later resume.
                                    if (e.Cancel)
                                    {
                                        //ダウンロードキャンセル時リアルタイムチェックスレッドを止める
                                        if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                                        {
                                            // For maps the keep-alive thread is stopped and the
                                            // manager is told the download was cancelled.
                                            ThreadControl(ThreadCtl.END);
                                            //ダウンロードキャンセルを連携
                                            _mapSDInstance.DlMgrMngIns.DownloadFinish(pkg, DlMgrMng.UpdKind.CANCEL);
                                        }

                                        // 状態記録
                                        pkg.PackageInfoExport(pkg, strDlFld);
                                        // Returns without marking the package finished; later
                                        // packages and items are skipped, and Download then
                                        // records DOWNLOAD_CANCEL.
                                        return;
                                    }

                                    //CheckSum値チェック
                                    if (!CheckSumCheck(pkg, strDlFld))
                                    {
                                        // The break point is reset and the file deleted, so the
                                        // next attempt starts from zero. The thrown SDR_ERRORMSG
                                        // error is caught just below and retried like a
                                        // communication failure.
                                        pkg.PkgBreakSize = 0;

                                        //ファイルを削除
                                        FolderMng.GetInstance().DeleteFile(strDlFld, pkg.PackageName);
                                        throw new NMException("チェックサムエラー", "R02009", NMException.ERRKIND.SDR_ERRORMSG, null);
                                    }
                                    
                                    // ダウンロードOK
                                    if (!e.Cancel)
                                    {
                                        //ダウンロード終了時リアルタイムチェックスレッドを止める
                                        if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                                        {
                                            // For maps, the keep-alive thread stops before the
                                            // manager is told the download finished.
                                            ThreadControl(ThreadCtl.END);
                                            //ダウンロード終了を連携
                                            _mapSDInstance.DlMgrMngIns.DownloadFinish(pkg, DlMgrMng.UpdKind.FINISH);
                                        }

                                        // The package is marked finished with its break point
                                        // cleared and then exported, so a later run or
                                        // IsDownloadFinish sees it as done.
                                        pkg.DownloadStatus = DownloadPackage.Download_Status.DL_FINISH;
                                        pkg.PkgBreakSize = 0;

                                        // 状態記録
                                        pkg.PackageInfoExport(pkg, strDlFld);

                                        // Adds the package to the progress base for the next
                                        // package in this run.
                                        ulDlSize += pkg.PackageSize;
                                    }
                                    break;  // 先に進む
                                }
                                catch (NMException nEx)
                                {
                                    try
                                    {
                                        // Status is derived from the current break point and
                                        // exported, so a partial file can resume later. Errors
                                        // while saving are ignored so that the original exception
                                        // is still handled.
                                        SetPackageStatus(strDlFld, pkg);
                                    }
                                    catch { }

                                    // A pending cancel turns any NMException into a cancel: the
                                    // manager is told, e.Cancel is set, and the method returns
                                    // without rethrowing.
                                    if (bgWorker.CancellationPending)
                                    {
                                        // ダウンロード終了を送信
                                        DlFinishToDlmgr(pkg);
                                        e.Cancel = true;
                                        return;
                                    }

                                    // 同時接続数エラー（再要求）
                                    if (nEx.ErrCode.StartsWith("R02012"))
                                    {
                                        //ダウンロード終了を送信
                                        DlFinishToDlmgr(pkg);

                                        //ダウンロードサーバURLを再設定
                                        strUrl = DlReqToDlmgr(pkg, strUrl);
                                        // For an R02012 code the manager slot is released and
                                        // requested again to get a new server URL. The loop then
                                        // repeats without counting a retry.
                                        NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "同時接続数エラーが発生しました。");
                                        NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, "ダウンロードサーバURL：[{0}]", strUrl);
                                    }
                                    // 通信障害
                                    else
                                    {
                                        // Example: break point 0 at the last reset, and the
                                        // attempt fails after 5000 bytes, so the counter goes back
                                        // to 0 and the next increment makes it 1.
                                        if (ulRetryBreakSize < pkg.PkgBreakSize)
                                        {
                                            iRetryCnt = 0;
                                            ulRetryBreakSize = pkg.PkgBreakSize;
                                        }
                                        iRetryCnt++;

                                        //リトライ対象外であれば、ダウンロードを終了する
                                        bool bRet = true;       // ダウンロードを終了するかどうか
                                        // Only an SDR_ERRORMSG error within the retry limit keeps
                                        // the manager slot. Every other case releases it first,
                                        // and SrvException then rethrows.
                                        if (nEx.ErrKind.Equals(NMException.ERRKIND.SDR_ERRORMSG))
                                        {
                                            if (iRetryCnt <= ConfigInfo.CommunicateRetryCnt)
                                            {
                                                bRet = false;
                                            }
                                        }

                                        if (bRet)
                                        {
                                            // ダウンロード終了を送信
                                            DlFinishToDlmgr(pkg);
                                        }
                                        
                                        // Either sleeps before the next attempt or throws, ending
                                        // DownloadStart.
                                        SrvException(nEx, iRetryCnt);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    try
                                    {
                                        SetPackageStatus(strDlFld, pkg);
                                    }
                                    catch { }
                                    
                                    // ダウンロード終了を送信
                                    DlFinishToDlmgr(pkg);
                                    // Any non-NMException ends the whole download after the status
                                    // is saved and the slot released.
                                    NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "DownloadStart()" + STR_EXCEPTION_STRING, ex);
                                    throw ex;
                                }
                            } while (iRetryCnt <= ConfigInfo.CommunicateRetryCnt);
                        }
                    }// ファイル単位繰り返し
                }
            }// Item単位繰り返し
        }

        /// <summary>
        /// リアルタイムチェック登録状態確認
        /// </summary>
        /// <param name="pkg"></param>
        /// <param name="strUrl"></param>
        private string DlReqToDlmgr(DownloadPackage pkg, string strUrl)
        {
            // Acts only on MAP packages: it makes sure this card's reservation is in download
            // state, sends a download request and returns the URL held in DlInfoIns. The strUrl
            // argument goes to DownloadReq but is not returned, and any other package type gets an
            // empty string.
            string strRet = string.Empty;

            if (pkg.PackageType == DownloadPackage.Package_type.MAP)
            {
                //自分の予約情報がDL状態になっていなかったら変える
                _mapSDInstance.DlMgrMngIns.AcquireMyReserved();

                //リアルタイムチェック更新要求
                _mapSDInstance.DlMgrMngIns.DownloadReq(pkg, strUrl);

                strRet = _mapSDInstance.DlMgrMngIns.DlInfoIns.Url;

                // 生存期間通知スレッド開始（通知間隔が0の場合は実施しない）
                if (_mapSDInstance.DlMgrMngIns.DlInfoIns.ConnectInterval != 0)
                {
                    // START overwrites both thread fields, so callers end a running thread through
                    // DlFinishToDlmgr or the finish paths before making a new request.
                    ThreadControl(ThreadCtl.START);
                }
            }
            return strRet;

        }

        /// <summary>
        /// リアルタイムチェック終了状態確認
        /// </summary>
        /// <param name="pkg"></param>
        private void DlFinishToDlmgr(DownloadPackage pkg)
        {
            // Acts only on MAP packages: it stops the keep-alive thread, then reports FINISH if
            // the package is DL_FINISH and CANCEL otherwise. Nothing is sent for other types.
            if (pkg.PackageType == DownloadPackage.Package_type.MAP)
            {
                // 生存期間通知スレッド終了
                ThreadControl(ThreadCtl.END);
                //リアルタイムチェック終了要求
                if (pkg.DownloadStatus == DownloadPackage.Download_Status.DL_FINISH)
                {
                    _mapSDInstance.DlMgrMngIns.DownloadFinish(pkg, DlMgrMng.UpdKind.FINISH);
                }
                else
                {
                    _mapSDInstance.DlMgrMngIns.DownloadFinish(pkg, DlMgrMng.UpdKind.CANCEL);
                }
            }
        }

        /// <summary>
        /// ダウンロードキャンセル時の情報記載
        /// </summary>
        /// <param name="strPackageName"></param>
        /// <param name="size"></param>
        private void DownloadCancel(string strPackageName, ulong size)
        {
            // Writes the package name and downloaded size to the card info file and reloads the
            // card info from it. It does nothing when the name is null or empty or the size is
            // zero.
            if (!string.IsNullOrEmpty(strPackageName) && 0 != size)
            {
                MapSDInfoFile newMapSDFile = new MapSDInfoFile()
                {
                    FilePath = _mapSDInstance.MapSDFilePath,
                    PackageName = strPackageName,
                    DownloadDataSize = size.ToString()
                };
                newMapSDFile.UpdateDownloadInfo();

                _mapSDInstance.MapSDInfoReader(_mapSDInstance.MapSDFilePath);
            }
        }

        /// <summary>
        /// パッケージダウンロードレジューム
        /// </summary>
        /// <param name="bgWorker"></param>
        /// <param name="e"></param>
        /// <param name="pkg"></param>
        /// <param name="ulDlSize"></param>
        /// <param name="ulTotalSize"></param>
        /// <param name="strDlFld"></param>
        /// <param name="strUrl"></param>
        private void ResumeDownload(BackgroundWorker bgWorker, DoWorkEventArgs e, DownloadPackage pkg, ulong ulDlSize, ulong ulTotalSize, string strDlFld, string strUrl)
        {
            // 表示用に必要なためセットしておく
            _bgWorker = bgWorker;
            // The callbacks run during the transfer and read these fields, so they are assigned
            // before any bytes are requested.
            _doWorkEvent = e;
            _ulDlFinishSize = ulDlSize;
            _ulDlTotalSize = ulTotalSize;
            _downloadPackage = pkg;

            // DLBeforeCheck can delete an unusable partial file and set PkgBreakSize to 0, so the
            // loop start is read only after it.
            DLBeforeCheck(strDlFld, pkg);

            // ダウンロードループ
            ulong ulStart = pkg.PkgBreakSize;
            ulong ulEnd = 0;

            // Requests chunks from the break point until PackageSize is reached; a break point
            // already at or past PackageSize requests nothing.
            while (ulStart < pkg.PackageSize)
            {
                // Cancellation is checked before each chunk, and each transfer method also sets
                // e.Cancel if a cancel arrived during its chunk.
                if (bgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                // Chunks are inclusive byte ranges of PkgDlSize bytes, with the last one clipped
                // to PackageSize - 1. Example: size 2500, chunk 1000, start 0 gives 0-999,
                // 1000-1999 and 2000-2499.
                ulEnd = ulStart + (pkg.PkgDlSize - 1);
                if (ulEnd > pkg.PackageSize - 1)
                {
                    ulEnd = pkg.PackageSize - 1;
                }

                if (pkg.PackageType == DownloadPackage.Package_type.PROGRAM)
                {
                    DownloadProgramAsync(strDlFld, pkg, ulStart, ulEnd);
                }
                else if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                {
                    DownloadMapAsync(strDlFld, pkg, ulStart, ulEnd, strUrl);
                }
                else
                {
                    // Packages of any other type end the loop without a transfer.
                    break;
                }

                //次のブロック設定
                ulStart = ulStart + pkg.PkgDlSize;
            }
        }
        
        /// <summary>
        /// パッケージ単位でダウンロードを行う
        /// </summary>
        /// <param name="bgWorker"></param>
        /// <param name="e"></param>
        /// <param name="pkg"></param>
        /// <param name="ulDlSize"></param>
        /// <param name="ulTotalSize"></param>
        /// <param name="strDlFld"></param>
        /// <param name="strUrl"></param>
        private void PackageDownload(BackgroundWorker bgWorker, DoWorkEventArgs e, DownloadPackage pkg, ulong ulDlSize, ulong ulTotalSize, string strDlFld, string strUrl)
        {
            // 表示用に必要なためセットしておく
            _bgWorker = bgWorker;
            // Set before the transfer for the same reason as in ResumeDownload: the progress
            // callbacks read them.
            _doWorkEvent = e;
            _ulDlFinishSize = ulDlSize;
            _ulDlTotalSize = ulTotalSize;
            _downloadPackage = pkg;

            DLBeforeCheck(strDlFld, pkg);
            
            // ダウンロード
            ulong ulStart = pkg.PkgBreakSize;
            // A fresh download passes start 0 and end 0 to the interface as they are. With a break
            // point the range runs to the last byte, e.g. break 4096 of 10000 gives 4096-9999.
            ulong ulEnd =0;
            if (0 != ulStart)
            {
                //ブレイクポイントが０以外のとき
                ulEnd = pkg.PackageSize - 1;
            }

            NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, "ダウンロード開始　パッケージ名：[{0}]", pkg.PackageName);
            if (pkg.PackageType == DownloadPackage.Package_type.PROGRAM)
            {
                DownloadProgramAsync(strDlFld, pkg, ulStart, ulEnd);
            }
            else if (pkg.PackageType == DownloadPackage.Package_type.MAP)
            {
                DownloadMapAsync(strDlFld, pkg, ulStart, ulEnd, strUrl);
            }
            else
            {
                // Packages of any other type return without a transfer or an end log.
                return;
            }
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, "ダウンロード終了　パッケージ名：[{0}]", pkg.PackageName);
        }
      
        /// <summary>
        /// ダウンロード中断時のダウンロードサイズ取得
        /// </summary>
        /// <param name="strDlFile"></param>
        /// <returns></returns>
        private ulong GetDownloadSize(string strDlFile)
        {
            // Returns the downloaded size recorded in the card info file only when its recorded
            // package name equals strDlFile exactly, and 0 otherwise. An empty size field also
            // gives 0, while a non-numeric one makes UInt64.Parse throw.
            ulong size = 0;
            MapSDInfoFile mapFileClass = new MapSDInfoFile();
            mapFileClass.FilePath = _mapSDInstance.MapSDFilePath;
            mapFileClass.ReadMapSDFile();

            string strFile = mapFileClass.PackageName;
            ulong ulTemp = 0;
            if (!string.IsNullOrEmpty(mapFileClass.DownloadDataSize))
            {
                ulTemp = UInt64.Parse(mapFileClass.DownloadDataSize);
            }
            
            if (strDlFile.Equals(strFile))
            {
                size = ulTemp;
            }
            return size;

        }

        /// <summary>
        /// ダウンロード完了情報の削除
        /// </summary>
        /// <param name="strDlFile"></param>
        private void DelDownloadInfo(string strDlFile)
        {
            // The recorded download info is deleted only when it belongs to the named package.
            MapSDInfoFile mapFileClass = new MapSDInfoFile();
            mapFileClass.FilePath = _mapSDInstance.MapSDFilePath;
            mapFileClass.ReadMapSDFile();

            string strFile = mapFileClass.PackageName;

            if (strDlFile.Equals(strFile))
            {
                mapFileClass.DelDownloadInfo();
            }
        }

        /// <summary>
        /// ダウンロードステータスの変更
        /// </summary>
        /// <param name="status"></param>
        internal void SetEndStatus(MapSDMng.MapSD_Status status)
        {
            // Writes the status only when it changes, storing the enum's numeric value as text in
            // the card info file.
            if (_mapSDInstance.EndStatus != status)
            {
                _mapSDInstance.EndStatus = status;

                MapSDInfoFile fileClass = new MapSDInfoFile();
                fileClass.FilePath = _mapSDInstance.MapSDFilePath;

                fileClass.UpdateEndStatus(((uint)status).ToString());
            }
        }

        /// <summary>
        /// マップライセンス取得
        /// </summary>
        /// <param name="strFld"></param>
        private void GetMapLicence(DownloadPackage pkg, string strFld)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "GetMapLicence() call.");

            // For MAP packages, fetches the licence text with the target, map and ticket ids and
            // writes it to MapId.licence in strFld, unless that file already exists. Other types
            // leave at once. Failures are retried as in the other server calls.
            int iRetryCnt = 0;
            do
            {
                try
                {
                    //マップID情報が確定している場合
                    if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                    {
                        //ファイル存在判定
                        string strFile = Path.Combine(strFld, pkg.MapId + ".licence");
                        if (!File.Exists(strFile))
                        {
                            string strLicence = _valroTiaIF.GetMapLicence(_mapSDInstance.TargetId, pkg.MapId, pkg.TicketId);
                            // FileMode.Create overwrites any file, FileShare.None blocks other
                            // opens while it is written, and the text is stored as Shift_JIS
                            // followed by a line terminator.
                            using (StreamWriter fs = new StreamWriter(File.Open(strFile, FileMode.Create, FileAccess.Write, FileShare.None), Encoding.GetEncoding("Shift_JIS")))
                            {
                                fs.WriteLine(strLicence);
                                fs.Flush();
                            }
                        }
                        else
                        {
                            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION, "ファイル（ライセンス）が既に存在します。ファイル名：[{0}]", strFile);
                        }
                    }
                    break;
                }
                catch (NMException e)
                {
                    iRetryCnt++;
                    SrvException(e, iRetryCnt);
                    continue;   // リトライ
                }
                catch (Exception e)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, STR_CLASSNAME + ":" + "GetMapLicence()" + STR_EXCEPTION_STRING, e);
                    throw e;
                }
            } while (iRetryCnt <= ConfigInfo.CommunicateRetryCnt);
        }
        
        /// <summary>
        /// リジュームダウンロードの対象か確認
        /// </summary>
        /// <param name="pkg"></param>
        private void SetResumeSize(DownloadPackage pkg)
        {
            // When resume is disabled, PkgDlSize is left unchanged, so DownloadStart's
            // chunked-or-whole choice uses whatever value the package already holds.
            if (ConfigInfo.ResumeDownload)    // 有効
            {
                if (DownloadPackage.Package_type.MAP.Equals(pkg.PackageType))
                {
                    pkg.PkgDlSize = (ulong)ConfigInfo.ResumeSizeMap;
                }
                else
                {
                    pkg.PkgDlSize = (ulong)ConfigInfo.ResumeSizePrg;
                }
            }
        }

        /// <summary>
        /// サーバ通信エラーによるリトライ処理
        /// </summary>
        /// <param name="nEx"></param>
        /// <param name="iRetryCnt"></param>
        private void SrvException(NMException nEx, int iRetryCnt)
        {
            // Decides retry or failure for an NMException. An SDR_ERRORMSG error with iRetryCnt
            // within the limit sleeps RetryInterval and returns, so the caller loops; past the
            // limit, or with any other kind, it logs and rethrows. Example with limit 2: counts 1
            // and 2 sleep, and 3 throws.
            if (nEx.ErrKind.Equals(NMException.ERRKIND.SDR_ERRORMSG))
            {
                if (iRetryCnt > ConfigInfo.CommunicateRetryCnt) // リトライ回数を超えた場合
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, "リトライ回数を超えました。：[{0}]", nEx.ErrCode, nEx);
                    throw nEx;
                }
                else    // リトライ
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, "通信障害が発生しました。リトライします。[{0}回目]", iRetryCnt.ToString(), nEx);
                    // リトライ間隔確保
                    Thread.Sleep(ConfigInfo.RetryInterval);
                }
            }
            else if (NMException.ERRKIND.SYS.Equals(nEx.ErrKind)) // システムエラーの場合はリトライ対象外
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, "通信障害が発生しました。：[{0}]", nEx.ErrCode, nEx);
                throw nEx;
            }
            else    // 無条件で例外 SDR_ERRORMSG、SYS以外
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.CRITICAL, NMLOG.FUNCTYPE.FUNCTION, "通信障害以外のエラーが発生しました。：[{0}]", nEx.ErrCode, nEx);
                throw nEx;
            }
        }

        /// <summary>
        /// サーバ更新情報判定
        /// </summary>
        /// <returns></returns>
        private bool IsNewPackage()
        {
            // Reports a change when the number of SERVER items differs from the previous list, or
            // when a current SERVER item has no match among the previous SERVER items. Example:
            // one MAP item whose first MapVersion goes from v1 to v2 keeps the same count but
            // finds no match, so the result is true.
            bool isNew = false;

            //ダウンロードリスト比較
            //(1)ファイル数増加
            int iTempCnt = 0;
            // Only SERVER items are counted on both sides; items added from the PC side do not
            // affect the result.
            foreach (DownloadItem itemTemp in _itemCollection)
            {
                if (itemTemp.Place == DownloadItem.PLACE.SERVER)
                {
                    iTempCnt++;
                }
            }

            int iTempCnt1 = 0;
            foreach (DownloadItem item1 in _itemCollectionTemp)
            {
                if (item1.Place == DownloadItem.PLACE.SERVER)
                {
                    iTempCnt1++;
                }
            }

            if (iTempCnt != iTempCnt1)
            {
                return true;
            }

            //(2)パッケージ情報変更
            foreach (DownloadItem itemTemp in _itemCollection)
            {
                if (itemTemp.Place == DownloadItem.PLACE.SERVER)
                {
                    bool isFind = false;
                    foreach (DownloadItem item1 in _itemCollectionTemp)
                    {
                        if (item1.Place == DownloadItem.PLACE.SERVER)
                        {
                            // DownloadType must always match. PROGRAM also compares ProgVersion
                            // and Joint, MAP the first MapVersion entry, and PROGMAP all three;
                            // map comparisons need at least one MapVersion entry in both items.
                            switch (itemTemp.DownloadType)
                            {
                                case DownloadItem.DL_type.PROGRAM:
                                    if (itemTemp.DownloadType.Equals(item1.DownloadType) &&
                                        itemTemp.ProgVersion.Equals(item1.ProgVersion) &&
                                        itemTemp.Joint.Equals(item1.Joint))
                                    {
                                        isFind = true;
                                    }
                                    break;
                                case DownloadItem.DL_type.MAP:
                                    if (itemTemp.DownloadType.Equals(item1.DownloadType) &&
                                        itemTemp.MapVersion[0].Equals(item1.MapVersion[0]))
                                    {
                                        isFind = true;
                                    }
                                    break;
                                case DownloadItem.DL_type.PROGMAP:
                                    if (itemTemp.DownloadType.Equals(item1.DownloadType) &&
                                        itemTemp.Joint.Equals(item1.Joint) &&
                                        itemTemp.ProgVersion.Equals(item1.ProgVersion) &&
                                        itemTemp.MapVersion[0].Equals(item1.MapVersion[0]))
                                    {
                                        isFind = true;
                                    }
                                    break;
                            }
                            if (isFind)
                            {
                                break;
                            }
                        }
                    }
                    if (!isFind)
                    {
                        isNew = true;
                        // One unmatched item is enough to report new data.
                        break;
                    }
                }
            }
            return isNew;
        }

        /// <summary>
        /// PCからダウンロードファイルを削除
        /// </summary>
        private void DelDownloadFile()
        {
            // 古いダウンロードデータを削除する
            for (int i = _itemCollection.Count - 1; i >= 0; i--)
            {
                // Walks the list backwards, so removing an entry does not shift the indices still
                // to be visited.
                if (_itemCollection[i].Place == DownloadItem.PLACE.PC)
                {
                    //削除処理
                    FolderMng.GetInstance().DeleteFolder(Path.Combine(_mapSDInstance.DownloadFolder, _itemCollection[i].SubFolder));
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION, "サーバ側未登録のため、[{0}]を削除しました。", Path.Combine(_mapSDInstance.DownloadFolder, _itemCollection[i].SubFolder));

                    // コレクションから削除
                    _itemCollection.Remove(_itemCollection[i]);
                }
            }

            DirectoryInfo di = new DirectoryInfo(_mapSDInstance.DownloadFolder);
            if (di.Exists)
            {
                // Only subdirectories are counted. When none remain, the download folder is
                // deleted and the card status becomes MAPSD_REG_FINISH.
                if (Directory.GetDirectories(_mapSDInstance.DownloadFolder).Length <= 0)
                {
                    FolderMng.GetInstance().DeleteFolder(_mapSDInstance.DownloadFolder);
                    SetEndStatus(MapSDMng.MapSD_Status.MAPSD_REG_FINISH);
                }
            }
        }

        /// <summary>
        /// DL前の再確認
        /// </summary>
        /// <param name="pkg"></param>
        private void DLBeforeCheck(string strPath, DownloadPackage pkg)
        {
            // With no break point, an existing package file and its status file are deleted so the
            // download starts clean. With a break point that IsResumePackage rejects, both files
            // are deleted and the break point is reset to 0.
            if (0 == pkg.PkgBreakSize)
            {
                if (File.Exists(Path.Combine(strPath, pkg.PackageName)))
                {
                    FolderMng.GetInstance().DeleteFile(strPath, pkg.PackageName);
                    FolderMng.GetInstance().DeleteFile(strPath, Path.ChangeExtension(pkg.PackageName, ".status"));
                }
            }
            else
            {
                if (!IsResumePackage(pkg, strPath))
                {
                    FolderMng.GetInstance().DeleteFile(strPath, pkg.PackageName);
                    FolderMng.GetInstance().DeleteFile(strPath, Path.ChangeExtension(pkg.PackageName, ".status"));
                    pkg.PkgBreakSize = 0;
                }
            }
        }

        /// <summary>
        /// ダウンロード状態判定・登録
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="pkg"></param>
        private void SetPackageStatus(string strPath, DownloadPackage pkg)
        {
            // ダウンロード状態設定
            if (0 == pkg.PkgBreakSize)
            {
                //未DL
                pkg.DownloadStatus = DownloadPackage.Download_Status.DL_NONE;
            }
            else if (pkg.PackageSize == pkg.PkgBreakSize)
            {
                //DL完了
                pkg.DownloadStatus = DownloadPackage.Download_Status.DL_FINISH;
            }
            else
            {
                //DL中
                pkg.DownloadStatus = DownloadPackage.Download_Status.DL_ING;
            }

            // 状態登録
            pkg.PackageInfoExport(pkg, strPath);
        }

        /// <summary>
        /// プログラム（CIC）非同期ダウンロード処理
        /// </summary>
        /// <param name="strDlFld"></param>
        /// <param name="pkg"></param>
        /// <param name="rangeStart"></param>
        /// <param name="rangeEnd"></param>
        /// <returns></returns>
        private void DownloadProgramAsync(string strDlFld, DownloadPackage pkg, ulong rangeStart, ulong rangeEnd)
        {
            // Starts the service's download through the delegate's BeginInvoke and blocks in
            // EndInvoke, so the call is synchronous for this thread while the progress callback
            // runs. EndInvoke returns the byte count and rethrows any exception raised by the
            // transfer.
            ulong ulTotalRead = 0;

            ValroTiaIF.DownloadCallback downloadCallback = _valroTiaIF.DownloadProgramPackageAsync;
            ValroTiaIF.DownloadProgressCallback downloadEvent = DownloadProgressCallback;
            
            pkg.DownloadStatus = DownloadPackage.Download_Status.DL_ING;
            IAsyncResult aResult = downloadCallback.BeginInvoke(pkg.PackageName, Path.Combine(strDlFld, pkg.PackageName), (long)rangeStart, (long)rangeEnd, downloadEvent, new AsyncCallback(DownloadEndCallback), null);
            ulTotalRead = downloadCallback.EndInvoke(aResult);

            // The returned total becomes PkgBreakSize, which SetPackageStatus, IsResumePackage and
            // DownloadStart's retry counter read.
            pkg.PkgBreakSize = ulTotalRead;

            //ダウンロードのキャンセル処理
            if (_bgWorker.CancellationPending)
            {
                // A cancel requested during the transfer is passed on to the worker's event args
                // here.
                _doWorkEvent.Cancel = true;
            }
        }

        /// <summary>
        /// 地図（CIC）非同期ダウンロード処理
        /// </summary>
        /// <param name="strDlFld"></param>
        /// <param name="pkg"></param>
        /// <param name="rangeStart"></param>
        /// <param name="rangeEnd"></param>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        private void DownloadMapAsync(string strDlFld, DownloadPackage pkg, ulong rangeStart, ulong rangeEnd, string strUrl)
        {
            ulong ulTotalRead = 0;

            // Same flow as the program download, but through the map interface and with the server
            // URL from DlReqToDlmgr.
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, "ダウンロードサーバURL：[{0}]", strUrl);
            
            CICAccessIF.DlCallbackUrl downloadCallback = _cicAccessIF.DownloadMapPackageAsync;
            CICAccessIF.DownloadProgressCallback downloadEvent = DownloadMapProgressCallback;

            pkg.DownloadStatus = DownloadPackage.Download_Status.DL_ING;
            IAsyncResult aResult = downloadCallback.BeginInvoke(pkg.PackageName, Path.Combine(strDlFld, pkg.PackageName), (long)rangeStart, (long)rangeEnd, downloadEvent, strUrl, new AsyncCallback(DownloadEndCallback), null);
            ulTotalRead = downloadCallback.EndInvoke(aResult);

            pkg.PkgBreakSize = ulTotalRead;
            
            //ダウンロードのキャンセル処理
            if (_bgWorker.CancellationPending)
            {
                _doWorkEvent.Cancel = true;
            }
        }
        
        /// <summary>
        /// リアルタイムスレッド制御
        /// </summary>
        /// <param name="threadCtl"></param>
        private void ThreadControl(ThreadCtl threadCtl)
        {
            // START creates a DlConnectThread for the card, starts it and spins until IsAlive is
            // true, so it returns only once the thread is running. END asks the thread to stop,
            // waits in Join until DownloadConnect returns and clears both fields, and with no
            // thread it does nothing.
            switch (threadCtl)
            {
                case ThreadCtl.START:
                    // マップSDアクセスクラスのインスタンス取得
                    _dlThread = new DlConnectThread(_mapSDInstance);
                    // スレッド準備
                    _dlConnectThread = new Thread(_dlThread.DownloadConnect);
                    // スレッド開始
                    _dlConnectThread.Start();
                    // Empty loop that polls IsAlive until the new thread is running.
                    do
                    {
                    } while (!_dlConnectThread.IsAlive);
                    
                    break;
                case ThreadCtl.END:
                    // 生存期間通知スレッド終了
                    if (_dlConnectThread != null && _dlThread != null)
                    {
                        _dlThread.RequestStop();
                        _dlConnectThread.Join();

                        _dlConnectThread = null;
                        _dlThread = null;
                    }
                    break;
            }
        }
        #endregion

        #region 非同期コールバック
        /// <summary>
        /// パッケージダウンロードコールバック
        /// </summary>
        /// <param name="readedBytes"></param>
        public void DownloadProgressCallback(long readedBytes)
        {
            ProgressReport param = new ProgressReport();

            int pro = 0;
            // Updating PkgBreakSize during the transfer keeps the break point current, so a
            // failure leaves the last reported count for the retry logic and SetPackageStatus.
            _downloadPackage.PkgBreakSize = (ulong)readedBytes;
            param.ProcSize = _ulDlFinishSize + (ulong)readedBytes;
            param.TotalSize = _ulDlTotalSize;
            // Percentage of the run total done so far. Example: 0 bytes from earlier packages plus
            // 250 read, out of a 1000-byte total, reports 25.
            pro = (int)(param.ProcSize * 100 / param.TotalSize);

            // 表示
            _bgWorker.ReportProgress(pro, param);

            //キャンセルの処理
            if (_bgWorker.CancellationPending)
            {
                // Asks the interface to stop the transfer; EndInvoke then returns, and the
                // download method sets e.Cancel.
                _valroTiaIF.DownloadProgramPackageCancel();
            }
        }

        /// <summary>
        /// 地図パッケージダウンロードコールバック
        /// </summary>
        /// <param name="readedBytes"></param>
        public void DownloadMapProgressCallback(long readedBytes)
        {
            ProgressReport param = new ProgressReport();

            int pro = 0;
            // Same progress calculation as for program packages.
            _downloadPackage.PkgBreakSize = (ulong)readedBytes;
            param.ProcSize = _ulDlFinishSize + (ulong)readedBytes;
            param.TotalSize = _ulDlTotalSize;
            pro = (int)(param.ProcSize * 100 / param.TotalSize);

            // 表示
            _bgWorker.ReportProgress(pro, param);

            //キャンセルの処理
            if (_bgWorker.CancellationPending)
            {
                // Cancels through the map interface instead of the program interface.
                _cicAccessIF.DownloadMapPackageCancel();
            }
        }


        /// <summary>
        /// ダウンロード非同期処理の完了時の処理
        /// </summary>
        /// <param name="ar"></param>
        public void DownloadEndCallback(IAsyncResult ar)
        {
            // Only logs; the result and any exception are taken from EndInvoke by the waiting
            // thread.
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRACE, NMLOG.FUNCTYPE.FUNCTION, "非同期ダウンロード完了コールバック");
        }
        #endregion
        #region 外部予約完了
        /// <summary>
        /// 外部でダウンロード済みパッケージ情報をコレクションから削除する
        /// </summary>
        private void DelOutsidePkgInfo()
        {
            // 各ダウンロード予約リストの情報を取得
            DlMgrMng reserveList = new DlMgrMng(_mapSDInstance);
            // Removes server items whose map packages appear in neither download-manager schedule.
            // A distribution entry keeps a package only when its ReservedStatus is RES_FINISH,
            // which also sets OutsideReserved. Items with no map packages are never removed here.
            reserveList.Initialize();
            reserveList.GetScheduleInfo(DlMgrMng.SchKind.RESERVED);

            DlMgrMng distirbutionList = new DlMgrMng(_mapSDInstance);
            distirbutionList.Initialize();
            distirbutionList.GetScheduleInfo(DlMgrMng.SchKind.DISTRIBUTION);

            // Makes sure this card's own reservation is acquired before the list is filtered.
            _mapSDInstance.DlMgrMngIns.AcquireMyReserved();

            //外部予約有りフラグの初期化
            _outsideReserved = false;

            // Walks backwards so that removals do not shift the items still to be checked.
            for (int i = _itemCollection.Count - 1; i >= 0; i--)
            {
                bool isDelete = false;
                for (int j = 0; j < _itemCollection[i].PkgCollection.Count; j++)
                {
                    if (_itemCollection[i].PkgCollection[j].PackageType == DownloadPackage.Package_type.MAP)
                    {
                        DownloadPackage.Map_type item = _itemCollection[i].PkgCollection[j].MapType;

                        foreach (NoticeInfo info in reserveList.NoticeInfoList)
                        {
                            // A match with any reserved entry keeps the package; isDelete ends
                            // true only when no reserved entry matched.
                            if (info.MapType == item)
                            {
                                isDelete = false;
                                break;
                            }
                            else
                            {
                                isDelete = true;
                            }
                        }

                        //リストが空
                        if (reserveList.NoticeInfoList.Count == 0)
                        {
                            // An empty reserved schedule sends every map package on to the
                            // distribution check.
                            isDelete = true;
                        }

                        if (isDelete)
                        {
                            foreach (NoticeInfo info in distirbutionList.NoticeInfoList)
                            {
                                if (info.MapType == item)
                                {
                                    // A matching distribution entry keeps the package only when it
                                    // is RES_FINISH; a match with any other status leaves isDelete
                                    // true.
                                    if (_itemCollection[i].PkgCollection[j].ReservedStatus == DownloadPackage.Reserved_Status.RES_FINISH)
                                    {
                                        isDelete = false;

                                        //外部予約有りフラグをtrueにする
                                        _outsideReserved = true;

                                        NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION,
                                        "DL可能なリスト表示（配信期間、予約済み）：[{0}]",
                                        _itemCollection[i].PkgCollection[j].MapId);
                                        break;
                                    }
                                }
                                else
                                {
                                    isDelete = true;
                                }
                            }

                        }

                        if (!isDelete)
                        {
                            // One kept map package is enough to keep the whole item.
                            break;
                        }
                    }// 地図
                }// パッケージ単位繰り返し

                // リカバリ中はItem追加不可のため、リカバリ中の場合はプログラムはコレクション削除を抑止する
                if (_mapSDInstance.IsRecovery)
                {
                    // During recovery nothing is removed; the items that would have been removed
                    // are only logged.
                    if (isDelete)
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "リカバリ中：DL可能なリストより削除なし：[{0}]", _itemCollection[i].DownloadType.ToString());
                        isDelete = false;
                    }
                }



                // コレクションから削除
                if (isDelete)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNCTION, "DL可能なリストより削除：[{0}]", _itemCollection[i].DownloadType.ToString());

                    // PRGMAPの場合はPRGも削除を行う

                    if (_itemCollection[i].DownloadType == DownloadItem.DL_type.PROGMAP)
                    {
                        // After a PROGMAP item is removed, the PROGRAM item nearest the end of the
                        // list is removed too, and i is lowered by one extra step.
                        _itemCollection.Remove(_itemCollection[i]);
                        for (int j = _itemCollection.Count - 1; j >= 0; j--)
                        {
                            if (_itemCollection[j].DownloadType == DownloadItem.DL_type.PROGRAM)
                            {
                                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION, "「プログラム＋同時更新」のため、プログラムを削除：[{0}]", _itemCollection[j].PkgCollection[0].PackageName);

                                _itemCollection.Remove(_itemCollection[j]);
                                //削除しているのでその1つ分for文の添え字が無くなるから1つ分減らす
                                i--;
                                break;
                            }
                        }
                    }
                    else
                    {
                        _itemCollection.Remove(_itemCollection[i]);
                    }
                }
            }
        }

        /// <summary>
        /// 市街地図の残数確認
        /// </summary>
        /// <param name="item"></param>
        private void SetLicenceRemain(DownloadItem item)
        {
            //初期化
            item.LicenceIdCity = String.Empty;
            // Clears the city fields, then for the first MAP package of type ALL copies the id and
            // remaining count of the first CITY licence with a true status. It returns after that
            // first match; without a match the fields stay cleared.
            item.RemainingNumCity = 0;

            //市街地図ライセンスIDと残り回数を取得
            foreach (DownloadPackage pkg in item.PkgCollection)
            {
                if (pkg.PackageType == DownloadPackage.Package_type.MAP && pkg.MapType == DownloadPackage.Map_type.ALL)
                {
                    foreach (LicenceInfo info in _licenceCollection)
                    {
                        if ((info.ItemName() == LicenceInfo.Licence_ItemName.CITY) && info.LicenceStatus())
                        {
                            item.LicenceIdCity = info.LicenceId;
                            item.RemainingNumCity = info.RemainingNum();

                            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.FUNCTION, "市街地図ライセンスID[{0}]残回数[{1}]", item.LicenceIdCity.ToString(), item.RemainingNumCity.ToString());

                            return;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
