/*
 * Keeps the download and temp folder locations and the last used map SD pid, and persists them in
 * an XML settings file in FolderMng's settings folder. The single instance is built by a static
 * initializer. Its constructor reads the UnZip app setting and then runs SettingsReader.
 * SettingsReader loads the file or creates it, then uses FolderRefresh to classify each stored
 * folder's drive as normal, not ready, map SD or write-protected. A not-ready or map SD location
 * falls back to FolderMng's defaults. Those two codes are set only there, and they feed
 * IsReplaceFld, IsReplaceFldMapSD and IsWriteProtect. IsDiskFreeSpace checks space before
 * SetFolder moves folders to new roots and rewrites the file.
 */
using System;
using System.IO;
using System.Xml;
using System.Configuration;
using System.ComponentModel;
using System.Collections.Generic;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.Srv;

namespace WelnoRia.ELNENO.Ctl
{

	/// <summary>
	/// 操作制御情報クラス
	/// </summary>

	public class SetFunc
	{

		#region **定数定義

		/// <summary> クラス名 </summary>
		private const string STR_CLASSNAME = "SetFunc";

		/// <summary> 例外発生メッセージ </summary>
		private const string STR_EXCEPTION_STRING = ":例外発生";

		/// <summary> 例外発生メッセージ（設定情報ファイル） </summary>
		private const string STR_EXCEPTION_STRING_XML = ":例外発生（設定情報ファイル）";

		/// <summary> 設定情報ファイル名 </summary>
		private const string SETTINGS_FILE = "ELNENOSettings.xml";

		// *** 置き換え判定
		/// <summary> 通常 </summary>
		private const int REP_NORMAL = 0x00;
		/// <summary> 不取出（不接続、ドライブなど） </summary>
		private const int REP_NOTEXISTS = -0x01;
		/// <summary> 地図SD </summary>
		private const int REP_MAPSD = -0x02;
		/// <summary> 書込禁止 </summary>
		private const int REP_WRITE_PROTECT = -0x03;

		#endregion
		#region **変数定義

		/// <summary> シングルトンインスタンス </summary>
		private static SetFunc _settingsInstance = new SetFunc();

		/// <summary>置き換え判定 一時ファイル保存先 </summary>
		private int _replaceTemp = REP_NORMAL;

		/// <summary>置き換え判定 ダウンロード先 </summary>
		private int _replaceDown = REP_NORMAL;

		/// <summary>DL先フォルダ</summary>
		private string _downloadFolder = string.Empty;

		/// <summary>Temp先フォルダ</summary>
		private string _tempFolder = string.Empty;

		/// <summary> 最終使用地図SD </summary>
		private string _lastMapSD = string.Empty;

		/// <summary>DL先</summary>
		private string _downloadRoot = string.Empty;

		/// <summary>一時ファイル保存先</summary>
		private string _tempRoot = string.Empty;

		/// <summary>設定情報ファイルパス</summary>
		private string _setFilePath = string.Empty;

		/// <summary>ディスク容量情報</summary>
		private List<DiskSpaceInfo> _diskSpaceList = new List<DiskSpaceInfo>();

		/// <summary>一時フォルダ削除フラグ</summary>
		private bool _unZip = true;

		#endregion

		#region **コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <returns></returns>
		private SetFunc()
		{
			// Every failure is logged and rethrown. Because the instance comes from a static field
			// initializer, callers of GetInstance receive it wrapped in
			// TypeInitializationException, and the type cannot be used afterwards.
			try
			{
				// *** Debugコードおよびテスト専用

				// 一時フォルダ削除フラグの取得
				string unzipFlag = ConfigurationSettings.AppSettings["UnZip"];
				if (!string.IsNullOrEmpty(unzipFlag))
				{
					// The comparison is ordinal and case-sensitive, so only the exact string
					// "false" turns off temp-folder cleanup in SettingsReader; "False" or any
					// other value keeps it on.
					if (unzipFlag.Equals("false"))
					{
						_unZip = false;
					}
				}

				// *** Debugコードおよびテスト専用 ここまで

				// 設定情報ファイルの読込
				SettingsReader();
			}
			catch (XmlException ex)
			{
				// Parse errors in the settings file get a separate log entry that records the file
				// path and the line and column that XmlException reports.
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":SetFunc()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _setFilePath, ex.LineNumber.ToString(), ex.LinePosition.ToString(), ex);
				throw(ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":SetFunc()" + STR_EXCEPTION_STRING, ex);
				throw(ex);
			}
		}
		#endregion


		#region **プロパティ

		/// <summary>
		/// DL先 デルゲート
		/// </summary>
		public string DownloadFolder { get { return _downloadFolder; } }

		/// <summary>
		/// 一時ファイル保存先 デルゲート
		/// </summary>
		public string TempFolder { get { return _tempFolder; } }

		/// <summary>
		/// 最終使用地図SD デルゲート
		/// </summary>
		public string LastMapSD { get { return _lastMapSD; } }

