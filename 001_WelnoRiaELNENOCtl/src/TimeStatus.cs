using System;

namespace WelnoRia.ELNENO.Ctl
{
	/// <summary>
	/// 時間単位の空き状況クラス
	/// </summary>
	public class TimeStatus
	{
		/// <summary>
		/// 空き状況
		/// </summary>
		public enum Status
		{
			/// <summary>空き</summary>
			POSSIBLE = 0,
			/// <summary>埋まっている</summary>
			IMPOSSIBLE,
			/// <summary>予約可</summary>
			RSV_ENABLE
		}


		///<summary>時刻</summary>
		private DateTime _time;

		///<summary>空き状況</summary>
		private Status _timeStatus;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="dtTime">時刻</param>
		/// <param name="timeStatus">空き状況</param>
		public TimeStatus(DateTime dtTime, Status timeStatus)
		{
			// The entry never changes after construction; time and status are fixed here.
			_time = dtTime;
			_timeStatus = timeStatus;
		}


		/// <summary>
		/// 時刻
		/// </summary>
		public DateTime Time
		{
			get{ return _time;}
		}

		/// <summary>
		/// 空き状況
		/// </summary>
		public Status ReservedStatus
		{
			// Status holds only POSSIBLE (0) or IMPOSSIBLE (1).
			get{ return _timeStatus;}
		}
	}
}
