/*
 * Validates the coud_response for a reservation check and keeps each returned value as a string.
 * ParseResXml first requires mode reply_res_check, a 16-character svr_date and an 8-character
 * err_code. Only when err_code matches NORMAL_END does it go on to require dis_kind, data_detail,
 * map_size, str_size, mbps, res_from and res_to. Each failed check writes an ERROR entry through
 * NMLOG.WriteLog, made of the common prefix plus a field-specific message, and throws NMException
 * R05010 for every kind of failure. Values are stored as each one passes, so a throw leaves the
 * ones before it updated.
 */
using WelnoRia.ELNENO.Util;
using System;
using System.Xml;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// 予約済み情報結果XMLクラス。
    /// </summary>
    public class ResMyReserveInfo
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
        /// エラーメッセージ（dis_kindがありません）
        /// </summary>
        private const string ERRMSG_XML_DISKIND = "dis_kindがありません";
        /// <summary>
        /// エラーメッセージ（dis_kindの文字数が不正です）
        /// </summary>
        private const string ERRMSG_XML_DISKIND_LENGTH = "dis_kindの文字数が不正です";
        /// <summary>
        /// 配信種別の文字数
        /// </summary>
        private const int DISKIND_LENGTH = 1;
        /// <summary>
        /// エラーメッセージ（data_detailがありません）
        /// </summary>
        private const string ERRMSG_XML_DATADETAIL = "data_detailがありません";
        /// <summary>
        /// エラーメッセージ（map_sizeがありません）
        /// </summary>
        private const string ERRMSG_XML_MAPSIZE = "map_sizeがありません";
        /// <summary>
        /// エラーメッセージ（str_sizeがありません）
        /// </summary>
        private const string ERRMSG_XML_STRSIZE = "str_sizeがありません";
        /// <summary>
        /// エラーメッセージ（mbpsがありません）
        /// </summary>
        private const string ERRMSG_XML_MBPS = "mbpsがありません";
        /// <summary>
        /// エラーメッセージ（res_fromがありません）
        /// </summary>
        private const string ERRMSG_XML_RESFROM = "res_fromがありません";
        /// <summary>
        /// エラーメッセージ（res_fromの文字数が不正です）
        /// </summary>
        private const string ERRMSG_XML_RESFROM_LENGTH = "res_fromの文字数が不正です";
        /// <summary>
        /// 受付開始日時
        /// </summary>
        private const int RESFROM_LENGTH = 16;
        /// <summary>
        /// エラーメッセージ（res_toがありません）
        /// </summary>
        private const string ERRMSG_XML_RESTO = "res_toがありません";
        /// <summary>
        /// エラーメッセージ（res_toの文字数が不正です）
        /// </summary>
        private const string ERRMSG_XML_RESTO_LENGTH = "res_toの文字数が不正です";
        /// <summary>
        /// 受付終了日時
        /// </summary>
        private const int RESTO_LENGTH = 16;
        #endregion

        #region エラーコード終端文字列
        /// <summary>
        /// エラーコードの終端文字列判断用。
        /// </summary>
        private const string NORMAL_END = "00000000";
        #endregion

        #region プロパティー
        #region 配信種別
        /// <summary>
        /// 配信種別
        /// </summary>
        private string _disKind = String.Empty;
        /// <summary>
        /// 配信種別
        /// </summary>
        public string DisKind
        {
            // Exactly one character after a normal reply. It stays String.Empty on a new instance
            // when err_code was not normal, and is not cleared on a reused one.
            get { return _disKind; }
        }
        #endregion

        #region データ種別
        /// <summary>
        /// データ種別
        /// </summary>
        private string _dataDetail = String.Empty;
        /// <summary>
        /// データ種別
        /// </summary>
        public string DataDetail
        {
            // Only presence is checked, so this can be an empty string after a normal reply.
            get { return _dataDetail; }
        }
        #endregion

        #region データ容量(ﾏｯﾌﾟ)
        /// <summary>
        /// データ容量(ﾏｯﾌﾟ)
        /// </summary>
        private string _mapSize = String.Empty;
        /// <summary>
        /// データ容量(ﾏｯﾌﾟ)
        /// </summary>
        public string MapSize
        {
            // Kept as raw text. Nothing here confirms it is numeric, so a caller doing arithmetic
            // must parse it and handle failure.
            get { return _mapSize; }
        }
        #endregion

        #region データ容量(ｽﾄﾘｰﾄﾋﾞｭｰ)
        /// <summary>
        /// データ容量(ｽﾄﾘｰﾄﾋﾞｭｰ)
        /// </summary>
        private string _strSize = String.Empty;
        /// <summary>
        /// データ容量(ｽﾄﾘｰﾄﾋﾞｭｰ)
        /// </summary>
        public string StrSize
        {
            // Kept as raw text like MapSize, with only a presence check behind it.
            get { return _strSize; }
        }
        #endregion

        #region 必要ビットレート
        /// <summary>
        /// 必要ビットレート
        /// </summary>
        private string _mbps = String.Empty;
        /// <summary>
        /// 必要ビットレート
        /// </summary>
        public string Mbps
        {
            // Kept as raw text. An empty mbps element gives an empty string.
            get { return _mbps; }
        }
        #endregion

        #region 受付開始日時
        /// <summary>
        /// 受付開始日時
        /// </summary>
        private string _resFrom = String.Empty;
        /// <summary>
        /// 受付開始日時
        /// </summary>
        public string ResFrom
        {
            // Exactly 16 characters after a normal reply. The content is not validated as a date.
            get { return _resFrom; }
        }
        #endregion

        #region 受付終了日時
        /// <summary>
        /// 受付終了日時
        /// </summary>
        private string _resTo = String.Empty;
        /// <summary>
        /// 受付終了日時
        /// </summary>
        public string ResTo
        {
            // Exactly 16 characters after a normal reply. No check relates it to ResFrom.
            get { return _resTo; }
        }
        #endregion

        #region サーバー応答日時
        /// <summary>
        /// サーバー応答日時
        /// </summary>
        private string _svrDate = String.Empty;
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
        private string _errCode = String.Empty;
        /// <summary>
        /// サーバー戻り値
        /// </summary>
        public string ErrCode
        {
            // Holds err_code even when it is not normal. This is the value that shows whether the
            // reservation fields were filled by this parse.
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
            // This is an exact, case-sensitive comparison. A reply carrying reply_dl_begin, which
            // ResDownloadBegin accepts, fails here.
            if (modeNode.InnerText != "reply_res_check")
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
            // Only the length is checked, and it must be exactly 16 characters; any 16 characters
            // pass.
            if (svrDateNode.InnerText.Length != SVRDATE_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_SVRDATE_LENGTH);
                throw new NMException("R05010");
            }
            // Stored before err_code is checked, so a later err_code failure still leaves SvrDate
            // updated.
            _svrDate = svrDateNode.InnerText;

            XmlNode errCodeNode = resXml.SelectSingleNode("/coud_response/err_code");
            if (errCodeNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_ERRCODE);
                throw new NMException("R05010");
            }
            // Must be exactly 8 characters. A shorter or longer code throws here rather than being
            // treated as a non-normal result.
            if (errCodeNode.InnerText.Length != ERRCODE_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_ERRCODEE_LENGTH);
                throw new NMException("R05010");
            }
            _errCode = errCodeNode.InnerText;

            // The length is already fixed at 8, so StartsWith against NORMAL_END amounts to an
            // exact match. Any other code returns normally without an exception and leaves every
            // reservation field unchanged.
            if (_errCode.StartsWith(NORMAL_END))
            {
                // 判定OKの場合のみ

                XmlNode disKindNode = resXml.SelectSingleNode("/coud_response/dis_kind");
                if (disKindNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_DISKIND);
                    throw new NMException("R05010");
                }
                // Must be exactly one character. An empty dis_kind (length 0) and a two-character
                // value both throw.
                if (disKindNode.InnerText.Length != DISKIND_LENGTH)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_DISKIND_LENGTH);
                    throw new NMException("R05010");
                }
                _disKind = disKindNode.InnerText;

                XmlNode dataDetailNode = resXml.SelectSingleNode("/coud_response/data_detail");
                if (dataDetailNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_DATADETAIL);
                    throw new NMException("R05010");
                }
                // data_detail has only a presence check, so an empty element gives DataDetail an
                // empty string.
                _dataDetail = dataDetailNode.InnerText;

                // map_size, str_size and mbps are each checked only for presence and kept as text.
                // Nothing here confirms that they are numeric.
                XmlNode mapSizeNode = resXml.SelectSingleNode("/coud_response/map_size");
                if (mapSizeNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_MAPSIZE);
                    throw new NMException("R05010");
                }
                _mapSize = mapSizeNode.InnerText;

                XmlNode strSizeNode = resXml.SelectSingleNode("/coud_response/str_size");
                if (strSizeNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_STRSIZE);
                    throw new NMException("R05010");
                }
                _strSize = strSizeNode.InnerText;

                XmlNode mbpsNode = resXml.SelectSingleNode("/coud_response/mbps");
                if (mbpsNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_MBPS);
                    throw new NMException("R05010");
                }
                _mbps = mbpsNode.InnerText;

                XmlNode resFromNode = resXml.SelectSingleNode("/coud_response/res_from");
                if (resFromNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_RESFROM);
                    throw new NMException("R05010");
                }
                // Must be exactly 16 characters, the same length rule as svr_date. Only the length
                // is checked.
                if (resFromNode.InnerText.Length != RESFROM_LENGTH)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_RESFROM_LENGTH);
                    throw new NMException("R05010");
                }
                _resFrom = resFromNode.InnerText;

                XmlNode resToNode = resXml.SelectSingleNode("/coud_response/res_to");
                if (resToNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_RESTO);
                    throw new NMException("R05010");
                }
                // res_to is checked independently of res_from. Nothing compares the two values or
                // their order.
                if (resToNode.InnerText.Length != RESTO_LENGTH)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.ELNENO, ERRMSG_XML + ERRMSG_XML_RESTO_LENGTH);
                    throw new NMException("R05010");
                }
                // This is the last field. Once it is stored, every reservation field of a normal
                // reply has passed its check.
                _resTo = resToNode.InnerText;
            }
        }
        #endregion
    }
}
