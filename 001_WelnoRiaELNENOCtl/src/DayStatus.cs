using System;

namespace WelnoRia.ELNENO.Ctl
{
	/// <summary>
	/// 1日の状態
	/// </summary>
    public class DayStatus
    {
		#region **変数定義

		/// <summary> 日付</summary>
		private DateTime _day;

		/// <summary> 状態 </summary>
		private Status _dayStatus;

		/// <summary> 予約最大時間(AM,PM) </summary>
    	private string _resMaxTime;
		
		/// <summary> 予約済み時間(AM,PM) </summary>
    	private string _resTime;
		#endregion

		/// <summary> 状態の定義 </summary>
		public enum Status
		{
			/// <summary>
			/// The values follow the server codes "0", "1" and "2" in MonthInfo.ToELNENODef.
			/// </summary>
			HALF_CAN_RESERVED,// 半日予約可
			HALF_IS_RESERVED,// 半日予約あり
			ALL_RESERVED// 終日予約済
		}

		#region **コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <returns></returns>
		public DayStatus(DateTime dtDay, Status dayStatus, string strResMaxTime, string strResTime)
		{
            // The time strings are stored as given by the server, without parsing or checking.
            _day = dtDay;
            _dayStatus = dayStatus;
            _resMaxTime = strResMaxTime;
            _resTime = strResTime;
		}
			#endregion

			#region **プロパティ

		/// <summary>
		/// 日付 デルゲート
		/// </summary>
		public DateTime Day { get { return _day; } }

		/// <summary>
		/// 状態 デルゲート
		/// </summary>
		public Status ReservedStatus { get { return _dayStatus; } }
		
		/// <summary>
		/// 予約最大時間(AM,PM) デルゲート
		/// </summary>
		public string ResMaxTime { get { return _resMaxTime; } }
		
		/// <summary>
		/// 予約済み時間(AM,PM) デルゲート
		/// </summary>
		public string ResTime { get { return _resTime; } }

		#endregion
		
		#region **メソッド

		#endregion

    }
}
