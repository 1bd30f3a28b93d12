namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// 初回起動日連携処理渡し用データ クラス
	/// </summary>
	public class RegStartDateData
	{
		#region メンバ変数
		/// <summary>
		/// 携帯端末ID
		/// </summary>
		private string _pid = string.Empty;
		/// <summary>
		/// 初回起動日
		/// </summary>
		private string _activateDate = string.Empty;
		/// <summary>
		/// 初回更新日（無償地図データ）
		/// </summary>
		private string _freeUpdateDate = string.Empty;
		/// <summary>
		/// 初回更新日（有償地図データ）
		/// </summary>
		private string _paidUpdateDate = string.Empty;
		/// <summary>
		/// 初回更新日（Webアップデート）
		/// </summary>
		private string _webUpdateDate = string.Empty;
		/// <summary>
		/// 初回更新日（Webアップデート 管理画面）
		/// </summary>
		private string _webUpdateAdminDate = string.Empty;
		/// <summary>
		/// マーケット開発対応開始日
		/// </summary>
		private string _marketDevStartDate = string.Empty;
		/// <summary>
		/// 予備１
		/// </summary>
		private string _reserve1 = string.Empty;
		/// <summary>
		/// 予備２
		/// </summary>
		private string _reserve2 = string.Empty;
		/// <summary>
		/// 判決用文字列
		/// </summary>
		private string _detectionKey = string.Empty;

		#endregion

		#region プロパティ
		/// <summary>
		/// 携帯端末ID
		/// </summary>
		public string Pid
		{
			// All dates and keys are stored as strings that default to empty. No format or range
			// is checked here, so an unset date is sent as an empty string.
			get { return _pid; }
			set { _pid = value; }
		}
		/// <summary>
		/// 初回起動日
		/// </summary>
		public string ActivateDate
		{
			get { return _activateDate; }
			set { _activateDate = value; }
		}
		/// <summary>
		/// 初回更新日（無償地図データ）
		/// </summary>
		public string FreeUpdateDate
		{
			get { return _freeUpdateDate; }
			set { _freeUpdateDate = value; }
		}
		/// <summary>
		/// 初回更新日（有償地図データ）
		/// </summary>
		public string PaidUpdateDate
		{
			get { return _paidUpdateDate; }
			set { _paidUpdateDate = value; }
		}
		/// <summary>
		/// 初回更新日（Webアップデート）
		/// </summary>
		public string WebUpdateDate
		{
			get { return _webUpdateDate; }
			set { _webUpdateDate = value; }
		}
		/// <summary>
		/// 初回更新日（Webアップデート 管理画面）
		/// </summary>
		public string WebUpdateAdminDate
		{
			get { return _webUpdateAdminDate; }
			set { _webUpdateAdminDate = value; }
		}
		/// <summary>
		/// マーケット開発対応開始日
		/// </summary>
		public string MarketDevStartDate
		{
			get { return _marketDevStartDate; }
			set { _marketDevStartDate = value; }
		}
		/// <summary>
		/// 予備１
		/// </summary>
		public string Reserve1
		{
			// Reserve1 and Reserve2 are spare fields that are carried through unchanged.
			get { return _reserve1; }
			set { _reserve1 = value; }
		}
		/// <summary>
		/// 予備２
		/// </summary>
		public string Reserve2
		{
			get { return _reserve2; }
			set { _reserve2 = value; }
		}
		/// <summary>
		/// 判決用文字列
		/// </summary>
		public string DetectionKey
		{
			get { return _detectionKey; }
			set { _detectionKey = value; }
		}
		#endregion
	}
}
