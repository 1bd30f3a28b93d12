/*
 * Models one entry of the download list: a program, a map, or a combined program-and-map update,
 * each backed by a list of DownloadPackage objects. The UpdateInfo overload of SetItemInfo builds
 * entries for updates offered by the server. The MapSDInfo overload scans the download folder's
 * subdirectories and routes each one by the first letter of its name. For each folder it either
 * refreshes a list entry of the same type and SubFolder through UpdatePackageInfo or adds a new
 * PC-side entry. SubFolder is the shared key, and server entries get names in the same P/M/B form
 * that the scan compares against. The Get*Status methods fold the per-package states into one
 * state for the item.
 */
using System;
using System.IO;
using System.Collections.Generic;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.Srv;

namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>
    /// ダウンロードアイテム
    /// </summary>
    public class DownloadItem
    {
        #region 定数宣言
        /// <summary> プログラム区分 </summary>
        public const string PRI_PROG = "P";
        /// <summary> 地図区分 </summary>
        public const string PRI_MAP = "M";
        /// <summary> ベース区分：プログラム＋地図 </summary>
        public const string PRI_PROGMAP = "B";

        private const string STR_CLASSNAME = "DownloadItem";
        private const string STR_EXCEPTION_STRING = ":例外発生";
        #endregion

        #region 所有属性定義
        /// <summary>
        /// Map ids of the item's map packages, in package order. Element 0 is the one used in
        /// SubFolder and in log lines. It stays null for program-only items.
        /// </summary>
        private List<String> _mapVersion;
        private String _progVersion = String.Empty;      //表示上のVersionとなるパッケージのPKG__PROGRAMVERSION（ ProgramVersion+Joint ）
        /// <summary>
        /// Total size of all packages, kept as the decimal text of a ulong sum. For example,
        /// packages of 100 and 250 give "350".
        /// </summary>
        private String _downloadSize = String.Empty;

        /// <summary> ダウンロード区分 </summary>
        private DL_type _downloadType;
        /// <summary> サマリ </summary>
        private String _summary = String.Empty;
        /// <summary>
        /// Copied from the first package of the collection. It stays null when the collection is
        /// empty or the item is map-only.
        /// </summary>
        private List<String> _detailList;
        private String _joint = String.Empty;
        /// <summary>
        /// Folder name that identifies the item: "P"+Joint+ProgVersion, "M"+first map id, or
        /// "B"+Joint+ProgVersion+"_"+first map id. SetItemProg, SetItemMap and SetItemProgMap
        /// compare it with scanned folder names to choose between updating an item and adding one.
        /// </summary>
        private String _subFolder = String.Empty;

        private bool _downloadAssign;
        /// <summary>
        /// SERVER for items built from UpdateInfo, PC for items built from a scanned folder.
        /// </summary>
        private PLACE _place;
        /// <summary>
        /// Starts true, and only the Licence setter changes it.
        /// </summary>
        private bool _licence = true;
        private bool _checkOn;
        private String _licenceIdCity = String.Empty;
        private int _remainingNumCity;
        private List<NmProgramVersion> _moduleInfo;
        private String _xmlUdugInfo;
        private String _xmlProgmgrDetail;
        #endregion

        #region パッケージ情報
        /// <summary>
        /// Packages that make up the item. Every status getter and size total is computed from this
        /// list. It is private and assigned only inside the SetItem methods, so an item created any
        /// other way has it null.
        /// </summary>
        private List<DownloadPackage> _pkgCollection;
        #endregion

        #region プロパティ透過属性定義

        public List<String> MapVersion
        {
            get { return this._mapVersion; }
        }

        public String ProgVersion
        {
            get { return this._progVersion; }
        }

        public String DownloadSize
        {
            get { return this._downloadSize; }
        }

        public DL_type DownloadType
        {
            get { return this._downloadType; }
        }

        public List<DownloadPackage> PkgCollection
        {
            get { return this._pkgCollection; }
        }

        public bool DownloadAssign
        {
            get
            {
                return this._downloadAssign;
            }
            set
            {
                this._downloadAssign = value;
            }
        }

        public String Summary
        {
            get
            {
                return this._summary;
            }
        }

        public List<String> DetailList
        {
            get
            {
                return this._detailList;
            }
        }

        public String Joint
        {
            get
            {
                return this._joint;
            }
        }

        public String SubFolder
        {
            get
            {
                return this._subFolder;
            }
        }

        public PLACE Place
        {
            get
            {
                return this._place;
            }
            set
            {
                this._place = value;
            }
        }

        public bool CheckOn
        {
            get
            {
                return this._checkOn;
            }
            set
            {
                this._checkOn = value;
            }
        }

        public bool Licence
        {
            get
            {
                return this._licence;
            }
            set
            {
                this._licence = value;
            }
        }

        public String LicenceIdCity
        {
            get
            {
                return this._licenceIdCity;
            }
            set
            {
                this._licenceIdCity = value; ;
            }
        }

        public int RemainingNumCity
        {
            get
            {
                return this._remainingNumCity;
            }
            set
            {
                this._remainingNumCity = value;
            }
        }

        public List<NmProgramVersion> ModuleInfo  //プログラムの適応製品バージョン
        {
            get
            {
                return this._moduleInfo;
            }
            set
            {
                this._moduleInfo = value;
            }
        }

        public String UdugInfoXml  //更新データXML文字列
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

        public String ProgmgrDetailXml  //END-UPマネージャXML文字列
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

        #region パブリックメソッド
        /// <summary>
        /// アイテムのダウンロード状態取得
        /// </summary>
        /// <returns>アイテムのダウンロード状態</returns>
        public DownloadPackage.Download_Status GetDownloadStatus()
        {
            // Counts DL_NONE and DL_FINISH packages only; DL_ING, DL_WAITING and DL_STOP count
            // toward neither. The result is DL_NONE if every package is untouched, DL_FINISH if
            // every one finished, and DL_ING otherwise. For example, statuses NONE, FINISH, FINISH
            // give counts 1 and 2 against a total of 3, so the result is DL_ING.
            DownloadPackage.Download_Status retVal = DownloadPackage.Download_Status.DL_NONE;

            int nNone = 0;
            int nFinish = 0;

            foreach (DownloadPackage llwPkg in this._pkgCollection)
            {
                switch (llwPkg.DownloadStatus)
                {
                    case DownloadPackage.Download_Status.DL_NONE:
                        nNone++;
                        break;
                    case DownloadPackage.Download_Status.DL_FINISH:
                        nFinish++;
                        break;
                    case DownloadPackage.Download_Status.DL_ING:
                    case DownloadPackage.Download_Status.DL_WAITING:
                    case DownloadPackage.Download_Status.DL_STOP:
                    default:
                        break;
                }
            }

            // The DL_NONE test comes first, so an empty collection (0 == 0) yields DL_NONE rather
            // than DL_FINISH.
            if (nNone == this._pkgCollection.Count)
            {
                retVal = DownloadPackage.Download_Status.DL_NONE;
            }
            else if (nFinish == this._pkgCollection.Count)
            {
                retVal = DownloadPackage.Download_Status.DL_FINISH;
            }
            else
            {
                retVal = DownloadPackage.Download_Status.DL_ING;
            }

            return retVal;
        }

        /// <summary>
        /// アイテムの更新状態取得
        /// </summary>
        /// <returns>アイテムの更新状態</returns>
        public DownloadPackage.Update_Status GetUpdateStatus()
        {
            // Same folding as GetDownloadStatus, applied to UpdateStatus. All SD_NONE gives
            // SD_NONE, and all SD_FINISH gives SD_FINISH. Any mix, or any SD_ING, SD_WAITING or
            // SD_STOP package, gives SD_ING. An empty collection gives SD_NONE.
            DownloadPackage.Update_Status retVal = DownloadPackage.Update_Status.SD_NONE;

            int nNone = 0;
            int nFinish = 0;

            foreach (DownloadPackage llwPkg in this._pkgCollection)
            {
                switch (llwPkg.UpdateStatus)
                {
                    case DownloadPackage.Update_Status.SD_NONE:
                        nNone++;
                        break;
                    case DownloadPackage.Update_Status.SD_FINISH:
                        nFinish++;
                        break;
                    case DownloadPackage.Update_Status.SD_ING:
                    case DownloadPackage.Update_Status.SD_WAITING:
                    case DownloadPackage.Update_Status.SD_STOP:
                    default:
                        break;
                }
            }

            if (nNone == this._pkgCollection.Count)
            {
                retVal = DownloadPackage.Update_Status.SD_NONE;
            }
            else if (nFinish == this._pkgCollection.Count)
            {
                retVal = DownloadPackage.Update_Status.SD_FINISH;
            }
            else
            {
                retVal = DownloadPackage.Update_Status.SD_ING;
            }

            return retVal;
        }

        /// <summary>
        /// アイテムの予約データ取得状態
        /// </summary>
        /// <returns>アイテムの予約データ取得状態</returns>
        public DownloadPackage.Reserved_Status GetReservedStatus()
        {
            // Becomes RES_FINISH as soon as any one package has RES_FINISH. Otherwise, including
            // for an empty collection, the result is RES_NONE.
            DownloadPackage.Reserved_Status retVal = DownloadPackage.Reserved_Status.RES_NONE;

            foreach (DownloadPackage llwPkg in this._pkgCollection)
            {
                if (DownloadPackage.Reserved_Status.RES_FINISH == llwPkg.ReservedStatus)
                {
                    retVal = DownloadPackage.Reserved_Status.RES_FINISH;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// アイテムの予約情報を取得する
        /// </summary>
        /// <returns>アイテムの予約情報</returns>
        public List<DateTime> GetReservedInfo()
        {
            // Holds either nothing or exactly two values: ReservedFrom, then ReservedTo, of the
            // first package whose ReservedStatus is RES_FINISH. This is the same test
            // GetReservedStatus uses, so an empty result goes with RES_NONE.
            List<DateTime> retVal = new List<DateTime>();

            foreach (DownloadPackage llwPkg in this._pkgCollection)
            {
                if (DownloadPackage.Reserved_Status.RES_FINISH == llwPkg.ReservedStatus)
                {
                    retVal.Add(llwPkg.ReservedFrom);
                    retVal.Add(llwPkg.ReservedTo);
                    break;
                }
            }

            return retVal;
        }

        #endregion

        #region ダウンロード一覧アイテム生成

        /// <summary>
        /// プログラム、MAPの可用性からリストアイテムを設定する。
        /// </summary>
        /// <param name="updateInfo">更新情報</param>
        /// <param name="itemList">リストアイテム</param>
        internal static void SetItemInfo(UpdateInfo updateInfo, List<DownloadItem> itemList)
        {
            // The three flags are checked independently, so one UpdateInfo can add up to three
            // items, always in the order program, map, program+map. oneItems is reassigned to a
            // fresh instance for each of them.
            DownloadItem oneItems = null;

            if (updateInfo.ProgExist)
            {//プログラムがある場合、アイテムを生成

                oneItems = new DownloadItem();
                oneItems._progVersion = updateInfo.ProgUpdateInfo.ProgDetailInfo.LastPackageVersion;
                oneItems._downloadType = DL_type.PROGRAM;

                oneItems._joint = updateInfo.ProgUpdateInfo.ProgDetailInfo.Joint;
                oneItems._place = PLACE.SERVER;

                oneItems._pkgCollection = new List<DownloadPackage>();
                // Fills the new list from the program detail info. The size total, summary and
                // detail below all read what this call put there.
                DownloadPackage.SetPackageInfo(updateInfo.ProgUpdateInfo.ProgDetailInfo, oneItems._pkgCollection);

                //ファイルサイズ集計
                ulong ull_size = 0;

                foreach (DownloadPackage llwPkg in oneItems._pkgCollection)
                {
                    // Summed as ulong; for example, sizes 1000 and 2000 give a _downloadSize of
                    // "3000".
                    ull_size += llwPkg.PackageSize;
                }

                oneItems._downloadSize = ull_size.ToString();

                // Summary and DetailList come from the first package only. With no packages they
                // keep their defaults, an empty string and null.
                if (oneItems._pkgCollection.Count > 0)
                {
                    oneItems._summary = oneItems._pkgCollection[0].Summary;
                    oneItems._detailList = oneItems._pkgCollection[0].DetailList;
                }

                oneItems._moduleInfo = updateInfo.ProgUpdateInfo.ProgDetailInfo.ModuleInfoList;

                // Example: Joint "ABCD" and version "0123" give "PABCD0123". SetItemProg parses
                // the same layout back, reading 4 characters each after the "P".
                oneItems._subFolder = string.Format("P{0}{1}", oneItems._joint, oneItems._progVersion);

                itemList.Add(oneItems);
                NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "プログラム更新：[ProgVersion:{0}, サイズ:{1}, 区分:{2}]",
                                                                    oneItems._joint + oneItems._progVersion, oneItems._downloadSize, oneItems._downloadType.ToString());
            }

            if (updateInfo.MapExist)
            {//MAPがある場合、アイテムを生成

                oneItems = new DownloadItem();
                oneItems._downloadType = DL_type.MAP;
                oneItems._place = PLACE.SERVER;

                oneItems._pkgCollection = new List<DownloadPackage>();
                // Map packages are filled by the SetPackageInfo overload that takes the whole
                // UpdateInfo.
                DownloadPackage.SetPackageInfo(updateInfo, oneItems._pkgCollection);

                //ファイルサイズ集計
                ulong ull_size = 0;
                oneItems._mapVersion = new List<string>();

                foreach (DownloadPackage llwPkg in oneItems._pkgCollection)
                {
                    ull_size += llwPkg.PackageSize;
                    // Every package in a map item contributes its MapId, so _mapVersion has one
                    // entry per package.
                    oneItems._mapVersion.Add(llwPkg.MapId);
                }

                oneItems._downloadSize = ull_size.ToString();

                // Only the first map id names the folder, which requires the collection to hold at
                // least one package at this point.
                oneItems._subFolder = string.Format("M{0}", oneItems._mapVersion[0]);
                // The two XML strings are set only on map and program+map items; program-only
                // items leave them null.
                oneItems._xmlUdugInfo = updateInfo.UdugInfoXml;
                oneItems._xmlProgmgrDetail = updateInfo.ProgmgrDetailXml;

                itemList.Add(oneItems);
                NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "地図更新：[MapVersion:{0}, サイズ:{1}, 区分:{2}]",
                                                            oneItems._mapVersion[0], oneItems._downloadSize, oneItems._downloadType.ToString());
            }

            if (updateInfo.ProgmapExist)
            {//プログラムと地図が同一でがある場合、アイテムを生成

                oneItems = new DownloadItem();
                oneItems._downloadType = DL_type.PROGMAP;
                oneItems._place = PLACE.SERVER;
                oneItems._joint = updateInfo.ProgmapUpdateInfo.ProgDetailInfo.Joint;
                oneItems._progVersion = updateInfo.ProgmapUpdateInfo.ProgDetailInfo.LastPackageVersion;

                oneItems._pkgCollection = new List<DownloadPackage>();
                // First fill, from the program detail. Summary and DetailList are read right after
                // it and before the second fill, so they come from the first package this call
                // added.
                DownloadPackage.SetPackageInfo(updateInfo.ProgmapUpdateInfo.ProgDetailInfo, oneItems._pkgCollection);

                if (oneItems._pkgCollection.Count > 0)
                {
                    oneItems._summary = oneItems._pkgCollection[0].Summary;
                    oneItems._detailList = oneItems._pkgCollection[0].DetailList;
                }

                oneItems._moduleInfo = updateInfo.ProgmapUpdateInfo.ProgDetailInfo.ModuleInfoList;

                // Second fill into the same list, this time passing ProgmapUpdateInfo itself. The
                // loop below tells entries apart by PackageType.
                DownloadPackage.SetPackageInfo(updateInfo.ProgmapUpdateInfo, oneItems._pkgCollection);

                //ファイルサイズ集計
                ulong ull_size = 0;
                oneItems._mapVersion = new List<string>();

                // The size covers every package, but only MAP-type packages add to _mapVersion.
                foreach (DownloadPackage llwPkg in oneItems._pkgCollection)
                {
                    ull_size += llwPkg.PackageSize;

                    if (llwPkg.PackageType == DownloadPackage.Package_type.MAP)
                    {
                        oneItems._mapVersion.Add(llwPkg.MapId);
                    }
                }

                oneItems._downloadSize = ull_size.ToString();

                // Example: Joint "ABCD", version "0123" and first map id "X1" give "BABCD0123_X1".
                // MapSDUpdateInfo later splits this name at the underscore.
                oneItems._subFolder = string.Format("B{0}_{1}", oneItems._joint + oneItems._progVersion, oneItems._mapVersion[0]);
                oneItems._xmlUdugInfo = updateInfo.UdugInfoXml;
                oneItems._xmlProgmgrDetail = updateInfo.ProgmgrDetailXml;

                itemList.Add(oneItems);
                NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "同時更新：[ProgVersion:{0}, MapVersion:{1}]",
                                                                    oneItems._joint + oneItems._progVersion, oneItems._mapVersion[0]);
                NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "同時更新：[サイズ:{0}, 区分:{1}]", oneItems._downloadSize, oneItems._downloadType.ToString());
            }
        }

        #region MapSD配下のパッケージ情報を集計し、アイテムリストを返す

        /// <summary>
        /// プログラム、MAP、プログラム＋MAPの配布状態からアイテムを生成する
        /// </summary>
        /// <param name="mapSDInfo">地図SD情報</param>
        /// <param name="itemList">リストアイテム</param>
        internal static void SetItemInfo(MapSDInfo mapSDInfo, List<DownloadItem> itemList)
        {
            // When the download folder does not exist, nothing is added. Otherwise each
            // subdirectory goes by the first character of its name: "P" to SetItemProg, "M" to
            // SetItemMap, and "B" to SetItemProgMap. Any other name is skipped, and the match is
            // case-sensitive.
            if (Directory.Exists(mapSDInfo.DownloadFolder))
            {
                string sPath;
                FileInfo pFileInfo;

                foreach (string rec in Directory.GetDirectories(mapSDInfo.DownloadFolder))
                {
                    sPath = rec;
                    // FileInfo is used here only to get the last path segment through Name.
                    pFileInfo = new FileInfo(sPath);

                    switch (pFileInfo.Name.Substring(0, 1))
                    {
                        case PRI_PROG:
                            SetItemProg(mapSDInfo, sPath, itemList);
                            break;

                        case PRI_MAP:
                            SetItemMap(mapSDInfo, sPath, itemList);
                            break;

                        case PRI_PROGMAP:
                            SetItemProgMap(mapSDInfo, sPath, itemList);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// プログラム配下のパッケージ情報を集計し、アイテムリストを返す
        /// </summary>
        /// <param name="mapSDInfo">地図SD情報</param>
        /// <param name="itemList">パッケージアイテム集合</param>
        /// <param name="strFullPath">パッケージ（フォルダ毎格納）のフルパス</param>
        private static void SetItemProg(MapSDInfo mapSDInfo, string strFullPath, List<DownloadItem> itemList)
        {
            // If the list already holds a PROGRAM item with the same SubFolder, such as one built
            // from UpdateInfo, that item is updated in place by UpdatePackageInfo. In that case no
            // new item is added.
            FileInfo fileInfo = new FileInfo(strFullPath);

            foreach (DownloadItem oneItem in itemList)
            {
                if (oneItem._downloadType.Equals(DL_type.PROGRAM) && oneItem._subFolder.Equals(fileInfo.Name))
                {
                    DownloadPackage.UpdatePackageInfo(mapSDInfo, strFullPath, oneItem);
                    return;
                }
            }

            // Otherwise a new PC-side item is built. It is discarded when the folder yields no
            // packages.
            DownloadItem sourceItem = new DownloadItem();

            sourceItem._pkgCollection = new List<DownloadPackage>();
            DownloadPackage.SetPackageInfo(mapSDInfo, strFullPath, sourceItem._pkgCollection);

            if (sourceItem._pkgCollection.Count == 0)
            {
                return;
            }

            // Expects the name layout "P" + 4 characters of joint + 4 of version. For
            // "...\PABCD0123", locationSep is the last backslash, so joint is "ABCD" (offset +2)
            // and version "0123" (offset +6). A folder name shorter than 9 characters makes
            // Substring throw ArgumentOutOfRangeException.
            int locationSep = strFullPath.LastIndexOf(@"\");
            sourceItem._joint = strFullPath.Substring(locationSep + 2, 4);
            sourceItem._progVersion = strFullPath.Substring(locationSep + 6, 4);
            sourceItem._downloadType = DL_type.PROGRAM;
            // SubFolder keeps the whole folder name, so the item's key equals the scanned name.
            sourceItem._subFolder = strFullPath.Substring(locationSep + 1);
            sourceItem._place = PLACE.PC;

            //サイズ集計
            ulong ull_itemsize = 0;//初期化しループ開始

            foreach (DownloadPackage llwPkg in sourceItem._pkgCollection)
            {
                ull_itemsize += llwPkg.PackageSize;
            }

            sourceItem._downloadSize = ull_itemsize.ToString();

            // Always true here, because an empty collection has already returned above.
            if (sourceItem._pkgCollection.Count > 0)
            {
                sourceItem._summary = sourceItem._pkgCollection[0].Summary;
                sourceItem._detailList = sourceItem._pkgCollection[0].DetailList;
            }

            itemList.Add(sourceItem);
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "プログラムダウンロード済み：[ProgVersion:{0}, サイズ:{1}, 区分:{2}]",
                                                                    sourceItem._joint + sourceItem._progVersion, sourceItem._downloadSize, sourceItem._downloadType.ToString());
        }

        /// <summary>
        /// MAP配下のパッケージ情報を集計し、アイテムリストを返す
        /// </summary>
        /// <param name="mapSDInfo">地図SD情報</param>
        /// <param name="itemList">パッケージアイテム集合</param>
        /// <param name="strFullPath">パッケージ（フォルダ毎格納）のフルパス</param>
        private static void SetItemMap(MapSDInfo mapSDInfo, string strFullPath, List<DownloadItem> itemList)
        {
            // Same merge rule as SetItemProg, applied to MAP items.
            FileInfo fileInfo = new FileInfo(strFullPath);

            foreach (DownloadItem oneItem in itemList)
            {
                if (oneItem._downloadType.Equals(DL_type.MAP) && oneItem._subFolder.Equals(fileInfo.Name))
                {
                    DownloadPackage.UpdatePackageInfo(mapSDInfo, strFullPath, oneItem);
                    return;
                }
            }

            DownloadItem sourceItem = new DownloadItem();

            sourceItem._downloadType = DL_type.MAP;
            // Unlike the program case, the name is not parsed: SubFolder is the full folder name,
            // and map ids come from the packages.
            sourceItem._subFolder = strFullPath.Substring(strFullPath.LastIndexOf(@"\") + 1);
            sourceItem._place = PLACE.PC;
            sourceItem._pkgCollection = new List<DownloadPackage>();
            DownloadPackage.SetPackageInfo(mapSDInfo, strFullPath, sourceItem._pkgCollection);

            // A folder with no packages adds nothing. Past this point the collection is non-empty,
            // which the [0] index in the log line relies on.
            if (sourceItem._pkgCollection.Count == 0)
            {
                return;
            }

            //サイズ集計
            ulong ull_itemsize = 0;
            sourceItem._mapVersion = new List<string>();

            foreach (DownloadPackage llwPkg in sourceItem._pkgCollection)
            {
                ull_itemsize += llwPkg.PackageSize;
                sourceItem._mapVersion.Add(llwPkg.MapId);
            }

            sourceItem._downloadSize = ull_itemsize.ToString();

            itemList.Add(sourceItem);
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "地図ダウンロード済み：[MapVersion:{0}, サイズ:{1}, 区分:{2}]",
                                                    sourceItem._mapVersion[0], sourceItem._downloadSize, sourceItem._downloadType.ToString());
        }

        /// <summary>
        /// プログラム＋MAP配下のパッケージ情報を集計し、アイテムリストを返す
        /// </summary>
        /// <param name="mapSDInfo">地図SD情報</param>
        /// <param name="itemList">パッケージアイテム集合</param>
        /// <param name="strFullPath">パッケージ（フォルダ毎格納）のフルパス</param>
        private static void SetItemProgMap(MapSDInfo mapSDInfo, string strFullPath, List<DownloadItem> itemList)
        {
            // Same merge rule as SetItemProg, applied to PROGMAP items.
            FileInfo fileInfo = new FileInfo(strFullPath);

            foreach (DownloadItem oneItem in itemList)
            {
                if (oneItem._downloadType.Equals(DL_type.PROGMAP) && oneItem._subFolder.Equals(fileInfo.Name))
                {
                    DownloadPackage.UpdatePackageInfo(mapSDInfo, strFullPath, oneItem);
                    return;
                }
            }

            DownloadItem sourceItem = new DownloadItem();
            // Uses the same offsets as SetItemProg, so "BABCD0123_X1" gives joint "ABCD" and
            // version "0123". Here the parsing runs before the package check, so a short name
            // throws even when the folder holds no packages.
            int locationSep = strFullPath.LastIndexOf(@"\");

            sourceItem._joint = strFullPath.Substring(locationSep + 2, 4);
            sourceItem._progVersion = strFullPath.Substring(locationSep + 6, 4);
            sourceItem._downloadType = DL_type.PROGMAP;
            sourceItem._subFolder = strFullPath.Substring(locationSep + 1);
            sourceItem._place = PLACE.PC;
            
            sourceItem._pkgCollection = new List<DownloadPackage>();
            DownloadPackage.SetPackageInfo(mapSDInfo, strFullPath, sourceItem._pkgCollection);

            if (sourceItem._pkgCollection.Count == 0)
            {
                return;
            }

            // Always true after the check above; summary and detail come from the first package.
            if (sourceItem._pkgCollection.Count > 0)
            {
                sourceItem._summary = sourceItem._pkgCollection[0].Summary;
                sourceItem._detailList = sourceItem._pkgCollection[0].DetailList;
            }

            //サイズ集計
            ulong ull_itemsize = 0;//初期化しループ開始
            sourceItem._mapVersion = new List<string>();
            // Ends up holding the first map id, for the log line. It stays empty when no package
            // is MAP type, so the log never indexes an empty list.
            string strMap = string.Empty;
            foreach (DownloadPackage llwPkg in sourceItem._pkgCollection)
            {
                ull_itemsize += llwPkg.PackageSize;

                if (llwPkg.PackageType == DownloadPackage.Package_type.MAP)
                {
                    sourceItem._mapVersion.Add(llwPkg.MapId);
                    strMap = sourceItem._mapVersion[0];
                }
            }

            sourceItem._downloadSize = ull_itemsize.ToString();

            itemList.Add(sourceItem);
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "同時更新ダウンロード済み：[ProgVersion:{0}, MapVersion:{1}]",
                                                                    sourceItem._joint + sourceItem._progVersion, strMap);
            NMLOG.WriteLog(NMLOG.LOGTYPE.APP_LOG, NMLOG.FUNCTYPE.COMMON, "同時更新ダウンロード済み：[サイズ:{0}, 区分:{1}]", sourceItem._downloadSize, sourceItem._downloadType.ToString());
        }
        #endregion


        #endregion

        /// <summary>
        /// ダウンロード区分：プログラム・MAP
        /// </summary>
        public enum DL_type
        {
            /// <summary> 空 </summary>
            NONE,
            /// <summary> プログラムのみ </summary>
            PROGRAM,
            /// <summary> MAPのみ </summary>
            MAP,
            /// <summary> プログラム＋地図 </summary>
            PROGMAP
        }

        /// <summary>
        /// データ場所：サーバー、PC
        /// </summary>
        public enum PLACE
        {
            /// <summary>空</summary>
            NONE,
            /// <summary>サーバー</summary>
            SERVER,
            /// <summary>PC</summary>
            PC
        }
    }
}
