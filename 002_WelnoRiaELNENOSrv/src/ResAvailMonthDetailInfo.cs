/*
 * Turns the reserve entries of an availability XML reply into a list of read-only records, each
 * holding day, status, res_max_time and res_time as strings. The static ParseXml walks each
 * /coud_response/reserve element, creates a record, lets the instance method ParseReserveXml fill
 * its fields, and only then appends it to the caller's list. ParseReserveXml checks the four
 * children in a fixed order, and at the first missing or wrong-length value it logs the reason and
 * throws NMException R05010 with kind INTERNAL.
 */
using System.Collections.Generic;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// ダウンロード・アップロード管理-詳細情報
    /// </summary>
    public class ResAvailMonthDetailInfo
    {
        /** XML解析：XML解析関連エラー**/
        private const string ERRMSG_XML = "XML解析エラー:";
        /** XML解析：XML解析関連エラー(日付あり)**/
        private const string ERRMSG_XML_DAY = "dayがありません";
        /** XML解析：XML日付文字数エラー **/
        private const string ERRMSG_XML_DAY_LENGTH = "dayの文字数が不正です";
        /** XML解析：XML日付文字数チェック用 **/
        private const int DAY_LENGTH = 2;
        /** XML解析：XML解析関連エラー(ステータスあり)**/
        private const string ERRMSG_XML_STATUS = "statusがありません";
        /** XML解析：XMLステータス文字数エラー **/
        private const string ERRMSG_XML_STATUS_LENGTH = "statusの文字数が不正です";
        /** XML解析：XMLステータス文字数チェック用 **/
        private const int STATUS_LENGTH = 1;
        /** XML解析：XML解析関連エラー(予約認証可能)**/
        private const string ERRMSG_XML_RESMAXTIME = "res_max_timeがありません";
        /** XML解析：XML解析関連エラー **/
        private const string ERRMSG_XML_RESTIME = "res_timeがありません";
        /** XML解析：XML解析文字数エラー **/
        private const string ERRMSG_XML_RESTIME_LENGTH = "res_timeの文字数が不正です";
        /** XML解析：XML解析文字数チェック用 **/
        private const int RESTIME_LENGTH = 5;

        /// <summary>
        /// 日
        /// </summary>
        private string _day = string.Empty;
        /// <summary>
        /// Read-only; _day is assigned only inside ParseReserveXml, so a record that was never
        /// parsed returns string.Empty.
        /// </summary>
        public string Day
        {
            get { return _day; }
        }

        /// <summary>
        /// 予約認証可能状態
        /// </summary>
        private string _status = string.Empty;
        /// <summary>
        /// Read-only like Day; holds the single-character status text once parsing has passed.
        /// </summary>
        public string Status
        {
            get { return _status; }
        }

        /// <summary>
        /// 予約認証可能時間 拠点毎
        /// </summary>
        private string _resMaxTime = string.Empty;
        /// <summary>
        /// Read-only; may hold string.Empty, because only the presence of res_max_time is checked.
        /// </summary>
        public string ResMaxTime
        {
            get { return _resMaxTime; }
        }

        /// <summary>
        /// 他の拠点の予約認証済の件数
        /// </summary>
        private string _resTime = string.Empty;
        /// <summary>
        /// Read-only; may hold text of any length, because res_time is checked for presence only.
        /// </summary>
        public string ResTime
        {
            get { return _resTime; }
        }

        /// <summary>
        /// XMLのパース エラー、パース後の情報を格納する
        /// </summary>
        /// <param name="doc">解析対象XML</param>
        /// <param name="parent">解析後情報格納先リスト</param>
        internal static void ParseXml(
            XmlDocument doc,
            List<ResAvailMonthDetailInfo> parent)
        {
            //reserveタグ内のデータ
            XmlNodeList nodeListResource = doc.SelectNodes("/coud_response/reserve");
            // Each reserve element gets a fresh instance, so no values carry over from one element
            // to the next.
            ResAvailMonthDetailInfo info;
            //群情報を回す
            foreach (XmlNode nodeResource in nodeListResource)
            {
                info = new ResAvailMonthDetailInfo();
                // If this throws, the exception leaves the loop before Add. Records added for
                // earlier elements stay in parent, while this one and any later ones are not
                // added. With no reserve elements the list is left unchanged.
                info.ParseReserveXml(nodeResource);
                parent.Add(info);
            }
        }

        /// <summary>
        /// XMLのパース エラー、パース後の情報を格納する（群）
        /// (<reserve>内の情報)
        /// </summary>
        private void ParseReserveXml(XmlNode node_reserve)
        {
            // day
            XmlNode node_day = node_reserve.SelectSingleNode("day");
            // SelectSingleNode with a bare name looks only at direct children of this reserve
            // element and takes the first day child if there are several.
            if (node_day == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_XML + ERRMSG_XML_DAY);
                throw new NMException("R05010", NMException.ERRKIND.INTERNAL);
            }
            // The day text must be exactly DAY_LENGTH (2) characters: "05" passes, while "5" or
            // "105" logs the length message and throws. Nothing checks that the characters are
            // digits.
            if (node_day.InnerText.Length != DAY_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_XML + ERRMSG_XML_DAY_LENGTH);
                throw new NMException("R05010", NMException.ERRKIND.INTERNAL);
            }
            _day = node_day.InnerText;

            // status
            XmlNode node_status = node_reserve.SelectSingleNode("status");
            // Status is examined only after day has passed, so a reply missing both logs only the
            // day message.
            if (node_status == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_XML + ERRMSG_XML_STATUS);
                throw new NMException("R05010", NMException.ERRKIND.INTERNAL);
            }
            // An empty status element has length 0 and fails here, unlike res_max_time and
            // res_time below, which accept empty text.
            if (node_status.InnerText.Length != STATUS_LENGTH)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_XML + ERRMSG_XML_STATUS_LENGTH);
                throw new NMException("R05010", NMException.ERRKIND.INTERNAL);
            }
            _status = node_status.InnerText;

            // res_max_time
            XmlNode node_res_max_time = node_reserve.SelectSingleNode("res_max_time");
            // Only presence is checked for res_max_time; an empty element is accepted and stored
            // as string.Empty.
            if (node_res_max_time == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                       ERRMSG_XML + ERRMSG_XML_RESMAXTIME);
                throw new NMException("R05010", NMException.ERRKIND.INTERNAL);
            }
            _resMaxTime = node_res_max_time.InnerText;

            // res_time
            XmlNode node_res_time = node_reserve.SelectSingleNode("res_time");
            // res_time is likewise only checked for presence, so its text is stored as given,
            // whatever its length.
            if (node_res_time == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                      ERRMSG_XML + ERRMSG_XML_RESTIME);
                throw new NMException("R05010", NMException.ERRKIND.INTERNAL);
            }
            _resTime = node_res_time.InnerText;
        }
    }
}
