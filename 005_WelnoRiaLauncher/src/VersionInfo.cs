/*
 * Holds one version description: the external and internal version texts and download URL from the
 * sauVersion/versionInfo element, the saved LastUpdate time, the server's Last-Modified time and
 * raw reply, and maintenance flags and messages for two targets. LoadLocalLastUpdate must run
 * before InitializeByRemoteFile, which sends that time as If-Modified-Since, keeps the raw XML and
 * fills both version and maintenance fields. InitializeByLocalFile reads only version fields from
 * the program folder's file. SaveVersionInfoXml writes the kept raw text to the launcher folder,
 * so it needs a successful InitializeByRemoteFile first.
 */
#region Using Directives

using System;
using System.Net;
using System.Text;
using System.Xml;
using System.IO;

#endregion

namespace WelnoRia.Launcher
{
    internal class VersionInfo
    {
		private const string VERSIONINF_XML = "VersionInfo.xml";
        private const string SETTINGS_XML = "LauncherSettings.xml";
		private const string _SETTINGS_DER = @"\SAU\Launcher\";

        //↓↓Cncm00655対応↓↓
        private const string _ERROR_CODE_XMLEX = "L04001";
        private const string _ERROR_CODE_XMLNR = "L04002";
        //↑↑Cncm00655対応↑↑

		#region インスタンス変数

		private string _internalVersion;
		private string _externalVersion;
		private string _downloadURL;
		/// <summary>
		/// Time text from LauncherSettings.xml; until LoadLocalLastUpdate runs it is null, and
		/// DateTime.Parse in InitializeByRemoteFile then throws.
		/// </summary>
		private string _strLocalUpdateTime;
		/// <summary>
		/// Server Last-Modified as current-culture text, which Launcher writes back into
		/// LauncherSettings.xml.
		/// </summary>
		private string _lastUpdateTime;
		/// <summary>
		/// Kept whole so SaveVersionInfoXml can write exactly what the server sent.
		/// </summary>
		private string _strSrvXMLSource;		//バージョン情報ファイルの内容

        //メンテナンストグル情報
        private bool _blnMenteU;
        private bool _blnKokuchiU;
        private string _strMenteMsgU;
        private bool _blnMenteN;
        private bool _blnKokuchiN;
        private string _strMenteMsgN;
		#endregion インスタンス変数

		#region プロパティ

		public string InternalVersion
		{
			get { return _internalVersion; }
		}

		public string ExternalVersion
		{
			get { return _externalVersion; }
		}

		public string DownloadURL
		{
			get { return _downloadURL; }
		}

		public string LastUpdateTime
		{
			get { return _lastUpdateTime; }
		}

        public bool IsMenteU
        {
            get { return _blnMenteU; }
        }

        public bool IsKokuchiU
        {
            get { return _blnKokuchiU; }
        }

        public string MenteMsgU
        {
            get { return _strMenteMsgU; }
        }

        public bool IsMenteN
        {
            get { return _blnMenteN; }
        }

        public bool IsKokuchiN
        {
            get { return _blnKokuchiN; }
        }

        public string MenteMsgN
        {
            get { return _strMenteMsgN; }
        }
		#endregion

		/// <summary>
		/// ローカルのバージョン情報ファイルから読み込む（ランチャから呼び出し）
		/// </summary>
		public void InitializeByLocalFile()
		{

            XmlDocument doc = new XmlDocument();

			// Any load failure or missing attribute becomes the generic file-missing exception;
			// maintenance fields are not touched here.
			try { 
				//バージョン情報ファイルを開く
				doc.Load(	AppDomain.CurrentDomain.BaseDirectory 
				        		+ VERSIONINF_XML);
				
				this.ParseVersionInfoXml(doc);
			}
			catch (Exception)
			{
				throw new Exception("バージョン情報ファイルが存在しません。\r\n'"
				                    + AppDomain.CurrentDomain.BaseDirectory 
				                    + "VersionInfo.xml'");
			}
        }
        
