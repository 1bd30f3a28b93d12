/*
 * Reads the before version, after version and joint of a prog update from a coud_response
 * document, and reuses them to build the detail-info request. ParseXml has to run before
 * CreateDetailInfoRequestXml, because the request copies _joint and _afterVersion from it.
 * _beforeVersion is stored but not sent; the request uses the literal 0000 as before instead.
 * ParseDetailInfoXml parses the separate detail response into a new ProgramDetailInfo. Each
 * missing node writes an ERROR entry through NMLOG.WriteLog and ends parsing with NMException
 * R01010, the same code for all three checks.
 */
using WelnoRia.ELNENO.Util;
using System.Xml;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// Prog更新情報結果XMLクラス。
    /// </summary>
    public class ProgramUpdateInfo
    {
        #region エラー文言定数
        /// <summary>
        /// エラーメッセージ（XML解析エラー:）
        /// </summary>
        private const string ERRMSG_XML = "XML解析エラー:";
        /// <summary>
        /// エラーメッセージ（prog/before/versionがありません）
        /// </summary>
        private const string ERRMSG_XML_BEFORE_VER = "prog/before/versionがありません";
        /// <summary>
        /// エラーメッセージ（prog/after/versionがありません）
        /// </summary>
        private const string ERRMSG_XML_AFTER_VER = "prog/after/versionがありません";
        /// <summary>
        /// エラーメッセージ（prog/jointがありません）
        /// </summary>
        private const string ERRMSG_XML_JOINT = "prog/jointがありません";
        #endregion

        #region メンバー定義
        /// <summary>
        /// 適用前Ver値
        /// </summary>
        private string _beforeVersion;
        /// <summary>
        /// 適用後Ver値
        /// </summary>
        private string _afterVersion;
        /// <summary>
        /// 装置固有部
        /// </summary>
        private string _joint;
        /// <summary>
        /// 配信毎情報
        /// </summary>
        private ProgramDetailInfo _progDetailInfo;
        #endregion

        #region プロパティー
        #region 適用前Ver値
        /// <summary>
        /// 適用前Ver値
        /// </summary>
        public string BeforeVersion
        {
            // Null until ParseXml has read prog/before/version.
            get { return _beforeVersion; }
        }
        #endregion

        #region 適用後Ver値
        /// <summary>
        /// 適用後Ver値
        /// </summary>
        public string AfterVersion
        {
            get { return _afterVersion; }
        }
        #endregion

        #region 装置固有部
        /// <summary>
        /// 装置固有部
        /// </summary>
        public string Joint
        {
            // Null until ParseXml runs. CreateDetailInfoRequestXml sends this value as joint.
            get { return _joint; }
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
        /// 戻りXMLをパースする（Prog更新情報取得）
        /// </summary>
        /// <param name="doc">XMLパース対象</param>
        internal void ParseXml(XmlDocument doc)
        {
            // The checks run in the order before, after, joint, and each value is stored right
            // after its own check. A throw on a later node leaves the earlier properties already
            // updated. For example, a response missing only joint still sets BeforeVersion and
            // AfterVersion.
            XmlNode beforeVerNode = doc.SelectSingleNode("/coud_response/prog/before/version");
            if (beforeVerNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_BEFORE_VER);
                throw new NMException("R01010");
            }
            // Only presence is checked, so an empty version element gives an empty string and is
            // accepted.
            _beforeVersion = beforeVerNode.InnerText;

            XmlNode afterVerNode = doc.SelectSingleNode("/coud_response/prog/after/version");
            if (afterVerNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_AFTER_VER);
                throw new NMException("R01010");
            }
            _afterVersion = afterVerNode.InnerText;

            // The path is prog/joint, directly under prog rather than under before or after.
            XmlNode jointNode = doc.SelectSingleNode("/coud_response/prog/joint");
            if (jointNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_JOINT);
                throw new NMException("R01010");
            }
            _joint = jointNode.InnerText;
        }

        /// <summary>
        /// 戻りXMLをパースする（Prog更新配信毎情報）
        /// </summary>
        /// <param name="doc">XMLパース対象</param>
        internal void ParseDetailInfoXml(XmlDocument doc)
        {
            // The field is assigned before parsing. If ProgramDetailInfo.ParseXml throws,
            // ProgDetailInfo already refers to the new, partly filled object.
            _progDetailInfo = new ProgramDetailInfo();
            _progDetailInfo.ParseXml(doc);
        }

        /// <summary>
        /// Prog更新配信毎情報取得リクエストを行うためのXMLを組み立てます。
        /// </summary>
        /// <param name="reqData">リクエストデータ</param>
        /// <returns>XMLドキュメント</returns>
        internal XmlDocument CreateDetailInfoRequestXml(UpdateInfoRequestData reqData)
        {
            // Uses the same element order as the Progmap detail request: model_no, serial_no,
            // id_code, telcom_type, joint, before, after and free_sp under one coud_request root.
            // The empty namespace argument creates elements with no namespace.
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode coudRequestNode = xmlDocument.CreateNode(XmlNodeType.Element, "coud_request", "");
            xmlDocument.AppendChild(coudRequestNode);

            // モデル番号
            XmlNode modelNoNode = xmlDocument.CreateNode(XmlNodeType.Element, "model_no", "");
            // model_no, serial_no and id_code are the only values taken from reqData.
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
            // This is a fixed literal, identical for every request.
            telcomTypeNode.InnerText = "003";
            coudRequestNode.AppendChild(telcomTypeNode);

            // 装置固有部
            XmlNode jointNode = xmlDocument.CreateNode(XmlNodeType.Element, "joint", "");
            // Copied from the last ParseXml. Before that call the field is still null.
            jointNode.InnerText = _joint;
            coudRequestNode.AppendChild(jointNode);

            // 適用前版数
            XmlNode beforeNode = xmlDocument.CreateNode(XmlNodeType.Element, "before", "");
            // The literal 0000 is sent, not _beforeVersion, even though ParseXml stored the before
            // version from the response.
            beforeNode.InnerText = "0000";
            coudRequestNode.AppendChild(beforeNode);

            // 適用後版数
            XmlNode afterNode = xmlDocument.CreateNode(XmlNodeType.Element, "after", "");
            // Only the after version from ParseXml is sent out.
            afterNode.InnerText = _afterVersion;
            coudRequestNode.AppendChild(afterNode);

            // 空き容量
            XmlNode freeSpaceNode = xmlDocument.CreateNode(XmlNodeType.Element, "free_sp", "");
            // free_sp is a fixed literal and is not computed here.
            freeSpaceNode.InnerText = "999999999";
            coudRequestNode.AppendChild(freeSpaceNode);

            // No XML declaration is added; only the element tree is built.
            return xmlDocument;
        }
    }
}
