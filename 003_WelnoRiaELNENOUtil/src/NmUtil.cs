/*
 * Static helpers that turn an ID code's first two characters into a maker and a map ID's
 * characters 11–13 into a map type. They also read the expanded size from outinf.ini through NmZip
 * and wrap the Win32 SetErrorMode call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// ユーティリティ（機種メーカー、地図種別、展開サイズ、エラーモード）
    /// </summary>
    public static class NmUtil
    {
        private const string STR_CLASSNAME = "NmUtil";

        /// <summary>
        /// 機種メーカー
        /// </summary>
        public enum MODELMAKER : short
        {
            DRABETIX,
            MITARIX,
            MELLEDOR,
            DEALER,     // ディーラー更新SD
            OTHER,
        }

        /// <summary>
        /// 地図種別（地図IDの11～13文字目：013 全更新、003 差分更新、その他は試供品地図）
        /// </summary>
        public enum MAPTYPE : short
        {
            UNKNOWN,
            ALL,
            DIF,
            PROMORTION,
        }

        private const string CODE_MAP_ALL = "013";
        private const string CODE_MAP_DIF = "003";

        [DllImport("kernel32.dll", EntryPoint = "SetErrorMode")]
        private static extern uint SetErrorMode(uint uMode);

        /// <summary>
        /// IDコードの先頭2桁から機種メーカーを判定する
        /// （02：DRABETIX、03：MITARIX、04：MELLEDOR、12：ディーラー更新SD、その他：OTHER）
        /// </summary>
        public static MODELMAKER GetModelMaker2(string idCode)
        {
            // A null ID code or one shorter than two characters is matched as an empty string and
            // gives OTHER; a code starting with "03" gives MITARIX.
            switch (idCode == null || idCode.Length < 2 ? string.Empty : idCode.Substring(0, 2))
            {
                case "02": return MODELMAKER.DRABETIX;
                case "03": return MODELMAKER.MITARIX;
                case "04": return MODELMAKER.MELLEDOR;
                case "12": return MODELMAKER.DEALER;
                default: return MODELMAKER.OTHER;
            }
        }

        /// <summary>
        /// ナビソフトウェア名称を取得する（IDコードの機種メーカー名）
        /// </summary>
        public static string GetNaviSoftwareName(char cDriveID, string idCode)
        {
            // The result is the enum member's name, e.g. "MELLEDOR" for an ID code starting with
            // "04", or "OTHER".
            return GetModelMaker2(idCode).ToString();
        }

        /// <summary>
        /// 地図IDから地図種別を取得する
        /// </summary>
        public static MAPTYPE GetMapType(string mapId)
        {
            // Needs at least 13 characters; "013" gives ALL, "003" gives DIF, and any other three
            // characters give PROMORTION.
            if (mapId == null || mapId.Length < 13)
            {
                return MAPTYPE.UNKNOWN;
            }
            string kind = mapId.Substring(10, 3);
            if (CODE_MAP_ALL == kind)
            {
                return MAPTYPE.ALL;
            }
            return (CODE_MAP_DIF == kind) ? MAPTYPE.DIF : MAPTYPE.PROMORTION;
        }

        /// <summary>
        /// outinf.ini内の展開サイズの値を取得する
        /// </summary>
        public static ulong GetMapUnZipSize(string strOutInfPath)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTL, STR_CLASSNAME + ":GetMapUnZipSize() call.");
            bool isExistTotalDbSize = false;
            bool isExistTotalESize = false;
            bool isExistTotalExtSize = false;
            // The file is read as UTF-8 with a starting total of 0; the three found-flags are
            // passed by reference and then discarded.
            using (StreamReader textreader = new StreamReader(strOutInfPath, Encoding.UTF8))
            {
                return NmZip.ReadMapUnZipSize(textreader, 0, ref isExistTotalDbSize,
                    ref isExistTotalESize, ref isExistTotalExtSize);
            }
        }

        /// <summary>
        /// エラーモードを設定し、以前のエラーモードを返す
        /// </summary>
        public static uint NmSetErrorMode(uint uMode)
        {
            // Returns the mode that was in effect before, so a caller can restore it later by
            // passing that value back.
            return SetErrorMode(uMode);
        }
    }
}
