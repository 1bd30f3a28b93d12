/*
 * Validates and reads a month-availability server reply. It first checks that mode equals
 * "reply_info_avail_m". It then requires svr_date of exactly 16 characters and err_code of exactly
 * 8. Only when err_code starts with "00000000" does it read a 7-character year_month. In that case
 * it passes the whole document and a new list to ResAvailMonthDetailInfo.ParseXml, which fills the
 * list. Any missing element or wrong length logs the reason through NMLOG and throws NMException
 * "R05010". A reply with any other error code leaves YearMonth empty and the detail list empty but
 * non-null.
 */
using System;
using System.Collections.Generic;
using System.Xml;


using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// All properties are read-only and are set only by ParseResXml.
    /// </summary>
    public class ResAvailMonthInfo
    {
        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML = "XML解析エラー:";

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_MODE = "modeがありません";

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_MODE_INVALID = "modeが不正です";

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_SVRDATE = "svr_dateがありません";

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_SVRDATE_LENGTH = "svr_dateの文字数が不正です";

        /// <summary>
        /// SVR日時の文字数
        /// </summary>
        private const int SVRDATE_LENGTH = 16;

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_ERRCODE = "err_codeがありません";

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_ERRCODEE_LENGTH = "err_codeの文字数が不正です";

        /// <summary>
        /// err_codeの文字数
        /// </summary>
        private const int ERRCODE_LENGTH = 8;

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_DATE = "dateがありません";

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_DATE_LENGTH = "dateの文字数が不正です";

        /// <summary>
        /// dateの文字数
        /// </summary>
        private const int DATE_LENGTH = 10;

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_YEARMONTH = "year_monthがありません";

        /// <summary>
        /// XML取得エラーメッセージ
        /// </summary>
        private const string ERRMSG_XML_YEARMONTH_LENGTH = "year_monthの文字数が不正です";

        /// <summary>
        /// year_monthの文字数
        /// </summary>
        private const int YEARMONTH_LENGTH = 7;

        /// <summary>
        /// 「00000000」
        /// </summary>
        private const string NORMAL_END = "00000000";

        /// <summary>NAVI更新模式不适日間情報DMVO</summary>
        List<ResAvailMonthDetailInfo> _availMonthDetailInfo;
        /// <summary>
        /// Returns the live list; null before ParseResXml reaches the list creation, and empty when
        /// err_code does not signal success.
        /// </summary>
        public List<ResAvailMonthDetailInfo> AvailMonthDetailInfo
        {
            get { return _availMonthDetailInfo; }
        }


        /// <summary>年月</summary>
        private string _year_month = string.Empty;
        /// <summary>年月</summary>
        public string YearMonth
        {
            get { return _year_month; }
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
            #region 共通：モード
            // mode is checked first, so a reply of another kind fails before any other field is
            // read.
            XmlNode _mode_node = resXml.SelectSingleNode("/coud_response/mode");
            if (_mode_node == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_MODE);
                throw new NMException("R05010",NMException.ERRKIND.ERRKIND_NONE);
            }
            // The comparison is exact and case-sensitive; "Reply_info_avail_m" or added whitespace
            // is rejected.
            if (_mode_node.InnerText != "reply_info_avail_m")
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            #endregion
            #region 共通：svr_date
            XmlNode _svrDateNode = resXml.SelectSingleNode("/coud_response/svr_date");
            if (_svrDateNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_SVRDATE);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            // Only the length is checked, not the content; any 16-character text passes and is
            // stored as is.
            if (_svrDateNode.InnerText.Length != SVRDATE_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_SVRDATE_LENGTH);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            // The field is assigned only after both checks pass, so on failure SvrDate keeps its
            // earlier value, the empty string on a new object.
            _svrDate = _svrDateNode.InnerText;

            #endregion
            #region 共通：err_code
            XmlNode _errCodeNode = resXml.SelectSingleNode("/coud_response/err_code");
            if (_errCodeNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_ERRCODE);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            // The length must be exactly 8; "0000000" (7 characters) throws here, before the
            // success test is reached.
            if (_errCodeNode.InnerText.Length != ERRCODE_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_ERRCODEE_LENGTH);
                throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
            }
            _errCode = _errCodeNode.InnerText;

            // The list is created before the success test, so a reply that is not a success still
            // yields an empty list rather than null.
            _availMonthDetailInfo = new List<ResAvailMonthDetailInfo>();

            // err_codeが00000000で始まることで
            // サーバからの応答成功とする。（詳細は応答XML参照）
            if (_errCode.StartsWith(NORMAL_END))
            {
                #region 年月を取得する
                // Because err_code is already known to be 8 characters, starting with "00000000"
                // means it is exactly "00000000"; "00000001" skips this block entirely.
                XmlNode _ymNode = resXml.SelectSingleNode("/coud_response/year_month");
                if (_ymNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_XML + ERRMSG_XML_YEARMONTH);
                    throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
                }
                // year_month must be exactly 7 characters; only the length is checked.
                if (_ymNode.InnerText.Length != YEARMONTH_LENGTH)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_XML + ERRMSG_XML_YEARMONTH_LENGTH);
                    throw new NMException("R05010", NMException.ERRKIND.ERRKIND_NONE);
                }
                _year_month = _ymNode.InnerText;

                // The detail parser receives the whole document and appends to the list created
                // above; any exception it throws passes out of ParseResXml.
                ResAvailMonthDetailInfo.ParseXml(resXml, _availMonthDetailInfo);
                #endregion
            }
            return;
            #endregion
        }
    }
}