		/// <summary>
		/// DL先 デルゲート
		/// </summary>
		public string DownloadRoot { get { return _downloadRoot; } }

		/// <summary>
		/// 一時ファイル保存先 デルゲート
		/// </summary>
		public string TempRoot { get { return _tempRoot; } }

		/// <summary>
		/// ディスク容量情報リスト
		/// </summary>
		public List<DiskSpaceInfo> DiskSpaceList { get { return _diskSpaceList;} }

		#endregion

		#region **メソッド

		/// <summary>
		/// インスタンス取得
		/// </summary>
		public static SetFunc GetInstance()
		{
			// インスタンスを返す
			return _settingsInstance;
		}

		/// <summary>
		/// USBITの抜き差し検知
		/// </summary>
		/// <param name="strPath">ルート</param>
		/// <returns></returns>
		public bool IsMount(string strPath)
		{
			try
			{
            	// *** メソッドの開始処理
            	NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG_S, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":IsMount() call.");

				// *** 戻り値初期化
				bool boudRate = false;

				if (!string.IsNullOrEmpty(strPath))
				{
					// Only the first character of the path is used as the drive name; "E:\x"
					// checks drive E. A first character that is not a letter makes DriveInfo
					// throw, and that exception is logged and rethrown.
					DriveInfo di = new DriveInfo(strPath.Substring(0, 1));
					// An unmounted or empty removable drive reports IsReady false, so the result
					// stays false.
					if (di.IsReady)
					{
						// *** 取出可能
						boudRate = true;
					}
				}

				// *** 戻り値返却
            	return boudRate;
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":IsMount()" + STR_EXCEPTION_STRING, ex);
				throw(ex);
			}
		}

		/// <summary>
		/// FAT32判定
		/// </summary>
		/// <param name="strPath">ルート</param>
		/// <returns></returns>
		public bool IsNoFAT32(string strPath)
		{
			try
			{
            	// *** メソッドの開始処理
            	NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG_S, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":IsNoFAT32() call.");

				// *** 戻り値初期化
				bool boudRate = false;

				if (!string.IsNullOrEmpty(strPath))
				{
					DriveInfo di = new DriveInfo(strPath.Substring(0, 1));
					if (di.IsReady)
					{
						// The result is true only for a ready drive whose format is none of the
						// FAT names; NTFS gives true, FAT32 gives false. An empty path or a drive
						// that is not ready also gives false, so false does not prove the drive is
						// FAT.
						if (!(di.DriveFormat.Equals("FAT32")
							|| di.DriveFormat.Equals("FAT16")
							|| di.DriveFormat.Equals("FAT12")
							|| di.DriveFormat.Equals("FAT"))
						)
						{
							// *** FAT32以外
							boudRate = true;
						}
					}
				}

				// *** 戻り値返却
            	return boudRate;
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":IsNoFAT32()" + STR_EXCEPTION_STRING, ex);
				throw(ex);
			}
		}

		/// <summary>
		/// 地図SD判定
		/// </summary>
		/// <param name="strDrive">ドライブ番号</param>
		/// <returns></returns>
		/// <remarks>地図SDであればtrue、なかったらfalse</remarks>
		public bool IsMapSD(string strDrive)
		{
			try
			{
            	// *** メソッドの開始処理
            	NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG_E, NMLOG.FUNCTYPE.COMMON, "入力情報：[ドライブNo:{0}]", strDrive);

				// The drive letter is the first character of strDrive. A null or empty value
				// throws here and is rethrown after logging; FolderRefresh depends on this to
				// trigger its fallback.
				bool bReturn = false;
				// *** 対象ドライブを取得
				char[] strDriveLetter = strDrive.ToCharArray(0, 1);

				// *** 地図SDの判定
				NmNativeIF oNmNativeIF = new NmNativeIF();
				// The map SD decision comes entirely from the native check for that letter.
				bReturn = oNmNativeIF.CheckMapSD(strDriveLetter[0]);
            	NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG_E, NMLOG.FUNCTYPE.COMMON, "地図SD判定：[{0}]", bReturn.ToString());

				// *** 戻り値返却
				return bReturn;

			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":IsMapSD()" + STR_EXCEPTION_STRING, ex);
				throw(ex);
			}

		}

		/// <summary>
		/// IF01:DL先、一時ファイル保存先の空き振り分け→ディスク容量チェック
		/// </summary>
		/// <returns></returns>
		public bool IsDiskFreeSpace(string strDLPath, string strTMPPath)
		{
			try
			{
            	// *** メソッドの開始処理
            	NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG_S, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":IsDiskFreeSpace() call.");

				// *** 初期化
				bool bResult = true;
				// A DiskSpaceInfo is added only for a destination whose root would change. When
				// neither root changes, the list stays empty and the result is true.
				DiskSpaceInfo diskSpaceTemp = null;

				// *** パラメータチェック
				if (string.IsNullOrEmpty(strDLPath) || string.IsNullOrEmpty(strTMPPath))
				{
					// A missing path skips the check and reports enough space. DiskSpaceList keeps
					// whatever the previous call left.
					return bResult;
				}

				// *** DiskSpaceInfoのクリア
				for (int i = _diskSpaceList.Count - 1; 0 <= i; i--)
				{
					// Entries are removed from the end so that indexes stay valid. Afterwards
					// DiskSpaceList describes only this call and can be read for the
					// per-destination result.
					_diskSpaceList.Remove(_diskSpaceList[i]);
				}

				// 置き換えたたら追加
				if (!(_downloadRoot.Equals(strDLPath)))
				{
					// *** DL先
					diskSpaceTemp = new DiskSpaceInfo(DiskSpaceInfo.Storage_Type.DOWNLOAD, (strDLPath + @"\SAU\Download"), 0);
					_diskSpaceList.Add(diskSpaceTemp);

					// *** DirectoryInfoクラスを生成する
					DirectoryInfo dirDL = new DirectoryInfo(_downloadFolder);
					// The download content is copied by SetFolder, so the new location needs the
					// current folder size plus the configured minimum; a 3 GB folder with a 1 GB
					// minimum needs 4 GB.
					_diskSpaceList[_diskSpaceList.Count - 1].RequiredSpace =
						((ulong)(NmPCInformation.GetFolderSize(dirDL)))
						+ ((ulong)(ConfigInfo.MinFreeSpaceDowmload));
				}

				// 置き換えたたら追加
				if (!(_tempRoot.Equals(strTMPPath)))
				{
					// *** 一時ファイル保存先
					diskSpaceTemp = new DiskSpaceInfo(DiskSpaceInfo.Storage_Type.TEMP, (strTMPPath + @"\SAU\Temp"), 0);
					_diskSpaceList.Add(diskSpaceTemp);
					// SetFolder deletes temp content instead of copying it, so the new temp
					// location needs only the configured minimum.
					_diskSpaceList[_diskSpaceList.Count - 1].RequiredSpace = ((ulong)(ConfigInfo.MinFreeSpaceTemp));
				}

				// *** 空き容量十分か判定
				foreach (DiskSpaceInfo diskSpace in _diskSpaceList)
				{
					// The first destination whose Enough is false ends the loop with false.
					if (!diskSpace.Enough)
					{
						bResult = false;
						break;
					}
				}
				return bResult;
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":IsDiskFreeSpace()" + STR_EXCEPTION_STRING, ex);
				throw(ex);
			}

		}

		/// <summary>
		/// IF04:DL先、一時ファイルの変更
		/// </summary>
		/// <param name="strDLPath"></param>
		/// <param name="strTMPPath"></param>
