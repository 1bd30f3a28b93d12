/*
 * Turns one day's availability record from the web service into a DayInfo that holds the date text
 * and one TimeStatus per detail row. SetDayInfo fills the fields of an instance the caller passes
 * in, and it uses ToELNENODef to map each status code. Until SetDayInfo runs, Day and
 * TimeStatusList are null.
 */
using System;
using System.Collections.Generic;

using WelnoRia.ELNENO.Util;
using SrvCom=WelnoRia.ELNENO.Srv;

namespace WelnoRia.ELNENO.Ctl
{
	/// <summary>
	/// 日単位の空き情報（各時間の空き情報を保持）クラス
	/// </summary>
	public class DayInfo
	{
		/// <summary>デバック用表示文字列</summary>
		private const string STR_CLASSNAME = "DayInfo";
		/// <summary>Exception発生時表示文字列</summary>
		private const string STR_EXCEPTION_STRING = ":例外発生";

		///<summary>日単位の空き情報</summary>
		private List<TimeStatus> _timeStatus;

		///<summary>日付</summary>
		private string _day;


		/// <summary>コンストラクタ</summary>
		public DayInfo()
		{
		}

		/// <summary>
		/// 日単位の予約可能時間情報のリスト
		/// </summary>
		public List<TimeStatus> TimeStatusList
		{
			get { return _timeStatus; }
		}

		/// <summary>
		/// 日
		/// </summary>
		public string Day
		{
			get { return _day; }
		}

		/// <summary>
		/// WebサービスからのDay情報へ変換
		/// </summary>
		/// <param name="availDayInfoInstance">Day情報</param>
		/// <param name="dayInfo">Day情報</param>
		internal static void SetDayInfo(SrvCom.ResAvailDayInfo availDayInfoInstance, DayInfo dayInfo)
		{
			// If either argument is null, the method returns and leaves the target unchanged.
			if(availDayInfoInstance == null || dayInfo == null)
			{
				return;
			}

			dayInfo._day = availDayInfoInstance.Date;
			// A new list replaces any earlier one, so calling this twice on one instance does not
			// add the rows twice.
			dayInfo._timeStatus = new List<TimeStatus>();
			foreach (SrvCom.ResAvailDayDetailInfo info in availDayInfoInstance.AvailDayDetailInfo)
			{
				// The date and time texts are joined with a space and parsed by Convert.ToDateTime
				// with the current culture. Text it cannot parse throws here and leaves the list
				// partly filled.
				dayInfo._timeStatus.Add(new TimeStatus(Convert.ToDateTime(availDayInfoInstance.Date + " " + info.Time), ToELNENODef(info.Status)));
			}
		}

		/// <summary>
		/// 空き状況の定義値を、SrvINetから来た定義値からUDユーティリティの定義へ変換
		/// </summary>
		/// <param name="strStatus">定義値(SrvINet)</param>
		/// <returns>UDユーティリティの定義</returns>
		private static TimeStatus.Status ToELNENODef(string strStatus)
		{
			// "0" maps to POSSIBLE and "2" maps to IMPOSSIBLE. Any other value, including "1" or
			// null, is logged as an error and treated as IMPOSSIBLE, so this mapping never yields
			// RSV_ENABLE.
			switch (strStatus)
			{
				case "0":
					return TimeStatus.Status.POSSIBLE;
				case "2":
					return TimeStatus.Status.IMPOSSIBLE;
				default:
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.NOMAL, "未登録の定義値です。:[{0}]", strStatus);
					return TimeStatus.Status.IMPOSSIBLE;
			}
		}

	}
}
