namespace WelnoRia.ELNENO.Srv{
/// <summary>
/// Plain holder for request values; no setter checks length or format, so the digit counts below
/// must be met by the caller.
/// </summary>
public class ReqMyReserve{
	private string _pid = string.Empty;
	private string _disKind = string.Empty;
	private string _dataDetail = string.Empty;
	private string _mapSize = string.Empty;
	private string _strSize = string.Empty;
	private string _mbps = string.Empty;
	/// <summary>
	/// Expected in the same sixteen-character form that ResMyReserve returns in ResFrom.
	/// </summary>
	private string _resFrom = string.Empty;

	/// <summary>
	/// 利用者のPID情報
	/// XXXXXXXXXXXX
	/// 12桁
	/// </summary>
	public string Pid{
		get{
			return _pid;
		}
		set{
			_pid = value;
		}
	}

	/// <summary>
	/// ダウンロード種別
	/// 0：追加分のダウンロード
	/// 1：全データ再ダウンロード
	/// 
	/// </summary>
	public string DisKind{
		get{
			return _disKind;
		}
		set{
			_disKind = value;
		}
	}

	/// <summary>
	/// ダウンロード地図内訳
	/// 0：市町村単位
	/// 1：市町村単位
	/// 2：全体
	/// 
	/// 
	/// </summary>
	public string DataDetail{
		get{
			return _dataDetail;
		}
		set{
			_dataDetail = value;
		}
	}

	/// <summary>
	/// 地図自動更新用地図サイズ
	/// 4桁
	/// 
	/// </summary>
	public string MapSize{
		get{
			return _mapSize;
		}
		set{
			_mapSize = value;
		}
	}

	/// <summary>
	/// ファイルサイズ
	/// 15桁
	/// 
	/// </summary>
	public string StrSize{
		get{
			return _strSize;
		}
		set{
			_strSize = value;
		}
	}

	/// <summary>
	/// ＰＣ通信不良時ＤＬ対応の有無
	/// TRUE：対応版
	/// </summary>
	public string Mbps{
		get{
			return _mbps;
		}
		set{
			_mbps = value;
		}
	}

	/// <summary>
	/// 予約可能開始時刻
	/// 16桁
	/// 
	/// </summary>
	public string ResFrom{
		get{
			return _resFrom;
		}
		set{
			_resFrom = value;
		}
	}
}
}
