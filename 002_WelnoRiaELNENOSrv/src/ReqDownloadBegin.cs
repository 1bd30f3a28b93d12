namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// ダウンロード開始要求用の構造体
	/// </summary>
	public class ReqDownloadBegin
	{
		#region メンバ変数

		/// <summary>PID</summary>
		private string _pid = string.Empty;

		/// <summary>更新種別</summary>
		private string _disKind = string.Empty;

		/// <summary>更新詳細</summary>
		private string _dataDetail = string.Empty;

		/// <summary>地図カード情報.サイズ(GB)</summary>
		private string _mapSize = string.Empty;

		/// <summary>文字列カード情報.サイズ(GB)</summary>
		private string _strSize = string.Empty;

		/// <summary>通信速度</summary>
		private string _mbps = string.Empty;

		/// <summary>ダウンロードURL</summary>
		private string _url = string.Empty;

		#endregion

		#region プロパティ

		/// <summary>
		/// PID
		/// </summary>
		public string Pid
		{
			// Every field is a plain string that defaults to empty. No validation happens here, so
			// callers must supply values in the format the server expects.
			get { return _pid; }
			set { _pid = value; }
		}

		/// <summary>
		/// 更新種別
		/// </summary>
		public string DisKind
		{
			get { return _disKind; }
			set { _disKind = value; }
		}

		/// <summary>
		/// 更新詳細
		/// </summary>
		public string DataDetail
		{
			get { return _dataDetail; }
			set { _dataDetail = value; }
		}

		/// <summary>
		/// 地図カード情報.サイズ(GB)
		/// </summary>
		public string MapSize
		{
			// MapSize and StrSize hold sizes in GB as text, and Mbps holds the connection speed as
			// text. None of them is parsed into a number here.
			get { return _mapSize; }
			set { _mapSize = value; }
		}

		/// <summary>
		/// 文字列カード情報.サイズ(GB)
		/// </summary>
		public string StrSize
		{
			get { return _strSize; }
			set { _strSize = value; }
		}

		/// <summary>
		/// 通信速度
		/// </summary>
		public string Mbps
		{
			get { return _mbps; }
			set { _mbps = value; }
		}

		/// <summary>
		/// ダウンロードURL
		/// </summary>
		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		#endregion
	}
}
