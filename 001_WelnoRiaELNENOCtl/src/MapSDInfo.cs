/*
 * Holds one map SD's state and saves downloaded packages to it. That state is the snapshot read
 * from the card's info file, the drive the card is mounted on, and the download managers built for
 * it. MapSDInfoReader replaces the snapshot and recomputes the end status, the per-PID download
 * folder and the drive. MapSDUpdate takes the pending packages from GetMapSDUpdateList and records
 * a save attempt before any write. It then sends each package through SaveProgram (extract, copy
 * to the UPDATE folder, verify, retry) or SaveMap (extract, run the map update module, back up,
 * copy to the card, write map ID and SMD). Finally it clears the attempt record and rereads the
 * card; _isRecovery carries an interrupted map save over to the next run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;

using WelnoRia.ELNENO.Srv;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>
    /// 選択中地図SD情報クラス
    /// （地図SD情報ファイルの保存内容、地図SDの接続状態、SDごとのダウンロード管理）
    /// </summary>
    public class MapSDInfo
    {
        #region 定数
        private const string STR_CLASSNAME = "MapSDInfo";              // クラス名
        private const string STR_EXCEPTION_STRING = ":例外発生";      // 例外発生時メッセージ
        private const int MAPVERSION_V12 = 12000;                      // 地図バージョン 12000
        private const uint HRESULT_SHARING_VIOLATION = 0x80070013;     // 共有違反（書込み不可）
        /// <summary>
        /// Compared with characters 11–13 of a map ID (Substring(10, 3)) in SaveMap to choose
        /// between full and differential handling; a map ID shorter than 13 characters makes that
        /// Substring throw.
        /// </summary>
        private const string MAP_KIND_ALL = "013";                     // 地図ID種別：全更新
        #endregion

        #region 変数
        private MapSDMng _mngInstance;                  // 地図SD管理
        private DlMgrMng _dlMgrMngIns;                  // ダウンロードマネージャ管理
        private DownloadMng _downloadMngInstance;       // ダウンロード管理
        /// <summary>
        /// Starts as an empty instance so the properties can be read before any MapSDInfoReader
        /// call; each read replaces the whole object, and only setDLInfo changes it in place.
        /// </summary>
        private MapSDInfoFile _file = new MapSDInfoFile();  // 地図SD情報ファイルの読込み内容
        private MapSDMng.MapSD_Status _endStatus;       // 完了区分
        private string _downloadFolder = string.Empty;  // ダウンロード先フォルダ
        private string _driveLetter = string.Empty;     // ドライブ文字 "(E:)"
        private string _driveNo = string.Empty;         // ドライブ "E:\"
        private bool _sdMount = false;                  // 接続状態
        /// <summary>
        /// Set true in SaveMap once the recovery backup exists and cleared only after the card
        /// write finishes, so a failure in between leaves it true. It is passed to
        /// MapUpdateModule_Init and makes SaveMap take the city map choice from the backup.
        /// </summary>
        private bool _isRecovery = false;               // 復旧要否
        private bool _isUserUpdCityMap = false;         // 都市地図更新の選択
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Each SD gets its own DlMgrMng and DownloadMng, both given this instance; _file stays the
        /// empty default until MapSDInfoReader runs.
        /// </summary>
        public MapSDInfo(MapSDMng mngInstance)
        {
            _mngInstance = mngInstance;
            _dlMgrMngIns = new DlMgrMng(this);
            _downloadMngInstance = new DownloadMng(this);
        }
        #endregion

        #region プロパティ（地図SD情報ファイル）
        public string Pid { get { return _file.Pid; } }
        public string NickName { get { return _file.NickName; } }
        public string ModelNo { get { return _file.ModelNo; } }
        public string SerialNo { get { return _file.SerialNo; } }
        public string IdCode { get { return _file.IdCode; } }
        public string PkgVersion { get { return _file.PkgVersion; } }
        public List<NmProgramVersion> ProgramVersion { get { return _file.ProgramVersion; } }
        public string PkgVersionDL { get { return _file.PkgVersionDL; } }
        public List<NmProgramVersion> ProgramVersionDL { get { return _file.ProgramVersionDL; } }
        /// <summary>
        /// A missing "VERSION" key gives null and so an empty string; the cast means a non-string
        /// value would throw InvalidCastException.
        /// </summary>
        public string InitMapId { get { return (string)_file.InitMapId["VERSION"] ?? string.Empty; } }
        public string AllMapId { get { return (string)_file.AllMapId["VERSION"] ?? string.Empty; } }
        public string DifMapId { get { return (string)_file.DifMapId["VERSION"] ?? string.Empty; } }
        public string InitMapVersion { get { return _file.InitMapVersion; } }
        public string BaseMapVersion { get { return _file.BaseMapVersion; } }
        public string DiffMapVersion { get { return _file.DiffMapVersion; } }
        public string MapSDFreeSpace { get { return _file.MapSDFreeSpace; } }
        public string SoftwareName { get { return _file.SoftwareName; } }
        public Hashtable MapUpdInfo { get { return _file.MapUpdInfo; } }
        public string MapSDFilePath { get { return _file.FilePath; } }

        public MapSDMng.MapSD_Status EndStatus
        {
            get { return _endStatus; }
            set { _endStatus = value; }
        }

        /// <summary>
        /// サーバに送る12文字の端末ID：PID（機種8文字＋シリアル）の先頭12文字
        /// </summary>
        public string TargetId
        {
            // For a 16-character Pid only the first 12 characters are sent; a null, empty or
            // shorter Pid is returned unchanged, so null stays null.
            get { return string.IsNullOrEmpty(Pid) || Pid.Length < 12 ? Pid : Pid.Substring(0, 12); }
        }
        #endregion

        #region プロパティ（PC側・接続状態）
        public string DownloadFolder
        {
            get { return _downloadFolder; }
            set { _downloadFolder = value; }
        }

        public bool IsRecovery
        {
            get { return _isRecovery; }
            set { _isRecovery = value; }
        }

        public bool IsUserUpdCityMap
        {
            get { return _isUserUpdCityMap; }
            set { _isUserUpdCityMap = value; }
        }

        public string DriveLetter
        {
            get { return _driveLetter; }
            set { _driveLetter = value; }
        }

        public string DriveNo
        {
            get { return _driveNo; }
            set { _driveNo = value; }
        }

        public bool SdMount
        {
            get { return _sdMount; }
            set { _sdMount = value; }
        }

        public MapSDMng MngInstance { get { return _mngInstance; } }
        public DlMgrMng DlMgrMngIns { get { return _dlMgrMngIns; } }
        public DownloadMng DownLoadMngInstance { get { return _downloadMngInstance; } }
        #endregion

        #region メソッド
        /// <summary>
        /// 地図SD情報ファイルを読込み、全項目を更新する
        /// </summary>
        /// <param name="strPath">地図SD情報ファイルパス</param>
        public void MapSDInfoReader(string strPath)
        {
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CTL, STR_CLASSNAME + ":MapSDInfoReader() call.");
                // The file is read into a fresh object and assigned to _file only after
                // ReadMapSDFile returns, so a failed read keeps the previous snapshot while the
                // exception is rethrown.
                MapSDInfoFile file = new MapSDInfoFile();
                file.FilePath = strPath;
                file.ReadMapSDFile();
                _file = file;

                uint status;
                // A numeric EndStatus such as "5" is cast straight to the enum, even if no member
                // has that value; an empty or non-numeric text falls back to MAPSD_REG_FINISH.
                _endStatus = uint.TryParse(file.EndStatus, out status) ? (MapSDMng.MapSD_Status)status : MapSDMng.MapSD_Status.MAPSD_REG_FINISH;
                // The download folder is the configured folder plus the PID, so packages of
                // different cards stay apart.
                _downloadFolder = Path.Combine(SetFunc.GetInstance().DownloadFolder, file.Pid);

                // 接続状態は地図SDリストのドライブ情報から設定
                MapSDListInfo listInfo = _mngInstance.ListMapSD == null ? null : _mngInstance.FindMapSDListInfo(_mngInstance.ListMapSD, file.Pid);
                // The drive comes only from the cached SD list; with no list or no entry for this
                // PID, SetDrive("") marks the card as unmounted.
                SetDrive(listInfo == null ? string.Empty : listInfo.DriveLetter);
            }
            catch (Exception ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CTL, STR_CLASSNAME + ":MapSDInfoReader()" + STR_EXCEPTION_STRING, ex);
                // Logged, then rethrown unchanged so callers see the original exception.
                throw;
            }
        }

        /// <summary>
        /// ダウンロード済み情報を設定する
        /// </summary>
        public void setDLInfo(string strPkgVersionDL, List<NmProgramVersion> listProgramVersionDL)
        {
            // Only the in-memory snapshot changes here; the file on the card is written through
            // ChangeDLInfo in SaveProgram.
            _file.PkgVersionDL = strPkgVersionDL;
            _file.ProgramVersionDL = listProgramVersionDL;
        }

        /// <summary>
        /// 地図SDが接続されているか、ドライブを検索し直して判定する（PIDが一致する地図SD）
        /// </summary>
        public bool IsInsertMapSD()
        {
            NmNativeIF nativeIf = new NmNativeIF();
            foreach (string drive in Directory.GetLogicalDrives())
            {
                // Drives that are not ready or that IsMapSD rejects are skipped before their ID
                // info is read.
                if (!new DriveInfo(drive).IsReady || !_mngInstance.IsMapSD(drive))
                {
                    continue;
                }
                Hashtable idInfo = nativeIf.GetMapSDIdInfo(drive[0]);
                // The card matches when Model and Serial joined together equal Pid. The first
                // match wins, and drive "E:\" is stored as "(E:)", which SetDrive turns back into
                // "E:\".
                if ((string)idInfo["Model"] + (string)idInfo["Serial"] == Pid)
                {
                    SetDrive(string.Format("({0}:)", drive[0]));
                    return true;
                }
            }
            // No matching drive clears the drive fields, so SdMount becomes false.
            SetDrive(string.Empty);
            return false;
        }

        /// <summary>
        /// SD保存が完了しているか（完了区分が地図SD更新成功）
        /// </summary>
        public bool IsFinish()
        {
            return MapSDMng.MapSD_Status.MAPSD_UPD_FINISH == _endStatus;
        }

        /// <summary>
        /// SD保存したプログラムがナビに反映されているか
        /// （保存済みパッケージバージョンが無い、または地図SDのパッケージバージョンが保存済み以上）
        /// </summary>
        public bool IsNaviInstall()
        {
            // Every 'F' is removed from both versions and they are then compared as strings, not
            // as numbers. For example, "0100F" against "0099" compares "0100" with "0099" and
            // gives true; an empty PkgVersionDL also gives true.
            return string.IsNullOrEmpty(PkgVersionDL) || PkgVersion.Replace("F", "").CompareTo(PkgVersionDL.Replace("F", "")) >= 0;
        }

        /// <summary>
        /// 地図IDのバージョンと主要地図バージョンが一致しているか
        /// </summary>
        public bool IsMapSDUpdate()
        {
            // Both maxima come from MapSDMng: one over the three map IDs' VERSION values, one over
            // the initial, base and differential map versions.
            return _mngInstance.MaxMapItemVersion(InitMapId, AllMapId, DifMapId) == _mngInstance.MaxMapVersion(InitMapVersion, BaseMapVersion, DiffMapVersion);
        }

        /// <summary>
        /// 地図更新が中断されたままか（復旧用の一時バックアップが残っている）
        /// </summary>
        public bool IsMapSDUpdateBreak()
        {
            return _isRecovery;
        }

        /// <summary>
        /// 地図バージョン（初期・基点・差分の最大）が 12000 以上か
        /// </summary>
        public bool IsMapSDV12Over()
        {
            // int.Parse throws if the highest version is not numeric; "12000" gives true and
            // "11999" gives false.
            return MAPVERSION_V12 <= int.Parse(_mngInstance.MaxMapVersion(InitMapVersion, BaseMapVersion, DiffMapVersion));
        }

        /// <summary>
        /// ダウンロード先の空き容量チェック（ダウンロード対象の未取得サイズ＋最低空き容量）
        /// </summary>
        public DiskSpaceInfo DlFreeSpaceCheck()
        {
            // The check is made against the shared download folder rather than the per-PID
            // subfolder, which sits on the same drive.
            DiskSpaceInfo info = new DiskSpaceInfo(DiskSpaceInfo.Storage_Type.DOWNLOAD, SetFunc.GetInstance().DownloadFolder, 0);
            info.RequiredSpace = _downloadMngInstance.GetDownloadSize() + (ulong)ConfigInfo.MinFreeSpaceDowmload;
            return info;
        }

        #region SD保存
        /// <summary>
        /// SD保存対象のパッケージ一覧（ダウンロード対象アイテムの、SD保存済みでないパッケージ）
        /// </summary>
        public List<MapSDUpdateInfo> GetMapSDUpdateList()
        {
            List<MapSDUpdateInfo> lstMapSDUpdate = new List<MapSDUpdateInfo>();
            // Only items marked DownloadAssign are used, and only their packages not yet
            // SD_FINISH. List order is the order MapSDUpdate saves in, and the result is empty
            // when nothing is pending.
            foreach (DownloadItem item in _downloadMngInstance.DownloadListInstance)
            {
                if (item.DownloadAssign)
                {
                    foreach (DownloadPackage pkg in item.PkgCollection)
                    {
                        if (pkg.UpdateStatus != DownloadPackage.Update_Status.SD_FINISH)
                        {
                            lstMapSDUpdate.Add(new MapSDUpdateInfo(Path.Combine(_downloadFolder, item.SubFolder), pkg, item));
                        }
                    }
                }
            }
            return lstMapSDUpdate;
        }

        /// <summary>
        /// 地図SDの更新フォルダ "X:\UPDATE\IDコード"
        /// </summary>
        private string UpdateFolder
        {
            // Uses only the first character of _driveNo. With DriveNo "E:\" the result is
            // E:\UPDATE\ followed by IdCode; an empty _driveNo (unmounted) makes Substring throw.
            get { return string.Format(@"{0}:\UPDATE\{1}", _driveNo.Substring(0, 1), IdCode); }
        }

        /// <summary>
        /// 地図SDの情報を読み直し、サーバからダウンロードリストを取得し直す（新着があれば true）
        /// </summary>
        public bool IsNewPackage()
        {
            // The order matters: the card's info file is rebuilt, then reread (which also resets
            // the drive), then the download list is fetched again, whose result is returned.
            _mngInstance.CreateMapSDInfo(_driveNo);
            MapSDInfoReader(MapSDFilePath);
            return _downloadMngInstance.ReceivedDownloadList();
        }

        /// <summary>
        /// 地図SDの空き容量チェック（更新フォルダは置き換わるため空きに含める）
        /// </summary>
        public DiskSpaceInfo MapSDFreeSpaceCheck()
        {
            ulong required = 0;
            foreach (MapSDUpdateInfo info in GetMapSDUpdateList())
            {
                // Program packages count their UnZipSize and map packages their MapUnZipSize; for
                // example, a 100-unit program plus a 300-unit map requires 400.
                required += DownloadPackage.Package_type.PROGRAM == info.PkgInstance.PackageType ? info.UnZipSize : info.MapUnZipSize;
            }
            DiskSpaceInfo diskInfo = new DiskSpaceInfo(DiskSpaceInfo.Storage_Type.MAPSD, UpdateFolder, UpdateFolder, 0);
            diskInfo.RequiredSpace = required;
            return diskInfo;
        }

        /// <summary>
        /// ダウンロード先（地図はその場で展開）と一時ファイル保存先の空き容量チェック。同じドライブなら合算
        /// </summary>
        public List<DiskSpaceInfo> DownloadTempFreeSpaceCheck()
        {
            ulong download = 0;
            // The temp total starts at the configured minimum free space and then gains every
            // package's expanded size.
            ulong temp = (ulong)ConfigInfo.MinFreeSpaceTemp;
            foreach (MapSDUpdateInfo info in GetMapSDUpdateList())
            {
                if (DownloadPackage.Package_type.PROGRAM == info.PkgInstance.PackageType)
                {
                    temp += info.UnZipSize;
                }
                else
                {
                    // A map still in ZIP form is expanded in place in the download folder first,
                    // so its UnZipSize is also needed there. With a minimum of 10, a 100 program
                    // and a zipped map (UnZipSize 50, MapUnZipSize 300), temp needs 410 and
                    // download needs 50.
                    temp += info.MapUnZipSize;
                    if (DownloadPackage.Package_Status.ZIP == info.PkgInstance.PackageStatus)
                    {
                        download += info.UnZipSize;
                    }
                }
            }
            DiskSpaceInfo downloadInfo = new DiskSpaceInfo(DiskSpaceInfo.Storage_Type.DOWNLOAD, SetFunc.GetInstance().DownloadFolder, 0);
            DiskSpaceInfo tempInfo = new DiskSpaceInfo(DiskSpaceInfo.Storage_Type.TEMP, SetFunc.GetInstance().TempFolder, 0);
            // When both folders are on the same drive, a single entry is returned whose
            // requirement is the sum, 460 in the example above.
            if (downloadInfo.DriveNo == tempInfo.DriveNo)
            {
                tempInfo.RequiredSpace = download + temp;
                return new List<DiskSpaceInfo> { tempInfo };
            }
            downloadInfo.RequiredSpace = download;
            tempInfo.RequiredSpace = temp;
            return new List<DiskSpaceInfo> { downloadInfo, tempInfo };
        }

        /// <summary>
        /// 市街地図を更新できるか（全更新地図で、市街地図ライセンスの残り回数がある）
        /// </summary>
        public bool IsUpdCityMap(MapSDUpdateInfo info)
        {
            // All three conditions must hold: a full-update map, a city licence ID, and a
            // remaining count above zero.
            return DownloadPackage.Map_type.ALL == info.PkgInstance.MapType
                && !string.IsNullOrEmpty(info.LicenceIdCity) && 0 < info.RemainignumCity;
        }

        /// <summary>
        /// 同じ保存を MapSDRetryCnt 回以上失敗しているか（SD保存の試行記録の回数）
        /// </summary>
        public bool IsMaxSaveSDError()
        {
            // Reads the info file again from disk instead of using _file, so it sees what
            // UpdateSaveInfo wrote since the last MapSDInfoReader. A missing or non-numeric
            // SaveCount gives false.
            MapSDInfoFile file = new MapSDInfoFile();
            file.FilePath = MapSDFilePath;
            file.ReadMapSDFile();
            int count;
            return int.TryParse(file.SaveCount, out count) && ConfigInfo.MapSDRetryCnt <= count;
        }

        /// <summary>
        /// ダウンロード済みパッケージを地図SDへ保存する
        /// </summary>
        public void MapSDUpdate(BackgroundWorker bgWorker, DoWorkEventArgs e)
        {
            NmMapUpdate mapUpdate = null;
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.CTL, STR_CLASSNAME + ":MapSDUpdate() call.");
                // Paired with BackSuspend in finally, so the suspend setting is restored on
                // success and on every exception.
                NmPCInformation.CancelSuspend();

                List<MapSDUpdateInfo> list = GetMapSDUpdateList();
                ProgressMng pm = new ProgressMng(list);
                string progVer = string.Empty;
                string mapVer = string.Empty;
                // Builds the progress totals before any work starts. progVer and mapVer end up as
                // the last program package's version and the last map package's map ID in the
                // list.
                foreach (MapSDUpdateInfo info in list)
                {
                    if (info.IsExists)
                    {
                        pm.CompFileTotal += info.UnZipSize;
                    }
                    if (DownloadPackage.Package_type.PROGRAM == info.PkgInstance.PackageType)
                    {
                        pm.CopyProgramTotal += info.UnZipSize;
                        progVer = info.PkgVersion;
                    }
                    else
                    {
                        pm.CopyMapTotal += info.MapUnZipSize;
                        mapVer = info.PkgInstance.MapId;
                    }
                }
                pm.CopyFaultMapTotal = 0;

                // 保存の試行を記録
                MapSDInfoFile file = new MapSDInfoFile();
                file.FilePath = MapSDFilePath;
                // The attempt is recorded before anything is written and cleared only after every
                // package succeeds, so a failure leaves the record in place.
                file.UpdateSaveInfo(mapVer, progVer);

                // compDone carries extracted bytes from one package to the next, so extraction
                // progress keeps rising instead of restarting.
                ulong compDone = 0;
                foreach (MapSDUpdateInfo info in list)
                {
                    if (DownloadPackage.Package_type.PROGRAM == info.PkgInstance.PackageType)
                    {
                        SaveProgram(bgWorker, pm, info, ref compDone);
                    }
                    else
                    {
                        // A single NmMapUpdate is created on the first map package and shared by
                        // all later map packages.
                        if (null == mapUpdate)
                        {
                            mapUpdate = new NmMapUpdate();
                        }
                        SaveMap(bgWorker, pm, info, mapUpdate, ref compDone);
                    }
                }

                // 保存完了：試行記録の解除、完了区分、地図SD情報の再取得
                file.UpdateSaveInfo(string.Empty, string.Empty);
                // On success the end status becomes MAPSD_UPD_FINISH, and the info file is rebuilt
                // and reread so the snapshot matches the card.
                _downloadMngInstance.SetEndStatus(MapSDMng.MapSD_Status.MAPSD_UPD_FINISH);
                _mngInstance.CreateMapSDInfo(_driveNo);
                MapSDInfoReader(MapSDFilePath);
            }
            catch (NMException)
            {
                // An NMException is marked as an error and rethrown unchanged; other exceptions
                // are wrapped as R07001.
                _downloadMngInstance.SetEndStatus(MapSDMng.MapSD_Status.MAPSD_UPD_ERROR);
                throw;
            }
            catch (IOException ioEx)
            {
                _downloadMngInstance.SetEndStatus(MapSDMng.MapSD_Status.MAPSD_UPD_ERROR);
                // An IOException whose HRESULT equals HRESULT_SHARING_VIOLATION is reported as a
                // SETTING error naming the SD folder; any other IOException is reported as IOERR.
                if (HRESULT_SHARING_VIOLATION == (uint)System.Runtime.InteropServices.Marshal.GetHRForException(ioEx))
                {
                    throw new NMException(NmErrCode.R07001, NMException.ERRKIND.SETTING, new List<string> { FolderMng.SD_FOLDER_NAME }, ioEx);
                }
                throw new NMException(NmErrCode.R07001, NMException.ERRKIND.IOERR, ioEx);
            }
            catch (Exception ex)
            {
                _downloadMngInstance.SetEndStatus(MapSDMng.MapSD_Status.MAPSD_UPD_ERROR);
                throw new NMException(NmErrCode.R07001, NMException.ERRKIND.OTHER, ex);
            }
            finally
            {
                NmPCInformation.BackSuspend();
            }
        }

        /// <summary>
        /// プログラムパッケージ：一時フォルダへ展開し、地図SDの更新フォルダへ書込み、確認する
        /// </summary>
        private void SaveProgram(BackgroundWorker bgWorker, ProgressMng pm, MapSDUpdateInfo info, ref ulong compDone)
        {
            // The work folder is TempFolder\Pid\SubFolder; it is deleted and recreated so nothing
            // left over from an earlier run gets copied.
            string work = Path.Combine(Path.Combine(SetFunc.GetInstance().TempFolder, Pid), info.SubFolder);
            FolderMng.GetInstance().DeleteFolder(work);
            FolderMng.GetInstance().CreateFolder(work);
            Extract(bgWorker, pm, info.FilePath, work, ref compDone);

            string card = UpdateFolder;
            // tries runs from 0 to MapSDRetryCnt, so a count of 3 allows 4 attempts. Each attempt
            // recreates the folder, removes its subfolders, copies and verifies; the last failure
            // throws R07002 or rethrows the IOException, with MapSDRetryInterval slept between
            // attempts.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    FolderMng.GetInstance().CreateFolder(card);
                    FolderMng.GetInstance().DeleteSubFolder(card);
                    CopyToCard(work, card, size => { pm.AddCopyProgram(size); bgWorker.ReportProgress(pm.PercentProgress); });
                    if (new NmProgramInfo().CopyProgramCheck(work, card))
                    {
                        break;
                    }
                    if (tries >= ConfigInfo.MapSDRetryCnt)
                    {
                        throw new NMException(NmErrCode.R07002, NMException.ERRKIND.SDWRITEERROR);
                    }
                }
                catch (IOException)
                {
                    if (tries >= ConfigInfo.MapSDRetryCnt)
                    {
                        throw;
                    }
                }
                Thread.Sleep(ConfigInfo.MapSDRetryInterval);
            }

            // 保存したプログラムのバージョンを記録し、パッケージを保存済みにする
            _mngInstance.ChangeDLInfo(MapSDFilePath, info.PkgVersion, info.ProgramVersion);
            SetSaved(info);
            FolderMng.GetInstance().DeleteFolder(work);
        }

        /// <summary>
        /// 地図パッケージ（全更新・差分更新）：展開、地図更新モジュールによる更新、地図SDへの記録
        /// </summary>
        private void SaveMap(BackgroundWorker bgWorker, ProgressMng pm, MapSDUpdateInfo info, NmMapUpdate mapUpdate, ref ulong compDone)
        {
            DownloadPackage pkg = info.PkgInstance;
            string updData = Path.Combine(info.FldPath, pkg.MapId);
            string tempBack = FolderMng.GetInstance().TempBackFolder(SetFunc.GetInstance().TempFolder, Pid);
            string mapInfoPath = Path.Combine(tempBack, pkg.MapId + ".xml");

            // 展開（展開済みの場合は不要）
            if (DownloadPackage.Package_Status.ZIP == pkg.PackageStatus && File.Exists(info.FilePath))
            {
                FolderMng.GetInstance().CreateFolder(updData);
                Extract(bgWorker, pm, info.FilePath, updData, ref compDone);
                FolderMng.GetInstance().DeleteFile(info.FilePath);
                pkg.PackageStatus = DownloadPackage.Package_Status.UNZIP;
                pkg.PackageSize = (ulong)NmPCInformation.GetFolderSize(new DirectoryInfo(updData));
                pkg.PackageInfoExport(pkg, info.FldPath);
            }

            // 市街地図更新の選択（復旧時はバックアップから）
            bool city = _isUserUpdCityMap;
            // When resuming, the city choice stored in the backup is used, so the interrupted
            // update is repeated with the same setting.
            if (_isRecovery && File.Exists(mapInfoPath))
            {
                MapInfoBackUp backUp = new MapInfoBackUp();
                backUp.FileMapInfoPath = mapInfoPath;
                backUp.ReadMapBackUpFile();
                city = backUp.UpdParCityMap;
            }

            string mumTmp = Path.Combine(Path.Combine(SetFunc.GetInstance().TempFolder, Pid), "MUM");
            string mumOut = Path.Combine(Path.Combine(SetFunc.GetInstance().TempFolder, Pid), "MUMOUT");
            FolderMng.GetInstance().CreateFolder(mumTmp);
            FolderMng.GetInstance().CreateFolder(mumOut);
            string licenceKey;
            // Only the first line of the .licence file, read as Shift_JIS, is used as the key.
            using (StreamReader reader = new StreamReader(Path.Combine(info.FldPath, pkg.MapId + ".licence"), Encoding.GetEncoding("Shift_JIS")))
            {
                licenceKey = reader.ReadLine();
            }
            NmUpdInf inf = new NmUpdInf(Path.Combine(updData, "CIC"), updData, licenceKey);
            NmUpdParam param = new NmUpdParam(0, new List<int>(), 1, city ? 1 : 0);
            NmUpdStatus status = new NmUpdStatus();
            // started becomes true only after Init succeeds. The normal path ends with Clear and
            // Finalize(false); any exception after Init leads to Finalize(true) in finally.
            bool started = false;
            try
            {
                // Init, Pre and Up go through MapUpdateCall and are retried; the Get, Clear and
                // Finalize return values are not checked.
                MapUpdateCall(() => mapUpdate.MapUpdateModule_Init(_isRecovery, mumTmp, null, null));
                started = true;
                MapUpdateCall(() => mapUpdate.MapUpdateModule_Pre(new NmPreparationParam(mumOut,
                    int.Parse(_mngInstance.MaxMapVersion(InitMapVersion, BaseMapVersion, DiffMapVersion)), TargetId, new List<NmUpdInf> { inf })));
                mapUpdate.MapUpdateModule_Get(mumTmp, status);
                pm.SetMapPreApiFileNum((ulong)status.UpdStatusProgressAllNum, (ulong)status.UpdStatusProgressNum);
                bgWorker.ReportProgress(pm.PercentProgress);
                MapUpdateCall(() => mapUpdate.MapUpdateModule_Up(inf, param));
                mapUpdate.MapUpdateModule_Get(mumTmp, status);
                pm.SetMapApiFileNum((ulong)status.UpdStatusProgressAllNum, (ulong)status.UpdStatusProgressNum);
                bgWorker.ReportProgress(pm.PercentProgress);
                mapUpdate.MapUpdateModule_Clear(mumTmp);
                mapUpdate.MapUpdateModule_Finalize(false);
                started = false;
            }
            finally
            {
                if (started)
                {
                    mapUpdate.MapUpdateModule_Finalize(true);
                }
            }

            // 地図SDを書き換える前に復旧用の一時バックアップを作成（更新データ情報ファイルは最後）
            FolderMng.GetInstance().CreateFolder(tempBack);
            MapInfoBackUp mapBackUp = new MapInfoBackUp();
            mapBackUp.FileMapInfoPath = mapInfoPath;
            mapBackUp.FileUdugInfoPath = Path.Combine(tempBack, "UdugInfo.xml");
            mapBackUp.FileProgmgrDetailPath = Path.Combine(tempBack, "ProgmgrDetail.xml");
            mapBackUp.UpdParamId = param.UpdParamId;
            mapBackUp.UpdParamBaseVer = param.UpdParamBaseVer.ToString();
            mapBackUp.UpdParamUpdVer = param.UpdParamUpdVer.ToString();
            mapBackUp.UpdParamUpdBaseInfo = param.UpdParamUpdBbaseInfo.ToString();
            mapBackUp.UpdParamUpdMakeInfo = param.UpdParamUpdMakeInfo.ToString();
            mapBackUp.UpdParCityMap = city;
            mapBackUp.CreateMapBackUpFile();
            if (!string.IsNullOrEmpty(info.ProgmgrDetailXml))
            {
                mapBackUp.CreateProgmgrDetaiFile(info.ProgmgrDetailXml);
            }
            mapBackUp.CreateUdugInfoFile(info.UdugInfoXml);
            _isRecovery = true;

            // 地図更新モジュールの出力を地図SDへ書込み、地図IDとSMDのバージョンを記録
            char drive = _driveNo[0];
            // The whole MUMOUT output is copied to the root of the card, reporting progress per
            // file.
            CopyToCard(mumOut, _driveNo, size => { pm.AddCopyMap(size); bgWorker.ReportProgress(pm.PercentProgress); });
            bool all = MAP_KIND_ALL == pkg.MapId.Substring(10, 3);
            // A full-update map is written with ID type 1 and any other with type 2; trailing NUL
            // characters are trimmed from UpdParamId first.
            new NmNativeIF().SetMapUpdateID(all ? 1u : 2u, drive, param.UpdParamId.TrimEnd('\0'));
            NmUpdSmd smd = new NmUpdSmd();
            mapUpdate.MapUpdateModule_GetSMD(drive, smd, 1u);
            // D8 pads to eight digits, e.g. 1234 becomes "00001234"; a full update writes it to
            // the base field and a differential update to the update field.
            string updVer = param.UpdParamUpdVer.ToString("D8");
            if (all)
            {
                smd.UpdSmdByMapUpdateBase = updVer;
            }
            else
            {
                smd.UpdSmdByMapUpdate = updVer;
            }
            // A non-zero make info also stores the version as the map origin.
            if (0 != param.UpdParamUpdMakeInfo)
            {
                smd.UpdSmdByMapOrg = updVer;
            }
            mapUpdate.MapUpdateModule_SetSMD(drive, smd, 1u);
            SetSaved(info);

            // 市街地図ライセンスの消費
            if (city && !string.IsNullOrEmpty(info.LicenceIdCity))
            {
                new ValroTiaOpconLmgrIF().UpdateLicence(Pid, info.LicenceIdCity);
            }
            // The backup is deleted and recovery cleared only at the very end, so any earlier
            // failure keeps them for a later resume.
            FolderMng.GetInstance().DeleteFolder(tempBack);
            _isRecovery = false;
        }

        /// <summary>
        /// 地図更新モジュール呼出し（異常時は MapUpdateRetryCnt 回まで再実行）
        /// </summary>
        private static void MapUpdateCall(Func<uint> call)
        {
            // Calls until the call returns 0; every non-zero result counts as a failure. With
            // MapUpdateRetryCnt 2, three failing calls (with sleeps between them) lead to R07003.
            for (int tries = 0; 0 != call(); tries++)
            {
                if (tries >= ConfigInfo.MapUpdateRetryCnt)
                {
                    throw new NMException(NmErrCode.R07003, NMException.ERRKIND.SDWRITEERROR);
                }
                Thread.Sleep(ConfigInfo.MapUpdateRetryInterval);
            }
        }

        /// <summary>
        /// zipファイルを展開し、展開の進捗を通知する
        /// </summary>
        private static void Extract(BackgroundWorker bgWorker, ProgressMng pm, string zipPath, string folder, ref ulong compDone)
        {
            NmZip zip = new NmZip(zipPath);
            zip.UnZipFolder = folder;
            ulong before = compDone;
            // Progress is reported as the bytes from earlier packages plus this zip's current
            // position, so the bar continues across packages.
            zip.ExtractProgressEvent += (sender, args) =>
            {
                pm.SetCompFileSize(before + args.UnzipNowSize);
                bgWorker.ReportProgress(pm.PercentProgress);
            };
            // compDone grows by the size ExtractAll returns, ready for the next package.
            compDone += zip.ExtractAll();
        }

        /// <summary>
        /// フォルダの内容を地図SDへ書込む（書込んだサイズを通知）
        /// </summary>
        private static void CopyToCard(string src, string dst, Action<ulong> copied)
        {
            // Recursive copy that overwrites existing files. Files are copied before subfolders,
            // and each file's size is reported right after it is copied.
            FolderMng.GetInstance().CreateFolder(dst);
            foreach (string file in Directory.GetFiles(src))
            {
                File.Copy(file, Path.Combine(dst, Path.GetFileName(file)), true);
                copied((ulong)new FileInfo(file).Length);
            }
            foreach (string dir in Directory.GetDirectories(src))
            {
                CopyToCard(dir, Path.Combine(dst, Path.GetFileName(dir)), copied);
            }
        }

        /// <summary>
        /// パッケージをSD保存済みにする
        /// </summary>
        private static void SetSaved(MapSDUpdateInfo info)
        {
            info.PkgInstance.UpdateStatus = DownloadPackage.Update_Status.SD_FINISH;
            // The SD_FINISH status is exported to the package folder, so GetMapSDUpdateList skips
            // this package later.
            info.PkgInstance.PackageInfoExport(info.PkgInstance, info.FldPath);
        }

        #endregion

        /// <summary>
        /// ドライブ情報の設定（"(E:)" 形式、空文字は未接続）
        /// </summary>
        private void SetDrive(string strDriveLetter)
        {
            // null counts as empty. For "(E:)" the character at index 1 gives "E:\"; an empty
            // string leaves DriveNo empty and SdMount false, while a one-character string makes
            // SdMount true with an empty DriveNo.
            _driveLetter = strDriveLetter ?? string.Empty;
            _driveNo = _driveLetter.Length > 1 ? _driveLetter.Substring(1, 1) + ":\\" : string.Empty;
            _sdMount = _driveLetter.Length > 0;
        }
        #endregion
    }
}
