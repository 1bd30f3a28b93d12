/*
 * Reads the first command-line argument to pick one of two executables. Before starting it, the
 * code checks a server-hosted version XML file. Depending on the result, it sends the user to a
 * download page, stops for maintenance, or starts the executable from its own folder. First it
 * makes sure a launcher folder under the common application data folder holds copies of
 * VersionInfo.xml and LauncherSettings.xml, and recopies both from the program folder when their
 * internal versions differ. The saved LastUpdate time goes to the server as If-Modified-Since. A
 * 304 reply takes maintenance flags from the saved copy; a full reply is compared with the local
 * internal version and, when it is not newer, is saved with its Last-Modified time.
 */
#region Using Directives

using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.Security.AccessControl;
using System.Security.Principal;

#endregion

namespace WelnoRia.Launcher
{
    public class Launcher
    {
		#region 定数
		/// <summary>
		/// Holds the LastUpdate time attribute that is sent to the server as If-Modified-Since;
		/// both this file and VERSIONINF_XML are copied from the program folder into the launcher
		/// folder.
		/// </summary>
		private const string _SETTINGS_FILE = "LauncherSettings.xml";
		private const string VERSIONINF_XML = "VersionInfo.xml";
		/// <summary>
		/// Appended to the common application data folder path to form the launcher folder; the
		/// trailing backslash lets file names be appended directly.
		/// </summary>
		private const string _SETTINGS_DER = @"\SAU\Launcher\";		//ランチャ用フォルダ
		private const string _MESSAGE_CAPTION = "WelnoRia";
		private const string _UPDATEMASTER_EXE_NAME = "ELNENO.exe"; 		//Update Master のEXEファイル名
		/// <summary>
		/// Passed unchanged as the command line when the LaunchApp.UpdateMaster executable is
		/// started; the Navimaster executable gets no arguments.
		/// </summary>
		private const string _UPDATEMASTER_EXE_ARGS = "ivan-fpg"; 	//Update Master のEXE に渡す引数
		private const string _NAVIMASTER_EXE_NAME = "Launcher_sv.exe"; 	//Navi Master のEXEファイル名
        
		/// <summary>
		/// These codes appear after the detail label in the connection-failure dialog, and each
		/// marks one failure kind handled in Execute and retryConnect.
		/// </summary>
		private const string _ERROR_CODE_TIMEOUT = "L03001";
        private const string _ERROR_CODE_DNS = "L03002";
		private const string _ERROR_CODE_HTTP407 = "L03003-407";
		private const string _ERROR_CODE_HTTP404 = "L03004-404";
        /// <summary>
        /// Only a prefix: the numeric HTTP status is appended, so a 503 reply becomes L03005-503.
        /// </summary>
        private const string _ERROR_CODE_HTTP50X = "L03005-";
        private const string _ERROR_CODE_HTTPXXX = "L03006";
        /// <summary>
        /// Wrapped in ApplicationException when starting the target executable fails, so Main shows
        /// it as a detail code.
        /// </summary>
        private const string _ERROR_CODE_NOAPL = "L06001";
		
		//バージョン情報ファイルの存在場所
		private const string _SAU_URL = "http://updates.example/jp/ja/support/download/sd/2012/welnoria/WelnoRiaVersion.xml";
		/// <summary>
		/// Chosen when the VersionFileUrl setting is SAU_N; the value SAU selects _SAU_URL, see
		/// GetVersionInfoFileUrl.
		/// </summary>
		private const string _SAU_N_URL = "http://updates.example/jp/ja/support/download/sd/2012/welnoria/n/WelnoRiaVersion_n.xml";

		#endregion 定数
        
		#region public メソッド

