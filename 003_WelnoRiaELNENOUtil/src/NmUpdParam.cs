/*
 * Holds the parameters of one update run: a declared count of data type IDs, a copied list of
 * those IDs and two info values, all fixed by the constructor, plus an ID, two version numbers and
 * two further info values that can be set afterwards. Unlike the preparation parameters, the count
 * is taken from the caller rather than from the list length, so the two can differ. The list
 * getter returns the internal list itself, so a caller can change its contents.
 */
using System.Collections.Generic;

namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// 00更新処理パラメータクラス
    /// </summary>
    public class NmUpdParam
    {
		private int				_memberDataTypeIdNum;
		/// <summary>
		/// Created at field initialisation, so the list exists even before either constructor runs.
		/// </summary>
		private List<int>			_memberTypeIdList = new List<int>();
		private int				_memberBaseInfo;
		private int				_memberMakeInfo;
		private string			_memberId;
		private int				_memberBaseVer;
		private int				_memberUpdVer;
		private int				_memberUpdBbaseInfo;
		private int				_memberUpdMakeInfo;

		/// <summary>DataTypeIdNumの参照</summary>
		public int	UpdParamDataTypeIdNum
		{
			get{ return _memberDataTypeIdNum; }
		}
		/// <summary>DataTypeIdListの参照</summary>
		public List<int>	UpdParamDataTypeIdList
		{
			get{ return _memberTypeIdList; }
		}
		/// <summary>BaseInfoの参照</summary>
		public int	UpdParamBaseInfo
		{
			get{ return _memberBaseInfo; }
		}
		/// <summary>MakeInfoの参照</summary>
		public int	UpdParamMakeInfo
		{
			get{ return _memberMakeInfo; }
		}
		/// <summary>Idの参照・更新</summary>
		public string	UpdParamId
		{
			get{ return _memberId; }
			set{ _memberId = value; }
		}
		/// <summary>BaseVerの参照・更新</summary>
		public int	UpdParamBaseVer
		{
			get{ return _memberBaseVer; }
			set{ _memberBaseVer = value; }
		}
		/// <summary>UpdVerの参照・更新</summary>
		public int	UpdParamUpdVer
		{
			get{ return _memberUpdVer; }
			set{ _memberUpdVer = value; }
		}
		/// <summary>UpdBbaseInfoの参照・更新</summary>
		public int	UpdParamUpdBbaseInfo
		{
			get{ return _memberUpdBbaseInfo; }
			set{ _memberUpdBbaseInfo = value; }
		}
		/// <summary>UpdMakeInfoの参照・更新</summary>
		public int	UpdParamUpdMakeInfo
		{
			get{ return _memberUpdMakeInfo; }
			set{ _memberUpdMakeInfo = value; }
		}

        /// <summary>Defaultコンストラクタ</summary>
		public NmUpdParam()
		{
			_memberDataTypeIdNum	= 0;
			// The list is new and empty at this point, so it stays empty after this call.
			_memberTypeIdList.Clear();
			_memberBaseInfo			= 0;
			_memberMakeInfo			= 0;
			_memberId				= "";
			_memberBaseVer			= 0;
			_memberUpdVer			= 0;
			_memberUpdBbaseInfo		= 0;
			_memberUpdMakeInfo		= 0;
		}
        /// <summary>コンストラクタ(パラメータ指定あり)</summary>
        /// <param name="iDataTypeIdNum">更新種別数</param>
        /// <param name="lDataTypeIdList">更新種別リスト</param>
        /// <param name="iBaseInfo">更新種別ベース情報</param>
        /// <param name="iMakeInfo">更新種別作成情報</param>

		public NmUpdParam( int iDataTypeIdNum,
		                         List<int> lDataTypeIdList,
		                         int iBaseInfo,
		                         int iMakeInfo )
		{
			// Stored as passed and never checked against the list: a count of 3 with a list of 2
			// IDs keeps both values.
			_memberDataTypeIdNum = iDataTypeIdNum;
			// The IDs are copied one by one, so later changes to the caller's list do not reach
			// this object; a null list throws here, after the count has been set.
			foreach( int id in lDataTypeIdList )
			{
				_memberTypeIdList.Add( id );
			}
			// The settable members are not assigned in this constructor, so the ID stays null,
			// unlike the empty string set by the default constructor, and the versions and update
			// info values stay 0.
			_memberBaseInfo = iBaseInfo;
			_memberMakeInfo = iMakeInfo;
		}
    }
}