        /// <summary>
        /// サーバから最新のバージョン情報ファイルを読み込む（ランチャから呼び出し）
        /// </summary>
        /// <param name="url"></param>
        public void InitializeByRemoteFile(string url)
        {
            XmlDocument doc = new XmlDocument();

            //Http要求経由URLのテキストデータを取得する
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

            req.Method = "GET";
            req.Accept = "text/xml";
            req.KeepAlive = true;
            try
            {
                // Parsed before any request is sent, so a missing or unparsable saved time fails
                // here with no network traffic.
                req.IfModifiedSince = DateTime.Parse(_strLocalUpdateTime);
            }
            catch (Exception)
            {
                throw new Exception("設定ファイルが存在しません。\r\n'"
                                       + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                       + @"\SAU\Launcher\LauncherSettings.xml'");
            }

            //プロキシ認証が必要な場合には、識別情報を取得
            string proxyId = System.Configuration.ConfigurationSettings.AppSettings["ProxyId"];
            string proxyPwd = System.Configuration.ConfigurationSettings.AppSettings["ProxyPwd"];
            // Proxy credentials are set only when both the id and the password are non-empty in
            // appSettings; the server credentials below follow the same rule.
            if (!String.IsNullOrEmpty(proxyId) &&
                !String.IsNullOrEmpty(proxyPwd))
            {
                req.Proxy.Credentials = new System.Net.NetworkCredential(proxyId, proxyPwd);
            }

            //Web要求する為にサーバー認証が必要な場合
            string basicAuthentId = System.Configuration.ConfigurationSettings.AppSettings["BasicAuthentId"];
            string basicAuthentPwd = System.Configuration.ConfigurationSettings.AppSettings["BasicAuthentPwd"];
            if (!String.IsNullOrEmpty(basicAuthentId) &&
                !String.IsNullOrEmpty(basicAuthentPwd))
            {
                req.Credentials = new System.Net.NetworkCredential(basicAuthentId, basicAuthentPwd);
            }

            //Timeout値設定
            req.Timeout = Properties.Settings.Default.Timeout;

            // GetResponse throws WebException for 304 and other non-success statuses, so the
            // fields below change only on a successful reply.
            HttpWebResponse res = (HttpWebResponse)req.GetResponse();

            // Stored before parsing, so it stays set even when parsing fails below.
            _lastUpdateTime = res.LastModified.ToString();

            // The body is read as UTF-8 text, with a byte order mark taking precedence if one is
            // present.
            using (StreamReader rd = new StreamReader(res.GetResponseStream(), System.Text.Encoding.UTF8))
            {
                //常駐処理追加に伴いインスタンス変数へ格納
                _strSrvXMLSource = rd.ReadToEnd();
            }

            //↓↓Cncm00655対応↓↓
            try
            {
                //Xmlドキュメントにリモートファイルの内容を読み込む
                doc.LoadXml(_strSrvXMLSource);

            }
            catch (System.Xml.XmlException)
            {
                throw new ApplicationException(_ERROR_CODE_XMLEX);
            }

            try
            {
                //バージョン情報パース処理
                this.ParseVersionInfoXml(doc);

                //メンテナンス情報パース処理
                this.ParseMaintenanceXml(doc);
            }
            catch (NullReferenceException)
            {
                // The parsers dereference SelectSingleNode results directly, so a missing node or
                // attribute appears as a NullReferenceException and is mapped here.
                throw new ApplicationException(_ERROR_CODE_XMLNR);
            }
        }

        /// <summary>
        /// バージョン情報XMLをパースするメソッド
        /// </summary>
        /// <param name="doc">XMLドキュメント</param>
        private void ParseVersionInfoXml(System.Xml.XmlDocument doc)
        {
            //バージョン情報XMLにバージョンノードの内容を読み込む
            XmlNode versionNode = doc.SelectSingleNode("/sauVersion/versionInfo");

            // A missing versionInfo node or any of the three attributes throws
            // NullReferenceException.
            XmlAttribute attrExt = versionNode.Attributes["external"];
            _externalVersion = attrExt.Value;

            XmlAttribute attrInt = versionNode.Attributes["internal"];
            _internalVersion = attrInt.Value;
            
            XmlAttribute attrURL = versionNode.Attributes["downloadURL"];
            _downloadURL = attrURL.Value;
        }
        
        public void SaveVersionInfoXml()
        {            	
			string strDirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
					  	+ _SETTINGS_DER;

            // Overwrites the launcher folder's VersionInfo.xml with the server text. Launcher
            // later reads this copy for its internal version and, on a 304 reply, for maintenance
            // flags.
            string strFile = strDirPath + VERSIONINF_XML;
            Encoding enc = Encoding.GetEncoding("utf-8");
            XmlDocument xmlDoc = new XmlDocument();

            //バージョン情報ファイルの内容を上書き
            File.WriteAllText(strFile, _strSrvXMLSource, enc);
            
            //downloadURLノードの値を初期化
            xmlDoc.Load(strFile);
            XmlNode node = xmlDoc.SelectSingleNode("/sauVersion/versionInfo");
            // Needs a downloadURL attribute in the saved text; without it this throws after the
            // file has already been overwritten.
            node.Attributes["downloadURL"].Value = "";
            xmlDoc.Save(strFile);
        }

