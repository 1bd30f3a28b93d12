/*
 * Keeps a registry of map SD cards on the instance returned by GetInstance. MapSDSearch rebuilds
 * the list from the saved "<Pid>_<NickName>.xml" files in the MapSD settings folder. It then scans
 * the ready drives, checks each map SD through the native interface and repairs dealer-updated map
 * IDs. It creates or refreshes each card's info file and then checks the card's DBDIR consistency
 * file. The other public methods act on that list by Pid to select, rename, delete or detach a
 * card. GetCurrentMapSD, ChangeNickName, DeleteMapSD and MapSDDetach do nothing while the list is
 * null, so MapSDSearch has to run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using WelnoRia.ELNENO.Util;

using System.Runtime.InteropServices;
using System.IO;

namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>
    /// 地図SD管理クラス
    /// </summary>
    public class MapSDMng
    {
		#region 定数
		/// <summary>
		/// Class name used as the prefix of every log line written by this class.
		/// </summary>
		private const string STR_CLASSNAME = "MapSDMng";				// クラス名

        private const string STR_EXCEPTION_STRING = ":例外発生";	// 例外発生時メッセージ
		/// <summary>
		/// Starts with a backslash so it can be appended directly to FolderMng's SettingsFolder in
		/// the constructor.
		/// </summary>
		private const string MAPSD_FOLDER = "\\MapSD";				// 地図SD格納フォルダ

		/// <summary>
		/// HRESULT compared against Marshal.GetHRForException of an IOException to tell a
		/// file-in-use failure apart from other IO errors.
		/// </summary>
		private const UInt32 HRESULT_SHARING_VIOLATION = 0x80070013;	// 共有違反

		public const int CntZero = 0;									// 件数：0
		public const int CntOne = 1;									// 件数：1

		/// <summary>
		/// 地図SD作成状態
		/// </summary>
		public enum MapSDFile_State : uint
		{
			/// <summary>新規作成</summary>
			CREATE = 1,
			/// <summary>更新</summary>
			UPDATE = 2
		}

		/// <summary>
		/// 地図SD状態
		/// </summary>
		public enum MapSD_Status : uint
		{
			/// <summary>地図SD登録状態：成功</summary>
			MAPSD_REG_FINISH = 1,
			/// <summary>地図SD更新状態：成功</summary>
			MAPSD_UPD_FINISH = 2,
			/// <summary>地図SD更新状態：エラー</summary>
			MAPSD_UPD_ERROR = 3,
			/// <summary>ダウンロード状態：成功</summary>
			DOWNLOAD_FINISH = 4,
			/// <summary>ダウンロード状態：キャンセル</summary>
			DOWNLOAD_CANCEL = 5,
			/// <summary>ダウンロード状態：エラー</summary>
			DOWNLOAD_ERROR = 6
		}
		#endregion

		#region 変数
		/// <summary>
		/// Created by the static initializer, so the constructor's logging and folder setup run the
		/// first time the class is used.
		/// </summary>
		private static MapSDMng _mngInstance = new MapSDMng();

		private NmNativeIF _nativeIf;							// ネイティブ側IFインスタンス
		private NmMapUpdate _mpupmodule;						// 地図情報作成

		private WebLinkMng _webLinkMng;							// WEB連携処理

		private string _mapSDFolder = string.Empty;				// 地図SD格納フォルダ

		/// <summary>
		/// Set by MapSDSearch when an unregistered card is found after the registered count has
		/// reached ConfigInfo.MaxMapSDCnt; it is not cleared at the start of a search.
		/// </summary>
		private bool _isMaxOverMapSD = false;					// 地図SD登録数超フラグ
		/// <summary>
		/// Set to true by MapSDSearch when at least one info file exists; nothing in this class
		/// sets it back to false.
		/// </summary>
		private bool _registMapSD = false;						// 地図SD登録フラグ
		/// <summary>
		/// Read by RestoreFile: when true, failures while repairing the consistency file are
		/// rethrown, and when false they are only logged and recorded in _isRestoreMapSDError.
		/// </summary>
		private bool _restoreExceptionThrowFlg = true;			// 復元時エラー発生時Throw指定フラグ

		/// <summary>
		/// Null until the first MapSDSearch; afterwards the same list object is emptied and
		/// refilled, so a reference obtained from ListMapSD stays current.
		/// </summary>
		private List<MapSDListInfo> _listMapSD = null;			// 地図SDリスト
		/// <summary>
		/// Replaced by GetCurrentMapSD, cleared by DeleteMapSD; ChangeDLInfo and SetRecoveryFlg
		/// dereference it without a null check.
		/// </summary>
		private MapSDInfo _currentMapSD = null;					// 地図SD情報

		/// <summary>
		/// Reset at the start of each MapSDSearch and set when a drive passes IsMapSD but fails
		/// IsValidMapSD.
		/// </summary>
		private bool _isExistsInValidMapSD = false;				// 不正車載機検知フラグ
        /// <summary>
        /// Set by RestoreFile only when the consistency file was deleted and recreated without
        /// error.
        /// </summary>
        private bool _isRestoreMapSD = false;                   // 車載機化対応フラグ
        /// <summary>
        /// Set by RestoreFile when any repair step failed; stays false when no mismatch was found.
        /// </summary>
        private bool _isRestoreMapSDError = false;              // 車載機化失敗フラグ

		/// <summary>
		/// File name under "&lt;drive&gt;:\DBDIR\" whose absence, or a non-empty all-update map ID,
		/// triggers the repair in RestoreFile.
		/// </summary>
		private static string _mismatchFileEDMMAP = "EDMMAP";	// 整合失敗判定ファイル
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MapSDMng()
		{
			//フォルダ管理クラス初期化
			FolderMng.GetInstance();

			// ログ出力クラス初期化
			NMLOG.Initialize(FolderMng.GetInstance().LogFolder);

			// 設定情報取得クラス初期化
			SetFunc.GetInstance();

			//ネイティブIF
			_nativeIf = new NmNativeIF();

			//地図情報作成クラス
			_mpupmodule = new NmMapUpdate();

			// FolderMng is initialised before NMLOG because the log folder path comes from it; the
			// MapSD folder path is derived from its SettingsFolder as well.
			_webLinkMng = WebLinkMng.GetInstance();

			//地図SD格納フォルダ格納
			_mapSDFolder = FolderMng.GetInstance().SettingsFolder + MAPSD_FOLDER;
		}
		#endregion

		#region プロパティー
		/// <summary>
		/// 地図SDリスト取得
		/// </summary>
		public List<MapSDListInfo> ListMapSD
		{
			get { return _listMapSD; }
		}

		/// <summary>
		/// 選択中地図SD情報取得
		/// </summary>
		public MapSDInfo CurrentMapSD
		{
			get { return _currentMapSD; }
		}

		/// <summary>
		/// 地図SD登録数超チェック
		/// </summary>
		public bool IsMaxOverMapSD
		{
			get { return _isMaxOverMapSD; }
		}

		/// <summary>
		/// 地図SD登録あるかチェック
		/// </summary>
		public bool RegistMapSD
		{
			get { return _registMapSD; }
		}

		/// <summary>
		/// 地図SD情報格納フォルダ取得
		/// </summary>
		public string MapSDFolder
		{
			get { return _mapSDFolder; }
		}

		/// <summary>
		/// 地図SD車載機化対応取得
		/// </summary>
		public bool IsRestoreMapSD
		{
			get { return _isRestoreMapSD; }
		}

        /// <summary>
        /// 地図SD車載機化対応取得
        /// </summary>
        public bool IsRestoreMapSDError
        {
            get { return _isRestoreMapSDError; }
        }

		/// <summary>
		/// 地図SD車載機化対応エラー時Throwフラグ
		/// </summary>
		public bool RestoreExceptionThrow
		{
			get { return _restoreExceptionThrowFlg; }
			// MapSDSearch forces this back to true, so a false value set here only affects later
			// RestoreFile calls, such as those from CreateMapSDInfo outside a search.
			set { _restoreExceptionThrowFlg = value; }
		}

		/// <summary>
		/// 不正地図SD検知の有無
		/// </summary>
		public bool IsExistsInValidMapSD
		{
			get { return _isExistsInValidMapSD; }
		}

		#endregion

		#region メソッド
		#region 共通
		/// <summary>
		/// インスタンス取得
		/// </summary>
		/// <returns>MapSDMngインスタンス</returns>
		public static MapSDMng GetInstance()
		{
			return _mngInstance;
		}

		/// <summary>
		/// 地図SDドライブ検索
		/// </summary>
		public void MapSDSearch()
		{
			// Repair errors during a search always propagate, so a card whose consistency file
			// cannot be fixed aborts the whole scan.
			RestoreExceptionThrow = true;		// 起動時は例外をThrowする
			_isExistsInValidMapSD = false;

			try
			{
	            NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1 , NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "MapSDSearch() call.");

				// リスト初期化
				if (null == _listMapSD)
				{
					// 生成
					_listMapSD = new List<MapSDListInfo>();
				}
				else
				{
					// 全部削除
					for (int i = _listMapSD.Count - 1; i >= 0; i-- )
					{
						// Empties the existing list in place instead of replacing it, keeping
						// references handed out through ListMapSD valid.
						_listMapSD.Remove(_listMapSD[i]);
					}
				}

				// Counts the registered info files before any drive is read; the count is raised
				// only for cards newly created in this pass, and it limits new registrations.
				UInt32 fileCount = MapSDEntryCnt();

				if (0 < fileCount)
				{
					_registMapSD = true;
				}

				// Loads the saved entries first so CreateMapSDInfo can find a registered card in
				// the list and attach its drive letter.
				CreateMapSDList();

				// ドライブリスト取得
				string[] drivers = System.IO.Directory.GetLogicalDrives();

				// ドライブの取得
				foreach (string driver in drivers)
				{
					System.IO.DriveInfo di = new System.IO.DriveInfo(driver);
					// Drives that are not ready, such as an empty card reader, are skipped without
					// being examined.
					if (true == di.IsReady)
					{
						// 地図SD判定
						if (true == IsMapSD(driver))
						{
							// 車載機判定
							if (true == IsValidMapSD(driver))
							{
								// "dealerSD対応"
								if (!RestoreSDInfo(driver))
								{
									// RestoreSDInfo returns false only when an NMException
									// occurred; this turns it into a plain Exception, which the
									// catch below logs and rethrows.
									throw new Exception("ディーラー更新SD対応でエラーが発生しました。");
								}
								// Runs after RestoreSDInfo, so any map IDs that RestoreDealerSD
								// rewrote are already on the card when CreateMapSDInfo reads it.
								if (true == IsMapSdExists(driver))
								{
									// 存在する場合、車載機情報生成
									CreateMapSDInfo(driver);
								}
								else
								{
									// 存在しない場合、地図SDの最大数以下では車載機情報を生成
									if (fileCount < ConfigInfo.MaxMapSDCnt)
									{
										// Example: with MaxMapSDCnt 3 and two saved files, the
										// first new card is created and fileCount becomes 3; a
										// second new card then takes the else branch and only sets
										// _isMaxOverMapSD.
										if (MapSDFile_State.CREATE == CreateMapSDInfo(driver))
										{
											fileCount++;
										}
									}
									else
									{
										_isMaxOverMapSD = true;
									}
								}
							}
							else
							{
								// The card is not registered or updated, and the search continues
								// with the next drive.
								_isExistsInValidMapSD = true;
								NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNC_ONLY, "車載機情報が不正です。ドライブ：[{0}]", driver);
							}
						}
					}
				}
			}
			catch (NMException nme)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "MapSDSearch()" + STR_EXCEPTION_STRING, nme);
				throw nme;
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "MapSDSearch()" + STR_EXCEPTION_STRING, ex);
				throw ex;
			}
		}

		/// <summary>
		/// 選択地図SD情報取得
		/// </summary>
		/// <param name="strPid">Pid</param>
		public void GetCurrentMapSD(string strPid)
		{
			// Looks up the list entry by Pid and rebuilds the file name from its Pid and NickName.
			// It loads a new MapSDInfo from that file and initialises its download manager. Only
			// after that does it run SetRecoveryFlg, which reads _currentMapSD. An unknown or
			// empty Pid leaves the current selection unchanged.
			try
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "GetCurrentMapSD() call.");
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "入力情報：[PID:{0}]", strPid);

				if (null != _listMapSD)
				{
					if (!string.IsNullOrEmpty(strPid))
					{
						// リスト検索
						MapSDListInfo listInfo = FindMapSDListInfo(_listMapSD, strPid);
						if (null != listInfo)
						{
							// パス生成
							string filePath = _mapSDFolder + "\\" + string.Format("{0}_{1}.xml", listInfo.Pid, listInfo.NickName);

							// 指定された情報を読込み
							_currentMapSD = new MapSDInfo(this);
							_currentMapSD.MapSDInfoReader(filePath);
							_currentMapSD.DlMgrMngIns.Initialize();

							// 復旧処理有無確認
							SetRecoveryFlg();
						}
					}
				}
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "GetCurrentMapSD()" + STR_EXCEPTION_STRING, ex);
				throw ex;
			}
		}

		/// <summary>
		/// ニックネーム変更
		/// </summary>
		/// <param name="strPid">Pid</param>
		/// <param name="strNickName">変更後ニックネーム</param>
		public void ChangeNickName(string strPid, string strNickName)
		{
			// The new nickname is written into the file before it is renamed. The list entry and a
			// loaded current map are updated only after File.Move succeeds. Example: Pid "P1"
			// renamed from "P1" to "Car" moves "P1_P1.xml" to "P1_Car.xml".
			try
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "ChangeNickName() call.");
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "入力情報：[PID:{0}, NickName:{1}]", strPid, strNickName);

				if (null != _listMapSD)
				{
					// リスト検索
					if (!string.IsNullOrEmpty(strPid) && !string.IsNullOrEmpty(strNickName))
					{
						// リスト検索
						MapSDListInfo listInfo = FindMapSDListInfo(_listMapSD, strPid);
						if (null != listInfo)
						{
							// パス生成
							string befPath = _mapSDFolder + "\\" + string.Format("{0}_{1}.xml", listInfo.Pid, listInfo.NickName);

							// 地図SD情報ファイル読込み
							MapSDInfoFile mapSDInfoFile = new MapSDInfoFile();
							mapSDInfoFile.FilePath = befPath;

							// ニックネーム変更
							mapSDInfoFile.UpdateNickName(strNickName);

							// ファイル名の変更
							string afterPath = _mapSDFolder + "\\" + string.Format("{0}_{1}.xml", listInfo.Pid, strNickName);
							// File.Move throws if a file with the target name already exists, so
							// the catch below logs and rethrows it.
							File.Move(befPath, afterPath);
							NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "変更前：[{0}], 変更後：[{1}]", befPath, afterPath);

							// リストのニックネームを変更する
							listInfo.NickName = strNickName;

							// 選択地図SDの場合には再読込みを行なう
							if (true == IsCurrentMap(strPid))
							{
								NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "選択中地図SDの変更");
								// Reloads from the new path so the current selection reflects the
								// renamed file.
								_currentMapSD.MapSDInfoReader(afterPath);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "ChangeNickName()" + STR_EXCEPTION_STRING, ex);
				throw ex;
			}
		}

		/// <summary>
		/// 地図SD情報削除
		/// </summary>
		/// <param name="strPid">Pid</param>
		public void DeleteMapSD(string strPid)
		{
			// Removes the card's download folder under the configured DownloadFolder, then every
			// "<Pid>_*.xml" file, then the list entries with that Pid. It clears the current
			// selection if that card was selected. Steps that completed before an exception are
			// not undone.
			try
			{
	            NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "DeleteMapSD() call.");
	            NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "入力情報：[PID:{0}]", strPid);

				if (null != _listMapSD)
				{
					// リスト検索
					if (!string.IsNullOrEmpty(strPid))
					{
						// リスト検索
						MapSDListInfo listInfo = FindMapSDListInfo(_listMapSD, strPid);
						if (null != listInfo)
						{
							// 削除対象：ダウンロードフォルダ
                            string targetDlPath = SetFunc.GetInstance().DownloadFolder + "\\" + strPid;
							FolderMng.GetInstance().DeleteFolder(targetDlPath);

							// 削除対象：MapSD
							FolderMng.GetInstance().DeleteFile(_mapSDFolder, strPid + "_*.xml");

							//リスト情報削除
							for (int i = _listMapSD.Count - 1; i >= 0; i--)
							{
								// Walks backwards so removing an entry does not shift the indexes
								// still to be visited.
								if (_listMapSD[i].Pid == strPid)
								{
									_listMapSD.Remove(_listMapSD[i]);
								}
							}

							// 選択地図SDを削除した場合は、選択地図SDもNULLで上書き
							if (true == IsCurrentMap(strPid))
							{
								NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "選択中地図SDの削除");

								// 削除
								_currentMapSD = null;
							}
						}
					}
				}
			}
			catch (IOException ioex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "DeleteMapSD()" + STR_EXCEPTION_STRING, ioex);

				UInt32 HResult = (UInt32)Marshal.GetHRForException(ioex);
				// A file-in-use failure while deleting is reported as an NMException with the
				// download destination as its message argument; other IO errors are rethrown
				// unchanged.
				if (HRESULT_SHARING_VIOLATION == HResult)
				{
					List<string> listMsgArgs = new List<string>();
					listMsgArgs.Add("ダウンロード先");

					throw new NMException("", NMException.ERRKIND.APPERR, listMsgArgs, ioex);
				}
				throw ioex;
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "DeleteMapSD()" + STR_EXCEPTION_STRING, ex);
				throw ex;
			}
		}

		/// <summary>
		/// 地図SD取外し
		/// </summary>
		/// <param name="strPid">Pid</param>
		public bool MapSDDetach(string strPid)
		{
			//変数
			bool isRet = false;

			// Returns true only when the native SdTakeOff call returns 0. The drive letter is then
			// cleared from the list entry and, for the current card, from its drive fields. The
			// card stays registered.
			try
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "MapSDDetach() call.");
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "入力情報：[PID:{0}]", strPid);

				if (null != _listMapSD)
				{
					// リスト検索
					if (!string.IsNullOrEmpty(strPid))
					{
						MapSDListInfo listInfo = FindMapSDListInfo(_listMapSD, strPid);

						// DriveLetter is expected in the "(E:)" form written by CreateMapSDInfo,
						// so character index 1 is the letter itself.
						if (null != listInfo)
						{
							// 識別ドライブID設定
							char[] cDriveId_work = listInfo.DriveLetter.ToCharArray(1, 1);

							// ネイティブ側IF取外し処理呼出し実施
							int retSdTakeOff = _nativeIf.SdTakeOff(cDriveId_work[0]);

							// 正常判定
							if (0 == retSdTakeOff)
							{
								// ドライブ文字情報削除
								listInfo.DriveLetter = string.Empty;

								// 選択地図SDを取外した場合は、選択地図SDのドライブ情報もクリア
								if (true == IsCurrentMap(strPid))
								{
									_currentMapSD.DriveLetter = string.Empty;
									_currentMapSD.DriveNo = string.Empty;
									_currentMapSD.SdMount = false;
								}

								isRet = true;
							}
						}
					}
				}
			}
			catch (NMException obj_nmex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "MapSDDetach()" + STR_EXCEPTION_STRING, obj_nmex);

				// An NMException from the native call is wrapped in a plain Exception, so callers
				// of this method never receive NMException.
				throw new Exception("nmutilで例外発生", obj_nmex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "MapSDDetach()" + STR_EXCEPTION_STRING, ex);
				throw ex;
			}

			return isRet;
		}

		/// <summary>
		/// 地図SDリスト検索
		/// </summary>
		/// <param name="mapSDList">地図SDリスト</param>
		/// <param name="strPid">Pid</param>
		/// <returns>地図SD情報</returns>
		public MapSDListInfo FindMapSDListInfo(List<MapSDListInfo> mapSDList, string strPid)
		{
			// Returns the first entry whose Pid matches exactly, or null; the list must not be
			// null.
			return mapSDList.Find(listInfo => (listInfo.Pid == strPid));
		}

		/// <summary>
		/// 地図SDチェック
		/// </summary>
		/// <param name="strDrive">ドライブNo</param>
		/// <returns>判定結果</returns>
		public bool IsMapSD(string strDrive)
		{
			// Only the first character of the drive string is passed to the native check; for
			// example "E:\" becomes 'E'.
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "入力情報：[ドライブNo:{0}]", strDrive);

			//変数
			bool blRet = false;

			// ドライブ情報取得
			char[] cDrive = strDrive.ToCharArray(0, 1);
			blRet = _nativeIf.CheckMapSD(cDrive[0]);

			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "地図SD判定：[{0}]", blRet.ToString());

			return blRet;
		}

		/// <summary>
		/// 地図SD情報生成
		/// </summary>
		/// <param name="strDrive">ドライブNo</param>
		/// <returns>地図SD作成状態</returns>
		public MapSDFile_State CreateMapSDInfo(string strDrive)
		{
			// Reads the card's identity and version data through the native interface into a
			// MapSDInfoFile. If an info file for that Pid exists, it updates that file and the
			// list entry's drive letter. Otherwise it creates "<Pid>_<Pid>.xml" and adds a list
			// entry. Either way it ends with RestoreFile. _listMapSD must already exist.
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "入力情報：[ドライブNo:{0}]", strDrive);

			//変数
			MapSDFile_State state;
			MapSDInfoFile mapSDInfoFile = new MapSDInfoFile();
			MapSDListInfo mapSDListInfo = null;

			// ドライブ情報取得
			char[] cDrive = strDrive.ToCharArray(0, 1);

			// 地図ID情報取得
			Hashtable mapIdInfo = _nativeIf.GetMapSDIdInfo(cDrive[0]);
            mapSDInfoFile.ModelNo = (string)mapIdInfo["Model"];
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "機種コード：[{0}]", mapSDInfoFile.ModelNo);
			mapSDInfoFile.SerialNo = (string)mapIdInfo["Serial"];
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "シリアルNo：[{0}]", mapSDInfoFile.SerialNo);

			NmMapSDInfo nmMapSDInfo = new NmMapSDInfo();
			nmMapSDInfo.Initialize(cDrive[0]);

			mapSDInfoFile.IdCode = nmMapSDInfo.IDCode;
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "IDコード：[{0}]", mapSDInfoFile.IdCode);

			mapSDInfoFile.PkgVersion = nmMapSDInfo.PackageVersion;
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "プログラムパッケージバージョン：[{0}]", mapSDInfoFile.PkgVersion);
			
			mapSDInfoFile.ProgramVersion = nmMapSDInfo.ProgramVersion;
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "プログラムバージョン取得");
			foreach (NmProgramVersion ver in mapSDInfoFile.ProgramVersion)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "NAME：[{0}], VER：[{1}]", ver.Id, ver.Version);
			}

			mapSDInfoFile.InitMapId = nmMapSDInfo.MapInitId;
			mapSDInfoFile.AllMapId = nmMapSDInfo.MapAllUpdateId;
			mapSDInfoFile.DifMapId = nmMapSDInfo.MapDiffUpdateId;
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "初期地図商品ID：[{0}]", (string)mapSDInfoFile.InitMapId["VERSION"]);
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "全更新地図商品ID：[{0}]", (string)mapSDInfoFile.AllMapId["VERSION"]);
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "差分更新地図商品ID：[{0}]", (string)mapSDInfoFile.DifMapId["VERSION"]);

			mapSDInfoFile.InitMapVersion = nmMapSDInfo.MainMapInitVer;
			mapSDInfoFile.BaseMapVersion = nmMapSDInfo.MainMapBaseVer;
			mapSDInfoFile.DiffMapVersion = nmMapSDInfo.MainMapDiffUpdateVer;
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "主要地図初期地図バージョン：[{0}]", mapSDInfoFile.InitMapVersion);
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "主要地図基点地図バージョン：[{0}]", mapSDInfoFile.BaseMapVersion);
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "主要地図差分更新地図バージョン：[{0}]", mapSDInfoFile.DiffMapVersion);

			// 地図SD空き容量取得
            string mapsdPath = string.Format(@"{0}:\UPDATE\{1}", cDrive[0].ToString(), mapSDInfoFile.IdCode);
            // Free space is measured on the "<drive>:\UPDATE\<IdCode>" path and stored as a
            // decimal string.
            ulong freesize = NmPCInformation.GetDiskFreeSpace(mapsdPath);

            mapSDInfoFile.MapSDFreeSpace = freesize.ToString();
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "地図SD空きサイズ：[{0}]", mapSDInfoFile.MapSDFreeSpace);

			// ソフトウェア名称取得
			mapSDInfoFile.SoftwareName = nmMapSDInfo.SoftwareName;
			NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "ソフトウェア名称：[{0}]", mapSDInfoFile.SoftwareName);

			//　地図更新情報取得									
			mapSDInfoFile.MapUpdInfo = nmMapSDInfo.MapUpdInfo;
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：利用開始日[{0}]", mapSDInfoFile.MapUpdInfo["ACTIVATEDATE"].ToString());
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：無償全更新実施日[{0}]", mapSDInfoFile.MapUpdInfo["FREEUPDATEDATE"].ToString());
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：有償全更新実施日[{0}]", mapSDInfoFile.MapUpdInfo["PAIDUPDATEDATE"].ToString());
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：Web更新実施日[{0}]", mapSDInfoFile.MapUpdInfo["WEBUPDATEDATE"].ToString());
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：Web更新管理取得年月日[{0}]", mapSDInfoFile.MapUpdInfo["WEBUPDATEADMINDATE"].ToString());
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：市販系利用開始日[{0}]", mapSDInfoFile.MapUpdInfo["MARKETDEVSTARTDATE"].ToString());
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：Reserve1[{0}]", mapSDInfoFile.MapUpdInfo["RESERVE1"].ToString());
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：Reserve2[{0}]", mapSDInfoFile.MapUpdInfo["RESERVE2"].ToString());
			NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "地図更新情報：改ざん検出キー[{0}]", mapSDInfoFile.MapUpdInfo["DETECTIONKEY"].ToString());

			// The Pid is model code followed by serial number; for example model "M1" and serial
			// "S001" give "M1S001".
			mapSDInfoFile.Pid = mapSDInfoFile.ModelNo + mapSDInfoFile.SerialNo;
			if (IsExists(mapSDInfoFile.Pid))
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "地図SD登録済み更新");

				//既存地図SD情報ファイルのパスを取得
				mapSDInfoFile.FilePath = GetMapSDFilePath(mapSDInfoFile.Pid);
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "地図SD情報ファイル：[{0}]", mapSDInfoFile.FilePath);

				//地図SD情報ファイル更新
				mapSDInfoFile.UpdateMapSDFile();

				// "物販SD対応"
				if (mapSDInfoFile.IsRestoreSalesMapSD)
				{
					// A failure here is logged as a warning and does not stop registration.
					try
					{
						// PID情報取得
						string delPath = System.IO.Path.Combine(SetFunc.GetInstance().DownloadFolder, mapSDInfoFile.Pid);

						// 地図ダウンロードデータの削除
						NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "物販SD対応:ダウンロードデータ削除します。[{0}]", delPath);
						FolderMng.GetInstance().DeleteFolder(delPath);
					}
					catch
					{
						// エラーの場合には単純にログを吐いて正常と判断する
						NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNC_ONLY, "物販SD対応:ダウンロードデータの削除でエラーが発生しました。");
					}
				}

				//リスト情報が存在するか確認
				mapSDListInfo = FindMapSDListInfo(_listMapSD, mapSDInfoFile.Pid);
				// The list entry can be missing if the file appeared after CreateMapSDList ran;
				// then only the file is updated.
				if (null != mapSDListInfo)
				{
					// ドライブ情報変更
					mapSDListInfo.DriveLetter = string.Format("({0}:)", cDrive[0].ToString());
				}	

				state = MapSDFile_State.UPDATE;
			}
			else
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "地図SD新規登録");

				//地図SD情報ファイル格納フォルダ生成
				FolderMng.GetInstance().CreateFolder(_mapSDFolder);

				//ニックネーム初期設定
				mapSDInfoFile.NickName = mapSDInfoFile.Pid;

				// 完了区分初期設定
				mapSDInfoFile.EndStatus = ((uint)MapSD_Status.MAPSD_REG_FINISH).ToString();

				//地図SD情報ファイルパス+ファイル名を生成
				string fileName = string.Format("{0}_{1}.xml", mapSDInfoFile.Pid, mapSDInfoFile.NickName);
				mapSDInfoFile.FilePath = System.IO.Path.Combine(_mapSDFolder, fileName);

				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "地図SD情報ファイル：[{0}]", mapSDInfoFile.FilePath);

				//地図SD情報ファイル作成
				mapSDInfoFile.CreateMapSDFile();

				//リストへ格納
				mapSDListInfo = new MapSDListInfo();
				mapSDListInfo.Pid = mapSDInfoFile.Pid;
				mapSDListInfo.NickName = mapSDInfoFile.NickName;
				mapSDListInfo.DriveLetter = string.Format("({0}:)", cDrive[0].ToString());
				_listMapSD.Add(mapSDListInfo);

				state = MapSDFile_State.CREATE;
			}

			//地図SDの整合性確認
			RestoreFile(cDrive[0], mapSDInfoFile);

			return state;
		}

		/// <summary>
		/// 地図SD情報修正
		/// </summary>
		/// <param name="befFilePath">地図SD情報ファイルパス</param>
		/// <param name="strPkgVersionDL">プログラムパッケージバージョン（ダウンロード）</param>
		/// <param name="listProgramVersionDL">プログラムバージョンリスト（ダウンロード）</param>
		public void ChangeDLInfo(string befFilePath, string strPkgVersionDL, List<NmProgramVersion> listProgramVersionDL)
		{
			// Writes the download package and program versions into the given info file, reads
			// them back, and copies the re-read values into the current card. This keeps the
			// in-memory selection matching the file and requires GetCurrentMapSD to have run.
			try
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "ChangeDLInfo() call.");

				//入力情報出力用変数生成
				string strProgramVersionInfo = string.Empty;
				foreach (NmProgramVersion item in listProgramVersionDL)
				{
					// Builds "Id:Version " pairs only for the log line; for example two entries
					// give "A:1 B:2 ".
					strProgramVersionInfo += item.Id + ":" + item.Version + " ";
				}

				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "入力情報：[PkgVersion:{0}, ProgramVersion:{1}]", strPkgVersionDL, strProgramVersionInfo);

				//ダウンロード先情報の変更
				MapSDInfoFile mapSDInfoFile = new MapSDInfoFile();
				mapSDInfoFile.FilePath = befFilePath;
				
				//ダウンロード先情報変更
				mapSDInfoFile.UpdateDLInfo(strPkgVersionDL, listProgramVersionDL);

				//ダウンロード先情報再取得
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "選択中地図SDの再読み込み");
				mapSDInfoFile.ReadDLInfo();

				//ダウンロード先情報再格納
				_currentMapSD.setDLInfo(mapSDInfoFile.PkgVersionDL, mapSDInfoFile.ProgramVersionDL);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "ChangeDLInfo()" + STR_EXCEPTION_STRING, ex);
				throw ex;
			}
		}

        /// <summary>
        /// SD情報復旧
        /// </summary>
        /// <param name="strDrive">ドライブNo</param>
		public bool RestoreSDInfo(string strDrive)
		{
			// Returns false only when an NMException occurs; other exceptions, such as an index
			// error in RestoreDealerSD, propagate to the caller. The result is true whether or not
			// a repair was needed.
			try
			{
				// 復旧対象地図SDドライブ取得
				char[] cDrive = strDrive.ToCharArray(0, 1);

				// 地図SD情報取得
				NmMapSDInfo nmMapSDInfo = new NmMapSDInfo();
				nmMapSDInfo.Initialize(cDrive[0]);

				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "初期地図商品ID：[{0}]", (string)nmMapSDInfo.MapInitId["VERSION"]);
				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "全更新地図商品ID：[{0}]", (string)nmMapSDInfo.MapAllUpdateId["VERSION"]);
				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "差分更新地図商品ID：[{0}]", (string)nmMapSDInfo.MapDiffUpdateId["VERSION"]);

				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "主要地図初期地図バージョン：[{0}]", nmMapSDInfo.MainMapInitVer);
				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "主要地図基点地図バージョン：[{0}]", nmMapSDInfo.MainMapBaseVer);
				NMLOG.WriteLog(NMLOG.LOGTYPE.PARA1, NMLOG.FUNCTYPE.FUNC_ONLY, "主要地図差分更新地図バージョン：[{0}]", nmMapSDInfo.MainMapDiffUpdateVer);

				// ディーラー更新SD修復
				if (RestoreDealerSD(cDrive[0], nmMapSDInfo))
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "ディーラー更新SD対応を行ないました。");
				}
				return true;
			}
			catch (NMException nmEx)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "RestoreSDInfo()" + STR_EXCEPTION_STRING, nmEx);
				return false;
			}
		}

		/// <summary>
		/// 選択中の地図SDに関して、復旧処理が必要かチェック
		/// 地図更新処理が行なわれていた場合には、一時バックアップフォルダに残っている。
		/// 復旧処理が必要な場合には、"IsRecovery"にtrue、不要な場合にはfalse
		/// となる。
		/// </summary>
		public void SetRecoveryFlg()
		{
			// パス情報生成
			string tempPath = FolderMng.GetInstance().TempBackFolder(SetFunc.GetInstance().TempFolder, _currentMapSD.Pid);

			// バックアップフォルダ存在チェック
			DirectoryInfo diTemp = new DirectoryInfo(tempPath);

			// 存在する場合
			bool flg = false;
			// The recovery flag comes from the temporary backup folder for the current Pid; the
			// download-folder call runs only when that folder calls for recovery, and its return
			// value is not used.
			flg = FolderMng.GetInstance().IsRecoveryDir(diTemp);

			// 復旧処理が必要と判定した場合には、残存しているダウンロードフォルダの情報を
			// もとに、復旧に必要な情報を作成する。
			if (true == flg)
			{
				FolderMng.GetInstance().IsRecoveryDownloadDir(_currentMapSD.DownloadFolder, tempPath);
			}

			// 設定
			_currentMapSD.IsRecovery = flg;
		}
		#endregion

		#region Private
		/// <summary>
		/// 地図SDリスト情報生成
		/// </summary>
		private void CreateMapSDList()
		{
			//変数
			MapSDListInfo mapSDEntryList = null;

			// Rebuilds list entries from file names alone, without reading the files. A missing
			// folder leaves the list empty and is logged as a warning.
			DirectoryInfo diInfo = new DirectoryInfo(_mapSDFolder);

			if (diInfo.Exists)
			{
				string[] pathArray = System.IO.Directory.GetFiles(_mapSDFolder, "*_*.xml");
				string fileName = string.Empty;
				int pos;
				
				foreach (string path in pathArray)
				{
					fileName = System.IO.Path.GetFileNameWithoutExtension(path);
					// Splits at the first underscore, so a Pid cannot contain one but a nickname
					// can; for example "M1S001_My_Car" gives Pid "M1S001" and nickname "My_Car".
					pos = fileName.IndexOf("_");
					
					NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "登録済みファイル：[{0}]", fileName);

					mapSDEntryList = new MapSDListInfo();
					mapSDEntryList.Pid = fileName.Substring(0, pos);
					mapSDEntryList.NickName = fileName.Substring(pos + 1);
					_listMapSD.Add(mapSDEntryList);
				}
			}
			else
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNC_ONLY, "地図SD情報格納フォルダが見当たりません。:{0}", _mapSDFolder);
			}
		}

		/// <summary>
		/// 地図SD情報ファイル存在チェック
		/// </summary>
		/// <param name="strPid">検索条件</param>
		/// <returns>判定結果</returns>
		private bool IsExists(string strPid)
		{
			//変数
			bool blRet = false;

			//変数
			string strFind = string.Format("{0}_*.xml", strPid);

			// True as soon as one "<Pid>_*.xml" file exists; a missing folder counts as not
			// registered.
			if (System.IO.Directory.Exists(_mapSDFolder))
			{
				string[] pathArray = System.IO.Directory.GetFiles(_mapSDFolder, strFind);
				
				foreach (string path in pathArray)
				{
					blRet = true;
					break;
				}
			}

			return blRet;
		}

		/// <summary>
		/// 地図SD情報ファイルパス取得
		/// </summary>
		/// <param name="strPid">検索条件</param>
		/// <returns>地図SD情報ファイルパス</returns>
		private string GetMapSDFilePath(string strPid)
		{
			//変数
			string strFilePath = string.Empty;

			//変数
			string strFind = string.Format("{0}_*.xml", strPid);

			// Returns the first "<Pid>_*.xml" path found, or an empty string when there is none.
			if (System.IO.Directory.Exists(_mapSDFolder))
			{
				string[] pathArray = System.IO.Directory.GetFiles(_mapSDFolder, strFind);
				
				foreach (string path in pathArray)
				{
					strFilePath = path;
					break;
				}
			}
			else
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.FUNC_ONLY, "地図SD情報ファイル格納フォルダが見当たりません。:{0}", _mapSDFolder);
			}

			return strFilePath;
		}

		/// <summary>
		/// 地図SD情報ファイル件数取得
		/// </summary>
		/// <returns>リストファイル数</returns>
		private UInt32 MapSDEntryCnt()
		{
			// Counts the same "*_*.xml" pattern that CreateMapSDList loads, so the count and the
			// loaded list agree for one folder state.
			UInt32 fileCount = 0;

			DirectoryInfo diInfo = new DirectoryInfo(_mapSDFolder);

			// 存在する場合
			if (diInfo.Exists)
			{
				// ファイル配下のMapSD情報を取得
				fileCount = (UInt32)System.IO.Directory.GetFiles(_mapSDFolder, "*_*.xml").Length;
			}

			return fileCount;
		}
	
		/// <summary>
		/// 指定されたMapSDが、現地図SDかどうかを調査
		/// </summary>
		/// <param name="strPid">調査対象地図SD[PID]</param>
		/// <returns>True;現地図SD False; 現地図SDではない</returns>
		private bool IsCurrentMap(string strPid)
		{
			// False when no card is selected, so callers can use it before touching _currentMapSD.
			bool blRet = false;

			if (null != _currentMapSD && _currentMapSD.Pid == strPid)
			{
				blRet = true;
			}

			return blRet;
		}

		/// <summary>
		/// 地図SD存在チェック
		/// </summary>
		/// <param name="strDrive">ドライブNo</param>
		/// <returns></returns>
		private bool IsMapSdExists(string strDrive)
		{
			// ドライブ情報取得
			char[] cDrive = strDrive.ToCharArray(0, 1);
			// 地図ID情報取得
			Hashtable mapIdInfo = _nativeIf.GetMapSDIdInfo(cDrive[0]);
			// Uses the same model-plus-serial Pid as CreateMapSDInfo, so it checks for the file
			// that method would update.
			String modelNo = (string)mapIdInfo["Model"];
			String serialNo = (string)mapIdInfo["Serial"];

			// 存在チェック
			return IsExists(modelNo + serialNo);
		}

		/// <summary>
		/// 正規地図情報チェック
		/// </summary>
		/// <param name="strDrive">ドライブNo</param>
		/// <returns></returns>
		private bool IsValidMapSD(string strDrive)
		{
			bool isValid = false;

			// ドライブ情報取得
			char[] cDrive = strDrive.ToCharArray(0, 1);

			// Initialize is called on the instance before CheckMapSD2, and the drive letter is
			// also passed to CheckMapSD2.
			NmMapSDInfo nmMapSDInfo = new NmMapSDInfo();
			nmMapSDInfo.Initialize(cDrive[0]);
			
			isValid = nmMapSDInfo.CheckMapSD2(cDrive[0]);

			return isValid;
		}

		/// <summary>
		/// 整合エラー判定
		/// </summary>
		/// <param name="cDriveId">復旧ドライブ文字</param>
		/// <param name="mapSDInfoFile">地図SD情報ファイル情報</param>
		/// <returns>判定結果True; : 整合エラー False; : 整合エラーでない</returns>
		private bool IsMismatch(char cDriveId, MapSDInfoFile mapSDInfoFile)
		{
			// Returns true when the all-update map ID's version is non-empty or when
			// "<drive>:\DBDIR\EDMMAP" is missing. Example: an empty version with the file present
			// gives false and no repair is done.
			bool isRet = false;

			string filePath = string.Format(@"{0}:\DBDIR\", cDriveId) + _mismatchFileEDMMAP;

			//全更新地図の適用状態判定
			if ((string)mapSDInfoFile.AllMapId["VERSION"] != string.Empty)
			{
				isRet = true;
			}

			//地図SDのファイル判定
			if (!File.Exists(filePath))
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "整合処理：ファイルなし");
				isRet = true;
			}
			
			return isRet;
		}
		
		/// <summary>
		/// 整合エラー修正
		/// </summary>
		/// <param name="cDriveId">復旧ドライブ文字</param>
		/// <param name="mapSDInfoFIle">地図SD情報ファイル情報</param>
		private void RestoreFile(char cDriveId, MapSDInfoFile mapSDInfoFIle)
		{
			// Starts as true so that the no-mismatch path ends with _isRestoreMapSDError false.
			bool restorelFlg = true;

			// 整合処理状態初期化
			_isRestoreMapSDError = false;
			_isRestoreMapSD = false;

			// Repair order: delete the consistency file, clear the read-only attribute on DBDIR,
			// then recreate the file there through _mpupmodule. Each step runs only if the
			// previous one did not fail.
			try
			{
				if (IsMismatch(cDriveId, mapSDInfoFIle) == true)
				{
					// 整合エラー検知：整合ファイル削除後に再作成
					NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, "整合処理：[{0}] ", (string)mapSDInfoFIle.AllMapId["VERSION"]);

					// 不整合ファイルのパス生成
					string filePath = string.Format(@"{0}:\DBDIR\", cDriveId);
					string target = filePath + _mismatchFileEDMMAP;

					// 不整合ファイル削除
					try
					{
						FolderMng.GetInstance().DeleteFile(target);
					}
					catch (IOException ioex)
					{
						restorelFlg = false;

						NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "RestoreFile()" + STR_EXCEPTION_STRING, ioex);

						// With the throw flag off, the failure is only logged and recorded, and
						// the remaining steps are skipped.
						if (true == _restoreExceptionThrowFlg)
						{
							UInt32 HResult = (UInt32)Marshal.GetHRForException(ioex);
							// A file-in-use failure is rethrown as an NMException naming the file;
							// this exception also passes through the outer catch, so it is logged
							// twice.
							if (HRESULT_SHARING_VIOLATION == HResult)
							{
								List<string> listMsgArgs = new List<string>();
								listMsgArgs.Add(target);

								throw new NMException("", NMException.ERRKIND.APPERR, listMsgArgs, ioex);
							}
							throw ioex;
						}
					}
					catch (Exception ex)
					{
						restorelFlg = false;

						NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "RestoreFile()" + STR_EXCEPTION_STRING, ex);
						if (true == _restoreExceptionThrowFlg)
						{
							throw ex;
						}
					}

					// 不整合ファイル削除に成功した場合のみ
					if (true == restorelFlg)
					{
						try
						{
							//地図SDのREAD-Only属性を解除する
							DirectoryInfo dt_di = new System.IO.DirectoryInfo(filePath);
							if (dt_di.Exists == true)
							{
								FolderMng.GetInstance().RemoveReadonlyAttribute(dt_di, FileAttributes.Normal);
							}

							_mpupmodule.MapCreateFile(filePath);
						}
						catch (Exception ex2)
						{
							restorelFlg = false;

							NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "RestoreFile()" + STR_EXCEPTION_STRING, ex2);
							if (true == _restoreExceptionThrowFlg)
							{
								throw ex2;
							}
						}

						if (true == restorelFlg)
						{
							_isRestoreMapSD = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				restorelFlg = false;
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "RestoreFile()" + STR_EXCEPTION_STRING, ex);
				if (true == _restoreExceptionThrowFlg)
				{
					throw ex;
				}
			}

			// The flag is false when restoration ran without error, including when no mismatch was
			// found, and true when a step failed.
			_isRestoreMapSDError = !restorelFlg;
		}

		/// <summary>
		/// ディーラー更新SD復旧処理
		/// </summary>
		/// <param name="cDriveId">復旧ドライブ文字</param>
		/// <param name="nmMapSDInfo">地図SD情報</param>
		private bool RestoreDealerSD(char cDriveId, NmMapSDInfo nmMapSDInfo)
		{
			// Applies only to cards whose IDCode maps to the dealer model maker. A repair is
			// needed when the map portion of the initial map ID differs from the main initial map
			// version. It is also needed when the highest item version in the three IDs differs
			// from the highest of the three main map versions.
			bool barRet = false;

			try
			{
				// ディーラー車UPDATEの場合
				if (NmUtil.MODELMAKER.DEALER == NmUtil.GetModelMaker2(nmMapSDInfo.IDCode))
				{
					// 地図IDに付加されているバージョン情報と整合性があるか確認
					if (nmMapSDInfo.MapInitId["VERSION"].ToString().Substring(2, 8) != nmMapSDInfo.MainMapInitVer)
					{
						barRet = true;
					}

					// Both sides go through MaxMapVersion's integer-to-string conversion, so
					// leading zeros do not cause a mismatch on their own.
					if (MaxMapItemVersion((string)nmMapSDInfo.MapInitId["VERSION"],
									(string)nmMapSDInfo.MapAllUpdateId["VERSION"],
									(string)nmMapSDInfo.MapDiffUpdateId["VERSION"]) != MaxMapVersion(nmMapSDInfo.MainMapInitVer,
																													nmMapSDInfo.MainMapBaseVer,
																													nmMapSDInfo.MainMapDiffUpdateVer))
					{
						barRet = true;
					}
				}

				if (barRet)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.STANDARD, NMLOG.FUNCTYPE.FUNC_ONLY, string.Format("ディーラー更新SD修復：[{0}]", cDriveId));

					// 地図IDを、補正する
					// 初期地図情報を最優先とし、各地図のバージョンをセットする
					string mapIdInfo = nmMapSDInfo.MapInitId["VERSION"].ToString();
					// 地図IDの地図部分を削除
					mapIdInfo = mapIdInfo.Remove(2, 8);
					// 地図商品IDを挿入する
					mapIdInfo = mapIdInfo.Insert(2, nmMapSDInfo.MainMapInitVer);

					// 初期地図情報設定
					_nativeIf.SetMapUpdateID(0, cDriveId, mapIdInfo);
					//アプリから地図バージョンが取出せないため、補正値は空とする
					// 全更新地図情報設定
					_nativeIf.SetMapUpdateID(1, cDriveId, string.Empty);
					// 差分更新地図情報設定
					_nativeIf.SetMapUpdateID(2, cDriveId, string.Empty);
				}
			}
			catch (NMException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.FUNC_ONLY, STR_CLASSNAME + ":" + "RestoreDealerSD()" + STR_EXCEPTION_STRING, ex);
				throw ex;
			}

			return barRet;
		}

		/// <summary>
		/// 指定されたアイテムにおいて最大値を返す
		/// </summary>
		/// <param name="initItemVer">初期地図</param>
		/// <param name="allItemVer">全更新地図</param>
		/// <param name="diffItemVer">差分更新地図</param>
		/// <returns>最大バージョン値[yyyymmdd]</returns>
		internal string MaxMapItemVersion(string initItemVer, string allItemVer, string diffItemVer)
		{
			// Only IDs of exactly 16 characters contribute, using characters 2 to 9. Example:
			// "AB20200101CDEFGH", an empty ID and "AB20210101CDEFGH" give "20210101".
			string max_init_item_ver = string.Empty;
			string max_all_item_ver = string.Empty;
			string max_diff_item_ver = string.Empty;

			if (initItemVer.Length == 16)
			{
				max_init_item_ver = initItemVer.Substring(2, 8);
			}

			if (allItemVer.Length == 16)
			{
				max_all_item_ver = allItemVer.Substring(2, 8);
			}

			if (diffItemVer.Length == 16)
			{
				max_diff_item_ver = diffItemVer.Substring(2, 8);
			}

			return MaxMapVersion(max_init_item_ver, max_all_item_ver, max_diff_item_ver);
		}

		/// <summary>
		/// 最大バージョン情報を取得する
		/// </summary>
		/// <param name="initVer">初期地図情報</param>
		/// <param name="allVer">全更新地図情報</param>
		/// <param name="diffVer">差分更新地図情報</param>
		/// <returns>最大バージョン値</returns>
		internal string MaxMapVersion(string initVer, string allVer, string diffVer)
		{
			// Takes the largest of the values that GetMapVersion accepts and returns "0" when none
			// is accepted. Example: "20200101", "00000000" and "abc" give "20200101".
			int maxMapVerNum = 0;
			int mapVerNum = 0;

			// 初期地図情報
			mapVerNum = GetMapVersion(initVer);
			if (mapVerNum != 0)
			{
				maxMapVerNum = mapVerNum;
			}

			// 全更新地図情報
			mapVerNum = GetMapVersion(allVer);
			if (mapVerNum != 0)
			{
				if (mapVerNum > maxMapVerNum)
				{
					maxMapVerNum = mapVerNum;
				}
			}

			// 差分更新地図情報
			mapVerNum = GetMapVersion(diffVer);
			if (mapVerNum != 0)
			{
				if (mapVerNum > maxMapVerNum)
				{
					maxMapVerNum = mapVerNum;
				}
			}

			return maxMapVerNum.ToString();
		}

		/// <summary>
		/// バージョンが正常値か判定を行い、正常な時バージョン値を返す
		/// </summary>
		/// <param name="strVer">地図バージョン情報</param>
		/// <returns>地図バージョン情報値</returns>
		private int GetMapVersion(string strVer)
		{
			// Accepts only eight-character strings other than "00000000" that parse as Int32; any
			// other input gives 0, which MaxMapVersion skips.
			int mapVerNum = 0;
			// 地図バージョンが8文字である事
			// 地図バージョンが00000000でない事
			// 地図バージョンが数値である事
			if (strVer.Length == 8 &&
				strVer.CompareTo("00000000") != 0 &&
				Int32.TryParse(strVer, out mapVerNum))
			{
				return mapVerNum;
			}
			else
			{
				return 0;
			}
		}

		#endregion
		#endregion
	}
}