		/// <summary>
		/// ランチャ実行メソッド
		/// </summary>
		public void Execute(string[] args)
		{
            //実行するアプリケーションを引数から決定する
            LaunchApp launchApp = this.ParseArguments(args);
            // Stays null when the first download succeeds; otherwise it holds OK, 304 or an error
            // code, and only 304 selects the no-update branch below.
            string strSubCode = null;

            //アプリケーションを実行する引数で無い場合は終了
            if (launchApp == LaunchApp.Unknown)
            {
                // With no recognized first argument the launcher exits with no dialog and without
                // creating or checking the launcher folder.
                return;
            }

			//ランチャ用フォルダが無かった場合は作成 
			createLaunchDir();

			//↓↓Navi対応コード修正（コード見直し）↓↓
			//↓Navi対応(Navi用のバージョンファイルが格納されているかを判定)↓
			//ランチャ用フォルダに配置されているバージョン情報と設定ファイルを
			//配置場所と比較し、相違があればファイルを再配置
			CompSettingFile();
			//↑Navi対応(Navi用のバージョンファイルが格納されているかを判定)↑


			//サーバのバージョンファイルのURL
			string versionFileUrl;
			
			//ランチャ用バージョン情報クラス生成
			VersionInfo localVersionInfo = new VersionInfo();
			//①設定ファイル（ランチャ用フォルダ）から最終ダウンロード日時を
			//　ローカルバージョンファイルクラスに取込
			localVersionInfo.LoadLocalLastUpdate();
			
			//②自端末バージョンファイル（アプリケーション用フォルダ）の内容を
			//　ローカルバージョンファイルクラスに取込
			localVersionInfo.InitializeByLocalFile();
			
			//サーバのバージョンファイルURLを取得
			versionFileUrl = GetVersionInfoFileUrl();
			
			//サーババージョン情報クラス生成
			VersionInfo remoteVersionInfo = new VersionInfo();
			//①設定ファイル（ランチャ用フォルダ）から最終ダウンロード日時を
			//　リモートバージョンファイルクラスに取込
			remoteVersionInfo.LoadLocalLastUpdate();
			
			//Navi用バージョン更新チェック初期化判定時にリトライする処理を追加↓↓
			//③サーババージョンファイルのURLから内容取得を
			//　リモートバージョンファイルクラスに取込（MODIFIED-SINCEヘッダも同時に送信）
            try 
            {
                // remoteVersionInfo must have had LoadLocalLastUpdate called first, because this
                // call parses that time into the If-Modified-Since header and throws if it is
                // missing.
                remoteVersionInfo.InitializeByRemoteFile( versionFileUrl );
			}
            catch (WebException webex)
            {
                // Only DNS, protocol and timeout failures are handled; any other status is
                // rethrown and ends in Main's generic error dialog.
                switch (webex.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                        strSubCode = retryConnect(remoteVersionInfo, versionFileUrl, _ERROR_CODE_DNS);
                        break;
                    // HttpWebRequest reports 304 Not Modified and other non-success statuses as a
                    // WebException with ProtocolError, so an unchanged server file also arrives
                    // here.
                    case WebExceptionStatus.ProtocolError:
                        // For ProtocolError the Response is the HTTP response, and its status
                        // picks the code; 407 and 404 are reported at once without retrying.
                        HttpStatusCode statusCode = ((HttpWebResponse)webex.Response).StatusCode;

                        switch (((int)statusCode).ToString())
                        {
                            case "407":
                                strSubCode = _ERROR_CODE_HTTP407;
                                break;
                            case "404":
                                strSubCode = _ERROR_CODE_HTTP404;
                                break;
                            // 304 is not treated as a failure: the download is skipped and the
                            // saved copy of the version file is used below.
                            case "304":
                                strSubCode = "304";
                                break;
                            default:
                                // Any status whose decimal text starts with 50, for example 503,
                                // is retried under L03005-503; every other status, such as 403, is
                                // retried under L03006.
                                if (((int)statusCode).ToString().StartsWith("50"))
                                {
                                    strSubCode = _ERROR_CODE_HTTP50X + ((int)statusCode).ToString();
                                    strSubCode = retryConnect(remoteVersionInfo, versionFileUrl, strSubCode);
                                }
                                else
                                {
                                    strSubCode = retryConnect(remoteVersionInfo, versionFileUrl, _ERROR_CODE_HTTPXXX);
                                }
                                break;
                        }
                        break;
                    case WebExceptionStatus.Timeout:
                        strSubCode = retryConnect(remoteVersionInfo, versionFileUrl, _ERROR_CODE_TIMEOUT);
                        break;
                    default:
                        throw webex;
                }

                // OK means a retry downloaded the file; anything other than OK or 304 shows the
                // dialog with the last error code and ends without launching.
                if (strSubCode != "OK" && strSubCode != "304")
                {
                    showConnectException(strSubCode);
                    return;
                }
            }

            //Navi用バージョン更新チェック初期化判定時にリトライする処理を追加↑↑

			//④比較処理用に取り込んだ変数を元に、
			//　最終更新日の時刻の比較種別判断を追加↓↓
			// 更新が無かった場合↓↓
			if (strSubCode == "304")
			{
				//サーバから更新内容の返信が無かった為、
				//自端末バージョンファイルから
				//MENT/KOKUCHIノード情報を取得
                XmlDocument doc = new XmlDocument();

                // Launcher folder copy of VersionInfo.xml, last overwritten by SaveVersionInfoXml
                // with a full server reply or copied from the program folder by createLaunchFile.
                string strDirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                                        + _SETTINGS_DER;

                //自端末のバージョン情報ファイルを開く
                try { 
                    // Only maintenance flags come from the saved copy; remoteVersionInfo's version
                    // fields stay unset on this path and are never compared.
                    doc.Load(strDirPath + VERSIONINF_XML);
                    
                    //メンテナンス情報パース処理
                    remoteVersionInfo.ParseMaintenanceXml(doc);
                }
                catch (Exception)
                {
                    // A load failure, a missing file and a missing maintenance child node all
                    // surface as this one message.
                    throw new Exception("設定ファイルが存在しません。\r\n'"
                                        + strDirPath + "VersionInfo.xml'");
                }


                // Maintenance for the chosen target stops the run here; a notice-only flag shows
                // its message and still launches.
                if (!StartLauncApplication(launchApp, remoteVersionInfo))
                {
                    return;
                }

				try 
				{	
					this.LauncApplication(launchApp);
				}
				catch(Exception)
				{
					// Any failure to start the executable, including a missing file, is reported
					// as L06001.
					throw new ApplicationException(_ERROR_CODE_NOAPL);
				}		
				
				
			}
			// 更新が無かった場合↑↑
			// 更新が有った場合↓↓
			else
			{
			//↑↑Navi対応コード修正（コード見直し）↑↑
			//④比較処理用に取込んだ変数（②：ローカルバージョン情報クラス
			//　③：リモートバージョン情報クラス）を元に
			//　内部バージョンの比較で新バージョン発見判定処理実装
			bool isNewVersion = false;
			int compareRet;
			// Plain string comparison of the internal version texts: local 1.0.2 against remote
			// 1.0.3 gives a negative result and offers the update, while equal texts or a local
			// text that sorts later go to the else branch.
			compareRet = string.Compare(localVersionInfo.InternalVersion, 
			                            remoteVersionInfo.InternalVersion);
			if (compareRet < 0)
			{
				isNewVersion = true;
			}
			
			//⑤新バージョン存在する場合
			//　インストーラ誘導メッセージボックスを出す処理追記
			//　UIが帰ってくるまで待つ
			if (isNewVersion)
			{
				//メッセージボックス呼出メソッドを呼ぶ
				StringBuilder message = new StringBuilder();
				// The external version from the server reply is the one shown to the user.
				message.Append("新しいバージョン(")
					.Append(remoteVersionInfo.ExternalVersion)
					.Append(")が存在します。\r\nインストーラをダウンロードし、最新版に更新してください。");
				string strMsg = message.ToString();
				// Only OK opens the download page; on this whole branch Execute ends without
				// starting the target executable and without saving the server file or its time.
				if (DialogResult.OK ==
				    MessageBox.Show(strMsg,
				                    _MESSAGE_CAPTION,
				                    MessageBoxButtons.OKCancel,
				                    MessageBoxIcon.Question))
				{
					try
					{
						// DownloadURL comes from the fresh server reply, not from the saved copy,
						// whose downloadURL is blanked by SaveVersionInfoXml.
						LaunchWebBrowser(remoteVersionInfo.DownloadURL);
					}
					catch (Exception)
					{
						MessageBox.Show("ダウンロードページを表示できませんでした。",
						                _MESSAGE_CAPTION,
						                MessageBoxButtons.OK,
						                MessageBoxIcon.Hand);						
					}
				}
			}
			
			//↓↓Navi対応コード修正（コード見直し）↓↓
			//⑥新バージョン存在しない場合
			//　リモートバージョンクラスのMENT/KOKUCHIノードから
			//　メンテ/更新判定を行う
			else
			{
				//ローカルのバージョン情報を消して、最新取得済みのバージョン情報をここでコピー
				remoteVersionInfo.SaveVersionInfoXml();
				
				//⑩設定ファイル（ランチャ用フォルダ内）にサーバのバージョン情報から
				//　取得した最終更新日の時間を書き換える
				saveLastUpdate(remoteVersionInfo);
				//↑↑Navi対応コード修正（コード見直し）↑↑
				
				//↓↓Navi対応コード修正（コード見直し）↓↓
				if (!StartLauncApplication(launchApp, remoteVersionInfo))
				{
					// This return happens after the server file and its Last-Modified time were
					// saved, so the next run sends the new time and may get 304.
					return;
				}

				try 
				{	
					// The executable is chosen from launchApp and started from the launcher's own
					// base directory.
					this.LauncApplication(launchApp);
				}
				catch(Exception)
				{
					throw new ApplicationException(_ERROR_CODE_NOAPL);
				}		
				//↑↑Navi対応コード修正（コード見直し）↑↑
			}
			// 更新が有った場合↑↑
			
			}
		} // end Execute

