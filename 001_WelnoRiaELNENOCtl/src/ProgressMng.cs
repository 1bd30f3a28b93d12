/*
 * Converts byte and file counts from the successive stages of an update into one 0–100 figure in
 * PercentProgress. The constructor fixes the update kind (program only, map only, both, or
 * unknown) from the package list, and each public Set/Add method does nothing for kinds it does
 * not cover. Each stage takes its fraction done as whole percent, scales it by a ratio, adds a
 * base and caps it, which places it in its own band. For both, the bands run download 0–20,
 * program copy 20–25, map pre-fetch 25–30, preloader 30–55 and map copy 55–100; map-only uses
 * 0–20, 20–25, 25–50 and 50–100; program-only uses 0–50 and 50–100. The matching *Total properties
 * must be set before progress is reported, since a zero total yields only the band's base; copy
 * methods accumulate deltas, while download methods take absolute amounts.
 */
using System;
using System.Collections.Generic;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>
    /// プログレスマネージャクラス
    /// </summary>
    public class ProgressMng
    {
        /// <summary>
        /// クラス名
        /// </summary>
        private const string STR_CLASSNAME = "ProgressMng";
        /// <summary>
        /// Exception記載用接尾語
        /// </summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";

        /// <summary>
        /// プログラム更新時圧縮済み換算率
        /// </summary>
        private const double PROGRAM_COMP_RATIO = 0.5;
        /// <summary>
        /// 地図更新時圧縮済み換算率マップ
        /// </summary>
        private const double MAP_COMP_RATIO = 0.25;
        /// <summary>
        /// 両方更新時圧縮済み換算率
        /// </summary>
        private const double BOTH_COMP_RATIO = 0.2;
        /// <summary>
        /// 両方更新時圧縮済み換算率マップ
        /// </summary>
        private const double BOTH_COMP_MAP_RATIO = 0.25;
        /// <summary>
        /// 両方更新時圧縮済み換算率マップ加算値
        /// </summary>
        private const int BOTH_COMP_MAP_RATIO_ADD = 30;
        /// <summary>
        /// プログラム更新時SD書込換算率
        /// </summary>
        private const double PROGRAM_SDCOPY_RATIO = 0.5;
        /// <summary>
        /// プログラム更新時SD書込換算率加算値
        /// </summary>
        private const int PROGRAM_SDCOPY_RATIO_ADD = 50;
        /// <summary>
        /// 両方更新時SD書込みプログラム換算率
        /// </summary>
        private const double BOTH_SDCOPY_RATIO = 0.05;
        /// <summary>
        /// 両方更新時SD書込みプログラム換算率加算値
        /// </summary>
        private const int BOTH_SDCOPY_RATIO_ADD = 20;
        /// <summary>
        /// 地図更新時SD書込み地図換算率
        /// </summary>
        private const double MAP_SDCOPY_MAP_RATIO = 0.5;
        /// <summary>
        /// 地図更新時SD書込み地図換算率加算値
        /// </summary>
        private const int MAP_SDCOPY_MAP_RATIO_ADD = 50;
        /// <summary>
        /// 両方更新時SD書込み地図換算率
        /// </summary>
        private const double BOTH_SDCOPY_MAP_RATIO = 0.45;
        /// <summary>
        /// 両方更新時SD書込み地図換算率加算値
        /// </summary>
        private const int BOTH_SDCOPY_MAP_RATIO_ADD = 55;
        /// <summary>
        /// [R2.0]地図更新時SD書込み不良マップ換算率
        /// </summary>
        private const double MAP_SDCOPY_FAULTMAP_RATIO = 0.5;
        /// <summary>
        /// [R2.0]地図更新時SD書込み不良マップ換算率加算値
        /// </summary>
        private const int MAP_SDCOPY_FAULTMAP_RATIO_ADD = 50;
        /// <summary>
        /// [R2.0]両方更新時SD書込み不良マップ換算率
        /// </summary>
        private const double BOTH_SDCOPY_FAULTMAP_RATIO = 0.45;
        /// <summary>
        /// [R2.0]両方更新時SD書込み不良マップ換算率加算値
        /// </summary>
        private const int BOTH_SDCOPY_FAULTMAP_RATIO_ADD = 55;
        /// <summary>
        /// 地図更新時DLマップ換算率
        /// </summary>
        private const double MAP_COMP_COMP_RATIO = 0.2;
        /// <summary>
        /// 地図更新時DLマップ換算率
        /// </summary>
        private const int MAP_UPDATE_MAP_RATIO_ADD = 25;
        /// <summary>
        /// [R2.0]地図事前DLマップ換算率
        /// </summary>
        private const double PRE_MAP_COMP_RATIO = 0.05;
        /// <summary>
        /// [R2.0]地図事前DLマップ換算率加算値
        /// </summary>
        private const int PRE_MAP_UPDATE_MAP_RATIO_ADD = 20;
        /// <summary>
        /// [R2.0]地図事前書込みマップ換算率加算値
        /// </summary>
        private const int PRE_MAP_SDCOPY_MAP_RATIO_ADD = 25;
        /// <summary>
        /// [R2.0]両方事前DLマップ換算率
        /// </summary>
        private const double PRE_BOTH_COMP_MAP_RATIO = 0.05;
        /// <summary>
        /// [R2.0]事前DLマップ換算率加算値
        /// </summary>
        private const int PRE_BOTH_COMP_MAP_RATIO_ADD = 25;
        /// <summary>
        /// [R2.0]事前書込みプログラム換算率加算値
        /// </summary>
        private const int PRE_BOTH_SDCOPY_RATIO_ADD = 30;

        /// <summary>
        /// 進行度(%)
        /// </summary>
        private int _percentprogress;
        /// <summary>
        /// 圧縮済みファイルトータル
        /// </summary>
        private ulong _compfiletotal;
        /// <summary>
        /// プログラムファイルコピートータル
        /// </summary>
        private ulong _copyprogramtotal;
        /// <summary>
        /// マップファイルコピートータル
        /// </summary>
        private ulong _copymaptotal;
        /// <summary>
        /// [R2.0]不良を含むマップファイルコピートータル
        /// </summary>
        private ulong _copyfaultmaptotal;

        /// <summary>
        /// 圧縮されたファイルサイズ(書き込み済み)
        /// </summary>
        private ulong _procompfiletotal;
        /// <summary>
        /// プログラムファイルコピーサイズ(書き込み済み)
        /// </summary>
        private ulong _procopyprogramtotal;
        /// <summary>
        /// マップファイルコピーサイズ(書き込み済み)
        /// </summary>
        private ulong _procopymaptotal;
        /// <summary>
        /// 不良を含むマップファイルコピーサイズ(書き込み済み)
        /// </summary>
        private ulong _procopyfaultmaptotal;
        /// <summary>
        /// range of progress computing
        /// </summary>
        private Update_Type _updatetype;

        /// <summary>
        /// 更新種別
        /// </summary>
        private enum Update_Type
        {
            /// <summary>
            /// プログラム
            /// </summary>
            PROGRAM,
            /// <summary>
            /// マップ
            /// </summary>
            MAP,
            /// <summary>
            /// 両方
            /// </summary>
            BOTH,
            /// <summary>
            /// 不明
            /// </summary>
            UNKNOWN
        }

        /// <summary>
        /// 進行度(%)プロパティ
        /// </summary>
        public int PercentProgress
        {
            // Starts at 0 and reflects only the most recent computation or outside set, not a
            // maximum, so a call with smaller figures can lower it.
            get
            {
                return _percentprogress;
            }
            set
            {
                _percentprogress = value;
            }
        }
        /// <summary>
        /// 圧縮済みファイルトータル
        /// </summary>
        public ulong CompFileTotal
        {
            // Denominator for SetCompFileSize, read on each call; while it is 0 that method
            // reports 0.
            get
            {
                return _compfiletotal;
            }

            set
            {
                _compfiletotal = value;
            }
        }
        /// <summary>
        /// プログラムファイルコピートータル
        /// </summary>
        public ulong CopyProgramTotal
        {
            // Denominator for AddCopyProgram; while it is 0 that method reports only its band base
            // (50 for program-only, 20 for both).
            get
            {
                return _copyprogramtotal;
            }
            set
            {
                _copyprogramtotal = value;
            }
        }
        /// <summary>
        /// マップファイルコピートータル
        /// </summary>
        public ulong CopyMapTotal
        {
            // Summed with CopyFaultMapTotal to form the single denominator that AddCopyMap and
            // AddCopyFaultMap share.
            get
            {
                return _copymaptotal;
            }

            set
            {
                _copymaptotal = value;
            }
        }
        /// <summary>
        /// [R2.0]不良を含むマップファイルコピートータル
        /// </summary>
        public ulong CopyFaultMapTotal
        {
            // The other half of that shared denominator; it may stay 0 when no fault map data is
            // copied.
            get
            {
                return _copyfaultmaptotal;
            }

            set
            {
                _copyfaultmaptotal = value;
            }
        }
        /// <summary>
        /// ProgressMngコンストラクタ
        /// </summary>
        /// <param name="mapsdupList">SD更新情報リスト</param>
        public ProgressMng(List<MapSDUpdateInfo> mapsdupList)
        {
            //プログラム件数
            int iProCnt = 0;
            //マップ件数
            int iMapCnt = 0;

            // Stays UNKNOWN when the list gives no counted package or more than two, which turns
            // every public Set/Add method into a no-op.
            _updatetype = Update_Type.UNKNOWN;

            // A null list throws NullReferenceException here; entries whose package type is
            // neither PROGRAM nor MAP are not counted.
            foreach (var i in mapsdupList)
            {
                //プログラムの更新対象
                if (i.PkgInstance.PackageType.Equals(DownloadPackage.Package_type.PROGRAM))
                {
                    iProCnt++;
                }
                //マップの更新対象
                if (i.PkgInstance.PackageType.Equals(DownloadPackage.Package_type.MAP))
                {
                    iMapCnt++;
                }
            }
            //両方更新の時
            if (2 == iProCnt + iMapCnt)
            {
                // Only the total count is tested, so two PROGRAM entries or two MAP entries also
                // select BOTH.
                _updatetype = Update_Type.BOTH;
            }
            //片方更新のとき
            if (1 == iProCnt + iMapCnt)
            {
                //プログラムの更新
                if (1 == iProCnt)
                {
                    // A count of 1 with one program entry means program-only; otherwise the single
                    // counted entry is a map.
                    _updatetype = Update_Type.PROGRAM;
                }
                else
                {
                    _updatetype = Update_Type.MAP;
                }
            }
        }

        /// <summary>
        /// 圧縮済みファイルのダウンロード進行度を算出する
        /// </summary>
        /// <param name="ulCompFileSize ">ダウンロードされた圧縮済みファイルのサイズ</param>
        public void SetCompFileSize(ulong ulCompFileSize)
        {
            // For any known kind, the compressed-file download fills the lowest band, starting
            // from 0.
            if (Update_Type.UNKNOWN != _updatetype)
            {
                SetCompFileSizeSub(ulCompFileSize, _updatetype);
            }
        }
        /// <summary>
        /// Download band: the percent of CompFileTotal is scaled by 0.5 and capped at 50 for
        /// program-only, and scaled by 0.2 and capped at 20 for both map-only and both, because MAP
        /// takes the same constants as BOTH. Example, program-only, total 200, received 30: 30*100
        /// = 3000, /200 = 15 in integer division, *0.5 = 7.5, cast to 7.
        /// </summary>
        private void SetCompFileSizeSub(ulong ulCompFileSize, Update_Type upType)
        {
            //圧縮済みファイルサイズ分子
            ulong ulProcompfile = 0;
            //圧縮済みファイルサイズ分母
            ulong ulTotalCompfile = 0;
            //設定値（％）
            int iProgress = 0;
            //圧縮済み要素換算率
            double dComp = 0;
            //圧縮済み加算値
            int iCompAdd = 0;

            switch (upType)
            {
                case Update_Type.PROGRAM:
                    dComp = PROGRAM_COMP_RATIO;
                    iCompAdd = PROGRAM_SDCOPY_RATIO_ADD;
                    break;

                case Update_Type.MAP:
                    dComp = BOTH_COMP_RATIO;
                    iCompAdd = BOTH_SDCOPY_RATIO_ADD;
                    break;

                case Update_Type.BOTH:
                    dComp = BOTH_COMP_RATIO;
                    iCompAdd = BOTH_SDCOPY_RATIO_ADD;
                    break;
                    
                default:
                    break;
            }
            
            // Read through the property on every call, so a total set or changed between calls
            // takes effect on the next call.
            ulTotalCompfile = this.CompFileTotal;
            // The argument is the absolute amount received so far, not a delta, and it replaces
            // the stored value.
            _procompfiletotal = ulCompFileSize;
            ulProcompfile = _procompfiletotal;


            //0除算対策	
            if (0 < ulTotalCompfile)
            {
                // The ulong division runs before the double multiplication, so the fraction is
                // truncated to whole percent first: 1 of 3 gives 100/3 = 33, then 33*0.5 = 16.5,
                // cast to 16.
                iProgress = (int)(ulProcompfile * 100 / ulTotalCompfile * dComp);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DUMP, NMLOG.FUNCTYPE.NONE,
                    "ulCompFileSize：[{0}] ulProcompfile: [{1}] iProgress: [{2}]",
                    ulCompFileSize.ToString(), ulProcompfile.ToString(),
                    iProgress.ToString());
            }
            else
            {
                // A zero total reports 0 instead of dividing by zero.
                iProgress = 0;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "ulTotalCompfile is Zero iProgress = 0");
            }

            // Clamps to the band top, so a received size beyond the total cannot run into the next
            // band; for example, 250 of 200 gives 125*0.5 = 62 for program-only, which is cut to
            // 50.
            if ((iCompAdd) < iProgress)
            {
                iProgress = (iCompAdd);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "iProgress is over {0}", iCompAdd.ToString());
            }

            // Stored even when it is lower than the previous value.
            this.PercentProgress = iProgress;
        }

        /// 事前取得ダウンロード進行度を算出する
        /// </summary>
        /// <param name="ulApiFileNum ">ダウンロード対象ファイルのサイズ</param>
        /// <param name="ulApiProFileNum ">ダウンロードされた事前取得データサイズ</param>
        public void SetMapPreApiFileNum(ulong ulApiFileNum, ulong ulApiProFileNum)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DUMP, NMLOG.FUNCTYPE.NONE, "ProgressMng:SetMapPreApiFileNum() call.");
            // Pre-fetch applies only when a map is part of the update; program-only and unknown
            // kinds are ignored.
            if ((Update_Type.MAP == _updatetype) || (Update_Type.BOTH == _updatetype))
            {
                SetMapPreApiFileNumSub(ulApiFileNum, ulApiProFileNum, _updatetype);
            }
        }
        /// <summary>
        /// Pre-fetch band: 20 + 0.05 × percent, capped at 25, for map-only, and 25 + 0.05 ×
        /// percent, capped at 30, for both. Example, map-only, 50 of 100 files: 50*100/100 = 50,
        /// *0.05 = 2.5, cast to 2, plus 20 gives 22.
        /// </summary>
        private void SetMapPreApiFileNumSub(ulong ulApiFileNum, ulong ulApiProFileNum, Update_Type upType)
        {
            //圧縮済みファイルサイズ分子
            ulong ulProcompfile = 0;
            //圧縮済みファイルサイズ分母
            ulong ulTotalCompfile = 0;
            //設定値（％）
            int iProgress = 0;
            //圧縮済み要素換算率
            double dComp = 0;
            //圧縮済み加算値
            int iMapAdd = 0;
            //書込み済み加算値
            int iSDAdd = 0;

            if (Update_Type.MAP == upType)
            {
                dComp = PRE_MAP_COMP_RATIO;
                iMapAdd = PRE_MAP_UPDATE_MAP_RATIO_ADD;
                iSDAdd = PRE_MAP_SDCOPY_MAP_RATIO_ADD;
            }
            else
            {
                dComp = PRE_MAP_COMP_RATIO;
                iMapAdd = PRE_BOTH_COMP_MAP_RATIO_ADD;
                iSDAdd = PRE_BOTH_SDCOPY_RATIO_ADD;
            }

            // Both figures come from the caller on each call; this band keeps nothing from earlier
            // calls.
            ulTotalCompfile = ulApiFileNum;
            ulProcompfile = ulApiProFileNum;
            
            //0除算対策	
            if (0 < ulTotalCompfile)
            {
                // The cast truncates the scaled part before the base is added, so within this band
                // the value rises by one step only for every 20 percent of the files.
                iProgress = (int)(ulProcompfile * 100 / ulTotalCompfile * dComp) + iMapAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DUMP, NMLOG.FUNCTYPE.NONE,
                    "ulTotalCompfile：[{0}] ulProcompfile: [{1}] iProgress: [{2}]",
                    ulTotalCompfile.ToString(), ulProcompfile.ToString(),
                    iProgress.ToString());
            }
            else
            {
                // With no files to fetch, the band's base is reported instead of its top.
                if (Update_Type.MAP == upType)
                {
                    iProgress = PRE_MAP_UPDATE_MAP_RATIO_ADD;
                }
                else
                {
                    iProgress = PRE_BOTH_COMP_MAP_RATIO_ADD;
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "ulTotalCompfile is Zero iProgress: [{0}]", iProgress.ToString());
            }

            // Clamps to the band top (25 or 30). A full count reaches it exactly (5+20 or 5+25),
            // so only an over-full count is cut.
            if (iSDAdd < iProgress)
            {
                iProgress = iSDAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "iProgress is over {0}", iSDAdd.ToString());
            }
            
            this.PercentProgress = iProgress;
        }
        
        /// 地図データのプリローダファイル取得ダウンロード進行度を算出する
        /// </summary>
        /// <param name="ulApiFileNum ">ダウンロード対象ファイルのサイズ</param>
        /// <param name="ulApiProFileNum ">ダウンロードされた圧縮済みファイルのサイズ</param>
        public void SetMapApiFileNum(ulong ulApiFileNum, ulong ulApiProFileNum)
        {
            // Preloader download also applies only to map-only and both updates.
            if ((Update_Type.MAP == _updatetype) || (Update_Type.BOTH == _updatetype))
            {
                SetMapApiFileNumSub(ulApiFileNum, ulApiProFileNum, _updatetype);
            }
        }
        /// <summary>
        /// Preloader band: 25 + 0.25 × percent, capped at 50, for map-only, and 30 + 0.25 ×
        /// percent, capped at 55, for both, so it begins where the pre-fetch band ends. Example,
        /// both, 40 of 100: 40*100/100 = 40, *0.25 = 10, plus 30 gives 40.
        /// </summary>
        private void SetMapApiFileNumSub(ulong ulApiFileNum, ulong ulApiProFileNum, Update_Type upType)
        {
            //圧縮済みファイルサイズ分子
            ulong ulProcompfile = 0;
            //圧縮済みファイルサイズ分母
            ulong ulTotalCompfile = 0;
            //設定値（％）
            int iProgress = 0;
            //圧縮済み要素換算率
            double dComp = 0;
            //圧縮済み加算値
            int iMapAdd = 0;
            //書込み済み加算値
            int iSDAdd = 0;

            if (Update_Type.MAP == upType)
            {
                dComp = BOTH_COMP_MAP_RATIO;
                iMapAdd = MAP_UPDATE_MAP_RATIO_ADD;
                iSDAdd = MAP_SDCOPY_MAP_RATIO_ADD;
            }
            else
            {
                dComp = BOTH_COMP_MAP_RATIO;
                iMapAdd = PRE_BOTH_SDCOPY_RATIO_ADD;
                iSDAdd = BOTH_SDCOPY_MAP_RATIO_ADD;
            }

            ulTotalCompfile = ulApiFileNum;
            ulProcompfile = ulApiProFileNum;
            
            //0除算対策	
            if (0 < ulTotalCompfile)
            {
                // A full count gives exactly the cap: 100*0.25 = 25, plus 25 gives 50, or plus 30
                // gives 55.
                iProgress = (int)(ulProcompfile * 100 / ulTotalCompfile * dComp) + iMapAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DUMP, NMLOG.FUNCTYPE.NONE,
                    "ulTotalCompfile：[{0}] ulProcompfile: [{1}] iProgress: [{2}]",
                    ulTotalCompfile.ToString(), ulProcompfile.ToString(),
                    iProgress.ToString());
            }
            else
            {
                // A zero total reports the band base, 25 or 30.
                if (Update_Type.MAP == upType)
                {
                    iProgress = MAP_UPDATE_MAP_RATIO_ADD;
                }
                else
                {
                    iProgress = PRE_BOTH_SDCOPY_RATIO_ADD;
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "ulTotalCompfile is Zero iProgress: [{0}]", iProgress.ToString());
            }

            // Only counts above the total reach this clamp.
            if (iSDAdd < iProgress)
            {
                iProgress =iSDAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                        "iProgress is over {0}", iSDAdd.ToString());
            }
            
            this.PercentProgress = iProgress;
        }
        
        /// コピープログラム進行度を算出する
        /// </summary>
        /// <param name="ulProgramFileSize  ">前回からコピーしたプログラム進行度数</param>
        public void AddCopyProgram(ulong ulProgramFileSize)
        {
             // Program copy applies to program-only and both updates.
             if ((Update_Type.PROGRAM == _updatetype) || (Update_Type.BOTH == _updatetype))
             {
                AddCopyProgramSub(ulProgramFileSize, _updatetype);
             }
        }
        /// <summary>
        /// Program copy band: 50 + 0.5 × percent for program-only, reaching 100, and 20 + 0.05 ×
        /// percent for both, reaching 25.
        /// </summary>
        private void AddCopyProgramSub(ulong ulProgramFileSize, Update_Type upType)
        {
            //圧縮済みファイルサイズ分子
            ulong ulProcompfile = 0;
            //圧縮済みファイルサイズ分母
            ulong ulTotalCompfile = 0;
            //設定値（％）
            int iProgress = 0;
            //ペイロード値
            double dPayloadProportion = 0;
            //書込み加算値
            int iSDAdd = 0;

            if (Update_Type.PROGRAM == upType)
            {
                dPayloadProportion = PROGRAM_SDCOPY_RATIO;
                ulTotalCompfile = this.CopyProgramTotal;
                iSDAdd = PROGRAM_SDCOPY_RATIO_ADD;
            }
            else
            {
                dPayloadProportion = BOTH_SDCOPY_RATIO;
                ulTotalCompfile = this.CopyProgramTotal;
                iSDAdd = BOTH_SDCOPY_RATIO_ADD;
            }
            
            // Deltas are summed into a running total that is never reset for this instance, so
            // each call must pass only the amount copied since the previous call. Example,
            // program-only, total 400, calls with 100 and then 100: the sum is 200, 200*100/400 =
            // 50, *0.5 = 25, plus 50 gives 75.
            _procopyprogramtotal += ulProgramFileSize;
            ulProcompfile = _procopyprogramtotal;

            //0除算対策	
            if (0 < ulTotalCompfile)
            {
                iProgress = (int)(ulProcompfile * 100 / ulTotalCompfile * dPayloadProportion) + iSDAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DUMP, NMLOG.FUNCTYPE.NONE,
                    "ulProgramFileSize：[{0}] ulProcompfile: [{1}] iProgress: [{2}]",
                    ulProgramFileSize.ToString(), ulProcompfile.ToString(),
                    iProgress.ToString());
            }
            else
            {
                // A zero total reports the band base, 50 or 20.
                iProgress = (iSDAdd);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "ulTotalCompfile is Zero iProgress: [{0}]", iProgress.ToString());
            }
            // The band top is the base plus the ratio as whole percent: 50 + 50 = 100 for
            // program-only, and 20 + 5 = 25 for both.
            int iBefore = iSDAdd + (int)(dPayloadProportion * 100);
 
            if (iBefore < iProgress)
            {
                iProgress = iBefore;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "iProgress is over " + iBefore.ToString());
            
            }
            this.PercentProgress = iProgress;
        }
        /// コピーマップ進行度を算出する
        /// </summary>
        /// <param name="ulMapFileSize  ">前回からコピーしたマップ進行度数</param>
        public void AddCopyMap(ulong ulMapFileSize)
        {
            // Map copy applies to map-only and both updates.
            if ((Update_Type.MAP == _updatetype) || (Update_Type.BOTH == _updatetype))
            {
                AddCopyMapSub(ulMapFileSize, _updatetype);
            }
        }
        /// <summary>
        /// Map copies and fault-map copies share one band, 50 + 0.5 × percent for map-only and 55 +
        /// 0.45 × percent for both, measured against the combined map and fault-map totals.
        /// </summary>
        private void AddCopyMapSub(ulong ulMapFileSize, Update_Type upType)
        {
            //圧縮済みファイルサイズ分子
            ulong ulProcompfile = 0;
            //圧縮済みファイルサイズ分母
            ulong ulTotalCompfile = 0;
            //設定値（％）
            int iProgress = 0;
            //ペイロード値
            double dPayloadProportion = 0;
            //書込み加算値
            int iSDAdd = 0;

            if (Update_Type.MAP == upType)
            {
                dPayloadProportion = MAP_SDCOPY_MAP_RATIO;
                ulTotalCompfile = this.CopyMapTotal + this.CopyFaultMapTotal;
                iSDAdd = MAP_SDCOPY_MAP_RATIO_ADD;
            }
            else
            {
                dPayloadProportion = BOTH_SDCOPY_MAP_RATIO;
                ulTotalCompfile = this.CopyMapTotal + this.CopyFaultMapTotal;
                iSDAdd = BOTH_SDCOPY_MAP_RATIO_ADD;
            }

            _procopymaptotal += ulMapFileSize;
            // The numerator includes the fault-map amount that AddCopyFaultMap accumulates, so the
            // two methods can be called interleaved and both advance the same figure. Example,
            // map-only, totals 300 + 100, map copied 200, fault 0: 200*100/400 = 50, *0.5 = 25,
            // plus 50 gives 75; for both, 50*0.45 = 22.5, cast to 22, plus 55 gives 77.
            ulProcompfile = _procopymaptotal + _procopyfaultmaptotal;

            //0除算対策	
            if (0 < ulTotalCompfile)
            {
                iProgress = (int)(ulProcompfile * 100 / ulTotalCompfile * dPayloadProportion) + iSDAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DUMP, NMLOG.FUNCTYPE.NONE,
                    "ulMapFileSize：[{0}] ulProcompfile: [{1}] iProgress: [{2}]",
                    ulMapFileSize.ToString(), ulProcompfile.ToString(),
                    iProgress.ToString());
            }
            else
            {
                // A zero combined total reports the base, 50 or 55.
                iProgress = iSDAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "ulTotalCompfile is Zero iProgress: [{0}]", iProgress.ToString());
            }
            // The cap here is 100, which a full copy reaches exactly: 50 + 50, or 45 + 55.
            if ( 100 < iProgress)
            {
                iProgress = (100);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "iProgress is over 100");
            }
            this.PercentProgress = iProgress;
        }
        /// コピーマップ進行度を算出する
        /// </summary>
        /// <param name="ulFaultMapFileSize  ">前回からコピーしたマップ進行度数</param>
        public void AddCopyFaultMap(ulong ulFaultMapFileSize)
        {
            // Covers the same kinds as AddCopyMap and reports fault-map deltas into the shared map
            // band.
            if ((Update_Type.MAP == _updatetype) || (Update_Type.BOTH == _updatetype))
            {
                AddCopyFaultMapSub(ulFaultMapFileSize, _updatetype);
            }
        }
        /// <summary>
        /// Works like AddCopyMapSub, but updates the fault-map running sum instead. Its constants
        /// have the same values, so a given pair of sums yields the same figure whichever method is
        /// called.
        /// </summary>
        private void AddCopyFaultMapSub(ulong ulFaultMapFileSize, Update_Type upType)
        {
            //圧縮済みファイルサイズ分子
            ulong ulProcompfile = 0;
            //圧縮済みファイルサイズ分母
            ulong ulTotalCompfile = 0;
            //設定値（％）
            int iProgress = 0;
            //ペイロード値
            double dPayloadProportion = 0;
            //書込み加算値
            int iSDAdd = 0;

            if (Update_Type.MAP == upType)
            {
                dPayloadProportion = MAP_SDCOPY_FAULTMAP_RATIO;
                ulTotalCompfile = this.CopyMapTotal + this.CopyFaultMapTotal;
                iSDAdd = MAP_SDCOPY_FAULTMAP_RATIO_ADD;
                // Accumulates the delta before forming the combined numerator; the sum is never
                // reset.
                _procopyfaultmaptotal += ulFaultMapFileSize;
                ulProcompfile = _procopyfaultmaptotal + _procopymaptotal;
            }
            else
            {
                dPayloadProportion = BOTH_SDCOPY_FAULTMAP_RATIO;
                ulTotalCompfile = this.CopyMapTotal + this.CopyFaultMapTotal;
                iSDAdd = BOTH_SDCOPY_FAULTMAP_RATIO_ADD;
                _procopyfaultmaptotal += ulFaultMapFileSize;
                ulProcompfile = _procopyfaultmaptotal + _procopymaptotal;
            }
            //0除算対策	
            if (0 < ulTotalCompfile)
            {
                iProgress = (int)(ulProcompfile * 100 / ulTotalCompfile * dPayloadProportion) + iSDAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DUMP, NMLOG.FUNCTYPE.NONE,
                    "ulFaultMapFileSize：[{0}] ulProcompfile: [{1}] iProgress: [{2}]",
                    ulFaultMapFileSize.ToString(), ulProcompfile.ToString(),
                    iProgress.ToString());
            }
            else
            {
                // A zero combined total gives the base, 50 or 55.
                iProgress = iSDAdd;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "ulTotalCompfile is Zero iProgress: [{0}]", iProgress.ToString());
            }
            // Clamps to 100 when the combined sums exceed the combined totals.
            if (100 < iProgress)
            {
                iProgress = (100);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                    "iProgress is over 100");
            }
            this.PercentProgress = iProgress;
        }
    }
}
