/*
 * Validates and reads a schedule/release server reply. It checks that mode equals
 * "reply_info_release". It then requires svr_date of exactly 16 characters and err_code of exactly
 * 8, and stores both as text. Only when err_code starts with "00000000" does it pass the document
 * and a new list to ResDistributionInfo.ParseXml to fill. Any missing element or wrong length logs
 * the reason through NMLOG and throws NMException "R05010". Values assigned before that point keep
 * their new values.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// 更新情報取得DMVOです
    /// </summary>
    public class ResScheduleInfo
    {
        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML = "XML解析エラー:";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_MODE = "modeがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_MODE_INVALID = "modeが不正です";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_SVRDATE = "svr_dateがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_SVRDATE_LENGTH = "svr_dateの文字数が不正です";

        /// <summary>
        /// SVR日時の文字数
        /// </summary>
        private const int SVRDATE_LENGTH = 16;

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_ERRCODE = "err_codeがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_ERRCODEE_LENGTH = "err_codeの文字数が不正です";

        /// <summary>
        /// err_codeの文字数
        /// </summary>
        private const int ERRCODE_LENGTH = 8;



        /// <summary>
        /// 「00000000」
        /// </summary>
        private const string NORMAL_END = "00000000";


        /// <summary>配信情報リスト</summary>
        private List<ResDistributionInfo> _distributionInfo;
        /// <summary>
        /// 配信情報リスト
        /// </summary>
        public List<ResDistributionInfo> DistributionInfoList
        {
            // Returns the live list; null until ParseResXml reaches the list creation, and empty
            // when err_code is not "00000000".
            get { return _distributionInfo; }
        }

        /// <summary>SVR日時</summary>
        private string _svrDate = string.Empty;
        /// <summary>
        /// SVR日時
        /// </summary>
        public string SvrDate
        {
            get { return _svrDate; }
        }

        /// <summary>error code</summary>
        private string _errCode = string.Empty;
        /// <summary>
        /// error code
        /// </summary>
        public string ErrCode
        {
            get { return _errCode; }
        }

        /// <summary>
        /// XMLをパースする
        /// </summary>
        /// <param name="resXml"></param>
        internal void ParseResXml(XmlDocument resXml)
        {
            // mode is read first, so a reply of any other kind is rejected before svr_date or
            // err_code is looked at.
            XmlNode _mode_node = resXml.SelectSingleNode("/coud_response/mode");
            if (_mode_node == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_MODE);
                throw new NMException("R05010",NMException.ERRKIND.ERRKIND_NONE);
            }
            // Exact, case-sensitive match; for example "reply_info_avail_m" belongs to another
            // reply kind and throws here.
            if (_mode_node.InnerText != "reply_info_release")
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }

            
            XmlNode _svrDateNode = resXml.SelectSingleNode("/coud_response/svr_date");
            if (_svrDateNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_SVRDATE);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            // Only the character count is checked; the content is not parsed as a date.
            if (_svrDateNode.InnerText.Length != SVRDATE_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_SVRDATE_LENGTH);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            _svrDate = _svrDateNode.InnerText;


            XmlNode _errCodeNode = resXml.SelectSingleNode("/coud_response/err_code");
            if (_errCodeNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_ERRCODE);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            // err_code must be exactly 8 characters, which lets the StartsWith test below act as
            // an equality check against "00000000".
            if (_errCodeNode.InnerText.Length != ERRCODE_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_ERRCODEE_LENGTH);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            // Assigned only after both checks pass; on failure ErrCode keeps its previous value,
            // the empty string on a new object.
            _errCode = _errCodeNode.InnerText;

            // 配信情報リスト(配信情報DMVO)を作成する
            _distributionInfo = new List<ResDistributionInfo>();

            // err_codeが00000000で始まることで
            // サーバからの応答成功とする。（詳細は応答XML参照）
            if (_errCode.StartsWith(NORMAL_END))
            {
                // The distribution parser reads the whole document and appends to the list created
                // just above; its exceptions are not caught here.
                ResDistributionInfo.ParseXml(resXml, _distributionInfo);
            }
            // On a non-success err_code the method ends with SvrDate and ErrCode set and the list
            // empty.
            return;
        }
    }
}
