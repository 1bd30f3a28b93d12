/*
 * Represents one program or map package to download and apply, carrying its name, size, check
 * string, map identifiers, and its download, expansion and reservation states. The static
 * SetPackageInfo overloads append packages to a list the caller supplies. Three of them build
 * fresh packages with DL_NONE and SD_NONE from server program or map update info, and the fourth
 * rebuilds packages from the XML .status files found in a folder. PackageInfoExport saves a
 * package as its name without extension plus .status. PackageInfoImport reads that file back, and
 * UpdatePackageInfo uses it to copy saved progress onto the packages already held by a
 * DownloadItem.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using WelnoRia.ELNENO.Srv;

namespace WelnoRia.ELNENO.Ctl {
    /// <summary>ダウンロードパッケージ
    /// 
    /// ダウンロードパッケージを扱います。
    /// </summary>
    [Serializable]
    public class DownloadPackage {

        #region 列挙型

        /// <summary>ダウンロード状態</summary>
        public enum Download_Status {
            /// <summary>未実行</summary>
            DL_NONE,
            /// <summary>開始</summary>
            DL_ING,
            /// <summary>完了</summary>
            DL_FINISH,
            /// <summary>待機</summary>
            DL_WAITING,
            /// <summary>停止</summary>
            DL_STOP
        }
        /// <summary>展開状態</summary>
        public enum Update_Status {
            /// <summary>未実行</summary>
            SD_NONE,
            /// <summary>開始</summary>
            SD_ING,
            /// <summary>完了</summary>
            SD_FINISH,
            /// <summary>待機</summary>
            SD_WAITING,
            /// <summary>停止</summary>
            SD_STOP
        }
        /// <summary>パッケージタイプ</summary>
        public enum Package_type {
            /// <summary>不明</summary>
            UNKNOWN,
            /// <summary>地図</summary>
            MAP,
            /// <summary>プログラム</summary>
            PROGRAM
        }
        /// <summary>ダウンロード予約状態</summary>
        public enum Reserved_Status {
            /// <summary>未実行</summary>
            RES_NONE,
            /// <summary>完了</summary>
            RES_FINISH
        }
        /// <summary>地図種別</summary>
        public enum Map_type {
            /// <summary>未設定</summary>
            UNKNOWN,
            /// <summary>全部</summary>
            ALL,
            /// <summary>差分</summary>
            DIF
        }
        /// <summary>ダウンロード状態</summary>
        public enum Package_Status {
            /// <summary>Zipファイルダウンロード完了</summary>
            ZIP,
            /// <summary>Zipファイル解凍途中</summary>
            UNZIP
        }
        #endregion

        #region 定数
        private const string STR_CLASSNAME = "DownloadPackage";
        /// <summary>例外メッセージ文字列</summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";
        #endregion

        #region メンバ変数
        /// <summary>パッケージ名</summary>
        private string _packageName = string.Empty;
        /// <summary>パッケージサイズ</summary>
        private ulong _packageSize;
        /// <summary>パッケージチェック文字列</summary>
        private string _packageSum = string.Empty;
        /// <summary>ダウンロード済サイズ</summary>
        private ulong _pkgDlSize;
        /// <summary>ダウンロード状態</summary>
        private DownloadPackage.Download_Status _downloadStatus;
        /// <summary>適用状態</summary>
        private DownloadPackage.Update_Status _updateStatus;
        /// <summary>パッケージタイプ</summary>
        private DownloadPackage.Package_type _packageType;
        /// <summary>地図ID</summary>
        private string _mapId = string.Empty;
        /// <summary>概要</summary>
        private string _summary = string.Empty;
        /// <summary>詳細リスト</summary>
        private List<string> _detailList;
        /// <summary>チケットID</summary>
        private string _ticketId = string.Empty;
        /// <summary>ファイルダウンロード位置</summary>
        private ulong _pkgBreakSize;
        /// <summary>地図種別</summary>
        private DownloadPackage.Map_type _mapType;
        /// <summary>地図名 ダウンロード予約ダイアログ表示用</summary>
        private string _name = string.Empty;
        /// <summary>ダウンロード状態</summary>
        private DownloadPackage.Package_Status _packageStatus;
        /// <summary>ダウンロード予約状態(デフォルト未設定)</summary>
        private DownloadPackage.Reserved_Status _resStatus;
        /// <summary>ダウンロード予約開始時刻</summary>
        private DateTime _dtResFrom = DlMgrMng.DATETIME_NULL;
        /// <summary>ダウンロード予約終了時刻</summary>
        private DateTime _dtResTo = DlMgrMng.DATETIME_NULL;
        /// <summary>ダウンロードを始めた時刻</summary>
        private string _dlTime = string.Empty;
        #endregion

        #region プロパティ

        /// <summary>パッケージ名を設定/取得</summary>
        public string PackageName {
            // This name also fixes the state file name: for "M01.zip", progress is saved and
            // looked up as M01.status in the package folder.
            get { return _packageName; }
            set { _packageName = value; }
        }
        /// <summary>パッケージサイズを設定/取得</summary>
        public ulong PackageSize {
            get { return _packageSize; }
            set { _packageSize = value; }
        }
        /// <summary>ダウンロード済サイズを設定/取得</summary>
        public ulong PkgDlSize {
            get { return _pkgDlSize; }
            set { _pkgDlSize = value; }
        }
        /// <summary>ダウンロード状態を設定/取得</summary>
        public DownloadPackage.Download_Status DownloadStatus {
            get { return _downloadStatus; }
            set { _downloadStatus = value; }
        }
        /// <summary>適用状態を設定/取得</summary>
        public DownloadPackage.Update_Status UpdateStatus {
            get { return _updateStatus; }
            set { _updateStatus = value; }
        }
        /// <summary>パッケージタイプを設定/取得</summary>
        public DownloadPackage.Package_type PackageType {
            get { return _packageType; }
            set { _packageType = value; }
        }
        /// <summary>パッケージチェック文字列を設定/取得</summary>
        public string PackageSum {
            get { return _packageSum; }
            set { _packageSum = value; }
        }
        /// <summary>地図IDを設定/取得</summary>
        public string MapId {
            get { return _mapId; }
            set { _mapId = value; }
        }
        /// <summary>概要を設定/取得</summary>
        public string Summary {
            get { return _summary; }
            set { _summary = value; }
        }
        /// <summary>詳細リストを設定/取得</summary>
        public List<string> DetailList {
            // The map overloads never set this, so it stays null for map packages; program
            // packages get the list from the "ja" entry, or a new empty list when no entry
            // matches.
            get { return _detailList; }
            set { _detailList = value; }
        }
        /// <summary>チケットIDを設定/取得</summary>
        public string TicketId {
            get { return _ticketId; }
            set { _ticketId = value; }
        }
        /// <summary>ファイルダウンロード位置を設定/取得</summary>
        public ulong PkgBreakSize {
            // UpdatePackageInfo restores this from the saved .status only when IsPackageEqual or
            // IsResumePackage accepts the package; otherwise the in-memory value is kept.
            get { return _pkgBreakSize; }
            set { _pkgBreakSize = value; }
        }
        /// <summary>地図種別を設定/取得</summary>
        public DownloadPackage.Map_type MapType {
            get { return _mapType; }
            set { _mapType = value; }
        }
        /// <summary>地図名を取得</summary>
        public string Name {
            // This property is get-only, so XmlSerializer neither writes nor reads it. A package
            // loaded from a .status file therefore has Name equal to string.Empty, and only the
            // map SetPackageInfo overloads fill it in.
            get { return _name; }
        }
        /// <summary>ダウンロード状態を設定/取得</summary>
        public DownloadPackage.Package_Status PackageStatus {
            // ZIP is the first enum member and so the value of a new instance; UpdatePackageInfo
            // copies the saved PackageSize only when this is UNZIP.
            get { return _packageStatus; }
            set { _packageStatus = value; }
        }
        /// <summary>ダウンロード予約状態を設定/取得</summary>
        public DownloadPackage.Reserved_Status ReservedStatus {
            get { return _resStatus; }
            set { _resStatus = value; }
        }
        /// <summary>ダウンロード予約開始時刻を設定/取得</summary>
        public DateTime ReservedFrom {
            get { return _dtResFrom; }
            set { _dtResFrom = value; }
        }
        /// <summary>ダウンロード予約終了時刻を設定/取得</summary>
        public DateTime ReservedTo {
            get { return _dtResTo; }
            set { _dtResTo = value; }
        }
        /// <summary>ダウンロードを始めた時刻を設定/取得</summary>
        public string DlTime {
            get { return _dlTime; }
            set { _dlTime = value; }
        }

        #endregion

        #region メソッド

        #region パブリックメソッド
        /// <summary>プログラムパッケージ生成</summary>
        /// <param name="ProgDetailInfo">プログラム詳細情報</param>
        /// <param name="pkgList">パッケージリスト</param>
        internal static void SetPackageInfo(ProgramDetailInfo ProgDetailInfo, List<DownloadPackage> pkgList) {
            DownloadPackage pkg;

            // Appends one package per PackageInfoList entry, in list order, to pkgList without
            // clearing it first.
            foreach (WelnoRia.ELNENO.Srv.ProgramPackageInfo pkgInfo in ProgDetailInfo.PackageInfoList) {
                pkg = new DownloadPackage();

                //ダウンロードパッケージ情報設定
                pkg._downloadStatus = DownloadPackage.Download_Status.DL_NONE;
                pkg._updateStatus = DownloadPackage.Update_Status.SD_NONE;

                // Only the name, size and check string come from the server entry; map fields such
                // as MapId, TicketId and MapType keep their defaults.
                pkg._packageName = pkgInfo.Name;
                pkg._packageSize = pkgInfo.Size;
                pkg._packageType = DownloadPackage.Package_type.PROGRAM;
                pkg._packageSum = pkgInfo.CheckValue;

                // Both the summary and the detail list come from the entry whose Lang is exactly
                // "ja", compared case-sensitively; entries in other languages are ignored.
                pkg._summary = GetSummary(pkgInfo);
                pkg._detailList = GetDetail(pkgInfo);
                pkgList.Add(pkg);
            }
        }

        /// <summary>地図パッケージ情報生成</summary>
        /// <param name="updateInfo">地図パッケージ更新情報</param>
        /// <param name="pkgList">パッケージリスト</param>
        internal static void SetPackageInfo(UpdateInfo updateInfo, List<DownloadPackage> pkgList) {
            DownloadPackage pkg;

            // Each map entry becomes one MAP package; no check is made here for an Id that is
            // already present in pkgList.
            foreach (WelnoRia.ELNENO.Srv.MapUpdateInfo mapInfo in updateInfo.MapUpdateInfoList) {
                pkg = new DownloadPackage();

                //ダウンロード状態設定
                pkg._downloadStatus = DownloadPackage.Download_Status.DL_NONE;
                pkg._updateStatus = DownloadPackage.Update_Status.SD_NONE;
                
                //パッケージ情報設定
                pkg._packageName = mapInfo.Id + ".zip";
                // The file name assigned just above is Id + ".zip", which PackageInfoExport turns
                // into Id + ".status"; for Id "M01" these are M01.zip and M01.status.
                pkg._packageSize = mapInfo.Size;

                pkg._packageType = DownloadPackage.Package_type.MAP;

                pkg._mapId = mapInfo.Id;
                pkg._ticketId = mapInfo.Ticket;

                pkg._name = mapInfo.Name;

                // The server code is translated rather than cast: 1 gives DIF and 2 gives ALL,
                // even though the enum values are ALL = 1 and DIF = 2. Any other code, such as 0
                // or 3, gives UNKNOWN.
                switch (mapInfo.Maptype) {
                    case 1:
                        pkg._mapType = DownloadPackage.Map_type.DIF;
                        break;

                    case 2:
                        pkg._mapType = DownloadPackage.Map_type.ALL;
                        break;

                    default:
                        pkg._mapType = DownloadPackage.Map_type.UNKNOWN;
                        break;
                }

                pkgList.Add(pkg);
            }
            return;
        }

        /// <summary>地図パッケージ情報生成</summary>
        /// <param name="progmapInfo">地図パッケージ更新情報</param>
        /// <param name="pkgList">パッケージリスト</param>
        internal static void SetPackageInfo(ProgmapUpdateInfo progmapInfo, List<DownloadPackage> pkgList) {
            DownloadPackage pkg; 

            // Builds packages with the same field mapping as the UpdateInfo overload, here reading
            // MapUpdateInfoList from a ProgmapUpdateInfo instead.
            foreach (WelnoRia.ELNENO.Srv.MapUpdateInfo mapInfo in progmapInfo.MapUpdateInfoList) {
                pkg = new DownloadPackage();

                //ダウンロード状態設定
                pkg._downloadStatus = DownloadPackage.Download_Status.DL_NONE;
                pkg._updateStatus = DownloadPackage.Update_Status.SD_NONE;

                //パッケージ情報設定
                pkg._packageName = mapInfo.Id + ".zip";
                pkg._packageSize = mapInfo.Size;

                pkg._packageType = DownloadPackage.Package_type.MAP;

                pkg._mapId = mapInfo.Id;
                pkg._ticketId = mapInfo.Ticket;

                pkg._name = mapInfo.Name;

                // This uses the same code translation as above: 1 becomes DIF, 2 becomes ALL, and
                // anything else becomes UNKNOWN.
                switch (mapInfo.Maptype) {
                    case 1:
                        pkg._mapType = DownloadPackage.Map_type.DIF;
                        break;

                    case 2:
                        pkg._mapType = DownloadPackage.Map_type.ALL;
                        break;

                    default:
                        pkg._mapType = DownloadPackage.Map_type.UNKNOWN;
                        break;
                }

                pkgList.Add(pkg);
            }

            return;
        }

        /// <summary>ダウンロード文字列一覧生成</summary>
        /// <param name="mapSDInfo">地図SD情報</param>
        /// <param name="strFullPath">フォルダパス</param>
        /// <param name="pkgList">パッケージリスト</param>
        internal static void SetPackageInfo(MapSDInfo mapSDInfo, string strFullPath, List<DownloadPackage> pkgList) {
            DownloadPackage pkg;

            // Directory.GetFiles lists only the top level of the folder and throws
            // DirectoryNotFoundException if the folder is missing. Each file it returns already
            // ends in .status, so the importer's ChangeExtension leaves the path as it is.
            foreach (string targetFile in Directory.GetFiles(strFullPath, "*.status")) {
                pkg = PackageInfoImport(targetFile);
                // The importer returns null when the file no longer exists, so such an entry is
                // skipped rather than added.
                if (pkg !=  null) {
                    // Because || short-circuits, IsResumePackage is called only when
                    // IsPackageEqual returns false; a package that both reject is not added.
                    if ((mapSDInfo.DownLoadMngInstance.IsPackageEqual(pkg, strFullPath)) ||
                        (mapSDInfo.DownLoadMngInstance.IsResumePackage(pkg, strFullPath))) {
                        pkgList.Add(pkg);
                    }
                }
            }
        }

        /// <summary>パッケージ情報設定</summary>
        /// <param name="mapSDInfo">地図SD情報</param>
        /// <param name="strFullPath">フォルダパス</param>
        /// <param name="item">ダウンロードアイテム</param>
        internal static void UpdatePackageInfo(MapSDInfo mapSDInfo, string strFullPath, DownloadItem item) {
            string strZipFile;
            DownloadPackage pkg2;

            // Works on the packages already held by the item, so a package with no saved .status
            // file keeps its current values untouched.
            foreach (DownloadPackage pkg in item.PkgCollection) {
                // For PackageName "M01.zip" this gives strFullPath\M01.zip, which the importer
                // changes to strFullPath\M01.status.
                strZipFile = Path.Combine(strFullPath, pkg.PackageName);
                pkg2 = PackageInfoImport(strZipFile);
                if (pkg2 != null) {
                    // PackageStatus is copied before any check, and the saved size only when it is
                    // UNZIP, so IsPackageEqual below already sees these saved values.
                    pkg.PackageStatus = pkg2.PackageStatus;
                    if (pkg.PackageStatus == DownloadPackage.Package_Status.UNZIP) {
                        pkg.PackageSize = pkg2.PackageSize;
                    }
                    // The first check uses the updated in-memory package and the second uses the
                    // saved one. Only when one of them passes are the break position and both
                    // states restored.
                    if ((mapSDInfo.DownLoadMngInstance.IsPackageEqual(pkg, strFullPath)) ||
                        (mapSDInfo.DownLoadMngInstance.IsResumePackage(pkg2, strFullPath))) {
                        pkg.PkgBreakSize = pkg2.PkgBreakSize;
                        pkg.DownloadStatus = pkg2.DownloadStatus;
                        pkg.UpdateStatus = pkg2.UpdateStatus;
                    }
                }
            }
        }

        #endregion

        #region プライベートメソッド

        /// <summary>概要情報を取得する</summary>
        /// <param name="pkgInfo">プログラムパッケージ情報クラス</param>
        /// <returns>概要情報</returns>
        private static string GetSummary(ProgramPackageInfo pkgInfo) {
            // The result stays empty when the list is null or no entry has Lang "ja"; if several
            // entries match, the first one wins.
            string strRet = string.Empty;

            if (pkgInfo.PackageUpdateInfoList != null) {
                foreach (ProgramPackageUpdateInfo packageUpdateInfo in pkgInfo.PackageUpdateInfoList) {
                    if (packageUpdateInfo.Lang == "ja") {
                        strRet = packageUpdateInfo.About;
                        break;
                    }
                }
            }

            return strRet;
        }

        /// <summary>詳細情報を取得する</summary>
        /// <param name="pkgInfo">プログラムパッケージ情報クラス</param>
        /// <returns>詳細情報リスト</returns>
        private static List<string> GetDetail(ProgramPackageInfo pkgInfo) {
            // Starts as a new empty list so that a non-null list comes back when nothing matches;
            // a match replaces it with the entry's own DetailList reference.
            List<string> strRet = new List<string>();

            if (pkgInfo.PackageUpdateInfoList != null) {
                foreach (ProgramPackageUpdateInfo packageUpdateInfo in pkgInfo.PackageUpdateInfoList) {
                    if (packageUpdateInfo.Lang == "ja") {
                        strRet = packageUpdateInfo.DetailList;
                        break;
                    }
                }
            }

            return strRet;
        }

        /// <summary>ダウンロードパッケージ情報をエクスポートする</summary>
        /// <param name="pkg">ダウンロードパッケージ</param>
        /// <param name="strFld">フォルダ名</param>
        public void PackageInfoExport(DownloadPackage pkg, string strFld) {
            // The object written is the pkg argument, not the instance this method is called on.
            // XmlSerializer writes only public read/write properties, so Name is left out.
            XmlSerializer serializer = new XmlSerializer(typeof(DownloadPackage));
            // For PackageName "M01.zip" and folder D this gives D\M01.status. Any directory part
            // inside PackageName is dropped by GetFileNameWithoutExtension.
            string strFullPath = Path.Combine(strFld, Path.GetFileNameWithoutExtension(pkg.PackageName) + ".status");
            // A read-only attribute would make FileMode.Create fail with
            // UnauthorizedAccessException, so only that flag is cleared and the file's other
            // attributes are kept.
            if (File.Exists(strFullPath)) {
                FileAttributes attributes = File.GetAttributes(strFullPath);
                File.SetAttributes(strFullPath, attributes & ~FileAttributes.ReadOnly);
            }
            // FileMode.Create truncates an existing file, and FileShare.None keeps other opens out
            // until the stream is disposed.
            using (FileStream writer = new FileStream(strFullPath, FileMode.Create, FileAccess.Write, FileShare.None)) {
                serializer.Serialize(writer, pkg);
            }
        }
        /// <summary>ダウンロードパッケージ情報をインポートする</summary>
        /// <param name="strZipFile">Zipファイル名</param>
        /// <returns>インポートしたダウンロードパッケージ情報</returns>
        private static DownloadPackage PackageInfoImport(string strZipFile) {
            DownloadPackage pkgImport = null;
            XmlSerializer serializer = new XmlSerializer(typeof(DownloadPackage));
            // Only the extension is swapped for ".status", matching the name used on export.
            string strPath = Path.ChangeExtension(strZipFile, ".status");
            // When no .status file exists the method returns null, which callers treat as no saved
            // state.
            if (File.Exists(strPath)) {
                pkgImport = new DownloadPackage();
                XmlReaderSettings settings = new XmlReaderSettings();
                // The reader refuses DTDs, and with no XmlResolver it fetches no external
                // resources while reading the saved file.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (FileStream reader = File.OpenRead(strPath))
                using (XmlReader xmlReader = XmlReader.Create(reader, settings)) {
                    // If the file's XML does not match, Deserialize throws
                    // InvalidOperationException, and nothing here catches it.
                    pkgImport = serializer.Deserialize(xmlReader) as DownloadPackage;
                }
            }
            return pkgImport;
        }
        #endregion

        #endregion
    }
}
