/*
 * Holds the data objects the download control layer passes around. DiskSpaceInfo measures the
 * usable space on the drive named by a path's first character once, in its constructor. It can
 * count the size of a directory or files that will be overwritten as space that can be reused,
 * then subtracts a safety margin, never going below zero. Assigning RequiredSpace afterwards
 * compares it against that figure to set Enough. DlInfo is filled from a download-begin response
 * through SetDlInfo, and SrvTimesMng turns an assigned server time into an offset from the local
 * clock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Ctl
{
	/// <summary>
	/// ディスク空き容量情報クラス
	/// </summary>
	public class DiskSpaceInfo
	{
		#region 定数定義
		/// <summary>
		/// クラス名
		/// </summary>
		private const string STR_CLASSNAME = "DiskSpaceInfo";
		/// <summary>
		/// 例外メッセージ文字列
		/// </summary>
		private const string STR_EXCEPTION_STRING = ":例外発生";
		#endregion
		#region Enum
		/// <summary>
		/// ストレージタイプ
		/// </summary>
		public enum Storage_Type
		{
			UNKNOWN = 0,			//不明
			DOWNLOAD = 1,			//ダウンロード先ディスク
			TEMP = 2,				//作業用ディスク
			MAPSD = 3,				//地図SDディスク
			BACKUP = 4,				//バックアップディスク
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// ストレージタイプ
		/// </summary>
		public Storage_Type StorageType
		{
			get{ return _storageType; }
			set{ _storageType = value; }
		}
		/// <summary>
		/// 空き容量
		/// </summary>
		public UInt64 FreeSpace
		{
			// There is no setter; only the constructors and AddFreeSpace change this value.
			get{ return _freeSpace;}
		}
		/// <summary>
		/// 必要容量
		/// </summary>
		public UInt64 RequiredSpace
		{
			get{ return _requiredSpace; }
			set{
				_requiredSpace = value;
				// Enough is computed only here, against FreeSpace as it stands now: with 1000
				// bytes free, a requirement of 1000 gives true and 1001 gives false.
				if ( _requiredSpace <= _freeSpace )
				{
					_enough = true;
				}
				else
				{
					_enough = false;
				}
			}
		}
		/// <summary>
		/// ドライブ番号
		/// </summary>
		public string DriveNo
		{
			get{ return _driveNo; }
		}
		/// <summary>
		/// パス
		/// </summary>
		public string Path
		{
			get{ return _path; }
		}
		/// <summary>
		/// 容量判定
		/// </summary>
		public bool Enough
		{
			// Stays false until RequiredSpace is assigned, because the bool field starts at its
			// default.
			get{ return _enough; }
		}
		#endregion
		#region メンバー変数定義
		/// <summary>
		/// Holds only the first character of the path, for example "C" for "C:\\data".
		/// </summary>
		private string _driveNo = string.Empty;
		private Storage_Type _storageType; //ディレクトリ識別用
		private UInt64 _freeSpace; //空き容量
		private string _path = string.Empty;
		private UInt64 _requiredSpace;
		private bool _enough;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// 注意：常設ディレクトリを対象とします
		/// </summary>
		/// <param name="storageType">ストレージタイプ（ダウンロード先(1)/作業用(2)/地図SD(3)/バックアップ(4)）</param>
		/// <param name="strPath">パス</param>
		/// <param name="ulMargin">マージン（単位：バイト）</param>
		public DiskSpaceInfo(Storage_Type storageType, string strPath, UInt64 ulMargin)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.CTL,
				"入力情報：[Type:({0}), Path:({1}), Margin:{2}]", storageType.ToString(),
				strPath, ulMargin.ToString());

			_storageType = storageType;
			_path = strPath;

			// ディスク要求領域の計算処理

			// ドライブの指定は専用ライブラリを使用して判定を行う
			_driveNo = strPath.Substring(0,1);
			// strPath must be non-empty, since Substring(0,1) throws on an empty string, and
			// DriveInfo throws if that character is not a valid drive letter.
			System.IO.DriveInfo di = new DriveInfo(_driveNo);
			// A drive that is not ready, such as one with no media, reports zero free bytes, so
			// any positive RequiredSpace later makes Enough false.
			if ( di.IsReady)
			{
				// AvailableFreeSpace is a long counting the bytes available to the current user,
				// so it is cast to the unsigned field type.
				_freeSpace = (UInt64)di.AvailableFreeSpace; //ドライブの空き容量

				//略計算のためにドライブが利用可能であれば現在の空き容量からマージンを減算する
				if ( _freeSpace <= ulMargin )
				{
					// The comparison comes before the subtraction so the unsigned value cannot
					// wrap: 500 free with an 800 margin gives 0, while 5000 free gives 4200.
					_freeSpace = 0;
				}
				else
				{
					_freeSpace -= ulMargin;
				}
			}
			else
			{
				_freeSpace = 0;
			}
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.CTL,
				"ディスク空き領域：[({0}:\\) {1} BYTE(Margin:{2})]", _driveNo,_freeSpace.ToString(), ulMargin.ToString() );
		}
		/// <summary>
		/// コンストラクタ
		/// 注意：指定ディレクトリを「更新する」場合に利用してください
		/// </summary>
		/// <param name="storageType">ストレージタイプ（ダウンロード先(1)/作業用(2)/地図SD(3)/バックアップ(4)）</param>
		/// <param name="strPath">パス</param>
		/// <param name="strIncludePath">更新対象ディレクトリ</param>
		/// <param name="ulMargin">マージン（単位：バイト）</param>
		public DiskSpaceInfo(Storage_Type storageType, string strPath, string strIncludePath, UInt64 ulMargin)
		{
			// The trailing empty string only fills the {4} slot in the format.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.CTL,
				"入力情報：[Type:({0}), Path:({1}), IncludePath:({2}), Margin:{3}{4}]", storageType.ToString(),
				strPath, strIncludePath, ulMargin.ToString(), "");

			_storageType = storageType;
			_path = strPath;

			// ディスク要求領域の計算処理

			// ドライブの指定は専用ライブラリを使用して判定を行う
			_driveNo = strPath.Substring(0,1);
			DriveInfo di = new DriveInfo(_driveNo);
			if ( di.IsReady)
			{
				_freeSpace = (UInt64)di.AvailableFreeSpace; //ドライブの空き容量

				//既存ディレクトリの更新の場合は上書きなので、指定しているディレクトリの容量を使用可能ファイルサイズを増やす
				DirectoryInfo dirInfo = new DirectoryInfo( strIncludePath );
				// The target directory's size is added before the margin is taken off: 1000 free
				// plus a 300-byte folder minus a 200 margin leaves 1100.
				_freeSpace += (ulong)NmPCInformation.GetFolderSize(dirInfo);

				//略計算のためにドライブが利用可能であれば現在の空き容量からマージンを減算する
				if ( _freeSpace <= ulMargin )
				{
					_freeSpace = 0;
				}
				else
				{
					_freeSpace -= ulMargin;
				}
			}
			else
			{
				_freeSpace = 0;
			}
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.CTL, 
				"ディスク空き領域：[({0}:\\) {1} BYTE(Margin:{2})]", _driveNo, _freeSpace.ToString(), ulMargin.ToString());
		}

		/// <summary>
		/// コンストラクタ
		/// 注意：ファイルを「更新する」場合に利用してください
		/// </summary>
		/// <param name="storageType">ストレージタイプ（ダウンロード先(1)/作業用(2)/地図SD(3)/バックアップ(4)）</param>
		/// <param name="strPath">パス</param>
		/// <param name="strIncludeFile">更新対象ファイル一覧</param>
		/// <param name="ulMargin">マージン（単位：バイト）</param>
		public DiskSpaceInfo(Storage_Type storageType, string strPath, List<string> strIncludeFile, UInt64 ulMargin)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.CTL,
				"入力情報：[Type:({0}), Path:({1}), Margin:{2}]", storageType.ToString(),
				strPath, ulMargin.ToString());

			_storageType = storageType;
			_path = strPath;

			// ディスク要求領域の計算処理

			// ドライブの指定は専用ライブラリを使用して判定を行う
			_driveNo = strPath.Substring(0,1);
			DriveInfo di = new DriveInfo(_driveNo);
			if ( di.IsReady)
			{
				_freeSpace = (UInt64)di.AvailableFreeSpace; //ドライブの空き容量

				//既存ファイルの更新の場合は上書きなので、指定しているファイルの容量を使用可能ファイルサイズに加える
				foreach (string tmpStr in strIncludeFile)
				{
					// Paths that do not exist are skipped silently, and a path listed twice has
					// its length added twice. The list is read only when the drive is ready.
					if(File.Exists(tmpStr))
					{
						FileInfo fileInfo = new FileInfo( tmpStr );
						// Each existing file's length counts as space that overwriting it will
						// free.
						_freeSpace += (ulong)fileInfo.Length;
						NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.CTL,
							"入力情報：[FileName:({0})]", fileInfo.FullName );
					}
				}
				

				//略計算のためにドライブが利用可能であれば現在の空き容量からマージンを減算する
				if ( _freeSpace <= ulMargin )
				{
					_freeSpace = 0;
				}
				else
				{
					_freeSpace -= ulMargin;
				}
			}
			else
			{
				_freeSpace = 0;
			}
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.CTL,
				"ディスク空き領域：[({0}:\\) {1} BYTE(Margin:{2})]", _driveNo, _freeSpace.ToString(), ulMargin.ToString());
		}
		#endregion

		/// <summary>
		/// 空き領域
		/// </summary>
		/// <param name="ulSpace"></param>
		public void AddFreeSpace(UInt64 ulSpace)
		{
			// Enough is not recomputed here; assign RequiredSpace again after adding to refresh
			// it.
			_freeSpace += ulSpace;
		}
	}
	#region DLINFO
	/// <summary>
	/// ダウンロード情報クラス
	/// </summary>
	public class DlInfo
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DlInfo()
		{
		}

		/// <summary>
		/// URL
		/// </summary>
		public string Url
		{
			get { return _url;}
			set { _url = value;}
		}

		/// <summary>
		/// Download-id
		/// </summary>
		public int DlId
		{
			get { return _dlId;}
			set { _dlId = value;}
		}

		/// <summary>
		/// Download-time
		/// </summary>
		public string DlTime
		{
			get { return _dlTime;}
			set { _dlTime = value;}
		}

		/// <summary>
		/// Connect-Interval
		/// </summary>
		public int ConnectInterval
		{
			get { return _connectInterval;}
			set { _connectInterval = value;}
		}

		/// <summary>
		/// Returns without changes if either argument is null, and writes the private fields
		/// directly rather than through the properties.
		/// </summary>
		internal static void SetDlInfo(WelnoRia.ELNENO.Srv.ResDownloadBegin downloadBeginInstance, DlInfo dlInfo)
		{
			if ( downloadBeginInstance == null || dlInfo == null )
				return;
			// ConnectInterval goes through Convert.ToInt16, so a value outside -32768..32767
			// throws OverflowException. Because this is the first assignment, nothing in dlInfo
			// has been written when that happens.
			dlInfo._connectInterval = System.Convert.ToInt16( downloadBeginInstance.ConnectInterval );
			dlInfo._dlId = System.Convert.ToInt32( downloadBeginInstance.DlId );
			dlInfo._dlTime = downloadBeginInstance.DlTime;
			dlInfo._url = downloadBeginInstance.Url;
		}

		#region メンバー変数
		private int _dlId = 0;							//処理ID
		private int _connectInterval = 0;				//インターバル
		private string _url = string.Empty;				//URL
		private string _dlTime = string.Empty;			//ダウンロード日時
		#endregion 
	}
	#endregion

	#region ProgressReport
	/// <summary>
	/// 進捗報告クラス
	/// </summary>
	public class ProgressReport
	{
		/// <summary>
		/// 全体サイズ
		/// </summary>
		public UInt64 TotalSize
		{
			get{ return _totalSize; }
			set{ _totalSize = value; }
		}
		/// <summary>
		/// 処理サイズ
		/// </summary>
		public UInt64 ProcSize
		{
			get{ return _procSize; }
			set{ _procSize = value; }
		}
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ProgressReport()
		{
		}
		#endregion

		#region メンバー変数定義
		/// <summary>
		/// Both sizes start at 0, and nothing here keeps ProcSize at or below TotalSize, so callers
		/// must hold that relation themselves.
		/// </summary>
		private UInt64 _totalSize;
		private UInt64 _procSize;
		#endregion
	}
	#endregion

	#region MapSDList
	/// <summary>
	/// MapSDListクラス
	/// </summary>
	public class MapSDListInfo
	{
		/// <summary>
		/// Pid
		/// </summary>
		public string Pid
		{
			get{ return _pid; }
			set{ _pid = value; }
		}
		/// <summary>
		/// NickName
		/// </summary>
		public string NickName
		{
			get{ return _nickName; }
			set{ _nickName = value; }
		}
		/// <summary>
		/// DriveLetter
		/// </summary>
		public string DriveLetter
		{
			get{ return _driveLetter; }
			set{ _driveLetter = value; }
		}
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MapSDListInfo()
		{
		}
		#endregion

		#region メンバー変数定義
		/// <summary>
		/// Fields start as empty strings rather than null, so unset properties can be used without
		/// null checks.
		/// </summary>
		private string _pid = string.Empty;
		private string _nickName = string.Empty;
		private string _driveLetter = string.Empty;
		#endregion
	
	}
	#endregion

	#region SrvTimesMng
	/// <summary>
	/// SrvTimesMngクラス
	/// </summary>
	public class SrvTimesMng
	{
		#region 定数定義
		/// <summary>
		/// クラス名
		/// </summary>
		private const string STR_CLASSNAME = "SrvTimesMng";
		/// <summary>
		/// 例外メッセージ文字列
		/// </summary>
		private const string STR_EXCEPTION_STRING = ":例外発生";
		#endregion

		/// <summary>
		/// サーバ時刻
		/// </summary>
		public System.DateTime SrvTime
		{
			get{ return _srvTime; }
			set{
				 _srvTime = value;
				//サーバの時刻とオフセットを算出
				_timeSpan = _srvTime.Subtract( System.DateTime.Now );
			}
		}

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SrvTimesMng()
		{
		}
		#endregion

		#region "時刻の差"
		/// <summary>
		/// 時刻の差
		/// </summary>
		public System.TimeSpan DlmgrTimeSpan
		{
			// Only changes when SrvTime is assigned; before that it is TimeSpan.Zero, and it is
			// not refreshed as the local clock drifts.
			get{ return _timeSpan; }
		}
		#endregion

		#region メンバー変数定義
		private System.DateTime _srvTime;
		private System.TimeSpan _timeSpan;
		//サーバの時刻とDLMGRサーバの時刻の差
		#endregion
	}
	#endregion
}
