/*
 * Holds the inputs for an update-preparation step: an output directory path, a map version, an ID
 * string and the update entries, with the entry count fixed when the object is built. The entries
 * are copied into a list the object owns, but the entry objects themselves are shared with the
 * caller. Values are read-only through properties, yet the list getter returns the list itself,
 * and the count is not recomputed if that list is changed afterwards.
 */
using System.Collections.Generic;

namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// 00更新準備パラメータクラス
    /// </summary>
    public class NmPreparationParam
    {
		private string			_memberDirPath;
		private int			_memberMapVersion;
		private string			_memberNaviId;
		private int				_memberUpdDataNum;
		/// <summary>
		/// Created at field initialisation, so the list is never null in either constructor.
		/// </summary>
		private List<NmUpdInf>	_memberUpdDataInf	= new List<NmUpdInf>();

		/// <summary>DirPathの参照</summary>
		public string	PreParaDirPath
		{
			get{ return _memberDirPath; }
		}
		/// <summary>MapVersionの参照</summary>
		public int	PreParaMapVersion
		{
			get{ return _memberMapVersion; }
		}
		/// <summary>NaviIdの参照</summary>
		public string	PreParaNaviId
		{
			get{ return _memberNaviId; }
		}
		/// <summary>UpdDataNumの参照</summary>
		public int	PreParaUpdDataNum
		{
			get{ return _memberUpdDataNum; }
		}
		/// <summary>UpdDataInfの参照</summary>
		public List<NmUpdInf>	PreParaUpdDataInf
		{ 
			get{ return _memberUpdDataInf;}
		}
        /// <summary>Defaultコンストラクタ</summary>
		public NmPreparationParam()
		{
			_memberDirPath		= "";
			_memberMapVersion	= 0;
			_memberNaviId		= "";
			_memberUpdDataNum	= 0;
			_memberUpdDataInf.Clear();
		}
        /// <summary>コンストラクタ</summary>
        /// <param name="strDirPath">各種データ出力フォルダパス</param>
        /// <param name="iMapVersion">マップバージョン</param>
        /// <param name="strNaviId">プログラムID</param>
        /// <param name="lUpdDataInf">更新データ情報</param>

		public NmPreparationParam( string strDirPath,
		                         int iMapVersion,
		                         string strNaviId,
		                         List<NmUpdInf> lUpdDataInf )
		{
			_memberDirPath = strDirPath;
			_memberMapVersion = iMapVersion;
			_memberNaviId = strNaviId;
	        // The count is taken from the argument list; a null list throws here, after the first
	        // three fields have already been assigned.
	        _memberUpdDataNum = lUpdDataInf.Count;
			// Only references are copied, so setting UpdInfResult on an entry is visible through
			// both the caller's list and this one.
			foreach( NmUpdInf inf in lUpdDataInf )
			{
				_memberUpdDataInf.Add( inf );
			}
		}
    }
}
