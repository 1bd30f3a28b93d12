using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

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
        #endregion

        #region 変数
        private MapSDMng _mngInstance;                  // 地図SD管理
        private DlMgrMng _dlMgrMngIns;                  // ダウンロードマネージャ管理
        private DownloadMng _downloadMngInstance;       // ダウンロード管理
        private MapSDInfoFile _file = new MapSDInfoFile();  // 地図SD情報ファイルの読込み内容
        private MapSDMng.MapSD_Status _endStatus;       // 完了区分
        private string _downloadFolder = string.Empty;  // ダウンロード先フォルダ
        private string _driveLetter = string.Empty;     // ドライブ文字 "(E:)"
        private string _driveNo = string.Empty;         // ドライブ "E:\"
        private bool _sdMount = false;                  // 接続状態
        private bool _isRecovery = false;               // 復旧要否
        private bool _isUserUpdCityMap = false;         // 都市地図更新の選択
        #endregion

        #region コンストラクタ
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
                MapSDInfoFile file = new MapSDInfoFile();
                file.FilePath = strPath;
                file.ReadMapSDFile();
                _file = file;

                uint status;
                _endStatus = uint.TryParse(file.EndStatus, out status) ? (MapSDMng.MapSD_Status)status : MapSDMng.MapSD_Status.MAPSD_REG_FINISH;
                _downloadFolder = Path.Combine(SetFunc.GetInstance().DownloadFolder, file.Pid);

                // 接続状態は地図SDリストのドライブ情報から設定
                MapSDListInfo listInfo = _mngInstance.ListMapSD == null ? null : _mngInstance.FindMapSDListInfo(_mngInstance.ListMapSD, file.Pid);
                SetDrive(listInfo == null ? string.Empty : listInfo.DriveLetter);
            }
            catch (Exception ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CTL, STR_CLASSNAME + ":MapSDInfoReader()" + STR_EXCEPTION_STRING, ex);
                throw;
            }
        }

        /// <summary>
        /// ダウンロード済み情報を設定する
        /// </summary>
        public void setDLInfo(string strPkgVersionDL, List<NmProgramVersion> listProgramVersionDL)
        {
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
                if (!new DriveInfo(drive).IsReady || !_mngInstance.IsMapSD(drive))
                {
                    continue;
                }
                Hashtable idInfo = nativeIf.GetMapSDIdInfo(drive[0]);
                if ((string)idInfo["Model"] + (string)idInfo["Serial"] == Pid)
                {
                    SetDrive(string.Format("({0}:)", drive[0]));
                    return true;
                }
            }
            SetDrive(string.Empty);
            return false;
        }

        /// <summary>
        /// ダウンロードが完了しているか（完了区分がダウンロード成功）
        /// </summary>
        public bool IsFinish()
        {
            return MapSDMng.MapSD_Status.DOWNLOAD_FINISH == _endStatus;
        }

        /// <summary>
        /// ダウンロードしたプログラムがナビに反映されているか
        /// （ダウンロード済みパッケージバージョンが無い、または地図SDのパッケージバージョンと一致）
        /// </summary>
        public bool IsNaviInstall()
        {
            return string.IsNullOrEmpty(PkgVersionDL) || PkgVersionDL == PkgVersion;
        }

        /// <summary>
        /// 地図SDの更新が正常に終わっているか（完了区分が更新エラーでない）
        /// </summary>
        public bool IsMapSDUpdate()
        {
            return MapSDMng.MapSD_Status.MAPSD_UPD_ERROR != _endStatus;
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
            int max = 0;
            foreach (string ver in new string[] { InitMapVersion, BaseMapVersion, DiffMapVersion })
            {
                int num;
                if (ver != null && ver.Length == 8 && int.TryParse(ver, out num) && num > max)
                {
                    max = num;
                }
            }
            return MAPVERSION_V12 <= max;
        }

        /// <summary>
        /// ダウンロード先の空き容量チェック（ダウンロード対象の未取得サイズ）
        /// </summary>
        public DiskSpaceInfo DlFreeSpaceCheck()
        {
            DiskSpaceInfo info = new DiskSpaceInfo(DiskSpaceInfo.Storage_Type.DOWNLOAD, _downloadFolder, (ulong)ConfigInfo.MinFreeSpaceDowmload);
            info.RequiredSpace = _downloadMngInstance.GetDownloadSize();
            return info;
        }

        /// <summary>
        /// ドライブ情報の設定（"(E:)" 形式、空文字は未接続）
        /// </summary>
        private void SetDrive(string strDriveLetter)
        {
            _driveLetter = strDriveLetter ?? string.Empty;
            _driveNo = _driveLetter.Length > 1 ? _driveLetter.Substring(1, 1) + ":\\" : string.Empty;
            _sdMount = _driveLetter.Length > 0;
        }
        #endregion
    }
}
