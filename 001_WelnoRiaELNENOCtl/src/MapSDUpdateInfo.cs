/*
 * Builds the display record for one package of a downloaded item. The constructor copies package
 * fields and item-level data (licence, version, module info, XML strings) and derives a
 * per-package display folder name. For a package whose download has finished, it also measures
 * sizes. When the package file is present, the unzipped size comes from NmZip, plus a map size for
 * ZIP-state map packages. When the file is absent and a map package is in UNZIP state, the map
 * size is read from the outinf.ini that GetOutInfoPath locates, and IsExists becomes false. Any
 * exception is logged and rethrown.
 */
using System;
using System.IO;
using WelnoRia.ELNENO.Util;
using System.Collections.Generic;

namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>
    /// 地図SD表示情報用Model層
    /// </summary>
    public class MapSDUpdateInfo
    {
        private const string STR_CLASSNAME = "MapSDUpdateInfo";
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary>
        /// File name that GetOutInfoPath appends inside the extracted map folder.
        /// </summary>
        private const string STR_OUTINF = "outinf.ini";

        #region 所有属性定義
        /// <summary>パッケージ格納ファイルパス名</summary>
        private string _filePath = string.Empty;
        /// <summary>パッケージ格納ファイルのフォルダ</summary>
        private string _fldPath = string.Empty;
        /// <summary>パッケージ格納ファイル名</summary>
        private string _fileName = string.Empty;
        /// <summary>パッケージ種別</summary>
        private DownloadPackage.Package_type _type;
        /// <summary>パッケージ格納ファイルサム値</summary>
        private string _packageSum = string.Empty;
        /// <summary>パッケージ格納ファイルサイズ（解凍前）</summary>
        private ulong _zipSize;
        /// <summary>パッケージ格納ファイルサイズ（解凍後）</summary>
        private ulong _unzipSize;
        /// <summary>パッケージ格納ファイルサイズ（MUM解凍後）</summary>
        private ulong _mapunzipSize;
        /// <summary>パッケージ格納ファイルの存在確認</summary>
        private bool _isExists = true;
        /// <summary>表示用フォルダ</summary>
        private string _subFolder = string.Empty;
        /// <summary>プログラムDL済ファイルのPkgインスタンス</summary>
        private DownloadPackage _pkgInstance;
        /// <summary>ライセンス紐付け先車載器のライセンスID</summary>
        private string _licenceIdCity = string.Empty;
        /// <summary>ライセンス紐付け先車載器の残接続回数</summary>
        private int _remainigNumCity;
        /// <summary>ダウンロード済みフォルダのバージョン情報</summary>
        private string _pkgVersion = string.Empty;
        /// <summary>ダウンロード済みフォルダの適応製品バージョン</summary>
        private List<NmProgramVersion> _programVersion;
        /// <summary>更新データXML文字列</summary>
        private string _xmlUdugInfo = string.Empty;
        /// <summary>END-UPマネージャXML文字列</summary>
        private string _xmlProgmgrDetail = string.Empty;

        #endregion

        #region 初期化・終了化処理メソッド
        /// <summary>
        /// インスタン変数を初期化する
        /// </summary>
        /// <param name="strFolder">ダウンロード済みフォルダ名</param>
        /// <param name="obj">ダウンロード情報クラスのインスタン</param>
        /// <param name="item">ダウンロードアイテム解析結果</param>
        public MapSDUpdateInfo(string strFolder, object obj, DownloadItem item)
        {
            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.METHOD_INTO, NMLOG.FUNCTYPE.COMMON, "MapSDUpdateInfo:MapSDUpdateInfo() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "入力情報：[Path:({0})]", strFolder);

                // obj must be a DownloadPackage. Any other type throws InvalidCastException here,
                // which the general catch logs and rethrows.
                DownloadPackage pkg = (DownloadPackage)obj;
                this._fileName = pkg.PackageName;
                // PackageSize is the pre-extraction size. The post-extraction sizes stay 0 unless
                // the finished-download branch below fills them.
                this._zipSize = pkg.PackageSize;
                this._type = pkg.PackageType;
                this._packageSum = pkg.PackageSum;

                this._fldPath = strFolder;
                this._pkgInstance = pkg;
                this._licenceIdCity = item.LicenceIdCity;
                this._remainigNumCity = item.RemainingNumCity;

                // The item's type decides below whether the folder name is split per package.
                DownloadItem.DL_type baseType = item.DownloadType;
                // Example: "ABCD" + "0123" gives "ABCD0123". Map-only items have both parts as
                // empty strings, so their version is empty.
                this._pkgVersion = item.Joint + item.ProgVersion;

                this._programVersion = item.ModuleInfo;

                this._xmlUdugInfo = item.UdugInfoXml;
                this._xmlProgmgrDetail = item.ProgmgrDetailXml;

                //表示用フォルダ名を生成
                this._subFolder = strFolder.Substring(strFolder.LastIndexOf(@"\")+1);
                // For program+map folders the display name is split at the first underscore. With
                // "BABCD0123_X1", a PROGRAM package gets "P"+"ABCD0123" = "PABCD0123", and any
                // other package gets "M"+"X1" = "MX1". For a PROGRAM package, a name without an
                // underscore makes Substring throw.
                if (baseType == DownloadItem.DL_type.PROGMAP)
                {
                    int locationSep = this._subFolder.IndexOf("_");
                    if (this._type == DownloadPackage.Package_type.PROGRAM)
                    {
                        //プログラムの場合
                        this._subFolder = "P" + this._subFolder.Substring(1, locationSep - 1);
                    }
                    else
                    {
                        //地図の場合
                        this._subFolder = "M" + this._subFolder.Substring(locationSep + 1);
                    }
                }

                //ファイルのダウンロードが完了した場合
                if (pkg.DownloadStatus == DownloadPackage.Download_Status.DL_FINISH)
                {
                    // _filePath is set only here, so it stays empty for packages whose download
                    // has not finished.
                    this._filePath = Path.Combine(strFolder, this._fileName);
                    if (File.Exists(this._filePath))
                    {
                        //ファイルが存在する場合
                        NmZip zipInstance = new NmZip(this._filePath);
                        // _unzipSize is 0 in a new instance, so this stores the size NmZip reports
                        // for the archive.
                        this._unzipSize = this._unzipSize + zipInstance.GetUnZipSize();
                        //*地図データの場合 ファイルサイズ（MUM解凍後）を求める
                        if (this._type == DownloadPackage.Package_type.MAP && pkg.PackageStatus == DownloadPackage.Package_Status.ZIP)
                        {
                            // The map size is taken from the archive only while the package is in
                            // ZIP state.
                            this._mapunzipSize = zipInstance.GetMapUnZipSize();
                        }
                    }
                    else
                    {
                        //地図データの場合 MUM解凍後の場合
                        if (this._type == DownloadPackage.Package_type.MAP && pkg.PackageStatus == DownloadPackage.Package_Status.UNZIP)
                        {
                            //outinf.iniを開いてファイルサイズを取得 
                            string strOutInfPath = this.GetOutInfoPath(strFolder, pkg.MapId);

                            // When no outinf.ini is found, the map size stays 0; GetOutInfoPath
                            // can return a directory path, which File.Exists reports as false.
                            // IsExists is cleared whenever the finished package's file is missing,
                            // even when a size was read here.
                            if (File.Exists(strOutInfPath))
                            {
                                this._mapunzipSize = NmUtil.GetMapUnZipSize(strOutInfPath);
                            }
                        }

                        //パッケージ格納ファイルが存在しない場合
                        this._isExists = false;
                    }

                    NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "地図SD更新情報：[ファイルパス名:({0}), 種別:{1}, サム値:{2}]", this._filePath, this._type.ToString(), this._packageSum);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "地図SD更新情報：[ファイルサイズ（解凍前）:{0}, ファイルサイズ（解凍後）:{1}]", this._zipSize.ToString(), this._unzipSize.ToString());
                    NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "地図SD更新情報：[ファイルサイズ（MUM解凍後）:{0}]", this._mapunzipSize.ToString());
                }
            }
            catch (NMException nmEx)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON, "MapSDUpdateInfo:MapSDUpdateInfo()" + STR_EXCEPTION_STRING, nmEx);
                // Failures are logged and passed on to the caller, so no partly built instance is
                // returned.
                throw nmEx;
            }
            catch (Exception ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON, "MapSDUpdateInfo:MapSDUpdateInfo()" + STR_EXCEPTION_STRING, ex);
                throw ex;
            }
        }
        #endregion

        #region プロパティ透過属性定義
        /// <summary>
        /// プロパティ透過
        /// </summary>
        public string FilePath //パッケージ格納ファイルパス名
        {
            get
            {
                return this._filePath;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public ulong UnZipSize //パッケージ格納ファイルサイズ（解凍後）
        {
            get
            {
                return this._unzipSize;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public ulong MapUnZipSize //パッケージ格納ファイルサイズ（MUM解凍後）
        {
            get
            {
                return this._mapunzipSize;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public bool IsExists //パッケージ格納ファイルの存在確認
        {
            get
            {
                return this._isExists;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public string SubFolder //表示用フォルダ
        {
            get
            {
                return this._subFolder;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public string FldPath //パッケージ格納ファイルのフォルダ
        {
            get
            {
                return this._fldPath;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public DownloadPackage PkgInstance //プログラムDL済ファイルのPkgインスタンス
        {
            get
            {
                return this._pkgInstance;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public string LicenceIdCity  //ライセンス紐付け先車載器のライセンスID
        {
            get
            {
                return this._licenceIdCity;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public int RemainignumCity  //ライセンス紐付け先車載器の残接続回数
        {
            get
            {
                return this._remainigNumCity;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public string PkgVersion  //ダウンロード済みフォルダのバージョン情報
        {
            get
            {
                return this._pkgVersion;
            }
            set
            {
                this._pkgVersion = value;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public List<NmProgramVersion> ProgramVersion  //ダウンロード済みフォルダの適合製品バージョン
        {
            get
            {
                return this._programVersion;
            }
            set
            {
                this._programVersion = value;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public string UdugInfoXml  //更新データXML文字列
        {
            get
            {
                return this._xmlUdugInfo;
            }
            set
            {
                this._xmlUdugInfo = value;
            }
        }

        /// <summary>
        /// プロパティ透過
        /// </summary>
        public string ProgmgrDetailXml  //END-UPマネージャXML文字列
        {
            get
            {
                return this._xmlProgmgrDetail;
            }
            set
            {
                this._xmlProgmgrDetail = value;
            }
        }

        #endregion

        #region プライベートメソッド
        /// <summary>
        /// outinf.iniのパスを取得する
        /// </summary>
        /// <param name="strFolder">パッケージ格納ファイルのフォルダ</param>
        /// <param name="strMapId">地図データID</param>
        /// <returns>outinf.iniのパス</returns>
        private string GetOutInfoPath(string strFolder, string strMapId)
        {
            //地図データの読み込み先のパスを構成する
            string strTarget = System.IO.Path.Combine(strFolder, strMapId) + @"\CIC\";

            // Builds folder\mapId\CIC\, then goes down one more level: the first subdirectory
            // found, under an extra "00" folder when GetMapType returns PROMORTION, with
            // outinf.ini appended. If that level has no subdirectory, the CIC path is returned as
            // it is, without a file name. GetDirectories throws when the searched folder does not
            // exist, and the constructor's catch logs and rethrows that exception.
            NmUtil.MAPTYPE emMapType = NmUtil.GetMapType(strMapId);
            if (NmUtil.MAPTYPE.PROMORTION == emMapType)
            {
                //試供品地図の場合にはフォルダがさらに一つ必要
                string strTarget02 = strTarget + "00";

                string[] aryTarget02 = System.IO.Directory.GetDirectories(strTarget02);
                // Only the first entry GetDirectories returns is used, in whatever order the file
                // system lists them.
                foreach (string strTarget03 in aryTarget02)
                {
                    strTarget = System.IO.Path.Combine(strTarget03, STR_OUTINF);
                    break;
                }
            }
            else
            {
                //それ以外の地図の場合
                string[] aryTarget = System.IO.Directory.GetDirectories(strTarget);
                foreach (string strResult in aryTarget)
                {
                    strTarget = strResult;
                    strTarget = System.IO.Path.Combine(strTarget, STR_OUTINF);
                    break;
                }
            }

            return strTarget;
        }
        #endregion

    }
}
