namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// ダウンロード終了要求用の構造体
	/// </summary>
	public class ReqDownloadEnd
	{

		#region メンバ変数
		/// <summary>PID</summary>
		private string _pid = string.Empty;

		/// <summary>更新種別</summary>
		private string _updKind = string.Empty;

		/// <summary>DL-ID</summary>
		private string _dlId = string.Empty;
		#endregion

		#region プロパティ

		/// <summary>
		/// PID
		/// </summary>
		public string Pid
		{
			// A plain holder whose fields all default to empty strings. Nothing is checked when
			// values are set.
			get { return _pid; }
			set { _pid = value; }
		}

		/// <summary>
		/// 更新種別
		/// </summary>
		public string UpdKind
		{
			get { return _updKind; }
			set { _updKind = value; }
		}

		/// <summary>
		/// DL-ID
		/// </summary>
		public string DlId
		{
			get { return _dlId; }
			set { _dlId = value; }
		}

		#endregion
	}
}
