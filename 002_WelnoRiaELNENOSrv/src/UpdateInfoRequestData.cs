/*
 * Holds a set of values as settable properties: model and serial numbers, a program package
 * version, target and ID codes, full and differential map versions, a module list of
 * NmProgramVersion entries, an init item id and SD free space. None of them is validated or
 * converted. Every field starts as null until it is set. The module list property keeps the very
 * list it is given, so later changes to that list by the caller show through ModuleInfo.
 */
using System.Collections.Generic;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// 更新情報取得リクエスト情報クラス
    /// </summary>
    public class UpdateInfoRequestData
    {
        // MODEL No.
        private string _modelNo;
        /// <summary>
        /// MODEL No.
        /// </summary>
        public string ModelNo
        {
            get { return _modelNo; }
            // Any string, including null or empty, is stored unchanged.
            set { _modelNo = value; }
        }

        // S/N
        private string _serialNo;
        /// <summary>
        /// S/N
        /// </summary>
        public string SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }

        // プログラムパッケージVer
        private string _progPackVer;
        /// <summary>
        /// プログラムパッケージVer
        /// </summary>
        public string ProgPackVer
        {
            get { return _progPackVer; }
            set { _progPackVer = value; }
        }

        // TargetID
        private string _targetId;
        /// <summary>
        /// TargetID
        /// </summary>
        public string TargetId
        {
            get { return _targetId; }
            set { _targetId = value; }
        }

        // ID-CODE
        private string _idCode;
        /// <summary>
        /// ID-CODE
        /// </summary>
        public string IdCode
        {
            get { return _idCode; }
            set { _idCode = value; }
        }

        // 地図データVer　全
        private string _mapVerAll;
        /// <summary>
        /// 地図データVer　全
        /// </summary>
        public string MapVerAll
        {
            get { return _mapVerAll; }
            set { _mapVerAll = value; }
        }

        // 地図データVer　差分
        private string _mapVerDiff;
        /// <summary>
        /// 地図データVer　差分
        /// </summary>
        public string MapVerDiff
        {
            get { return _mapVerDiff; }
            set { _mapVerDiff = value; }
        }

        /// <summary>
        /// プログラムストラクチャ
        /// </summary>
        private List<NmProgramVersion> _moduleInfo;
        /// <summary>
        /// The setter stores the caller's list reference rather than a copy, and the getter returns
        /// null if it was never set.
        /// </summary>
        public List<NmProgramVersion> ModuleInfo
        {
            get { return _moduleInfo; }
            set { _moduleInfo = value; }
        }


        // 機能初期機構
        private string _initItemId;
        /// <summary>
        /// 機能初期機構
        /// </summary>
        public string InitItemId
        {
            get { return _initItemId; }
            set { _initItemId = value; }
        }

        // SDフリースペース
        private string _sdFreeSpace;
        /// <summary>
        /// SDフリースペース
        /// </summary>
        public string SdFreeSpace
        {
            // Kept as text; no unit or number format is enforced here.
            get { return _sdFreeSpace; }
            set { _sdFreeSpace = value; }
        }
    }
}