/// <param name="bgWorker"></param>
			/// <param name="e"></param>
		/// <returns></returns>
		public void SetFolder(BackgroundWorker bgWorker, DoWorkEventArgs e, string strDLPath, string strTMPPath)
		{
			try
			{
            	// *** メソッドの開始処理
            	NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG_S, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":SetFolder() call.");
				// *** 変数初期化
				bool bEdit = false;

				// *** パラメータチェック
				if (string.IsNullOrEmpty(strDLPath) || string.IsNullOrEmpty(strTMPPath))
				{
					// An empty path changes nothing and raises no error.
					return;
				}

				// Destinations that fail with the write-protect code are collected here so that
				// both destinations are tried before one error reports them all.
				List<string> errFldList = new List<string>();

				// *** フォルダの変更
				// *** ダウンロード先
				try
				{
					// Steps run in order: create the new folder, copy the old content, then delete
					// the old folder. The fields change only after these succeed, so an
					// IOException keeps the old location.
					if (!(_downloadRoot.Equals(strDLPath)))
					{
						// *** 新規フォルダ作成
						FolderMng.GetInstance().CreateFolder(strDLPath + @"\SAU\Download");

						// *** DirectoryInfoクラスを生成する
						DirectoryInfo dirSrc = new DirectoryInfo(_downloadFolder);
						// CopyFolder skips folders named SAU, so a new root inside the old
						// download folder does not copy into itself. In that case the old folder
						// is kept, because deleting it would also remove the new copy.
						if (dirSrc.Exists)
						{
							// *** フォルダの存在確認
							// *** コピー
							CopyFolder(_downloadFolder, strDLPath + @"\SAU\Download");

							// *** 移動先が元フォルダ配下でなければ元フォルダを削除
                            if (!strDLPath.Contains(_downloadFolder))
							{
								// *** 削除
								DeleteSAU(_downloadFolder);
							}
						}

						// *** DL先同期
						if (MapSDMng.GetInstance().CurrentMapSD != null)
						{
							string srcDLPath = MapSDMng.GetInstance().CurrentMapSD.DownloadFolder;
							// The current map SD's download folder keeps its last path segment
							// under the new root. With new root "E:", "D:\SAU\Download\ABC"
							// becomes "E:\SAU\Download\ABC".
							string dirName = srcDLPath.Substring(srcDLPath.LastIndexOf(@"\") + 1);
							MapSDMng.GetInstance().CurrentMapSD.DownloadFolder = strDLPath + @"\SAU\Download" + @"\" + dirName;
						}
						_downloadRoot = strDLPath;
						_downloadFolder = strDLPath + @"\SAU\Download";
						bEdit = true;
					}
				}
				catch (IOException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
						, STR_CLASSNAME + ":SetFolder()" + STR_EXCEPTION_STRING, ex);
					uint hr = (uint)System.Runtime.InteropServices.Marshal.GetHRForException(ex);
					// This is the code FolderRefresh maps to REP_WRITE_PROTECT. It is recorded and
					// processing moves on to the temp folder; any other IOException aborts
					// SetFolder.
					if (0x80070013 == hr)
					{
						errFldList.Add("ダウンロード先");
					}
					else
					{
						throw (ex);
					}
				}

				// *** 一時ファイル
				try
				{
					// Temp content is not carried over: the old SAU temp folder is deleted and the
					// new empty one is used.
					if (!(_tempRoot.Equals(strTMPPath)))
					{
						// *** 新規フォルダ作成
						FolderMng.GetInstance().CreateFolder(strTMPPath + @"\SAU\Temp");

						// *** DirectoryInfoクラスを生成する
						DirectoryInfo dirSrc = new DirectoryInfo(_tempFolder);
						if (dirSrc.Exists)
						{
							// *** フォルダの存在確認
							// *** 削除
							DeleteSAU(_tempFolder);
						}
						_tempRoot = strTMPPath;
						_tempFolder = strTMPPath + @"\SAU\Temp";
						bEdit = true;
					}
				}
				catch (IOException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
						, STR_CLASSNAME + ":SetFolder()" + STR_EXCEPTION_STRING, ex);
					uint hr = (uint)System.Runtime.InteropServices.Marshal.GetHRForException(ex);
					if (0x80070013 == hr)
					{
						errFldList.Add("一時ファイル保存先");
					}
					else
					{
						throw (ex);
					}
				}

				// *** 変更したら設定情報ファイルにDL先を記録
				if (bEdit)
				{
					// The file is rewritten before the write-protect error is raised, so a change
					// that succeeded for one destination is persisted even when the other failed.
					UpdateFolder();
				}

				// *** 書込禁止
				if (0 < errFldList.Count)
				{
					// Reports the write-protected destinations by display name through NMException
					// with kind FREE_SPACE.
					throw new NMException(string.Empty, NMException.ERRKIND.FREE_SPACE, errFldList, null);
				}
			}
			catch (XmlException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":SetFolder()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _setFilePath, ex.LineNumber.ToString(), ex.LinePosition.ToString(), ex);
				throw(ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":SetFolder()" + STR_EXCEPTION_STRING, ex);
				throw(ex);
			}

		}

		/// <summary>
		/// 最終使用地図SDの設定
		/// </summary>
		/// <param name="strPid"></param>
		/// <returns></returns>
		public void SetLastMapSD(string strPid)
		{

			try
			{
            	// *** メソッドの開始処理
            	NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG_S, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":SetLastMapSD() call.");

				// *** パラメータチェック
				if (string.IsNullOrEmpty(strPid))
				{
					// An empty pid is ignored, and the stored value stays as it was.
					return;
				}

				// *** 設定情報ファイルに地図SDを記録
				_lastMapSD = strPid;
				// The field changes before the file does, so if writing fails the instance still
				// holds the new pid while the file keeps the old one.
				UpdateLastMapSD();

			}
			catch (XmlException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":SetLastMapSD()" + STR_EXCEPTION_STRING_XML + ":[{0}] 行[{1}]列[{2}]", _setFilePath, ex.LineNumber.ToString(), ex.LinePosition.ToString(), ex);
				throw(ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":SetLastMapSD()" + STR_EXCEPTION_STRING, ex);
				throw(ex);
			}
		}

		/// <summary>
		/// DL先、一時ファイル先の判定
		/// </summary>
		/// <returns></returns>
		public ReplaceFld IsReplaceFld()
		{
			// This reads the codes set once by SettingsReader, and SetFolder does not reset them.
			// Only REP_NOTEXISTS counts here: download not ready gives DOWNLOAD, temp not ready
			// gives TEMP, and both give DLTEMP.
			ReplaceFld replaceUnit = ReplaceFld.NORMAL;

			// *** ダウンロード先
			switch (_replaceDown)
			{
				// *** 置き換え判定 ダウンロード先
				case REP_NORMAL:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_NOTEXISTS:
							// * ダウンロード先正常
							// * 一時ファイル置き換え
							replaceUnit = ReplaceFld.TEMP;
							break;
						default:
							// * ダウンロード先正常
							// * 一時ファイル保存先正常
							replaceUnit = ReplaceFld.NORMAL;
							break;
					}
					break;
				case REP_NOTEXISTS:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_NOTEXISTS:
							// * ダウンロード先取出不可
							// * 一時ファイル取出不可
							replaceUnit = ReplaceFld.DLTEMP;
							break;
						default:
							// * ダウンロード先取出不可
							// * 一時ファイル保存先正常
							replaceUnit = ReplaceFld.DOWNLOAD;
							break;
					}
					break;
				// A download folder on a map SD is not counted here; only the temp state decides,
				// so REP_MAPSD with a ready temp gives NORMAL.
				case REP_MAPSD:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_NOTEXISTS:
							// * ダウンロード先地図SD
							// * 一時ファイル置き換え
							replaceUnit = ReplaceFld.TEMP;
							break;
						default:
							// * ダウンロード先地図SD
							// * 一時ファイル保存先正常
							replaceUnit = ReplaceFld.NORMAL;
							break;
					}
					break;
				default:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_NOTEXISTS:
							// * 一時ファイル置き換え
							replaceUnit = ReplaceFld.TEMP;
							break;
						default:
							// * それ以外
							replaceUnit = ReplaceFld.NORMAL;
							break;
					}
					break;
			}

			// *** 戻り値返却
			return replaceUnit;
		}

		/// <summary>
		/// DL先、一時ファイル先の地図SD判定
		/// </summary>
		/// <returns></returns>
		public ReplaceFld IsReplaceFldMapSD()
		{
			// Same matrix as IsReplaceFld, but only REP_MAPSD counts. Download on a map SD with
			// temp on a map SD gives DLTEMP.
			ReplaceFld replaceUnit = ReplaceFld.NORMAL;

			// *** ダウンロード先
			switch (_replaceDown)
			{
				// *** 置き換え判定 ダウンロード先
				case REP_NORMAL:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_MAPSD:
							// * ダウンロード先正常
							// * 一時ファイル置き換え
							replaceUnit = ReplaceFld.TEMP;
							break;
						default:
							// * ダウンロード先正常
							// * 一時ファイル保存先正常
							replaceUnit = ReplaceFld.NORMAL;
							break;
					}
					break;
				// A download drive that is not ready is ignored here because IsReplaceFld reports
				// it.
				case REP_NOTEXISTS:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_MAPSD:
							// * ダウンロード先取出不可
							// * 一時ファイル置き換え
							replaceUnit = ReplaceFld.TEMP;
							break;
						default:
							// * ダウンロード先取出不可
							// * 一時ファイル保存先正常
							replaceUnit = ReplaceFld.NORMAL;
							break;
					}
					break;
				case REP_MAPSD:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_MAPSD:
							// * ダウンロード先地図SD
							// * 一時ファイル置き換え
							replaceUnit = ReplaceFld.DLTEMP;
							break;
						default:
							// * ダウンロード先地図SD
							// * 一時ファイル保存先正常
							replaceUnit = ReplaceFld.DOWNLOAD;
							break;
					}
					break;
				default:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_MAPSD:
							// * 一時ファイル置き換え
							replaceUnit = ReplaceFld.TEMP;
							break;
						default:
							// * 一時ファイル保存先正常
							replaceUnit = ReplaceFld.NORMAL;
							break;
					}
					break;
			}

			// *** 戻り値返却
			return replaceUnit;
		}

		/// <summary>
		/// DL先、一時ファイル先の書き込み禁止判定
		/// </summary>
		/// <returns></returns>
		public ReplaceFld IsWriteProtect()
		{
			// Only REP_WRITE_PROTECT counts: both write-protected gives DLTEMP, download only
			// gives DOWNLOAD, temp only gives TEMP.
			ReplaceFld replaceUnit = ReplaceFld.NORMAL;

			// *** ダウンロード先
			switch (_replaceDown)
			{
				case REP_WRITE_PROTECT:
					// *** 置き換え判定 ダウンロード先
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_WRITE_PROTECT:
							// * ダウンロード先書込禁止
							// * 一時ファイル書込禁止
							replaceUnit = ReplaceFld.DLTEMP;
							break;
						default:
							// * ダウンロード先書込禁止
							// * 一時ファイル書込正常
							replaceUnit = ReplaceFld.DOWNLOAD;
							break;
					}
					break;
				default:
					switch (_replaceTemp)
					{
						// *** 置き換え判定 一時ファイル保存先
						case REP_WRITE_PROTECT:
							// * 一時ファイル書込禁止
							replaceUnit = ReplaceFld.TEMP;
							break;
						default:
							// * それ以外
							replaceUnit = ReplaceFld.NORMAL;
							break;
					}
					break;
			}

			// *** 戻り値返却
			return replaceUnit;
		}

		/// <summary>
		/// 設定情報ファイルの読込
		/// </summary>
		private void SettingsReader()
		{
			// *** 設定情報ファイル
			_setFilePath = FolderMng.GetInstance().SettingsFolder + @"\" + SETTINGS_FILE;
			// With no settings file, FolderMng's defaults are used. CreateFileModel must run
			// before UpdateSettings, which throws if the file is missing, and _lastMapSD stays
			// empty.
			if (!ReadSettings())
			{
				_downloadRoot = FolderMng.GetInstance().DownloadFolder;
				_tempRoot = FolderMng.GetInstance().TempFolder;
				_downloadFolder = _downloadRoot + @"\SAU\Download";
				_tempFolder = _tempRoot + @"\SAU\Temp";
				CreateFileModel();
				UpdateSettings();
			}
			// The full SAU paths are rebuilt from the roots in both branches, so they always match
			// the roots just read or set.
			_downloadFolder = _downloadRoot + @"\SAU\Download";
			_tempFolder = _tempRoot + @"\SAU\Temp";

			// *** 落ちている先を作り直す
			_replaceDown = FolderRefresh(_downloadFolder, (FolderMng.GetInstance().DownloadFolder + @"\SAU\Download"));
			// Each folder is checked against its FolderMng default; the result code also decides
			// below whether that default replaces the stored root.
			_replaceTemp = FolderRefresh(_tempFolder, (FolderMng.GetInstance().TempFolder + @"\SAU\Temp"));

			bool updateFolder = false;
			// A location that is not ready or is on a map SD falls back to the default root and is
			// persisted. A write-protected location keeps its stored path so that IsWriteProtect
			// can report it.
			if (REP_NORMAL != _replaceDown && REP_WRITE_PROTECT != _replaceDown)
			{
				// *** 書込禁止は諦める
				_downloadRoot = FolderMng.GetInstance().DownloadFolder;
				_downloadFolder = _downloadRoot + @"\SAU\Download";
				updateFolder = true;
			}
			if (REP_NORMAL != _replaceTemp && REP_WRITE_PROTECT != _replaceTemp)
			{
				// *** 書込禁止は諦める
				_tempRoot = FolderMng.GetInstance().TempFolder;
				_tempFolder = _tempRoot + @"\SAU\Temp";
				updateFolder = true;
			}
			// The temp folder is cleared at startup unless it is write-protected or UnZip is
			// "false"; after a fallback it is the default temp folder that gets cleared.
			if (REP_WRITE_PROTECT != _replaceTemp && _unZip)
			{
				// *** 書込禁止でなければ一時フォルダ削除
				FolderMng.GetInstance().DeleteTempFolder(_tempFolder, string.Empty);
			}
			// *** 変更されていたら設定情報ファイルを書き直す
			if (updateFolder)
			{
				// Only the folder paths are rewritten; the stored pid is left as it is.
				UpdateFolder();
			}
		}

		/// <summary>
		/// 設定情報ファイルの作成
		/// </summary>
		private void CreateFileModel()
		{
			// *** 設定情報ファイルの作成
			XmlDocument xmldoc = new XmlDocument();

			// *** XMLデータ構造
			XmlDeclaration delction = xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);
			xmldoc.AppendChild(delction);
			// The skeleton has the paths /ELNENO/FOLDER/DOWNLOAD@path, /ELNENO/FOLDER/TEMP@path
			// and /ELNENO/LASTMAPSD@pid, which every reader and updater selects. Its attributes
			// are empty until UpdateSettings fills them.
			XmlElement rootNode = xmldoc.CreateElement("ELNENO");
			xmldoc.AppendChild(rootNode);

			// *** FOLDERノード
			XmlNode nodesetFolder = xmldoc.CreateNode(XmlNodeType.Element, "FOLDER", "");

			// *** LASTMAPSDノード
			XmlNode nodesetLastMapSD = xmldoc.CreateNode(XmlNodeType.Element, "LASTMAPSD", "");
			nodesetLastMapSD.Attributes.Append(xmldoc.CreateAttribute("pid"));

			rootNode.AppendChild(nodesetFolder);
			rootNode.AppendChild(nodesetLastMapSD);

			// *** DL先ノード
			XmlNode nodesetDownload = xmldoc.CreateNode(XmlNodeType.Element, "DOWNLOAD", "");
			nodesetDownload.Attributes.Append(xmldoc.CreateAttribute("path"));

			// *** 一時ファイル保存先ノード
			XmlNode nodesetTemp = xmldoc.CreateNode(XmlNodeType.Element, "TEMP", "");
			nodesetTemp.Attributes.Append(xmldoc.CreateAttribute("path"));

			nodesetFolder.AppendChild(nodesetDownload);
			nodesetFolder.AppendChild(nodesetTemp);

			// Overwrites any existing file at that path.
			xmldoc.Save(_setFilePath);
		}

		/// <summary>
		/// 設定情報ファイルの変更
		/// </summary>
		private void UpdateSettings()
		{

			if (File.Exists(_setFilePath))
			{
				// *** XMLデータ構造 読込
				XmlDocument xmldoc = new XmlDocument();
				// With XmlResolver set to null, external DTDs and entities in the file are not
				// fetched during Load.
				xmldoc.XmlResolver = null;
				xmldoc.Load(_setFilePath);

				// The file must contain all three nodes and their attributes; a missing one makes
				// SelectSingleNode or the indexer return null and throws NullReferenceException.
				XmlNode nodesetDownload = xmldoc.SelectSingleNode("/ELNENO/FOLDER/DOWNLOAD");
				nodesetDownload.Attributes["path"].Value = _downloadRoot;

				XmlNode nodesetTemp = xmldoc.SelectSingleNode("/ELNENO/FOLDER/TEMP");
				nodesetTemp.Attributes["path"].Value = _tempRoot;

				XmlNode nodesetLastMapSD = xmldoc.SelectSingleNode("/ELNENO/LASTMAPSD");
				nodesetLastMapSD.Attributes["pid"].Value = _lastMapSD;

				xmldoc.Save(_setFilePath);
			}
			else
			{
            	NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON, "設定情報ファイルが見当たりません。:{0}", _setFilePath);
				// A missing file is logged and raised as a plain Exception, which the constructor
				// logs and rethrows.
				throw new Exception("設定情報ファイルが見当たりません。");
			}
		}

		/// <summary>
		/// 設定情報ファイルの読込
		/// </summary>
		bool ReadSettings()
		{

			// false means only that the file is absent. Unparseable XML throws XmlException, and a
			// missing node throws NullReferenceException, rather than returning false.
			bool bRes = false;
			if (File.Exists(_setFilePath))
			{
				// *** XMLデータ構造 読込
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(_setFilePath);

				XmlNode nodesetDownload = xmldoc.SelectSingleNode("/ELNENO/FOLDER/DOWNLOAD");
				_downloadRoot = nodesetDownload.Attributes["path"].Value;

				XmlNode nodesetTemp = xmldoc.SelectSingleNode("/ELNENO/FOLDER/TEMP");
				_tempRoot = nodesetTemp.Attributes["path"].Value;

				XmlNode nodesetLastMapSD = xmldoc.SelectSingleNode("/ELNENO/LASTMAPSD");
				_lastMapSD = nodesetLastMapSD.Attributes["pid"].Value;
				bRes = true;
			}
			return bRes;
		}

		/// <summary>
		/// フォルダパスの変更
		/// </summary>
		private void UpdateFolder()
		{

			if (File.Exists(_setFilePath))
			{
				// *** XMLデータ構造 読込
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(_setFilePath);

				// Writes only the two folder roots (not the SAU subpaths) and leaves LASTMAPSD
				// unchanged.
				XmlNode nodesetDownload = xmldoc.SelectSingleNode("/ELNENO/FOLDER/DOWNLOAD");
				nodesetDownload.Attributes["path"].Value = _downloadRoot;
				XmlNode nodesetTemp = xmldoc.SelectSingleNode("/ELNENO/FOLDER/TEMP");
				nodesetTemp.Attributes["path"].Value = _tempRoot;

				xmldoc.Save(_setFilePath);
			}
			else
			{
            	NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON, "設定情報ファイルが見当たりません。:{0}", _setFilePath);
				throw new Exception("設定情報ファイルが見当たりません。");
			}
		}

		/// <summary>
		/// 地図SDの変更
		/// </summary>
		private void UpdateLastMapSD()
		{

			if (File.Exists(_setFilePath))
			{
				// *** XMLデータ構造 読込
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(_setFilePath);

				// Writes only the pid and leaves the folder paths unchanged.
				XmlNode nodesetLastMapSD = xmldoc.SelectSingleNode("/ELNENO/LASTMAPSD");
				nodesetLastMapSD.Attributes["pid"].Value = _lastMapSD;

				xmldoc.Save(_setFilePath);
			}
			else
			{
            	NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON, "設定情報ファイルが見当たりません。:{0}", _setFilePath);
				throw new Exception("設定情報ファイルが見当たりません。");
			}
		}

		/// <summary>
		/// フォルダーのコピー
		/// </summary>
		/// <param name="strSrcPath"></param>
		/// <param name="strDstPath"></param>
		private void CopyFolder(string strSrcPath, string strDstPath)
		{

			// *** コピー先のディレクトリがなければ作成する
			if (!Directory.Exists(strDstPath))
			{
				Directory.CreateDirectory(strDstPath);
				// A newly created destination takes the source folder's attributes, such as
				// hidden, before its content is copied.
				File.SetAttributes(strDstPath, File.GetAttributes(strSrcPath));
			}

			// A trailing separator is added so that file and folder names can be appended by
			// simple concatenation.
			if (strDstPath[strDstPath.Length - 1] != Path.DirectorySeparatorChar)
			{
				strDstPath += Path.DirectorySeparatorChar;
			}

			//ファイルのコピー
			string[] files = Directory.GetFiles(strSrcPath);
			foreach (string file in files)
			{
				// Existing files at the destination are overwritten.
				File.Copy(file, strDstPath + Path.GetFileName(file), true);
			}

			//ディレクトリのコピー（再帰を使用）
			{
				string[] dirs = Directory.GetDirectories(strSrcPath);
				foreach (string dir in dirs)
				{
					// 再帰しないフォルダ
					if ("SAU" == Path.GetFileName(dir))
					{
						continue;
					}
					CopyFolder(dir, strDstPath + Path.GetFileName(dir));
				}
			}
		}

		/// <summary>
		/// 移動したフォルダ配下のSAUフォルダをきれいさっぱり削除します。
		/// </summary>
		private void DeleteSAU(string strPath)
		{
			// Every exception is caught and ignored, so a deletion that fails leaves the folders
			// in place without any error reaching SetFolder.
			try
			{
				// A path without "SAU" is never deleted.
				if (0 > strPath.LastIndexOf("SAU"))
				{
					// *** SAU文字列が見つからない場合は何もしない
					return;
				}
				FolderMng.GetInstance().DeleteFolder(strPath);

				// The parent is cut just after the last "SAU"; "E:\SAU\Download" gives "E:\SAU".
				// It is removed only when no subfolders are left, and any files in it do not stop
				// the deletion.
				string strFolder = strPath.Substring(0, strPath.LastIndexOf("SAU") + 3);
				if (0 >= Directory.GetDirectories(strFolder).Length)
				{
					FolderMng.GetInstance().DeleteFolder(strFolder);
				}
			}
			catch
			{
	            // *** 例外は無視する
	            return;
			}

		}

		/// <summary>
		/// DL,TEMPフォルダのリフレッシュ
		/// </summary>
		int FolderRefresh(string strFld, string strRep)
		{
			int iResult;
			iResult = REP_NORMAL;
			try
			{
				bool bCreate = false;
				// The first character of the stored folder is taken as its drive letter.
				string strDrive = strFld.Substring(0, 1);
				DriveInfo drvInfo = new DriveInfo(strDrive);
				if (drvInfo.IsReady)
				{
					// If IsMapSD throws, its exception is caught below: the result becomes
					// REP_NOTEXISTS and the fallback folder is created.
					if (!IsMapSD(strDrive))
					{
						// *** SD判定つける
						bCreate = true;
						iResult = REP_NORMAL;
					}
					else
					{
						// *** 地図SDは作成できない
						iResult = REP_MAPSD;
					}
				}
				else
				{
					iResult = REP_NOTEXISTS;
				}

				// The stored folder is created only on a ready drive that is not a map SD.
				// Otherwise the fallback folder is created, and it is up to the caller to switch
				// its root to it.
				if (bCreate)
				{
					// *** 作成
					FolderMng.GetInstance().CreateFolder(strFld);
				}
				else
				{
					// *** 常駐先固定
					FolderMng.GetInstance().CreateFolder(strRep);
					NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.COMMON
						, "フォルダ先を[{0}]から[{1}]に戻しました。", strFld, strRep);
				}

			}
			catch (IOException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":FolderRefresh()" + STR_EXCEPTION_STRING, ex);
				uint hr = (uint)System.Runtime.InteropServices.Marshal.GetHRForException(ex);
				// Creating the folder on a write-protected medium gives REP_WRITE_PROTECT and no
				// fallback folder; any other IOException falls back and gives REP_NOTEXISTS.
				if (0x80070013 == hr)
				{
					iResult = REP_WRITE_PROTECT;
				}
				else
				{
					// *** 常駐先固定
					FolderMng.GetInstance().CreateFolder(strRep);
					NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.COMMON
						, "フォルダ先を[{0}]から[{1}]に戻しました。", strFld, strRep);
					iResult = REP_NOTEXISTS;
				}
			}
		    catch (Exception ex)
		    {
				// *** 常駐先固定
				FolderMng.GetInstance().CreateFolder(strRep);
				NMLOG.WriteLog(NMLOG.LOGTYPE.INFORM, NMLOG.FUNCTYPE.COMMON
					, "フォルダ先を[{0}]から[{1}]に戻しました。", strFld, strRep);
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMMON
					, STR_CLASSNAME + ":FolderRefresh()" + STR_EXCEPTION_STRING, ex);
		        iResult = REP_NOTEXISTS;
		    }
		    return iResult;
		}

		#endregion

		/// <summary>
		/// 置き換え条件
		/// </summary>
		public enum ReplaceFld
		{
			/// <summary>
			/// NORMAL: no destination is affected.
			/// </summary>
			NORMAL,     // デフォルトに戻す
			/// <summary>
			/// DOWNLOAD: only the download destination is affected.
			/// </summary>
			DOWNLOAD,   // DLのみ
			/// <summary>
			/// TEMP: only the temp destination is affected.
			/// </summary>
			TEMP,       // Tempのみ
			/// <summary>
			/// DLTEMP: both destinations are affected.
			/// </summary>
			DLTEMP      // 両方置き換え
		}

	}
}
