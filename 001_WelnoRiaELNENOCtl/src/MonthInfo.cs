/*
 * Fills a MonthInfo from a server month response. SetMonthInfo copies the year-month string, then
 * builds a fresh DayStatus list with one entry per detail record. Each entry's date comes from
 * parsing "YearMonth/Day", and its status comes from the server code mapped by ToELNENODef. Codes
 * it does not know are logged and treated as fully reserved.
 */
using System;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.Srv;
using System.Collections.Generic;

namespace WelnoRia.ELNENO.Ctl
{
	/// <summary>
	/// 利用可能月情報
	/// リレーション編集画面に渡すデータ
	/// </summary>
	public class MonthInfo
    {
		#region **定数定義

		/// <summary> クラス名 </summary>
		private const string STR_CLASSNAME = "MonthInfo";

		/// <summary> 例外発生メッセージ </summary>
		private const string STR_EXCEPTION_STRING = ":例外発生";

		#endregion

		#region **変数定義

		/// <summary>1日当たりの状態リスト</summary>
		private List<DayStatus> _dayStatus;

		/// <summary>月</summary>
		private string _month;

		#endregion

			#region **コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <returns></returns>
		public MonthInfo()
		{
			// 特に特処理なし
		}
		#endregion

		#region **プロパティ

		/// <summary>
		/// 1日当たりの状態リスト デルゲート
		/// </summary>
		public List<DayStatus> DayStatusList { get { return _dayStatus; } }

		/// <summary>
		/// 月 デルゲート
		/// </summary>
		public string Month { get { return _month; } }

		#endregion

		#region **メソッド

		/// <summary>
		/// IF03:利用可能月情報の格納
		/// </summary>
		/// <param name="availMonthInfoInstance"></param>
		/// <returns></returns>
		internal static void SetMonthInfo(ResAvailMonthInfo availMonthInfoInstance, MonthInfo monthInfo)
		{
			// *** パラメータのnullチェック
			if (availMonthInfoInstance == null || monthInfo == null)
			{
				// A null response or target leaves the target untouched, so a MonthInfo that was
				// never filled still returns null from DayStatusList and Month.
				return;
			}

			// *** 月情報の編集
			monthInfo._month = availMonthInfoInstance.YearMonth;

			// *** 利用可能月
			monthInfo._dayStatus = new List<DayStatus>();
			DayStatus dayStatus;
			foreach (ResAvailMonthDetailInfo availMonthDetailInfo in availMonthInfoInstance.AvailMonthDetailInfo)
			{
				// The date is parsed from the year-month and day joined with "/" using the current
				// culture. If a combination cannot be parsed, FormatException leaves SetMonthInfo
				// with the list holding only the days added before it.
				dayStatus = new DayStatus(Convert.ToDateTime(availMonthInfoInstance.YearMonth + "/" + availMonthDetailInfo.Day)
					, ToELNENODef(availMonthDetailInfo.Status)
					, availMonthDetailInfo.ResMaxTime
					, availMonthDetailInfo.ResTime);
				monthInfo._dayStatus.Add(dayStatus);
			}
		}

		/// <summary>
		/// サーバアクセス定義値→REU定義値
		/// </summary>
		/// <param name="strStatus"></param>
		/// <returns></returns>
		private static DayStatus.Status ToELNENODef(string strStatus)
		{
			switch (strStatus)
			{
				case "0": //0：半日予約可
					return DayStatus.Status.HALF_CAN_RESERVED;
				case "1": // 半日予約あり
       				return DayStatus.Status.HALF_IS_RESERVED;
				case "2": // 終日予約済
        			return DayStatus.Status.ALL_RESERVED;
			}
        	// Any code other than "0", "1" or "2", including null, is logged at INFORM level and
        	// falls back to ALL_RESERVED, so that day is never shown as bookable.
        	NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.COMMON, "未登録の定義値です。:[{0}]", strStatus); ;
			return DayStatus.Status.ALL_RESERVED;
		}

	#endregion
	
	}
}