        public void LoadLocalLastUpdate()
        {
            //設定ファイルを開く
            XmlDocument doc = new XmlDocument();

            try
            {
                string strDirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                                        + _SETTINGS_DER;

                // Any failure, including a missing LastUpdate node or time attribute, becomes the
                // settings-file-missing exception.
                doc.Load(strDirPath + SETTINGS_XML);

                //設定ファイルのLastUpdateノードからNodeを取得
                XmlNode lastUpdate = doc.SelectSingleNode("/SAULauncher/LastUpdate");

                //更新日時を設定ファイルから取得
                XmlAttribute attrLUpdate = lastUpdate.Attributes["time"];
                _strLocalUpdateTime = attrLUpdate.Value;
            }
            catch (Exception)
            {
                throw new Exception("設定ファイルが存在しません。\r\n'"
                                    + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                    + @"\SAU\Launcher\LauncherSettings.xml'");
            }

        } // end LoadLocalLastUpdate
    


        //↓↓iPodローンチ版対応メンテナンス機能追加対応↓↓
        /// <summary>
        /// メンテナンス情報XMLをパースするメソッド
        /// </summary>
        public void ParseMaintenanceXml(System.Xml.XmlDocument doc)
        {
            //メンテナンス情報XMLのメンテナンストグル値を取得
            string strVal;

            //"Update Master"時のメンテナンス情報 
            string xpathU = "/sauVersion/maintenance/targeU";

            // Fields are reset first, so an absent targeU node means no maintenance and no message
            // for that target, whatever a previous parse set.
            _blnMenteU = false;
            _blnKokuchiU = false;
            _strMenteMsgU = String.Empty;

            XmlNode nodeU = doc.SelectSingleNode(xpathU);

            //開発工程支援対応として、メンテ用ノードが無い場合を想定
            if (nodeU != null)
            {
                // Once targeU exists, its mente, kokuchi and message children are all required; a
                // missing one throws NullReferenceException.
                XmlNode nodeMenteU = doc.SelectSingleNode(xpathU + "/mente");
                strVal = nodeMenteU.InnerText;
                if (!String.IsNullOrEmpty(strVal))
                {
                    // Only the exact lowercase text true sets a flag; True, 1 or surrounding
                    // whitespace leave it false.
                    if (strVal.Equals("true"))
                    {
                        _blnMenteU = true;
                    }
                }

                XmlNode nodeKokuchiU = doc.SelectSingleNode(xpathU + "/kokuchi");
                strVal = nodeKokuchiU.InnerText;
                if (!String.IsNullOrEmpty(strVal))
                {
                    if (strVal.Equals("true"))
                    {
                        _blnKokuchiU = true;
                    }
                }

                XmlNode nodeMenteMsgU = doc.SelectSingleNode(xpathU + "/message");
                // The message may be empty, and then Launcher shows no dialog even when a flag is
                // set.
                _strMenteMsgU = nodeMenteMsgU.InnerText;
            }

            //"Navi Master"時のメンテナンス情報 
            string xpathN = "/sauVersion/maintenance/targeN";

            // The targeN node follows the same rules as targeU.
            _blnMenteN = false;
            _blnKokuchiN = false;
            _strMenteMsgN = String.Empty;

            XmlNode nodeN = doc.SelectSingleNode(xpathN);
            //開発工程支援対応として、メンテ用ノードが無い場合を想定
            if (nodeN != null)
            {
                XmlNode nodeMenteN = doc.SelectSingleNode(xpathN + "/mente");
                strVal = nodeMenteN.InnerText;
                if (!String.IsNullOrEmpty(strVal))
                {
                    if (strVal.Equals("true"))
                    {
                        _blnMenteN = true;
                    }
                }

                XmlNode nodeKokuchiN = doc.SelectSingleNode(xpathN + "/kokuchi");
                strVal = nodeKokuchiN.InnerText;
                if (!String.IsNullOrEmpty(strVal))
                {
                    if (strVal.Equals("true"))
                    {
                        _blnKokuchiN = true;
                    }
                }

                XmlNode nodeMenteMsgN = doc.SelectSingleNode(xpathN + "/message");
                _strMenteMsgN = nodeMenteMsgN.InnerText;
            }
        }
        //↑↑iPodローンチ版対応メンテナンス機能追加対応↑↑
    } // end class
}
