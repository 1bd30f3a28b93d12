/*
 * Posts XML requests to a remote server and builds error-code strings from the responses. The
 * constructor reads proxy credentials and a consumer key and secret from application settings, and
 * replaces the built-in defaults only with non-empty values. SetupRequest logs the request XML
 * with the url element masked, builds a POST request whose cookie carries the PID and consumer
 * values, and writes the body. After a response, SetHttpErrMsg and SetServerErrCode fill three
 * error fragments that GetErrMsg joins; the fragments persist until overwritten, so ClearErrStatus
 * resets them between calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Net;
using System.IO;
using System.Web;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	public class ValroTiaBase
	{
        /// <summary>
        /// Hosts whose response URI is left out of the log in WriteLogMsg; a host matches if it
        /// appears anywhere in the full URI string.
        /// </summary>
        private static string[] _aryDomainEscapeTargets = { 
                                                              "api.navi-service.example",
                                                              "www.connect-service.example"
                                                          };

        const string CONSUMERKEY    = "YOUR_CONSUMER_KEY";
        const string CONSUMERSECRET = "YOUR_CONSUMER_SECRET";

		/// <summary>
		/// Bounds of the text that ModifyXmlLogMsg replaces with asterisks.
		/// </summary>
		protected const string URLTAG_S = "<url>";
		protected const string URLTAG_E = "</url>";

        /// <summary>
        /// Keys looked up as plain substrings in the X-Smt-Hmi-Message header by SetHmiErrCode.
        /// </summary>
        const string STRCODE = "code=";
        const string STRTID = "tid=";

		// プロキシサーバー設定
		protected string _ProxyId;
        /// <summary>
        /// SetupRequest attaches proxy credentials only when both the id and the password are
        /// non-empty.
        /// </summary>
        protected string _ProxyPwd;

		// コンシューマーキー、コンシューマーシークレット
        protected string _ConsumerKey = CONSUMERKEY;
		protected string _ConsumerSecret = CONSUMERSECRET;

		/// <summary>
		/// エラーコードのhttp　status code部分
		/// </summary>
		private string _httpcode = string.Empty;

		/// <summary>
		/// エラーコードのhmi-message部分
		/// </summary>
		private string _hmiErrCode = string.Empty;

		/// <summary>
		/// エラーコードのサーバー応答部分
		/// </summary>
		private string _serverErrCode = string.Empty;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ValroTiaBase()
		{
			// プロキシ設定（アプリケーション固有情報）の取得
			string val = System.Configuration.ConfigurationSettings.AppSettings["ProxyId"];
			// A missing or empty setting leaves the proxy fields null, which SetupRequest treats
			// as having no credentials.
			if( !string.IsNullOrEmpty(val) ){
				this._ProxyId = val;
			}

			val = System.Configuration.ConfigurationSettings.AppSettings["ProxyPwd"];
			if( !string.IsNullOrEmpty(val) ){
				this._ProxyPwd = val;
			}
			
			// コンシューマーキー（アプリケーション固有情報）の取得
			val = System.Configuration.ConfigurationSettings.AppSettings["ConsumerKey"];
			// A missing or empty setting keeps the compiled-in default rather than clearing it.
			if( !string.IsNullOrEmpty(val) ){
				this._ConsumerKey = val;
			}

			// コンシューマーシークレット（アプリケーション固有情報）の取得
			val = System.Configuration.ConfigurationSettings.AppSettings["ConsumerSecret"];
			if( !string.IsNullOrEmpty(val) ){
				this._ConsumerSecret = val;
			}

		}

		///<summary>
		///レスポンスのログ出力
		///</summary>
		public static void WriteLogMsg( HttpWebResponse res )
		{
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.CaracterSet:" + res.CharacterSet );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.Headers:\r\n" + res.Headers );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.IsFromCache:" + res.IsFromCache );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.IsMutuallyAuthenticated:" + res.IsMutuallyAuthenticated );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.LastModified:" + res.LastModified );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.Method:" + res.Method );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.ProtocolVersion:" + res.ProtocolVersion );
			bool bChkFlg = false;	
			// The URI is logged only when it contains none of the listed hosts; the loop stops at
			// the first match.
			foreach( string chkTarget in _aryDomainEscapeTargets )
			{
				if( -1 < res.ResponseUri.ToString().IndexOf( chkTarget ) )
				{
					bChkFlg = true;
					break;
				}
			}
			if( !bChkFlg ){
				NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.ResponseUri:" + res.ResponseUri );
			}
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.StatusCode:" + res.StatusCode );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "res.StatusDescription:" + res.StatusDescription );
		}

		///<summary>
		///http statusを保存 
		///</summary>
		///<param name="errcode">http status</param>
		private void SetHttpCode(string errcode)
		{
			// Resetting first means a null or empty code clears any earlier value; a code such as
			// 500 is stored as "-500" so it can follow the main code directly.
			this._httpcode = string.Empty;
			if(!string.IsNullOrEmpty(errcode))
			{
				this._httpcode = "-" + errcode;
			}
		}

		///<summary>
		///hmi-messageを保存 
		///</summary>
		///<param name="res">HttpWebResponse</param>
		private void SetHmiErrCode(HttpWebResponse res)
		{
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "SetHmiErrCode start" );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_DEBUG, NMLOG.FUNCTYPE.SERVER, "SetHmiErrCode Headers:\r\n" + HttpUtility.UrlDecode(res.Headers.ToString()) );
			 
			this._hmiErrCode = string.Empty;
			string header = res.Headers["X-Smt-Hmi-Message"]; 
			string temp = header;
			string tid = string.Empty;
			if( !string.IsNullOrEmpty(header) )
			{
				NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "SetHmiErrCode " + HttpUtility.UrlDecode(header) );
				// temp keeps the whole header, so the code search below starts from the original
				// value and not from the tid-trimmed one.
				int tidpos = temp.IndexOf(STRTID);
				if( -1 != tidpos )
				{
					header = temp.Substring( tidpos + STRTID.Length );
					tidpos = header.IndexOf(";");
					if( -1 != tidpos )
					{
						header = header.Substring( 0, tidpos );
					}
					header = header.Replace("\"", "");
					if( !string.IsNullOrEmpty(header) )
					{
						tid = header;
					}
				}
				else
				{
					NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_ERROR, NMLOG.FUNCTYPE.SERVER, "SetHmiErrCode [tid=]がありません" );
				}
		 
		 
				// For a header such as code="E12"; tid="77", the code is cut at the first
				// semicolon and its quotes are removed, giving E12, and tid gives 77, so the
				// stored value is "[E12-77]".
				int codepos = temp.IndexOf(STRCODE);
				if( -1 != codepos )
				{
					header = temp.Substring( codepos + STRCODE.Length );
					codepos = header.IndexOf(";");
					if( -1 != codepos )
					{
						header = header.Substring( 0, codepos );
					}
					header = header.Replace("\"", "");
					if( !string.IsNullOrEmpty(header) )
					{
						this._hmiErrCode = header;
						// If no tid was found, the value still ends with a dash, as in "[E12-]";
						// if there is no code, nothing is stored even when a tid is present.
						this._hmiErrCode = "[" + this._hmiErrCode + "-" + tid + "]";
					}
				}
				else
				{
					NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_ERROR, NMLOG.FUNCTYPE.SERVER, "SetHmiErrCode [code=]がありません" );
				}
			}
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "SetHmiErrCode end (hmiErrCode:" + this._hmiErrCode + ")" );
		}

		///<summary>
		///Httpリクエスト設定
		///</summary>
		///<param name="reqXml">XmlDocument</param>
		///<param name="url">リクエストを送るURL</param>
		///<param name="pid">PID</param>
		protected HttpWebRequest SetupRequest( XmlDocument reqXml, string url, string pid )
		{
			// リクエストメッセージのログ出力
			string logOut = ModifyXmlLogMsg( reqXml.InnerXml );
			NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_INFO, NMLOG.FUNCTYPE.SERVER, "RequestXML:" + logOut );

			// Creating the request opens no connection; the method, headers, proxy and timeout
			// must all be set before the request stream is opened below.
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			req.Method = "POST";
			req.Accept = "text/xml";
			req.KeepAlive = true;
			req.ContentType = "text/xml";

            req.Headers.Add("Cache-Control", "no-cache");
			// The PID and the consumer key and secret go to the server as cookie values rather
			// than as part of the XML body.
			string cookie =  "PVR=0; PID=" + pid + "; AVR=1"
							  + "; CONSUMERKEY=" + this._ConsumerKey 
							  + "; CONSUMERSECRET=" + this._ConsumerSecret;
			req.Headers.Add("Cookie",cookie);
			// プロキシの設定
			if( !string.IsNullOrEmpty(this._ProxyId) && !string.IsNullOrEmpty(this._ProxyPwd) )
			{
				req.Proxy.Credentials = new System.Net.NetworkCredential( _ProxyId, _ProxyPwd );
			}

			// 送受信タイムアウト
			req.Timeout = SrvConfigInfo.PostTimeout;
		
			// Opening the request stream sends the headers, and disposing the writer closes that
			// stream. The body is UTF-8 without a byte-order mark and carries an XML declaration
			// and a coud_request doctype before the document content.
			using( XmlTextWriter w = new XmlTextWriter( req.GetRequestStream(), new UTF8Encoding(false) ) )
			{
				w.WriteStartDocument();
				w.WriteDocType( "coud_request", null, null, null );
				reqXml.WriteContentTo( w );
				w.Flush();
			}

			// The body has already been written; the caller still has to call GetResponse.
			return req;
		}

		/// <summary>
		/// エラーメッセージのクリア
		/// </summary>
		protected void ClearErrStatus()
		{
			this._httpcode = string.Empty;
			this._hmiErrCode = string.Empty;
			this._serverErrCode = string.Empty;
		}

		/// <summary>
		/// エラーメッセージのServerErrcode　部分を保存
		/// </summary>
		/// <param name="errcode">サーバー応答エラー</param>
		protected void SetServerErrCode(string errcode)
		{
			this._serverErrCode = string.Empty;
			if(!string.IsNullOrEmpty(errcode))
			{
				this._serverErrCode = "-" + errcode;
			}
		}

		/// <summary>
		/// レスポンスより、エラーコードを取得
		/// </summary>
		/// <param name="res">レスポンス</param>
		protected void SetHttpErrMsg( HttpWebResponse res )
		{
			// The status enum is written as its number, so NotFound becomes "-404".
			SetHttpCode( ((int)res.StatusCode).ToString() );
			SetHmiErrCode(res);
		}

		/// <summary>
		/// エラーメッセージ取得
		/// </summary>
		/// <param name="maincode">メインコード</param>
		/// <returns>エラーメッセージ</returns>
		protected string GetErrMsg( string maincode )
		{
			// With main code "E01", status "-500", server code "-9" and hmi value "[E12-77]", the
			// result is "E01-500-9[E12-77]"; empty fragments simply drop out.
			return (maincode + this._httpcode + this._serverErrCode + this._hmiErrCode);
		}

		///<summary>
		///XmlをLog出力用に編集(SWS認証キーをマスクする)
		///</summary>
		///<param name="strLogOut">リクエストメッセージ文字列</param>
		///<returns>編集後文字列</returns>
		protected string ModifyXmlLogMsg(string strLogOut)
		{
			// Only the first <url> and the first </url> are used, so "<a><url>abc</url></a>"
			// becomes "<a><url>*****</url></a>". The text is left unchanged if either tag is
			// missing, if the end tag comes before the start, or if the element is empty.
			int startIdx = strLogOut.IndexOf( URLTAG_S );
			if( -1 != startIdx )
			{
				startIdx = startIdx + URLTAG_S.Length;
				int endIdx = strLogOut.IndexOf( URLTAG_E );
				if( -1 != endIdx && endIdx > startIdx )
				{
					strLogOut = strLogOut.Remove( startIdx, endIdx - startIdx );
					strLogOut = strLogOut.Insert( startIdx, "*****" );
				}
			}
			return strLogOut;
		}

	}
}
