/*
 * Finds and prepares working folders under the common application data folder and does file-system
 * housekeeping: it creates, deletes and moves folders, and it clears read-only flags so deletes
 * can succeed. The single instance is built by the static field initializer when the type is first
 * used. Its constructor creates the Settings and Log folders and resets the attributes of
 * everything in them to Normal. Temporary backups live in subfolders named TempBack_<pid>. A
 * subfolder counts as recovery data when its name contains TempBack and it holds UdugInfo.xml.
 * DeleteTempFolder keeps such subfolders unless the PID matches, IsTempFolderRecoveryCheck reports
 * whether any exist, and IsRecoveryDownloadDir checks a backup against the download folder by
 * throwing on a mismatch.
 */
using System;
using System.Security.Principal;
using System.IO;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Ctl
{
	/// <summary>
	/// WelnoRiaフォルダ　情報
	/// </summary>
	public class FolderMng
	{
		#region const

		/// <summary>ルートフォルダ名</summary>
		public const string ROOT_FOLDER = @"\SAU";

		/// <summary>バックアップフォルダ名</summary>
		public const string BACKUP_FOLDER = @"\SAU\BackUp";

		/// <summary>ダウンロードフォルダ名</summary>
		public const string DOWNLOAD_FOLDER = @"\SAU\Download";

		/// <summary>一時フォルダ名</summary>
		public const string TEMP_FOLDER = @"\SAU\Temp";

		/// <summary>アプリケーション共通データ格納フォルダ名</summary>
		public const string SETTINGS_FOLDER = @"\SAU\Settings";

		/// <summary>ログフォルダ名</summary>
		public const string LOG_FOLDER = @"\SAU\Log";

		/// <summary>一時バックアップフォルダ名</summary>
		public const string TEMP_BACK_FOLDER = @"TempBack";



		//バックアップフォルダ名
		public const string BACKUP_FOLDER_NAME = @"バックアップ先";

		//ダウンロードフォルダ名
		public const string DOWNLOAD_FOLDER_NAME = @"ダウンロード先";

		//一時フォルダ名
		public const string TEMP_FOLDER_NAME = @"一時ファイル保存先";

		//SDカード
		public const string SD_FOLDER_NAME = @"SDカード";

		#endregion


		/// <summary>デバック用表示文字列</summary>
		private const string STR_CLASSNAME = "FolderMng";
		/// <summary>Exception発生時表示文字列</summary>
		private const string STR_EXCEPTION_STRING = ":例外発生";


		//アプリケーションデータフォルダ
		private string _aplDataFld = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

		//ダウンロードフォルダ
		private string _downloadFolder = string.Empty;

		//一時フォルダ
		private string _tempFolder = string.Empty;

		//Settingsフォルダパス
		private string _settingsFolder = string.Empty;

		//Logフォルダパス
		private string _logFolder = string.Empty;

		//本クラスのインスタンス
		private static FolderMng _folderInstance = new FolderMng();

		#region プロパティ

		/// <summary>
		/// ダウンロードフォルダ
		/// </summary>
		public string DownloadFolder
		{
			// The download folder and the temp folder are both the application data root itself,
			// not a subfolder under SAU.
			get { return _downloadFolder; }
		}

		/// <summary>
		/// 一時フォルダフォルダ
		/// </summary>
		public string TempFolder
		{
			get { return _tempFolder; }
		}

		/// <summary>
		/// Settingsフォルダ
		/// </summary>
		public string SettingsFolder
		{
			get { return _settingsFolder; }
		}

		/// <summary>
		/// Logフォルダ
		/// </summary>
		public string LogFolder
		{
			get { return _logFolder; }
		}

		/// <summary>
		/// 一時バックアップフォルダ取得
		/// </summary>
		/// <param name="temp">一時フォルダ</param>
		/// <param name="pid">PID</param>
		/// <returns>一時バックアップフォルダ</returns>
		public string TempBackFolder(string temp, string pid)
		{
			// Example: temp "X" and pid "42" give X\TempBack_42.
			return Path.Combine(temp, string.Format("{0}_{1}", TEMP_BACK_FOLDER, pid));
		}

		#endregion

		/// <summary>
		/// WelnoRiaフォルダシングルトンインスタンス取得
		/// </summary>
		/// <returns>WelnoRiaフォルダ　情報</returns>
		public static FolderMng GetInstance()
		{
			return _folderInstance;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private FolderMng()
		{
			// Runs once, inside type initialization, so an exception thrown here surfaces as a
			// TypeInitializationException on first use of FolderMng.
			_downloadFolder = _aplDataFld;
			_tempFolder = _aplDataFld;
			// Plain concatenation is needed here, because the constants start with a backslash and
			// Path.Combine would treat them as rooted and drop the application data part.
			_settingsFolder = _aplDataFld + SETTINGS_FOLDER;
			_logFolder = _aplDataFld + LOG_FOLDER;

			//フォルダ生成
			CreateFolder(_settingsFolder);
			// DirectoryInfo.Create also creates the missing parent SAU folder.
			CreateFolder(_logFolder);

			//既存属性の削除
			DirectoryInfo di = new DirectoryInfo(_settingsFolder);
			if (di.Exists == true)
			{
				// Sets the folder and every file and subfolder in it to Normal, which clears
				// ReadOnly and also any Hidden or System flag.
				RemoveReadonlyAttribute(di, FileAttributes.Normal);
			}
			//既存属性の削除
			DirectoryInfo di2 = new DirectoryInfo(_logFolder);
			if (di2.Exists == true)
			{
				RemoveReadonlyAttribute(di2, FileAttributes.Normal);
			}

		}

		/// <summary>
		/// フォルダ作成
		/// </summary>
		/// <param name="strPath">生成フォルダのフルパス</param>
		public void CreateFolder(string strPath)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL,NMLOG.FUNCTYPE.NOMAL,"入力情報：[Path:({0})]",strPath);
			DirectoryInfo di = new DirectoryInfo(strPath);
			// Create would do nothing for an existing folder anyway; the check only decides
			// whether to write the creation log line.
			if (di.Exists == false)
			{
				di.Create();
				NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL,NMLOG.FUNCTYPE.NOMAL,"フォルダ作成：[{0}]",strPath);
			}
		}

		/// <summary>
		/// フォルダ削除
		/// </summary>
		/// <param name="dirPath">削除するディレクトリのパス</param>
		public void DeleteFolder(string dirPath)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL,NMLOG.FUNCTYPE.NOMAL,"入力情報：[Path:({0})]",dirPath);
			DirectoryInfo di = new DirectoryInfo(dirPath);
			// A missing folder is ignored. Attributes are reset first because a recursive delete
			// fails on read-only entries.
			if (di.Exists == true)
			{
				// 既存属性の削除
				RemoveReadonlyAttribute(di, FileAttributes.Normal);

				// ディレクトリ内削除
				di.Delete(true);
				NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL,NMLOG.FUNCTYPE.NOMAL,"フォルダ削除：[{0}]",dirPath);
			}
		}

		/// <summary>
		/// フォルダの移動
		/// </summary>
		/// <param name="strSrcDirName">移動元のディレクトリ</param>
		/// <param name="strDstDirName">移動先のディレクトリ</param>
		public void MoveFolder(string strSrcDirName, string strDstDirName)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL,NMLOG.FUNCTYPE.NOMAL,"移動元情報：[Path:({0})]移動先情報：[Path:({1})]",
				strSrcDirName,strDstDirName);
			// Directory.Move throws if the destination already exists or is on another volume.
			Directory.Move(strSrcDirName,strDstDirName);

		}

		/// <summary>
		/// 一時フォルダ内削除
		/// </summary>
		/// <param name="dirTempFolderPath">一時フォルダのパス</param>
		/// <param name="deletePID">削除対象の一時バックアップのPID</param>
		public void DeleteTempFolder(string dirTempFolderPath, string deletePID )
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "入力情報：[Path:({0}) PID:({1})]", dirTempFolderPath,deletePID);

			// A missing folder is silently ignored. Every top-level file is deleted, and
			// subfolders are then handled one by one.
			if (Directory.Exists(dirTempFolderPath) == true)
			{
				// ファイル削除
				string[] files = Directory.GetFiles(dirTempFolderPath, @"*");
				foreach (string fileName in files)
				{
					SetReadOnly(false, fileName);
					File.Delete(fileName);

					NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "ファイル削除：[{0}]", fileName);
				}

				// 指定されたパスのサブディレクトリ取得
				DirectoryInfo di = new DirectoryInfo(dirTempFolderPath);
				DirectoryInfo[] subDirectories = di.GetDirectories();
				foreach (DirectoryInfo currSubDirectory in subDirectories)
				{
					// 一時バックに関しては中身を確認し、削除対象なら削除
					if (IsRecoveryDir(currSubDirectory))
					{
						//リカバリ＆PID一致なら削除
						if (deletePID != string.Empty && currSubDirectory.FullName == GetInstance().TempBackFolder(SetFunc.GetInstance().TempFolder, deletePID))
						{
							DeleteFolder(currSubDirectory.FullName);
						}
					}
					else
					{
						// それ以外はそのまま削除
						DeleteFolder(currSubDirectory.FullName);
					}
				}
			}
		}

		/// <summary>
		/// テンポラリフォルダにリカバリが必要なフォルダがあるかないか判定を戻す処理
		/// </summary>
		/// <param name="dirTempFolderPath">一時フォルダのパス</param>
		/// <returns>リカバリが必要なフォルダがあればtrue</returns>
		public bool IsTempFolderRecoveryCheck(string dirTempFolderPath)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "入力情報：[Path:({0})]", dirTempFolderPath);

			bool bRecovery = false;

			var direc = new DirectoryInfo(dirTempFolderPath);
			if (direc.Exists)
			{
				DirectoryInfo dc = new DirectoryInfo(dirTempFolderPath);
				DirectoryInfo[] subDirectories = dc.GetDirectories();
				// The loop checks every subfolder even after a match. The result is true if at
				// least one qualifies, and false when the folder is missing.
				foreach (DirectoryInfo currSubDirectory in subDirectories)
				{
					if (IsRecoveryDir(currSubDirectory))
					{
						bRecovery = true;
					}
				}

			}
			return bRecovery;
		}

		/// <summary>
		/// フォルダがリカバリフォルダかどうか判定
		/// </summary>
		/// <param name="di">判定するフォルダ</param>
		/// <returns>リカバリ判定結果</returns>
		public bool IsRecoveryDir(DirectoryInfo di)
		{
			//無い場合
			if (di.Exists == false)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "リカバリ判定:False[{0}]", di.Name);
				return false;
			}

			//名称チェック
			if (di.Name.IndexOf(TEMP_BACK_FOLDER) < 0)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "リカバリ判定:False[{0}]", di.Name);
				return false;
			}

			//リカバリファイルチェック
			string path = Path.Combine(di.FullName, string.Format("{0}.xml", "UdugInfo"));
			if (File.Exists(path) == false)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "リカバリ判定:False[{0}]", di.Name);
				return false;
			}

			//上記全てクリアならTRUE
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "リカバリ判定:True[{0}]", di.Name);
			return true;
		}

		/// <summary>
		///  リカバリダウンロードフォルダを確認
		/// </summary>
		/// <param name="stDLFolderPath">ダウンロードフォルダのパス</param>
		/// <param name="strBackUpFolderPath">一時バックアップフォルダのパス</param>
		public void IsRecoveryDownloadDir(string stDLFolderPath, string strBackUpFolderPath)
		{
			// Every failure is reported by throwing an Exception, and a normal return means the
			// check passed.
			DirectoryInfo diDL = new DirectoryInfo(stDLFolderPath);
			if(diDL.Exists == false)
			{
				throw new Exception("リカバリ中:DLフォルダがありません");
			}

			//地図情報ファイルを確認
			string mapkey = string.Empty;
			// Only top-level .xml files of the backup folder are read, and a missing backup folder
			// throws. If several files remain after excluding UdugInfo and ProgmgrDetail, the last
			// one returned by GetFiles becomes the key.
			string[] files = Directory.GetFiles(strBackUpFolderPath,"*.xml");
			foreach (string fileName in files)
			{
				//地図情報ファイル以外のファイル(一時連携情報ファイル)以外を抽出
				// udugInfoもあるので判定追加
				if (("UdugInfo" != Path.GetFileNameWithoutExtension(fileName)) && ("ProgmgrDetail" != Path.GetFileNameWithoutExtension(fileName)))
				{
					mapkey = Path.GetFileNameWithoutExtension(fileName);
				}
			}

			//なければ失敗
			if (string.Empty == mapkey)
			{
				throw new Exception("リカバリ中:地図情報ファイルがありません");
			}

			//地図情報ファイルがDLフォルダ内に存在するか
			bool isMap = false;
			// Searches the whole download tree for <mapkey>.status, and any single match is
			// enough.
			files = Directory.GetFiles(stDLFolderPath, String.Format("{0}.status", mapkey), SearchOption.AllDirectories);
			foreach (string fileName in files)
			{
				isMap = true;
			}

			//なければ失敗
			if (false == isMap)
			{
				throw new Exception("リカバリ中:DLフォルダの情報が異なります");
			}
		}

		/// <summary>
		/// ファイル削除(再帰)
		/// </summary>
		/// <param name="dirPath">削除ファイルのフォルダパス</param>
		/// <param name="delFile">削除ファイルの検索パターン</param>
		public void DeleteFile(string dirPath, string delFile)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL,NMLOG.FUNCTYPE.NOMAL,"入力情報：[Path:({0}), File:({1})]",dirPath, delFile);

			if (Directory.Exists(dirPath) == true)
			{
				// ファイル削除
				string[] files = Directory.GetFiles(dirPath, delFile);
				foreach (string fileName in files)
				{
					SetReadOnly(false, fileName);
					File.Delete(fileName);

					NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL,NMLOG.FUNCTYPE.NOMAL,"ファイル削除：[{0}]",fileName);
				}

				// 指定されたパスのサブディレクトリ取得
				DirectoryInfo di = new DirectoryInfo(dirPath);
				DirectoryInfo[] subDirectories = di.GetDirectories();
				foreach (DirectoryInfo currSubDirectory in subDirectories)
				{
					DeleteFile(currSubDirectory.FullName,delFile);
				}
			}
		}

		/// <summary>
		/// ファイル削除(ファイル)
		/// </summary>
		/// <param name="filePath">ファイルパス</param>
		public void DeleteFile(string filePath)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "入力情報：[{0}]", filePath);
			
			// A missing file is ignored.
			if (File.Exists(filePath) == true)
			{
				// ファイル削除
				SetReadOnly(false, filePath);
				File.Delete(filePath);
				NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "ファイル削除：[{0}]", filePath);
			}
		}

		/// <summary>
		/// サブフォルダのみ削除
		/// </summary>
		/// <param name="dirPath">削除ファイルのフォルダパス</param>
		public void DeleteSubFolder(string dirPath)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "入力情報：[Path:({0})]", dirPath);

			// Removes all files and subfolders but keeps dirPath itself.
			if (Directory.Exists(dirPath) == true)
			{
				// ファイル削除
				string[] files = Directory.GetFiles(dirPath, @"*");
				foreach (string fileName in files)
				{
					SetReadOnly(false, fileName);
					File.Delete(fileName);

					NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "ファイル削除：[{0}]", fileName);
				}

				// 指定されたパスのサブディレクトリ取得
				DirectoryInfo di = new DirectoryInfo(dirPath);
				DirectoryInfo[] subDirectories = di.GetDirectories();
				foreach (DirectoryInfo currSubDirectory in subDirectories)
				{
					DeleteFolder(currSubDirectory.FullName);
				}
			}
		}

		/// <summary>
		/// フォルダ配下の読み取り専用属性を削除
		/// </summary>
		/// <param name="dirInfo">フォルダ情報</param>
		/// <param name="attr">設定する属性</param>
		public void RemoveReadonlyAttribute(DirectoryInfo dirInfo, FileAttributes attr)
		{
			// Assigns attr outright, replacing all existing flags rather than clearing only
			// ReadOnly. It works depth-first over the whole tree.
			dirInfo.Attributes = attr;
			foreach (FileInfo file in dirInfo.GetFiles())
			{
				file.Attributes = attr;
			}
			foreach (DirectoryInfo childDir in dirInfo.GetDirectories())
			{
				RemoveReadonlyAttribute(childDir, attr);
			}
		}

		/// <summary>
		/// 読み取り専用ビットの変更
		/// </summary>
		/// <param name="flag">false:解除 true:有効化</param>
		/// <param name="fullPath">対象ファイルパス</param>
		private void SetReadOnly(bool flag, string fullPath)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.NOMAL, NMLOG.FUNCTYPE.NOMAL, "入力情報：[Path:({0})]", fullPath);
			// A missing file is ignored, and the attributes are written only when the ReadOnly bit
			// must change. Example: Archive|ReadOnly with flag false becomes Archive.
			if (File.Exists(fullPath) == true)
			{
				FileAttributes attributes = File.GetAttributes(fullPath);
				if (flag == true)
				{
					if ((attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
					{
						File.SetAttributes(fullPath, attributes | FileAttributes.ReadOnly);
					}
				}
				else
				{
					if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					{
						File.SetAttributes(fullPath, attributes & ~FileAttributes.ReadOnly);
					}
				}
			}
		}
	}
}
