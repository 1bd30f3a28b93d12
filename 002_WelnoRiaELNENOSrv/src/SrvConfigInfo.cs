/*
 * Holds process-wide timeout and download block-size settings in static fields that every caller
 * shares. Each setter stores any int without range checks, so zero or negative values are kept as
 * given.
 */
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv{
	/// <summary>
	/// サーバコンフィグ情報を記録するクラス。
	/// </summary>
public static class SrvConfigInfo{
	/// <summary>
	/// GET方式のタイムアウト値。
	/// </summary>
	private static int _getTimeout = 100000;

	public static int GetTimeout{
		get { return _getTimeout; }
		set { _getTimeout = value; }
	}
	/// <summary>
	/// POST方式のタイムアウト値。
	/// </summary>
	private static int _postTimeout = 10000;

	/// <summary>
	/// The POST default of 10000 is one tenth of the GET and map timeout defaults of 100000.
	/// </summary>
	public static int PostTimeout {
		get { return _postTimeout; }
		set { _postTimeout = value; }
	}
	/// <summary>
	/// 地図GETのタイムアウト値。
	/// </summary>
	private static int _mapTimeout = 100000;

	public static int MapTimeout {
		get { return _mapTimeout; }
		set { _mapTimeout = value; }
	}

	/// <summary>
	/// GET送信モードでのプログラムファイルDLのブロックサイズ。
	/// </summary>
	private static int _progReadBlockSize = 10000;

	/// <summary>
	/// Program and map downloads have separate block sizes, so changing one does not affect the
	/// other.
	/// </summary>
	public static int ProgReadBlockSize {
		get { return _progReadBlockSize; }
		set { _progReadBlockSize = value; }
	}
	/// <summary>
	/// GET送信モードでの地図ファイルDLのブロックサイズ。
	/// </summary>
	private static int _mapReadBlockSize = 10000;

	public static int MapReadBlockSize {
		get { return _mapReadBlockSize; }
		set { _mapReadBlockSize = value; }
	}
}
}