		#endregion

		/// <summary>
		/// 引数からランチャーから起動するアプリケーション判定
		/// </summary>
		private LaunchApp ParseArguments( string[] args )
		{
			// Only the first argument counts, compared case-sensitively: -U gives UpdateMaster, -N
			// gives Navimaster, and no arguments or any other value give Unknown.
			LaunchApp retValue = LaunchApp.Unknown;

			if (args.Length > 0)
			{
				switch (args[0])
				{
					case "-U":
						retValue = LaunchApp.UpdateMaster;
						break;
					case "-N":
						retValue = LaunchApp.Navimaster;
						break;
				}
			}

			return retValue;
		}


        //↓↓Cncm00655対応↓↓
        //↓↓メソッド追加↓↓
        /// <summary>
        /// 再接続メソッド
        /// </summary>
        private string retryConnect(VersionInfo targetVersionInfo, string url, string errorCode)
        {
            // Tries the download again up to RetryCount times. Returns OK on success, returns 304,
            // L03003-407 or L03004-404 at once, and otherwise returns the code of the last
            // failure.
            bool succeed = false;
            // If RetryCount is zero, no try is made and the caller's code comes back unchanged.
            string ret = errorCode;
            int retryCount = 0;    //リトライ実行回数

            // Example with RetryCount 3: the initial 503 arrives as L03005-503, a timeout on the
            // first retry turns it into L03001, and success on the second retry returns OK.
            while (!succeed &&
                    retryCount < Properties.Settings.Default.RetryCount)
            {
                // The wait comes before every try, including the first retry, and uses the
                // RetryInterval setting in milliseconds.
                System.Threading.Thread.Sleep(Properties.Settings.Default.RetryInterval);

                try
                {
                    targetVersionInfo.InitializeByRemoteFile(url);

                    succeed = true;
                    ret = "OK";
                }
                catch (WebException webex)
                {
                    switch (webex.Status)
                    {
                        case WebExceptionStatus.NameResolutionFailure:
                            ret = _ERROR_CODE_DNS;
                            retryCount += 1;
                            break;
                        case WebExceptionStatus.ProtocolError:
                            HttpStatusCode statusCode = ((HttpWebResponse)webex.Response).StatusCode;

                            switch (((int)statusCode).ToString())
                            {
                                case "407":
                                    return _ERROR_CODE_HTTP407;
                                case "404":
                                    return _ERROR_CODE_HTTP404;
                                case "304":
                                    return "304";
                                default:
                                    if (((int)statusCode).ToString().StartsWith("50"))
                                    {
                                        ret = _ERROR_CODE_HTTP50X + ((int)statusCode).ToString();
                                    }
                                    else
                                    {
                                        ret = _ERROR_CODE_HTTPXXX;
                                    }
                                    retryCount += 1;
                                    break;
                            }
                            break;
                        case WebExceptionStatus.Timeout:
                            ret = _ERROR_CODE_TIMEOUT;
                            retryCount += 1;
                            break;
                        default:
                            // Other statuses, and any non-web exception such as an
                            // ApplicationException for malformed XML, leave the loop and reach
                            // Main.
                            throw webex;
                    }
                
                }
            }

            return ret;
        }
        //↑↑メソッド追加↑↑
    
