/*
 * Describes one update entry: two directory paths and a licence key fixed at construction, plus a
 * result code that stays writable so it can be recorded after processing. The default constructor
 * gives empty strings and a zero result.
 */
namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// 00更新データ情報クラス
    /// </summary>
    public class NmUpdInf
    {
		private string		_memberCicDirPath;
		private string		_memberUpdDataDirPath;
		private string		_memberLicenceKey;
		/// <summary>
		/// The only mutable field; the uint type allows codes from zero up to uint.MaxValue.
		/// </summary>
		private uint		_memberResult;

		/// <summary>UpdInfCicDirPathの参照</summary>
		public string	UpdInfCicDirPath
		{
			get{ return _memberCicDirPath; }
		}
		/// <summary>UpdInfUpdDataDirPathの参照</summary>
		public string	UpdInfUpdDataDirPath
		{
			get{ return _memberUpdDataDirPath; }
		}
		/// <summary>UpdInfLicenceKeyの参照</summary>
		public string	UpdInfLicenceKey
		{
			get{ return _memberLicenceKey; }
		}
		/// <summary>UpdInfResultの参照・更新</summary>
		public uint	UpdInfResult
		{
			get{ return _memberResult; }
			set{ _memberResult = value; }
		}

        /// <summary>Defaultコンストラクタ</summary>
		public NmUpdInf()
		{
			_memberCicDirPath		= "";
			_memberUpdDataDirPath	= "";
			_memberLicenceKey		= "";
			_memberResult			= 0;
		}
        /// <summary>コンストラクタ</summary>
        /// <param name="strCicDirPath">CICフォルダパス</param>
        /// <param name="strUpdDataDirPath">更新データフォルダパス</param>
        /// <param name="strLicenceKey">ライセンスキー</param> 

		public NmUpdInf( string strCicDirPath,
		                   string strUpdDataDirPath,
		                   string strLicenceKey )
		{
			_memberCicDirPath = strCicDirPath;
			_memberUpdDataDirPath = strUpdDataDirPath;
			// The result is not assigned here, so it keeps the uint default of 0, the same value
			// the parameterless constructor sets.
			_memberLicenceKey = strLicenceKey;
		}
    }
}
