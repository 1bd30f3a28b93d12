/*
 * Records the state of an update build: a status code and a progress count against a total, all
 * readable and settable and starting at zero. Nothing ties the progress count to the total.
 */
namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// 00更新作成状況クラス
    /// </summary>
    public class NmUpdStatus
    {
		private uint		_memberStatus;
		/// <summary>
		/// Signed values, so a caller can store a negative count or total here, and no check
		/// prevents it.
		/// </summary>
		private int			_memberProgressNum;
		private int			_memberProgressAllNum;

		/// <summary>UpdStatusの参照・更新</summary>
		public uint	UpdStatus
		{
			get{ return _memberStatus; }
			set{ _memberStatus = value; }
		}
		/// <summary>UpdStatusProgressNumの参照・更新</summary>
		public int	UpdStatusProgressNum
		{
			get{ return _memberProgressNum; }
			set{ _memberProgressNum = value; }
		}
		/// <summary>UpdStatusProgressAllNumの参照・更新</summary>
		public int	UpdStatusProgressAllNum
		{
			get{ return _memberProgressAllNum; }
			set{ _memberProgressAllNum = value; }
		}

        /// <summary>Defaultコンストラクタ</summary>
		public NmUpdStatus()
		{
			_memberStatus			= 0;
			_memberProgressNum		= 0;
			_memberProgressAllNum	= 0;
		}
    }
}
