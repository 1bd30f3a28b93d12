/*
 * Turns a server reply XML document into read-only values. The values are a download-permission
 * flag, download size, last package version, joint, package count, a module list of name/version
 * pairs and a package list. ParseXml must run before the getters mean anything. Until then the
 * lists and strings are null and DlPermission is DL_OK, because an enum field starts at 0.
 * ParseXml reads the elements in a fixed order and stops at the first missing one. It logs which
 * element was missing through NMLOG and throws NMException "R01010", so fields assigned before the
 * failure keep their new values. Every value except the permission flag is kept as raw element
 * text, with no number or format check.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// プログラム詳細情報DMVOです
    /// </summary>
    public class ProgramDetailInfo
    {
        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML = "XML解析エラー:";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_DL_PERMISSION = "dl_permissionがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_DL_SIZE = "dl_sizeがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_LAST_PACK_VER = "last_pack_verがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_JOINT = "jointがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_PACK_CNT = "pack_cntがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_PACK_INFO = "pack_infoがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_MODULE = "moduleがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_NAME = "nameがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_VERSION = "versionがありません";



        /// <summary>
        /// 更新データダウンロード許可を示す列挙型です
        /// </summary>
        public enum DownloadPermission
        {
            /// <summary>正常</summary>
            DL_OK = 0,
            /// <summary>DL不可</summary>
            DL_NG
        }

        /// <summary>ダウンロード許可</summary>
        private DownloadPermission _dlPermission;
        /// <summary>DLサイズ</summary>
        private string _dlSize;
        /// <summary>最終パッケージVer</summary>
        private string _lastPackageVersion;
        /// <summary>
        /// joint
        /// </summary>
        private string _joint;
        /// <summary>
        /// パッケージ数
        /// </summary>
        private string _pack_cnt;
        /// <summary>パッケージ情報リスト</summary>
        private List<ProgramPackageInfo> _packageInfoList;
        /// <summary>プログラムストラクチャリスト</summary>
        private List<NmProgramVersion> _moduleInfoList;

        /// <summary>ダウンロード許可</summary>
        public DownloadPermission DlPermission
        {
            // Reads as DL_OK (value 0) when ParseXml has never run, because no assignment has
            // happened yet.
            get { return _dlPermission; }
        }

        /// <summary>DLサイズ</summary>
        public string DlSize
        {
            get { return _dlSize; }
        }

        /// <summary>/最終パッケージVer</summary>
        public string LastPackageVersion
        {
            get { return _lastPackageVersion; }
        }
        /// <summary>
        /// joint
        /// </summary>
        public string Joint
        {
            get { return _joint; }
        }

        /// <summary>
        /// パッケージ数
        /// </summary>
        public string Pack_cnt
        {
            get { return _pack_cnt; }
        }

        /// <summary>パッケージ情報リスト</summary>
        public List<ProgramPackageInfo> PackageInfoList
        {
            // Returns the field's list itself, not a copy, so a caller's Add or Remove changes
            // this object's state; null until ParseXml reaches the package step.
            get { return _packageInfoList; }
        }

        /// <summary>プログラムストラクチャリスト</summary>
        public List<NmProgramVersion> ModuleInfoList
        {
            // Also the live list, null until ParseXml reaches the module step.
            get { return _moduleInfoList; }
        }

        /// <summary>
        /// XMLをパースする
        /// </summary>
        /// <param name="doc"></param>
        internal void ParseXml(XmlDocument doc)
        {
            // One node variable is reused for each single-element lookup, and every lookup uses an
            // absolute path from the document root.
            XmlNode _node;

            // ダウンロード許可
            _node = doc.SelectSingleNode("/coud_response/dl_permission");
            if (_node == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_DL_PERMISSION);
                // Every missing element throws the same code, "R01010"; only the log line built
                // from ERRMSG_XML plus the element-specific text says which element was absent.
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }

            // Only the exact text "1" grants permission; "0", "", "true" or " 1" with surrounding
            // whitespace all give DL_NG, because Equals is an ordinal, case-sensitive match.
            if (_node.InnerText.Equals("1"))
            {
                _dlPermission = DownloadPermission.DL_OK;
            }
            else
            {
                _dlPermission = DownloadPermission.DL_NG;
            }


            // DLサイズ
            _node = doc.SelectSingleNode("/coud_response/dl_size");
            if (_node == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_DL_SIZE);
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }
            // An empty dl_size element passes, since only the node's presence is checked, and
            // yields an empty string.
            _dlSize = _node.InnerText;

            // /最終パッケージVer
            _node = doc.SelectSingleNode("/coud_response/update_info/last_pack_ver");
            // Unlike dl_permission and dl_size, this element and joint sit one level deeper, under
            // update_info.
            if (_node == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_LAST_PACK_VER);
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }
            _lastPackageVersion = _node.InnerText;


            // joint
            _node = doc.SelectSingleNode("/coud_response/update_info/joint");
            if (null == _node)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_JOINT);
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }
            _joint = _node.InnerText;


            // プログラムストラクチャ
            XmlNodeList _list = doc.SelectNodes("/coud_response/update_info/structure/module");
            // Module entries are read in document order; when no module matches, the loop body
            // never runs and the list stays empty.
            if (null == _list)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_MODULE);
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }
            // A new list is built on each call, so calling ParseXml twice replaces the modules
            // rather than appending to them.
            _moduleInfoList = new List<NmProgramVersion>();
            foreach (XmlNode node_mode in _list)
            {
                // The relative paths "name" and "version" select direct children of the current
                // module element only.
                XmlNode _nameNode = node_mode.SelectSingleNode("name");
                if (null == _nameNode)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_XML + ERRMSG_XML_NAME);
                    // If a later module lacks name, the earlier modules have already been added,
                    // so the list is left partly filled when the exception escapes.
                    throw new NMException("R01010",
                        NMException.ERRKIND.ERRKIND_NONE);
                }

                XmlNode _versionNode = node_mode.SelectSingleNode("version");
                if (null == _versionNode)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_XML + ERRMSG_XML_VERSION);
                    throw new NMException("R01010",
                        NMException.ERRKIND.ERRKIND_NONE);
                }

                // Given module children name "A" and version "1.0", this adds
                // NmProgramVersion("A", "1.0"), taking both values as raw text.
                NmProgramVersion nmPgnNode = new NmProgramVersion(_nameNode.InnerText, _versionNode.InnerText);
                _moduleInfoList.Add(nmPgnNode);
            }

            //パッケージ数
            {


            // pack_cnt sits directly under coud_response and is stored as text; it is not compared
            // with how many pack_info elements follow.
            XmlNode node_pack_cnt = doc.SelectSingleNode("/coud_response/pack_cnt");
            if (null == node_pack_cnt)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_PACK_CNT);
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }
            _pack_cnt = node_pack_cnt.InnerText;

            // パッケージ情報
            _packageInfoList = new List<ProgramPackageInfo>();
               {
          
            // pack_info elements are also read directly under the root, in document order.
            XmlNodeList node_pack_info_list = doc.SelectNodes("/coud_response/pack_info");
            if (null == node_pack_info_list)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_PACK_INFO);
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }
            foreach (XmlNode node_pack_info in node_pack_info_list)
            {
                // Each package node is parsed by its own object, and an exception from
                // info.ParseXml leaves the already added packages in _packageInfoList.
                ProgramPackageInfo info = new ProgramPackageInfo();
                info.ParseXml(node_pack_info);
                _packageInfoList.Add(info);
            }
               }
            }
        }
    }
}
