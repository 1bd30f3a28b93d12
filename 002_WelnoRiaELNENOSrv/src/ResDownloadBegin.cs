/*
 * Validates the coud_response sent back for a download start and keeps its fields as strings.
 * ParseResXml first checks mode, then svr_date and err_code, which every reply must carry. Only
 * when err_code matches NORMAL_END does it go on to require url, dl_id, dl_time and
 * not_connect_interval. Every failed check writes an ERROR entry through NMLOG.WriteLog, made of
 * the common prefix plus a field-specific message, and throws NMException R05010, so failures
 * cannot be told apart by code. Fields are stored one by one as they pass, so a throw leaves the
 * earlier ones updated.
 */
using WelnoRia.ELNENO.Util;
using System;
using System.Xml;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// 配信開始XMLクラス。
    /// </summary>
    public class ResDownloadBegin
    {
        #region エラー文言定数
        /// <summary>
        /// エラーメッセージ（XML解析エラー:）
        /// </summary>
        private const string ERRMSG_XML = "XML解析エラー:";
        /// <summary>
        /// エラーメッセージ（modeがありません）
        /// </summary>
        private const string ERRMSG_XML_MODE = "modeがありません";
        /// <summary>
        /// エラーメッセージ（modeが不正です）
        /// </summary>
        private const string ERRMSG_XML_MODE_INVALID = "modeが不正です";
        /// <summary>
        /// エラーメッセージ（svr_dateがありません）
        /// </summary>
        private const string ERRMSG_XML_SVRDATE = "svr_dateがありません";
        /// <summary>
        /// エラーメッセージ（svr_dateの文字数が不正です）
        /// </summary>
        private const string ERRMSG_XML_SVRDATE_LENGTH = "svr_dateの文字数が不正です";
        /// <summary>
        /// サーバー応答日時の文字数
        /// </summary>
        private const int SVRDATE_LENGTH = 16;
        /// <summary>
        /// エラーメッセージ（err_codeがありません）
        /// </summary>
        private const string ERRMSG_XML_ERRCODE = "err_codeがありません";
        /// <summary>
        /// エラーメッセージ（err_codeの文字数が不正です）
        /// </summary>
        private const string ERRMSG_XML_ERRCODEE_LENGTH = "err_codeの文字数が不正です";
        /// <summary>
        /// エラーコードの文字数
        /// </summary>
        private const int ERRCODE_LENGTH = 8;
        /// <summary>
        /// エラーメッセージ（urlがありません）
        /// </summary>
        private const string ERRMSG_XML_URL = "urlがありません";
        /// <summary>
        /// エラーメッセージ（url文字列がありません）
        /// </summary>
        private const string ERRMSG_XML_URL_LENGTHZERO = "url文字列がありません";
        /// <summary>
        /// エラーメッセージ（dl_idがありません）
        /// </summary>
        private const string ERRMSG_XML_DLID = "dl_idがありません";
        /// <summary>
        /// エラーメッセージ（dl_timeがありません）
        /// </summary>
        private const string ERRMSG_XML_DLTIME = "dl_timeがありません";
        /// <summary>
        /// エラーメッセージ（dl_timeの文字数が不正です）
        /// </summary>
        private const string ERRMSG_XML_DLTIME_LENGTH = "dl_timeの文字数が不正です";
        /// <summary>
        /// ダウンロード時間の文字数
        /// </summary>
        private const int DLTIME_LENGTH = 5;
        /// <summary>
        /// エラーメッセージ（not_connect_intervalがありません）
        /// </summary>
        private const string ERRMSG_XML_INTERVAL = "not_connect_intervalがありません";
        #endregion

        #region メンバー定義
        /// <summary>
        /// URL
        /// </summary>
        private string _url = String.Empty;
        /// <summary>
        /// 配信ID
        /// </summary>
        private string _dlId = String.Empty;
        /// <summary>
        /// ダウンロード時間
        /// </summary>
        private string _dlTime = String.Empty;
        /// <summary>
        /// 非接続期間
        /// </summary>
        private string _connectInterval = String.Empty;
        /// <summary>
        /// サーバー応答日時
        /// </summary>
        private string _svrDate = string.Empty;
        /// <summary>
        /// サーバー戻り値
        /// </summary>
        private string _errCode = string.Empty;
        #endregion

        #region エラーコード終端文字列
        /// <summary>
        /// エラーコードの終端文字列判断用。
        /// </summary>
        private const string NORMAL_END = "00000000";
        #endregion

        #region プロパティー
        #region URL
        /// <summary>
        /// URL
        /// </summary>
        public string Url
        {
            // Stays String.Empty on a new instance unless err_code was normal. ParseResXml does
            // not clear it when err_code is not normal, so a reused instance keeps the previous
            // url.
            get { return _url; }
        }
        #endregion

        #region 配信ID
        /// <summary>
        /// 配信ID
        /// </summary>
        public string DlId
        {
            // Filled only on a normal reply. It may be an empty string, because only the element's
            // presence is checked.
            get { return _dlId; }
        }
        #endregion

        #region ダウンロード時間
        /// <summary>
        /// ダウンロード時間
        /// </summary>
        public string DlTime
        {
            // Exactly five characters after a normal reply; otherwise it keeps its earlier value.
            get { return _dlTime; }
        }
        #endregion

        #region 非接続期間
        /// <summary>
        /// 非接続期間
        /// </summary>
        public string ConnectInterval
        {
            get { return _connectInterval; }
        }
        #endregion

        #region サーバー応答日時
        /// <summary>
        /// サーバー応答日時
        /// </summary>
        public string SvrDate
        {
            // Set on every reply that gets past the mode and length checks, whether err_code is
            // normal or not.
            get { return _svrDate; }
        }
        #endregion

        #region サーバー戻り値
        /// <summary>
        /// サーバー戻り値
        /// </summary>
        public string ErrCode
        {
            // Set even when err_code is not normal. This is the value that shows whether Url,
            // DlId, DlTime and ConnectInterval were filled by this parse.
            get { return _errCode; }
        }
        #endregion
        #endregion

        #region 戻りXMLをパースする
        /// <summary>
        /// 戻りXMLをパースする
        /// </summary>
        /// <param name="resXml">XMLパース対象</param>
        internal void ParseResXml(XmlDocument resXml)
        {
            // Mode is checked first, so a reply of another kind fails before any field is stored.
            XmlNode modeNode = resXml.SelectSingleNode("/coud_response/mode");
            if (modeNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_MODE);
                throw new NMException("R05010");
            }
            // This is an exact, case-sensitive comparison. A different mode, or the right word
            // with surrounding whitespace in InnerText, is rejected.
            if (modeNode.InnerText != "reply_dl_begin")
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
                throw new NMException("R05010");
            }

            XmlNode svrDateNode = resXml.SelectSingleNode("/coud_response/svr_date");
            if (svrDateNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_SVRDATE);
                throw new NMException("R05010");
            }
            // Only the length is checked, and it must be exactly 16 characters. The content is not
            // parsed as a date: a 15-character value throws, but any 16 characters pass.
            if (svrDateNode.InnerText.Length != SVRDATE_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_SVRDATE_LENGTH);
                throw new NMException("R05010");
            }
            // Stored before err_code is checked, so a later failure still leaves SvrDate updated.
            _svrDate = svrDateNode.InnerText;

            XmlNode errCodeNode = resXml.SelectSingleNode("/coud_response/err_code");
            if (errCodeNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_ERRCODE);
                throw new NMException("R05010");
            }
            // Must be exactly 8 characters. For example, a 7-character code throws here instead of
            // being treated as a non-normal result.
            if (errCodeNode.InnerText.Length != ERRCODE_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_ERRCODEE_LENGTH);
                throw new NMException("R05010");
            }
            _errCode = errCodeNode.InnerText;

            // The length is already fixed at 8, so StartsWith against the 8-character NORMAL_END
            // amounts to an exact match. Any other code skips this block without throwing, which
            // leaves Url, DlId, DlTime and ConnectInterval as they were.
            if (_errCode.StartsWith(NORMAL_END))
            {
                // 判定OKの場合のみ

                XmlNode urlNode = resXml.SelectSingleNode("/coud_response/url");
                if (urlNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_URL);
                    throw new NMException("R05010");
                }
                // url is the only field in this block that must be non-empty. The presence check
                // above lets an empty element through, and this check catches it.
                if (urlNode.InnerText.Length == 0)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_URL_LENGTHZERO);
                    throw new NMException("R05010");
                }
                _url = urlNode.InnerText;

                // dl_id is checked only for presence, so an empty value is accepted.
                XmlNode dlIdNode = resXml.SelectSingleNode("/coud_response/dl_id");
                if (dlIdNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_DLID);
                    throw new NMException("R05010");
                }
                _dlId = dlIdNode.InnerText;

                XmlNode dlTimeNode = resXml.SelectSingleNode("/coud_response/dl_time");
                if (dlTimeNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_DLTIME);
                    throw new NMException("R05010");
                }
                // Must be exactly 5 characters. Only the length is checked, not the content.
                if (dlTimeNode.InnerText.Length != DLTIME_LENGTH)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_DLTIME_LENGTH);
                    throw new NMException("R05010");
                }
                _dlTime = dlTimeNode.InnerText;

                // Only presence is checked, so an empty interval is accepted. The value is stored
                // as text and not parsed as a number.
                XmlNode connectIntervalNode = resXml.SelectSingleNode("/coud_response/not_connect_interval");
                if (connectIntervalNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_INTERVAL);
                    throw new NMException("R05010");
                }
                _connectInterval = connectIntervalNode.InnerText;
            }
        }
        #endregion
    }
}
