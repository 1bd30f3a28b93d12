/*
 * Turns each distribution record of a schedule response into a NoticeInfo and appends it to a list
 * the caller supplies. Each NoticeInfo holds three two-element date ranges (notice, reservation
 * and distribution) and a map type. The static SetNoticeInfo is the entry point, and ToELNENODef
 * maps the record's kind code.
 */
using System;
using System.Collections.Generic;

using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.Srv;

namespace WelnoRia.ELNENO.Ctl
{
    public class NoticeInfo
    {
        /// <summary>
        /// クラス名
        /// </summary>
        private const string STR_CLASSNAME = "NoticeInfo";
        /// <summary>
        /// Exception記載用接尾語
        /// </summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";

        /// <summary>
        /// Once SetNoticeInfo fills each of these lists, the start is at index 0 and the end at
        /// index 1; a NoticeInfo built by the constructor alone has them empty.
        /// </summary>
        private List<DateTime> _notice;                     //事前告知期間
        private List<DateTime> _reserved;                   //予約期間
        private List<DateTime> _distribution;               //配信期間
        private DownloadPackage.Map_type            _mapType;

        public NoticeInfo()
        {
            _notice = new List<DateTime>();
            _reserved = new List<DateTime>();
            _distribution = new List<DateTime>();
        }

        public List<DateTime> Notice
        {
            get { return _notice; }
            set { _notice = value; }
        }
        public List<DateTime> Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }
        public List<DateTime> Distribution
        {
            get { return _distribution; }
            set { _distribution = value; }
        }


        public DownloadPackage.Map_type MapType
        {
            get { return _mapType; }
            set { _mapType = value; }
        }

        /// <summary>
        /// Appends one entry per distribution record, in record order, and does not clear
        /// noticeInfoList first. Convert.ToDateTime throws FormatException on text it cannot parse,
        /// which stops the loop and leaves the earlier entries already appended.
        /// </summary>
        internal static void SetNoticeInfo(ResScheduleInfo scheduleInfoInstance, List<NoticeInfo> noticeInfoList)
        {
            /// 例外処理
            /// 引数のいずれかがNULLの時は何もせずに戻る
            if ((scheduleInfoInstance == null) || (noticeInfoList == null))
            {
                return;
            }

            foreach (ResDistributionInfo resDisInfo in scheduleInfoInstance.DistributionInfoList)
            {
                NoticeInfo noticeInfo = new NoticeInfo();
                noticeInfo._mapType = ToELNENODef(resDisInfo.DisKind);

                // Seconds are appended to each time text before parsing, and parsing follows the
                // current culture.
                noticeInfo._distribution.Add(Convert.ToDateTime(resDisInfo.DisFrom + ":00"));
                noticeInfo._distribution.Add(Convert.ToDateTime(resDisInfo.DisTo + ":00"));
                noticeInfo._notice.Add(Convert.ToDateTime(resDisInfo.NotFrom + ":00"));
                noticeInfo._notice.Add(Convert.ToDateTime(resDisInfo.NotTo + ":00"));
                noticeInfo._reserved.Add(Convert.ToDateTime(resDisInfo.ResFrom + ":00"));
                noticeInfo._reserved.Add(Convert.ToDateTime(resDisInfo.ResTo + ":00"));


                noticeInfoList.Add(noticeInfo);
               
            }
        }

        /// <summary>
        /// "0" gives ALL and "1" gives DIF; anything else, including null, is logged and gives
        /// UNKNOWN.
        /// </summary>
        private static DownloadPackage.Map_type ToELNENODef(string strDisKind)
        {
            switch( strDisKind )
            {
                case "0":  return DownloadPackage.Map_type.ALL;
                case "1":  return DownloadPackage.Map_type.DIF;
                default:
                    NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                        "未登録の定義値です。:[{0}]", strDisKind);
                    return DownloadPackage.Map_type.UNKNOWN;
            }
        }
    }

}
