/*
 * Writes and reads a small XML backup record of map version data: an ID, a base version, an update
 * version, update base and make info, and a city-update flag. These values sit in fields exposed
 * through properties, and the target paths are set the same way. CreateMapBackUpFile first saves
 * an empty skeleton document to the backup path, then reloads it from disk and fills each element
 * from the fields. ReadMapBackUpFile loads the same element paths back into those fields. Two
 * further create methods parse caller-supplied XML strings and save them to the UG data and
 * program detail paths. Every public method logs failures and rethrows them, and the create
 * methods also ask FolderMng to delete their target file first.
 */
using System;
using System.IO;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Ctl {
    /// <summary>
    /// An instance carries state between calls: the setter properties must be filled before
    /// CreateMapBackUpFile, and ReadMapBackUpFile overwrites those same fields so the getters
    /// return the file's contents.
    /// </summary>
    public class MapInfoBackUp {
        private const string STR_CLASSNAME = "MapInfoBackUp";
        private const string STR_EXCEPTION_STRING = ":例外発生";
        private const string STR_EXCEPTION_STRING_XML = ":例外発生（地図バックアップ情報情報ファイル）";
        /// <summary>
        /// The three path fields start empty and must be assigned before the create or read method
        /// that uses them.
        /// </summary>
        private string _fileMapInfoPath = string.Empty;
        private string _fileUdugInfoPath = string.Empty;
        private string _fileProgmgrDetaiPath = string.Empty;
        /// <summary>
        /// The string fields start null. UpdateMapBackUpInfo calls ToString on base version, update
        /// version, base info and make info, so any of those left null throws during
        /// CreateMapBackUpFile.
        /// </summary>
        private string _memberId;
        private string _memberBaseVer;
        private string _memberUpdVer;
        private string _memberUpdBseInfo;
        private string _memberUpdMakeInfo;
        /// <summary>
        /// The flag is stored in the file as bool.ToString text, "True" or "False", and read back
        /// by comparing against that exact text.
        /// </summary>
        private bool _memberUpdCityMap;

        public MapInfoBackUp() {}

        // ＩＤ設定/取得
        public string UpdParamId { get { return _memberId; } set { _memberId = value; } }

        // 基準ＶＥＲ設定/取得
        public string UpdParamBaseVer { get { return _memberBaseVer; } set { _memberBaseVer = value; } }

        // ＵＰＤＶＥＲ設定/取得
        public string UpdParamUpdVer { get { return _memberUpdVer; } set { _memberUpdVer = value; } }

        // ＵＰＤ作成基準情報設定/取得
        public string UpdParamUpdBaseInfo { get { return _memberUpdBseInfo; } set { _memberUpdBseInfo = value; } }

        // ＵＰＤ作成更新情報設定/取得
        public string UpdParamUpdMakeInfo { get { return _memberUpdMakeInfo; } set { _memberUpdMakeInfo = value; } }

        // 市街地更新設定/取得
        public bool UpdParCityMap { get { return _memberUpdCityMap; } set { _memberUpdCityMap = value; } }

        // 地図バックアップ情報ファイルパス設定/取得
        public string FileMapInfoPath { get { return _fileMapInfoPath; } set { _fileMapInfoPath = value; } }

        // 更新UGデータ情報ファイルパス設定/取得
        public string FileUdugInfoPath { get { return _fileUdugInfoPath; } set { _fileUdugInfoPath = value; } }

        // プログラム詳細情報ファイルパス設定/取得
        public string FileProgmgrDetailPath { get { return _fileProgmgrDetaiPath; } set { _fileProgmgrDetaiPath = value; } }

        /* ========================================================
         * "ログ出力開始", CreateMapBackUpFile
         * 　［機能］地図バックアップ情報ファイル作成メソッド
         *  ［引数］void
         * 　［戻値］void
         * ======================================================== */
        public void CreateMapBackUpFile() {
            // The order matters: UpdateMapBackUpInfo reloads the file from disk, so the skeleton
            // written by CreateFileModel must already be saved.
            try {
                // 空の地図バックアップ情報ファイルを作成する。
                CreateFileModel();
                // 地図バックアップ情報ファイルを更新する。
                UpdateMapBackUpInfo();
            }
            catch (XmlException ex) {
                // XmlException carries the line and column of the parse error, which are logged
                // together with the backup path.
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "MapInfoBackUp:CreateMapBackUpFile():例外発生（地図バックアップ情報情報ファイル）:[{0}] 行[{1}]列[{2}]"
                    , _fileMapInfoPath, ex.LineNumber.ToString(), ex.LinePosition.ToString(), ex);

                // 作成ファイルを削除する。
                FolderMng.GetInstance().DeleteFile(_fileMapInfoPath);
                // A bare throw rethrows the original exception with its stack trace, so callers
                // still see the failure after the file deletion.
                throw;
            }
            catch (Exception ex) {
                // Also catches the plain Exception raised when the file is missing, and the
                // null-reference errors from missing elements or unset fields.
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "MapInfoBackUp:CreateMapBackUpFile():例外発生", ex);

                // 作成ファイルを削除する。
                FolderMng.GetInstance().DeleteFile(_fileMapInfoPath);
                throw;
            }
        }

        /* ========================================================
         * "ログ出力開始", ReadMapBackUpFile
         * 　［機能］地図バックアップ情報ファイル読込メソッド
         *  ［引数］void
         * 　［戻値］void
         * ======================================================== */
        public void ReadMapBackUpFile() {
            // Unlike the create methods, a read failure leaves the file in place and only logs and
            // rethrows.
            try {
                // 地図バックアップ情報ファイルを読む込む。
                ReadMapBackUpInfo();
            }
            catch (XmlException ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "MapInfoBackUp:ReadMapBackUpFile():例外発生（地図バックアップ情報情報ファイル）:[{0}] 行[{1}]列[{2}]"
                    , _fileMapInfoPath, ex.LineNumber.ToString(), ex.LinePosition.ToString(), ex);

                // The fields are assigned one by one, so a failure partway through a read leaves
                // the earlier fields holding values from the file and the later ones unchanged.
                throw;
            }
            catch (Exception ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "MapInfoBackUp:ReadMapBackUpFile():例外発生", ex);
                throw;
            }
        }

        /* ========================================================
         * "ログ出力開始", CreateUdugInfoFile
         * 　［機能］更新UGデータ情報ファイル作成メソッド
         *  ［引数］作成ファイルXML文字列
         * 　［戻値］void
         * ======================================================== */
        public void CreateUdugInfoFile(string infoXml) {
            // infoXml is parsed before anything is written. Malformed text therefore raises
            // XmlException, whose line and column refer to positions inside the string.
            try {
                // 更新UGデータ情報を作成する。
                CreateInfoFile(infoXml, _fileUdugInfoPath);
            }
            catch (XmlException ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "MapInfoBackUp:CreateUdugInfoFile():例外発生（地図バックアップ情報情報ファイル）:[{0}] 行[{1}]列[{2}]"
                    , _fileUdugInfoPath, ex.LineNumber.ToString(), ex.LinePosition.ToString(), ex);

                // 作成ファイルを削除する。
                FolderMng.GetInstance().DeleteFile(_fileUdugInfoPath);
                // Rethrows after the delete request, so the caller still sees the parse or save
                // error.
                throw;
            }
            catch (Exception ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "MapInfoBackUp:CreateUdugInfoFile():例外発生", ex);

                // 作成ファイルを削除する。
                FolderMng.GetInstance().DeleteFile(_fileUdugInfoPath);
                throw;
            }
        }

        /* ========================================================
         * "ログ出力開始", CreateProgmgrDetaiFile
         * 　［機能］プログラム詳細情報ファイル作成メソッド
         *  ［引数］作成ファイルXML文字列
         * 　［戻値］void
         * ======================================================== */
        public void CreateProgmgrDetaiFile(string infoXml) {
            // Same flow as CreateUdugInfoFile, but it targets the program detail path.
            try {
                // プログラム詳細情報を作成する。
                CreateInfoFile(infoXml, _fileProgmgrDetaiPath);
            }
            catch (XmlException ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "MapInfoBackUp:CreateProgmgrDetaiFile():例外発生（地図バックアップ情報情報ファイル）:[{0}] 行[{1}]列[{2}]"
                    , _fileProgmgrDetaiPath, ex.LineNumber.ToString(), ex.LinePosition.ToString(), ex);

                // 作成ファイルを削除する。
                FolderMng.GetInstance().DeleteFile(_fileProgmgrDetaiPath);
                throw;
            }
            catch (Exception ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "MapInfoBackUp:CreateProgmgrDetaiFile():例外発生", ex);

                // 作成ファイルを削除する。
                FolderMng.GetInstance().DeleteFile(_fileProgmgrDetaiPath);
                throw;
            }
        }

        /* ========================================================
         * "ログ出力開始", CreateFileModel
         * 　［機能］地図バックアップ情報ファイル(空)を作成
         *           下記ファイル定義で
         *　<<地図バックアップ情報ファイル構成>>　：　map_backup_info.xml
         * 　　 ［ELNENO]
         * 　　　　 ｜【地図情報】
         *             ｜【ID】
         *           ｜【BASEVER】
         *           ｜【UPDVER】
         *             ｜【UPDBASEINFO】
         *             ｜【UPDMAKEINFO】
         *            ｜【更新情報】
         *             ｜【CITY】
         *　［備考］
         * （注意点）
         *  ・地図バックアップ情報ファイル構成
         * ======================================================== */
        private void CreateFileModel() {
            // オブジェクト生成
            XmlDocument xmldoc = new XmlDocument();
            // １行目のXmlDeclarationを作成
            XmlDeclaration decl = xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);
            // The declaration is appended first, so the saved file opens with version 1.0 and
            // UTF-8 encoding.
            xmldoc.AppendChild(decl);

            // REU作成
            XmlElement rootElem = xmldoc.CreateElement("ELNENO");
            // ELNENO becomes the document's single root element. Every other element is nested
            // below it.
            xmldoc.AppendChild(rootElem);

            // 【地図情報】【更新情報】作成
            XmlNode mapInfoNode = xmldoc.CreateNode(XmlNodeType.Element, "MAPINFO", "");
            // MAPINFO and UPDINFO are siblings under ELNENO; UpdateMapBackUpInfo and
            // ReadMapBackUpInfo select nodes by these exact paths, so renaming an element here
            // breaks both.
            XmlNode updInfoNode = xmldoc.CreateNode(XmlNodeType.Element, "UPDINFO", "");
            rootElem.AppendChild(mapInfoNode);
            rootElem.AppendChild(updInfoNode);

            // IDノードを作成して【地図情報に追加
            XmlNode idNode = xmldoc.CreateNode(XmlNodeType.Element, "ID", "");
            // Each element is created empty. Values are written only later, by
            // UpdateMapBackUpInfo.
            mapInfoNode.AppendChild(idNode);

            // BASEVERノードを作成して【地図情報】に追加
            XmlNode baseverNode = xmldoc.CreateNode(XmlNodeType.Element, "BASEVER", "");
            mapInfoNode.AppendChild(baseverNode);

            // UPDVERノードを作成して【地図情報】に追加
            XmlNode updverNode = xmldoc.CreateNode(XmlNodeType.Element, "UPDVER", "");
            mapInfoNode.AppendChild(updverNode);

            // UPDBASEINFOノードを作成して【地図情報】に追加
            XmlNode updBaseInfoNode = xmldoc.CreateNode(XmlNodeType.Element, "UPDBASEINFO", "");
            mapInfoNode.AppendChild(updBaseInfoNode);

            // UPDMAKEINFOノードを作成して【地図情報】に追加
            XmlNode updMakeInfoNode = xmldoc.CreateNode(XmlNodeType.Element, "UPDMAKEINFO", "");
            mapInfoNode.AppendChild(updMakeInfoNode);

            // CITYノードを作成して【更新情報】に追加
            XmlNode cityNode = xmldoc.CreateNode(XmlNodeType.Element, "CITY", "");
            // CITY sits under UPDINFO, not MAPINFO, matching the path /ELNENO/UPDINFO/CITY used when
            // reading and writing.
            updInfoNode.AppendChild(cityNode);

            // XmlDocumentをファイルに保存
            xmldoc.Save(_fileMapInfoPath);
        }

        /* ========================================================
         * "ログ出力開始", UpdateMapBackUpInfo
         * 　［機能］地図バックアップ情報ファイルを更新
         *　＜＜地図バックアップ情報ファイル構成＞＞
         * 　［ELNENO]
         * 　　　　 ｜【地図情報】
         *               ｜【ID】
         *             ｜【BASEVER】
         *             ｜【UPDVER】
         *               ｜【UPDBASEINFO】
         *               ｜【UPDMAKEINFO】
         *            ｜【更新情報】
         *               ｜【CITY】
         * 　［引数］なし
         * 　［戻値］なし
         * ======================================================== */
        private void UpdateMapBackUpInfo() {
            // The existence check guards the Load call, so a missing backup file produces a logged
            // error and a plain Exception instead of a file-not-found error.
            if (File.Exists(_fileMapInfoPath)) {
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, loading does not fetch any external DTD or entity referenced
                // by the file.
                xmldoc.XmlResolver = null;
                // Reads the skeleton that CreateFileModel just saved under the same path.
                xmldoc.Load(_fileMapInfoPath);

                // IDノードのデータを更新
                XmlNode idNode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/ID");
                // SelectSingleNode returns null when the path is absent, so a file lacking this
                // element throws a NullReferenceException here.
                idNode.InnerText = _memberId;

                // BASEVERノードのデータを更新
                XmlNode overnode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/BASEVER");
                // ToString on a string returns the same text. It only serves to throw when the
                // field is null.
                overnode.InnerText = _memberBaseVer.ToString();

                // UPDVERノードのデータを更新
                XmlNode updverNode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/UPDVER");
                updverNode.InnerText = _memberUpdVer.ToString();

                // UPDBASEINFOノードのデータを更新
                XmlNode updBaseInfoNode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/UPDBASEINFO");
                updBaseInfoNode.InnerText = _memberUpdBseInfo.ToString();

                // UPDMAKEINFOノードのデータを更新
                XmlNode updMakeInfoNode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/UPDMAKEINFO");
                updMakeInfoNode.InnerText = _memberUpdMakeInfo.ToString();

                // CITYノードのデータを更新
                XmlNode cityNode = xmldoc.SelectSingleNode("/ELNENO/UPDINFO/CITY");
                // Writes "True" or "False", the exact text that ReadMapBackUpInfo compares
                // against.
                cityNode.InnerText = _memberUpdCityMap.ToString();
                // Overwrites the skeleton file in place with the filled-in values.
                xmldoc.Save(_fileMapInfoPath);
            }
            else {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                        , "地図バックアップファイルが見当たりません。:{0}", _fileMapInfoPath);
                // This plain Exception is caught by CreateMapBackUpFile's general catch, which
                // logs it again, deletes the file and rethrows.
                throw new System.Exception("地図バックアップ情報ファイルのデータ更新でエラー");
            }
        }

        /* ========================================================
         * "ログ出力開始", ReadMapBackUpInfo
         * 　［機能］地図バックアップ情報ファイルを読込み
         *　＜＜地図バックアップ情報ファイル構成＞＞
         * 　［ELNENO]
         * 　　　　 ｜【地図情報】
         *               ｜【ID】
         *             ｜【BASEVER】
         *             ｜【UPDVER】
         *               ｜【UPDBASEINFO】
         *               ｜【UPDMAKEINFO】
         *            ｜【更新情報】
         *               ｜【CITY】
         * 　［引数］なし
         * 　［戻値］なし
         * （注意点）地図バックアップ情報ファイルが存在しない場合スローする。
         * ======================================================== */
        private void ReadMapBackUpInfo() {

            // A missing file is reported by the else branch below instead of being left to Load.
            if (File.Exists(_fileMapInfoPath)) {
                XmlDocument xmldoc = new XmlDocument();
                // No resolver is used here either, so no external references are fetched while
                // reading.
                xmldoc.XmlResolver = null;
                // Malformed content throws XmlException before any field has been changed.
                xmldoc.Load(_fileMapInfoPath);

                // IDノードのデータ取得
                XmlNode idNode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/ID");
                // All element texts are copied verbatim as strings. No parsing or validation of
                // the version values happens here.
                _memberId = idNode.InnerText;

                // BASEVERノードのデータ取得
                XmlNode basever = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/BASEVER");
                _memberBaseVer = basever.InnerText;

                // UPDVERノードのデータ取得
                XmlNode updNode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/UPDVER");
                _memberUpdVer = updNode.InnerText;

                // UPDBASEINFOノードのデータ取得
                XmlNode udpBaseInfoNode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/UPDBASEINFO");
                _memberUpdBseInfo = udpBaseInfoNode.InnerText;

                // UPDMAKEINFOノードのデータ取得
                XmlNode udpMakeInfoNode = xmldoc.SelectSingleNode("/ELNENO/MAPINFO/UPDMAKEINFO");
                _memberUpdMakeInfo = udpMakeInfoNode.InnerText;

                // CITYノードのデータ取得
                XmlNode cityNode = xmldoc.SelectSingleNode("/ELNENO/UPDINFO/CITY");
                // The flag is reset first, so any text other than an exact match leaves it false.
                _memberUpdCityMap = false;
                // The comparison is case-sensitive. For example, "True" sets the flag, while
                // "true", "1" or an empty CITY element all leave it false.
                if ((true.ToString() == cityNode.InnerText)) {
                    _memberUpdCityMap = true;
                }
            }
            else {
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.F_NOUSE
                    , "地図バックアップ情報ファイルが見当たりません。:{0}", _fileMapInfoPath);
                // This exception reaches ReadMapBackUpFile's general catch, which logs it and
                // rethrows.
                throw new System.Exception("地図バックアップ情報ファイルのデータ読込みエラー");
            }
        }

        /* ========================================================
         * "ログ出力開始", CreateInfoFile
         * 　［機能］指定情報ファイル作成
         *  ［引数］作成ファイルXML文字列,作成先パス
         * 　［戻値］void
         * ======================================================== */
        private void CreateInfoFile(string strXML, string filePath) {

            // XMLドキュメント生成
            XmlDocument xmldoc = new XmlDocument();
            // No resolver is set, so parsing the caller's string fetches no external DTD or
            // entity.
            xmldoc.XmlResolver = null;
            // Assigning InnerXml parses the whole string and replaces the document content. The
            // saved file has an XML declaration only if the string contains one.
            xmldoc.InnerXml = strXML;

            // XmlDocumentをファイルに保存
            xmldoc.Save(filePath);
        }
    }
}