        /// <summary>
        /// 接続失敗メッセージ表示メソッド
        /// </summary>
        private void showConnectException(string errorCode)
        { 
            // The error code is appended to the fixed text so the user can tell which failure kind
            // occurred.
            MessageBox.Show("サーバーに接続できませんでした。\r\n" +
							"Web サイトに技術的な問題が発生しているか、\r\n" +
							"接続の設定を調整する必要があります。\r\n" +
				       		"詳細コード：" + errorCode,
				            _MESSAGE_CAPTION,
				            MessageBoxButtons.OK,
				            MessageBoxIcon.Hand);			
        }
        //↑↑Cncm00655対応↑↑
        
        
        
		/// <summary>
		/// ブラウザ起動メソッド
		/// </summary>
		private void LaunchWebBrowser(string url)
		{
			//既定のブラウザを起動する
			try
			{
				Uri uri;
				// Only absolute http or https URLs are opened; anything else, including an empty
				// downloadURL, throws into the catch below and shows the same dialog as a failed
				// start.
				if (!Uri.TryCreate(url, UriKind.Absolute, out uri) ||
				    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
				{
					throw new ArgumentException("ダウンロードページのURLが不正です");
				}
				// Starting a URL hands it to the shell, which opens it in the default browser.
				System.Diagnostics.Process.Start(uri.AbsoluteUri);
			}
			catch (Exception)
			{
				MessageBox.Show("ダウンロードページを表示できませんでした。",
				                _MESSAGE_CAPTION,
				                MessageBoxButtons.OK,
				                MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// 設定ファイルの前回のダウンロード最終日付を書き換える
		/// </summary>
		private void saveLastUpdate(VersionInfo versionInfo)
		{
			
			//設定ファイルを開く
			XmlDocument doc = new XmlDocument();

			try 
			{ 
                string strDirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                            + _SETTINGS_DER;

                // Writes the server's Last-Modified text into the time attribute. The next run
                // parses that text with DateTime.Parse, so both steps rely on the same culture's
                // date format.
                doc.Load(strDirPath + _SETTINGS_FILE);

                //設定ファイルのLastUpdateノードからNodeを取得
                XmlNode lastUpdate = doc.SelectSingleNode("/SAULauncher/LastUpdate");

				//最終更新日を設定ファイルに書き込む
				lastUpdate.Attributes["time"].Value = versionInfo.LastUpdateTime;
				doc.Save(strDirPath + _SETTINGS_FILE);
			}
			catch (Exception)
			{
				// A missing file, a missing LastUpdate node or time attribute, and a failed save
				// all produce this message.
				throw new Exception("設定ファイルが存在しません。\r\n'"
				                    + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
				                    + @"\SAU\Launcher\LauncherSettings.xml'");
			}

			
		} // end saveLastUpdate

		/// <summary>
		/// 新しいアプリケーションを起動
		/// </summary>
		private void LauncApplication(LaunchApp launchApp)
		{
			// Executables are expected beside the launcher; the base directory ends with a
			// separator, so the file name can be appended.
			string strExePath = AppDomain.CurrentDomain.BaseDirectory;
			string args = "";
			
			//↓↓Navi対応コード修正（コード見直し）(Navi対応の為、起動処理を実装するよう変更)↓↓
			switch (launchApp)
			{
				case LaunchApp.Navimaster:
					strExePath = strExePath + _NAVIMASTER_EXE_NAME;
					break;
				case LaunchApp.UpdateMaster:
					strExePath = strExePath + _UPDATEMASTER_EXE_NAME;
					args = _UPDATEMASTER_EXE_ARGS;
					break;
				// Execute returns early for Unknown, so this case is not reached from there; an
				// exception here would become L06001 in Execute.
				default:
					//ここには来ないはずだが。。一応
					throw new ArgumentException("アプリケーション起動時の引数が不正です");
			}
			//↑↑Navi対応コード修正（コード見直し）(Navi対応の為、起動処理を実装するよう変更)↑↑
			
			//アプリケーションを起動
			System.Diagnostics.Process.Start(strExePath, args);
		}

		/// <summary>
		/// ランチャ用フォルダに配置されているバージョン情報と設定ファイルを
		/// 配置場所（アプリケーションフォルダ）と比較し、
		/// 相違があったらファイルを再配置して、相違が無かったら
		/// 処理を抜ける
		/// </summary>
		private void CompSettingFile()
		{
			// Compares the internal attribute of the program folder's VersionInfo.xml with the
			// launcher folder copy. Any difference recopies both files, which also resets the
			// saved LastUpdate time to the program folder's value.
			string strDirPath = AppDomain.CurrentDomain.BaseDirectory;
			string localInternal = string.Empty;
			string outerInternal = string.Empty;
			string strLaunchDirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
						+ _SETTINGS_DER;

			XmlDocument doc = new XmlDocument();
			XmlNode node = null;
			XmlAttribute attri = null;

			//配置されているファイルの書き出し
			try
			{
				// The same XmlDocument is reused, and each Load replaces its content.
				doc.Load(strDirPath + VERSIONINF_XML);
				node = doc.SelectSingleNode("/sauVersion/versionInfo");
				attri = node.Attributes["internal"];
				localInternal = attri.Value;

			}
			catch (Exception)
			{
				throw new Exception("バージョン情報ファイルが存在しません。\r\n'"
				                    + strDirPath + "VersionInfo.xml'");
			}

			try
			{
				doc.Load(strLaunchDirPath + VERSIONINF_XML);
				node = doc.SelectSingleNode("/sauVersion/versionInfo");
				attri = node.Attributes["internal"];
				outerInternal = attri.Value;
			}
			catch (Exception)
			{
				throw new Exception("設定ファイルが存在しません。\r\n'"
				                    + strLaunchDirPath + "VersionInfo.xml'");
			}

            // Compared only for equality, so the copy is also replaced when its version is higher
            // than the program folder's.
            int compareRet = string.Compare(localInternal, outerInternal);
            if (compareRet != 0)
            {
                createLaunchFile();
            }
		}

		/// <summary>
		/// ランチャ用フォルダを作成
		/// </summary>
		private void createLaunchDir()
		{
			string strDirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
							+ _SETTINGS_DER;

			//フォルダが存在しなかったらフォルダとファイルを作成
			DirectoryInfo dirInfo = new DirectoryInfo(strDirPath);

			// Files are seeded only when the folder is newly created; if the folder exists but a
			// file is missing, CompSettingFile fails to load it and throws instead.
			if (!dirInfo.Exists)
			{
				dirInfo.Create();

				createLaunchFile();
			}
		}

		/// <summary>
		/// ランチャ用フォルダ内のファイルを作成
		/// </summary>
		private void createLaunchFile()
		{
			string strDirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
							+ _SETTINGS_DER;

			//ファイルを再配置
			try 
			{
				// VersionInfo.xml is copied before LauncherSettings.xml, and a failure on the
				// first leaves the second uncopied.
				settingFileCopy(strDirPath, VERSIONINF_XML);
			}
			catch (Exception ex)
			{
				throw new Exception("バージョン情報ファイルが存在しません。\r\n"
				                    + ex.Message);
			}
			
			try
			{	
				settingFileCopy(strDirPath, _SETTINGS_FILE);
			}
			catch (Exception ex)
			{
				throw new Exception("設定ファイルが存在しません。\r\n" + ex.Message);
			}
		}

		/// <summary>
		/// ファイルコピーメソッド
		/// </summary>
		/// <param name="strDirPath"></param>
		/// <param name="strFileName"></param>
		private void settingFileCopy(string strDirPath, string strFileName) 
		{
			//Exe実行フォルダからファイルをコピー
			string strExePath = AppDomain.CurrentDomain.BaseDirectory + strFileName;
			// The source is always the program folder, and the copy overwrites any existing file
			// of that name in the launcher folder.
			string strCopyPath = strDirPath + strFileName;
	
			//アプリケーションのあるフォルダにファイルが無かった場合は終了
			if ( !File.Exists(strExePath) )
			{
				throw new Exception("'" + strExePath + "'");
			}
			
			//フォルダに直接コピー、上書き可機能をつけてアクセス権限を誰でも可能に設定
			//上書き可
			try 
			{
				File.Copy(strExePath, strCopyPath ,true);
				//アクセス権限状態に（誰でも可能に）Windows以外（Mono）はACL非対応のため設定しない
				if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
				FileSystemAccessRule ufsar = new FileSystemAccessRule(new NTAccount("Users"),
				                           FileSystemRights.FullControl, AccessControlType.Allow);
    			//現在のファイルのセキュリティ情報を取得する
    			FileSecurity fs = File.GetAccessControl(strCopyPath);
    			//ファイルのセキュリティ情報にアクセスルールを追加する
    			fs.AddAccessRule(ufsar);
    			//ファイルにセキュリティ情報を設定する
    			File.SetAccessControl(strCopyPath, fs);
				}
			} catch (System.IO.IOException) {
				// Only IOException is wrapped here; other failures propagate and are wrapped by
				// createLaunchFile.
				throw new Exception("'"+ strCopyPath + "'");
			}
		}
		
		//↓↓Navi対応コード修正（コード見直し）↓↓
		//↓Navi対応(Navi用のバージョンファイルが格納されているかを判定)↓
		/// <summary>
		/// バージョン情報ファイルのURL取得処理
		/// </summary>
        private string GetVersionInfoFileUrl()
        { 
			// SAU and SAU_N map to the two built-in URLs, and any other setting value is used as
			// the URL itself.
			string value = Properties.Settings.Default.VersionFileUrl;
			if(value == "SAU"){
				value = _SAU_URL;
			}else if(value == "SAU_N"){
				value = _SAU_N_URL;
			}
			
			return value;
		}
		//↑Navi対応(Navi用のバージョンファイルが格納されているかを判定)↑
		

		/// <summary>
		/// メンテナンス時の処理
		/// </summary>
        private bool StartLauncApplication(LaunchApp launchApp, 
                                           VersionInfo remoteVersionInfo)
        {
			// Returns false only when the target's mente flag is set. The message is shown when
			// mente or kokuchi is set and the text is non-empty; for example, kokuchi true, mente
			// false and a message present shows the notice and returns true.
			switch (launchApp)
			{
				case LaunchApp.Navimaster:
					//Navi用メンテナンス情報チェック
                    if (remoteVersionInfo.IsMenteN || remoteVersionInfo.IsKokuchiN)
                    {
                        if (remoteVersionInfo.MenteMsgN != String.Empty)
                        {
                            MessageBox.Show(remoteVersionInfo.MenteMsgN,
                                _MESSAGE_CAPTION,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                        }
                    }
                    if (remoteVersionInfo.IsMenteN)
                    {
                        return false;
                    }
					break;
                
                case LaunchApp.UpdateMaster:
                    //Update Master用メンテナンス情報チェック
                    if (remoteVersionInfo.IsMenteU || remoteVersionInfo.IsKokuchiU)
                    {
                        if (remoteVersionInfo.MenteMsgU != String.Empty)
                        {
                            MessageBox.Show(remoteVersionInfo.MenteMsgU,
                                _MESSAGE_CAPTION,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                        }
                    }
                    if (remoteVersionInfo.IsMenteU)
                    {
                        return false;
                    }
					break;
			}
			
			// Unknown, or a target with neither flag set, permits launching.
			return true;
        }
        //↑↑Navi対応コード修正（コード見直し）↑↑


		private enum LaunchApp
		{
			/// <summary>
			/// Default result of ParseArguments, for which Execute exits silently.
			/// </summary>
			Unknown,
			UpdateMaster,
			Navimaster
		}
    }
}
