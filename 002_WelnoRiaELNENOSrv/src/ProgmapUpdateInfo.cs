/*
 * Holds the prog version, joint value and map item list read from a coud_response document, and
 * reuses the joint and version to build the follow-up detail request. ParseXml has to run first,
 * because CreateDetailInfoRequestXml copies _joint and _progVersion into the joint and after
 * elements, and both fields are still null before then. ParseDetailInfoXml handles the separate
 * detail response by passing the whole document to a new ProgramDetailInfo. A missing version or
 * joint node writes an ERROR entry through NMLOG.WriteLog and ends parsing with NMException
 * R01010.
 */
using WelnoRia.ELNENO.Util;
using System.Collections.Generic;
using System.Xml;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// Progmap更新情報結果XMLクラス。
    /// </summary>
    public class ProgmapUpdateInfo
    {
        #region エラー文言定数
        /// <summary>
        /// エラーメッセージ（XML解析エラー:）
        /// </summary>
        private const string ERRMSG_XML = "XML解析エラー:";
        /// <summary>
        /// エラーメッセージ（versionがありません）
        /// </summary>
        private const string ERRMSG_XML_VERSION = "versionがありません";
        /// <summary>
        /// エラーメッセージ（jointがありません）
        /// </summary>
        private const string ERRMSG_XML_JOINT = "jointがありません";
        #endregion

        #region メンバー定義
        /// <summary>
        /// Prog適用後バージョン
        /// </summary>
        private string _progVersion;
        /// <summary>
        /// 装置固有部
        /// </summary>
        private string _joint;
        /// <summary>
        /// Map更新情報
        /// </summary>
        private List<MapUpdateInfo> _mapUpdateInfoList;
        /// <summary>
        /// 配信毎情報
        /// </summary>
        private ProgramDetailInfo _progDetailInfo;
        #endregion

        #region プロパティー
        #region Prog適用後バージョン
        /// <summary>
        /// Prog適用後バージョン
        /// </summary>
        public string ProgVersion
        {
            get { return _progVersion; }
        }
        #endregion

        #region 装置固有部
        /// <summary>
        /// 装置固有部
        /// </summary>
        public string Joint
        {
            get { return _joint; }
        }
        #endregion

        #region Map更新情報
        /// <summary>
        /// Map更新情報
        /// </summary>
        public List<MapUpdateInfo> MapUpdateInfoList
        {
            // Null until ParseXml runs. Each ParseXml call replaces it with a new list rather than
            // adding to the old one.
            get { return _mapUpdateInfoList; }
        }
        #endregion

        #region 配信毎情報
        /// <summary>
        /// 配信毎情報
        /// </summary>
        public ProgramDetailInfo ProgDetailInfo
        {
            // Null until ParseDetailInfoXml runs.
            get { return _progDetailInfo; }
        }
        #endregion
        #endregion

        /// <summary>
        /// 戻りXMLをパースする（Progmap更新情報取得）
        /// </summary>
        /// <param name="doc">XMLパース対象</param>
        internal void ParseXml(XmlDocument doc)
        {
            // SelectSingleNode takes the first match if several version nodes exist. Only absence
            // is rejected, so an empty version element passes with an empty string.
            XmlNode progVersionNode = doc.SelectSingleNode("/coud_response/progmap/prog/version");
            if (progVersionNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_VERSION);
                throw new NMException("R01010");
            }
            _progVersion = progVersionNode.InnerText;

            // The version is already stored when this check fails. A throw here leaves the object
            // half-updated, with ProgVersion set and Joint still at its earlier value.
            XmlNode jointNode = doc.SelectSingleNode("/coud_response/progmap/prog/joint");
            if (jointNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_JOINT);
                throw new NMException("R01010");
            }
            _joint = jointNode.InnerText;

            // A fresh list is created before parsing so that a repeated ParseXml does not mix in
            // items from an earlier response. MapUpdateInfo.ParseXml receives the map item path,
            // the document and this list, and this method does not check whether any items exist.
            _mapUpdateInfoList = new List<MapUpdateInfo>();
            MapUpdateInfo.ParseXml("/coud_response/progmap/map/item", doc, _mapUpdateInfoList);
        }

        /// <summary>
        /// 戻りXMLをパースする（Progmap更新配信毎情報）
        /// </summary>
        /// <param name="doc">XMLパース対象</param>
        internal void ParseDetailInfoXml(XmlDocument doc)
        {
            // The field is assigned before parsing. If ProgramDetailInfo.ParseXml throws,
            // ProgDetailInfo already refers to the new, partly filled object and no longer to the
            // earlier one.
            _progDetailInfo = new ProgramDetailInfo();
            _progDetailInfo.ParseXml(doc);
        }

        /// <summary>
        /// Progmap更新配信毎情報取得リクエストを行うためのXMLを組み立てます。
        /// </summary>
        /// <param name="reqData">リクエストデータ</param>
        /// <returns>XMLドキュメント</returns>
        internal XmlDocument CreateDetailInfoRequestXml(UpdateInfoRequestData reqData)
        {
            // Builds a flat coud_request root with eight children in a fixed order: model_no,
            // serial_no and id_code from reqData, then telcom_type, joint, before, after and
            // free_sp.
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode coudRequestNode = xmlDocument.CreateNode(XmlNodeType.Element, "coud_request", "");
            xmlDocument.AppendChild(coudRequestNode);

            // モデル番号
            XmlNode modelNoNode = xmlDocument.CreateNode(XmlNodeType.Element, "model_no", "");
            modelNoNode.InnerText = reqData.ModelNo;
            coudRequestNode.AppendChild(modelNoNode);

            // 製造番号
            XmlNode serialNoNode = xmlDocument.CreateNode(XmlNodeType.Element, "serial_no", "");
            serialNoNode.InnerText = reqData.SerialNo;
            coudRequestNode.AppendChild(serialNoNode);

            // ID符号
            XmlNode idCodeNode = xmlDocument.CreateNode(XmlNodeType.Element, "id_code", "");
            idCodeNode.InnerText = reqData.IdCode;
            coudRequestNode.AppendChild(idCodeNode);

            // 通信方式区分
            XmlNode telcomTypeNode = xmlDocument.CreateNode(XmlNodeType.Element, "telcom_type", "");
            // This is a fixed literal, sent the same way for every request. reqData has no effect
            // on it.
            telcomTypeNode.InnerText = "003";
            coudRequestNode.AppendChild(telcomTypeNode);

            // 装置固有部
            XmlNode jointNode = xmlDocument.CreateNode(XmlNodeType.Element, "joint", "");
            // Taken from the last ParseXml. The joint is never read from reqData.
            jointNode.InnerText = _joint;
            coudRequestNode.AppendChild(jointNode);

            // 適用前版数
            XmlNode beforeNode = xmlDocument.CreateNode(XmlNodeType.Element, "before", "");
            // before is always the literal 0000 here, not a version read from the response.
            beforeNode.InnerText = "0000";
            coudRequestNode.AppendChild(beforeNode);

            // 適用後版数
            XmlNode afterNode = xmlDocument.CreateNode(XmlNodeType.Element, "after", "");
            // after carries the prog version that ParseXml stored, so a request built before
            // parsing has no version in it.
            afterNode.InnerText = _progVersion;
            coudRequestNode.AppendChild(afterNode);

            // 空き容量
            XmlNode freeSpaceNode = xmlDocument.CreateNode(XmlNodeType.Element, "free_sp", "");
            // free_sp is a fixed literal and is not computed here.
            freeSpaceNode.InnerText = "999999999";
            coudRequestNode.AppendChild(freeSpaceNode);

            return xmlDocument;
        }
    }
}
