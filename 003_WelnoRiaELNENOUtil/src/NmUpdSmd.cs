/*
 * Holds the six file paths that update data is written to, one each for search base and make data,
 * the original map, the map update base, the map update and CDDB. Every path can be read and
 * replaced at any time through its property, and nothing checks the paths themselves. The
 * parameterless constructor starts all six as empty strings, which callers can test for to see
 * which outputs are unset. The other constructor stores each argument as given, so a null argument
 * stays null.
 */
namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// 00更新データ展開先Smdファイルパスクラス
    /// </summary>
    public class NmUpdSmd
    {
		/// <summary>
		/// The six fields mirror the six constructor parameters in the same order.
		/// </summary>
		private string		_memberBySearchBase;
		private string		_memberBySearchMake;
		private string		_memberByMapOrg;
		private string		_memberByMapUpdateBase;
		private string		_memberByMapUpdate;
		private string		_memberByCddb;

		/// <summary>UpdSmdBySearchBaseの参照・更新</summary>
		public string	UpdSmdBySearchBase
		{
			get{ return _memberBySearchBase; }
			set{ _memberBySearchBase = value; }
		}
		/// <summary>UpdSmdBySearchMakeの参照・更新</summary>
		public string	UpdSmdBySearchMake
		{
			get{ return _memberBySearchMake; }
			set{ _memberBySearchMake = value; }
		}
		/// <summary>UpdSmdByMapOrgの参照・更新</summary>
		public string	UpdSmdByMapOrg
		{
			get{ return _memberByMapOrg; }
			set{ _memberByMapOrg = value; }
		}
		/// <summary>UpdSmdByMapUpdateBaseの参照・更新</summary>
		public string	UpdSmdByMapUpdateBase
		{
			get{ return _memberByMapUpdateBase; }
			set{ _memberByMapUpdateBase = value; }
		}
		/// <summary>UpdSmdByMapUpdateの参照・更新</summary>
		public string	UpdSmdByMapUpdate
		{
			get{ return _memberByMapUpdate; }
			set{ _memberByMapUpdate = value; }
		}
		/// <summary>UpdSmdByCddbの参照・更新</summary>
		public string	UpdSmdByCddb
		{
			get{ return _memberByCddb; }
			set{ _memberByCddb = value; }
		}

        /// <summary>Defaultコンストラクタ</summary>
		public NmUpdSmd()
		{
			// Empty strings rather than null, so string methods can be called on each property
			// right after construction.
			_memberBySearchBase		= "";
			_memberBySearchMake		= "";
			_memberByMapOrg			= "";
			_memberByMapUpdateBase	= "";
			_memberByMapUpdate		= "";
			_memberByCddb			= "";
		}
        /// <summary>コンストラクタ(パラメータ指定あり)</summary>
        /// <param name="strBySearchBase">サーチ用ベースファイル</param>
        /// <param name="strBySearchMake">サーチ用作成ファイル</param>
        /// <param name="strByMapOrg">MAP用オリジナルファイル</param>
        /// <param name="strByMapUpdateBase">MAP用更新用ベースファイル</param>
        /// <param name="strByMapUpdate">MAP用更新用ファイル</param>
        /// <param name="strByCddb">CDDB用ファイル</param>

		public NmUpdSmd( string strBySearchBase,
		                   string strBySearchMake,
		                   string strByMapOrg,
		                   string strByMapUpdateBase,
		                   string strByMapUpdate,
		                   string strByCddb )
		{
			// Each argument is assigned to its field with no null, format or existence check.
			_memberBySearchBase		= strBySearchBase;
			_memberBySearchMake		= strBySearchMake;
			_memberByMapOrg			= strByMapOrg;
			_memberByMapUpdateBase	= strByMapUpdateBase;
			_memberByMapUpdate		= strByMapUpdate;
			_memberByCddb			= strByCddb;
		}
    }
}
