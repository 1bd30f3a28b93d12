/*
 * Downloads map packages over HTTP(S) into local files, optionally as byte ranges, and maps web,
 * IO and memory failures to NMException codes that carry the HTTP status and a server tag. Each
 * public entry point first stores a URL template in _MapDlUrl. SetupDownloadRequest then fills in
 * the package name and builds a GET request, and DownloadPackage sends it and copies the body to
 * disk block by block. An XML reply is never treated as package data: ParseResXML reads its status
 * element and throws on every path. The fields _MapDlUrl, _httpcode and _DownLoadCancelReq are
 * shared by these steps and overwritten by each call; cancelling sets a flag that the copy loop
 * checks between blocks.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv {
    /// <summary>
    /// Reads proxy, server URL and certificate settings once in the constructor, and every later
    /// request built by this instance reuses them.
    /// </summary>
    public class CICAccessIF {

		/// <summary>支援サーバCICのURLです。</summary>
		private const string URL_CIC_SRV = "https://maps-dl.example/shared_opt/00003/";
		/// <summary>akamaiサーバのドメインです。</summary>
		private const string URL_DOMAIN_AKAMAI	= "download.cdn.example";
		/// <summary>ログの出力内容</summary>
		private const string URL_KEYWORD_MAP	= "(MAP)";
		/// <summary>ログの出力内容</summary>
		private const string URL_KEYWORD_CDN	= "(CDN)";

        /// <summary>エラーログメッセージ</summary>
		private const string ERRMSG_WEB_EXCEPTION	= "WebExceptionが発生しました Status:{0}";
        /// <summary>エラーログメッセージ</summary>
        private const string ERRMSG_IO_EXCEPTION = "IOExceptionが発生しました";
        /// <summary>エラーログメッセージ</summary>
        private const string ERRMSG_MEM_EXCEPTION = "OutOfMemoryExceptionが発生しました";
        /// <summary>エラーログメッセージ</summary>
        private const string ERRMSG_EXCEPTION = "例外が発生しました";
        /// <summary>エラーログメッセージ</summary>
        private const string ERRMSG_DL_EXCEPTION = "ダウンロード中に例外が発生しました totalReadedBytes:{0}";
		/// <summary>例外メッセージ</summary>
		private const string ERRMSG_STREAM_READ	= "ストリーム読込中にIOExceptionが発生しました";
		/// <summary>例外メッセージ</summary>
		private const string INFMSG_DL_CANCEL	= "ダウンロードキャンセル要求によりダウンロードを中止しました totalReadedBytes:{0}";
		/// <summary>例外メッセージ</summary>
		private const string ERRMSG_RESXML_SIZEOVER	= "レスポンスXMLデータサイズオーバー";
		/// <summary>エラーログメッセージ</summary>
		private const string ERRMSG_XML_EXCEPTION	= "XmlExceptionが発生しました";
		/// <summary>エラーログメッセージ</summary>
		private const string ERRMSG_XML_STATUS		= "statusがありません";
		/// <summary>エラーログメッセージ</summary>
		private const string ERRMSG_XML_STATUS_HAWME999	= "HAWME999:同時接続数エラーです";
		/// <summary>エラーログメッセージ</summary>
		private const string ERRMSG_XML_STATUS_OTHER	= "その他のエラーです";

        /// <summary>プロキシサーバへの接続認証用アカウント</summary>
		private string _ProxyId = null;
        /// <summary>プロキシサーバへの接続認証用パスワード</summary>
		private string _ProxyPwd = null;
        /// <summary>ダウンロードキャンセルフラグ</summary>
		private bool _DownLoadCancelReq = false;
		/// <summary>CIC証明書利用フラグ</summary>
 		private bool _cicCertificate = false;
        /// <summary>日本支援サーバCICのURL</summary>
		private string _UrlCicSrv = "https://maps-dl.example/shared_opt/00003/{0}";
		/// <summary>マップダウンロードのURL</summary>
		private string _MapDlUrl = string.Empty;
		/// <summary>マップダウンロードの戻りコード</summary>
 		private string _httpcode		= string.Empty;


        /// <summary>URL指定ダウンロードのコールバック</summary>
        public delegate ulong DlCallbackUrl(string packageName, string outputFilePath, long rangeStart, long rangeEnd, DownloadProgressCallback progress, string strUrl);

        /// <summary>ダウンロードのコールバック</summary>
        public delegate ulong DownloadCallback(string packageName, string outputFilePath, long rangeStart, long rangeEnd, DownloadProgressCallback progress);

        /// <summary>ダウンロード進捗のコールバック</summary>
        public delegate void DownloadProgressCallback(long readedBytes);


#region Constructor Destructor

        /// <summary>
        /// Default Constructor
        /// </summary>
		public CICAccessIF() {
			// An empty or missing setting leaves the field null; SetupDownloadRequest applies
			// proxy credentials only when both ProxyId and ProxyPwd are non-empty.
			string strSetting = System.Configuration.ConfigurationSettings.AppSettings["ProxyId"];
			if (string.IsNullOrEmpty(strSetting) == false) {
				_ProxyId = strSetting;
			}
			// プロキシパスワード
			strSetting = System.Configuration.ConfigurationSettings.AppSettings["ProxyPwd"];
			if (string.IsNullOrEmpty(strSetting) == false) {
				_ProxyPwd = strSetting;
			}
            // CIC URL
            strSetting = System.Configuration.ConfigurationSettings.AppSettings["UrlCicSrv"];
            if (string.IsNullOrEmpty(strSetting) == false) {
                // "{0}" is appended so that string.Format in SetupDownloadRequest puts the package
                // name at the end; a base ending in a slash plus package pkg.zip gives the base
                // followed by pkg.zip.
                _UrlCicSrv = strSetting + "{0}";
            }
            // CIC証明書利用
            strSetting = System.Configuration.ConfigurationSettings.AppSettings["CicCertificate"];
			_cicCertificate = false;
			// Only the exact lowercase string "true" sets the flag; values such as "True" or "1"
			// leave it false.
			if (string.IsNullOrEmpty(strSetting) == false && strSetting.Equals("true")) {
				_cicCertificate = true;
			}
		}//CICAccessIF()


		/// <summary>
		/// CIC証明書利用不利の場合コールバック処理
		/// </summary>
		private bool OnRemoteCertificateValidationCallback(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) {
			return true;
		}

#endregion


#region Die Methoden...

        /// <summary>
        /// ValroTia1.0専用 地図パッケージダウンロード
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="outputFilePath"></param>
        /// <param name="rangeStart"></param>
        /// <param name="rangeEnd"></param>
        public void DownloadMapPackage(string packageName, string outputFilePath, long rangeStart, long rangeEnd) {
            // This synchronous variant passes no progress callback, so the cancel flag is never
            // checked and the whole response is written.
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "DownloadMapPackage start"
					+ " rangeStart:" + rangeStart + ",rangeEnd:" + rangeEnd);
            HttpWebRequest req = null;
			// Cleared so that an error raised before any response arrives carries no status suffix
			// left over from an earlier call.
			_httpcode		= string.Empty;

			try {
				// 各URL決定、URL伝播
				_MapDlUrl	= _UrlCicSrv;
                req = SetupDownloadRequest(packageName, rangeStart, rangeEnd);
                DownloadPackage(req, outputFilePath, rangeStart, rangeEnd, null);
            } catch (NMException nmex) {
				// Appends the status recorded by DownloadPackage, so R02012 after a 200 reply
				// becomes "R02012-200"; unlike the async path, no server tag is added here.
				nmex.ErrCode += _httpcode;
                throw;
            } catch (OutOfMemoryException mex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_MEM_EXCEPTION, mex);
                // Out-of-memory ends the download with R02006 of kind QUIT.
                throw new NMException("R02006", NMException.ERRKIND.QUIT, mex);
            } catch (IOException ioex) {
                // IO failures, such as CreateNew meeting an existing output file, map to R02008 of
                // kind CANCEL.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_IO_EXCEPTION, ioex);
                throw new NMException("R02008", NMException.ERRKIND.CANCEL, ioex);
            } catch (WebException webex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, string.Format(ERRMSG_WEB_EXCEPTION, webex.Status), webex);
                // The detail code comes from the WebException status and response, and already
                // includes the status suffix and server tag.
                throw new NMException(DownloadPackageWebExceptionDetailCode(webex), NMException.ERRKIND.STATUS_QUIT, webex);
            } catch (Exception ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_EXCEPTION, ex);
                throw;
            }
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "DownloadMapPackage end");
        }

        /// <summary>
        /// 非同期ダウンロード
        /// ValroTia1.0地図パッケージ専用です。
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="outputFilePath"></param>
        /// <param name="rangeStart"></param>
        /// <param name="rangeEnd"></param>
        /// <param name="progress"></param>
        private ulong DownloadMapPackageAsyncSub(string packageName, string outputFilePath, long rangeStart, long rangeEnd, DownloadProgressCallback progress) {
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "DownloadMapPackageAsyncSub start"
					+ " rangeStart:" + rangeStart + ",rangeEnd:" + rangeEnd);
			HttpWebRequest req		= null;
			_httpcode				= string.Empty;
			// Starts at rangeStart so that the value is an absolute file position; on success it
			// is replaced by DownloadPackage's result.
			ulong totalReadedBytes	= (ulong)rangeStart;

			try {
                req = SetupDownloadRequest(packageName, rangeStart, rangeEnd);
				// Reset after the request is built, so a cancel request made before this point is
				// discarded and does not stop this download at its first block.
				_DownLoadCancelReq	= false;
				// For example, rangeStart 1000 with 500 bytes written before a cancel returns
				// 1500.
				totalReadedBytes	= (ulong)DownloadPackage(req, outputFilePath, rangeStart, rangeEnd, progress);
            } catch (NMException nmex) {
				nmex.ErrCode += _httpcode;
				// Adds " (CDN)" or " (MAP)" after the status suffix, giving for example
				// "R02013-200 (MAP)".
				if (string.Empty != _MapDlUrl) { nmex.ErrCode += SrvURLKeyWord(_MapDlUrl); }
                throw;
            } catch (OutOfMemoryException mex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_MEM_EXCEPTION, mex);
                // Unlike the synchronous method, this NMException also carries the log message
                // text.
                throw new NMException(ERRMSG_MEM_EXCEPTION, "R02006", NMException.ERRKIND.QUIT, mex);
            } catch (WebException webex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, string.Format(ERRMSG_WEB_EXCEPTION, webex.Status), webex);
                throw new NMException(DownloadPackageWebExceptionDetailCode(webex), NMException.ERRKIND.STATUS_QUIT
                        , webex);
            } catch (IOException ioex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_IO_EXCEPTION, ioex);
                throw new NMException("R02008", NMException.ERRKIND.CANCEL, ioex);
            } catch (Exception ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_EXCEPTION, ex);
                throw;
            }
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "DownloadMapPackageAsyncSub end");
			return totalReadedBytes;
        }//DownloadMapPackageAsyncSub(


		/// <summary>
		/// ダウンロード処理
		/// </summary>
		public ulong DownloadMapPackageAsync(string packageName, string outputFilePath, long rangeStart, long rangeEnd, DownloadProgressCallback progress) {
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "DownloadMapPackageAsync start");
			// 標準URL
			_MapDlUrl	= _UrlCicSrv;

			// Uses the configured server template; on error it is tagged " (CDN)" only if that URL
			// contains the CDN domain.
			ulong totalReadedBytes	= DownloadMapPackageAsyncSub(packageName, outputFilePath, rangeStart, rangeEnd, progress);

			NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "DownloadMapPackageAsync end");
			return totalReadedBytes;
		}//DownloadMapPackageAsync(


		/// <summary>
		/// ダウンロード処理(ダウンロードURL指定あり)
		/// </summary>
		public ulong DownloadMapPackageAsync(string packageName, string outputFilePath, long rangeStart, long rangeEnd, DownloadProgressCallback progress, string strUrl) {
			NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "DownloadMapPackageAsync(URL) start");
			// 指定URL
			_MapDlUrl	= strUrl + "{0}";

			// The caller's URL gets "{0}" appended, so the package name is added to its end just
			// as with the configured base.
			ulong totalReadedBytes	= DownloadMapPackageAsyncSub(packageName, outputFilePath, rangeStart, rangeEnd, progress);

			NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "DownloadMapPackageAsync(URL) end");
			return totalReadedBytes;
		}//DownloadMapPackageAsync(


        /// <summary>
        /// ダウンロードキャンセル要求
        /// これは現在ダウンロード中のファイルに対してキャンセル要求を出します。
        /// </summary>
        public void DownloadMapPackageCancel() {
            // Has effect only while an async download with a progress callback is in its copy
            // loop; a flag set outside that window is cleared when the next async download starts.
            _DownLoadCancelReq = true;
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "_DownLoadCancelReq:true");
        }


        /// <summary>
        /// ダウンロードのリクエストを生成する
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns></returns>
        private HttpWebRequest SetupDownloadRequest(string packageName, long rangeStart, long rangeEnd) {
            string url = _MapDlUrl;
            // _MapDlUrl must already contain "{0}"; both public entry points set it before calling
            // this.
            string strurl = string.Format(url, packageName);
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.MAP, "\r\nダウンロードURL:" + strurl);

            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(strurl);
            req.Method = "GET";
            req.Accept = "application/zip, application/xml";
            req.KeepAlive = true;
            if ((_ProxyId != null && _ProxyId != "") && (_ProxyPwd != null && _ProxyPwd != "")) {
                // Credentials are set on the request's default proxy.
                req.Proxy.Credentials = new NetworkCredential(_ProxyId, _ProxyPwd);
            }

            // The Range header is sent only when rangeEnd is positive, so 1000 and 1999 give
            // "bytes=1000-1999", an inclusive 1000 bytes. Range is a restricted header that
            // WebHeaderCollection.Add rejects on an HttpWebRequest, so the non-public
            // AddWithoutValidate method is called by reflection to insert it.
            if (0 < rangeEnd) {
                // アクセス規約対応
                typeof (WebHeaderCollection)
                    .GetMethod("AddWithoutValidate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(req.Headers, new object[] { "Range", "bytes=" + rangeStart + "-" + rangeEnd});
            }

            // ValroTia1.0サーバのキャッシュ対応
            req.Headers.Add("Cache-Control", "no-cache");

            // HttpWebRequest.Timeout is in milliseconds and is taken from shared configuration.
            req.Timeout = SrvConfigInfo.MapTimeout;

            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.MAP, "SetupDownloadRequest req.Headers:\r\n" + req.Headers.ToString());

            return req;
        }


        /// <summary>
        /// ダウンロード処理
        /// </summary>
        /// <param name="req"></param>
        /// <param name="outputFilePath"></param>
		/// <param name="rangeStart"></param>
		/// <param name="rangeEnd"></param>
        /// <param name="progress"></param>
        private long DownloadPackage(HttpWebRequest req, string outputFilePath, long rangeStart, long rangeEnd, DownloadProgressCallback progress) {
            HttpWebResponse res = null;
			long totalReadedBytes = 0;

            try {
				// CIC証明書利用不可の場合
				if (_cicCertificate == false) {
					// コールバック設定
					System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
				}

                // レスポンスヘッダの取得で通信が実行される。またステータスコードを取得する。
                res = (HttpWebResponse)req.GetResponse();
				// Records the status as "-200", "-206" and so on; the value stays set, so errors
				// raised later while the body is read also carry it.
				_httpcode		= "-" + (int)res.StatusCode;

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.MAP, "res.Headers:\r\n" + res.Headers);

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.MAP, string.Format("ContentLength={0}", res.ContentLength));

                // レスポンスヘッダからレスポンス本文がXMLかどうかを判断する
				long readsize = res.ContentLength;
				string ctype = res.Headers["Content-type"];
                // Any Content-type containing application/xml is taken as a server message, not
                // package data.
                if (-1 != ctype.IndexOf("application/xml")) {
                    // APPLICATION_XMLのサイズは1kB以下であること
                    if (readsize <= 1024) {
                        // ParseResXML throws on every path, so an XML reply of 1024 bytes or less
                        // never reaches the file-writing code.
                        ParseResXML(res);
                    }
                    else {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_RESXML_SIZEOVER);
                        NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, string.Format("ContentLength={0}", res.ContentLength));
                        // An XML reply larger than 1 KB is rejected without reading its body.
                        throw new NMException("R02014", NMException.ERRKIND.OTHER);
                    }
                }

                // The buffer holds one configured block; offset stays 0, so each read fills it
                // from the start.
                byte[] readData = new byte[SrvConfigInfo.MapReadBlockSize];
                int offset = 0;
                int readsize0 = SrvConfigInfo.MapReadBlockSize;
                int readed = 0;
				// For example, range 0-999 creates a new file and fails if one exists, while range
				// 1000-1999 appends to the file written by earlier ranges. With rangeEnd 0 the
				// file is always created new.
				FileMode mode = FileMode.CreateNew;
				if (	 (0 < rangeEnd)
						 && (0 < rangeStart)) {
				  // Range指定時、0200/0005が発生した場合は追記とする
	              mode = FileMode.Append;
				}
                using (BinaryWriter writer = new BinaryWriter(File.Open(outputFilePath, mode))) {
                    using (BinaryReader reader = new BinaryReader(res.GetResponseStream())) {
                        // Reads exactly ContentLength bytes. With a 4096-byte block and 10000
                        // bytes, full reads take 4096, 4096 and then 1808 once readsize0 has been
                        // shrunk to the remainder.
                        while (totalReadedBytes < readsize) {
                            if ((readsize - totalReadedBytes) < readsize0) {
                                readsize0 = (int)(readsize - totalReadedBytes);
                            }
                            try {
                                readed = reader.Read(readData, offset, readsize0);
                            } catch (IOException ioex) {
                                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_STREAM_READ, ioex);
                                throw new NMException("R02010", NMException.ERRKIND.STATUS_QUIT, ioex);
                            }

                            // A stream that ends before ContentLength bytes arrive fails with
                            // R02010; it is not accepted as a short result.
                            if (readed <= 0) {
                                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, string.Format(ERRMSG_DL_EXCEPTION, totalReadedBytes));
                                throw new NMException("R02010", NMException.ERRKIND.STATUS_QUIT);
                            }
                            writer.Write(readData, offset, readed);
                            totalReadedBytes += readed;

							if (progress != null) {
                                // Progress reports the absolute position in the file, rangeStart
                                // plus the bytes written so far.
                                progress(rangeStart + totalReadedBytes);

                                // ダウンロードのキャンセル要求ならループ終了
                                if (_DownLoadCancelReq) {
                                    // The flag is consumed so it stops only this download; the
                                    // loop exits normally, both streams are closed and the partial
                                    // position is returned.
                                    _DownLoadCancelReq = false;
                                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, string.Format(INFMSG_DL_CANCEL, totalReadedBytes));
                                    break;
                                }
                            }
                        }
                    }
                }
            } catch (NMException) {
				// Already-coded errors pass through unchanged; any other exception is logged with
				// the byte count and rethrown for the caller to map.
				throw;
            } catch (Exception) {
				NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, string.Format(ERRMSG_DL_EXCEPTION, totalReadedBytes));
				throw;
            } finally {
                // レスポンスのクローズ
                if (null != res) {
					// Closing in finally releases the response after success, cancel or error
					// alike.
					res.Close();
				}
				// CIC証明書利用不可の場合
				if (_cicCertificate == false) {
					// コールバック解除
					System.Net.ServicePointManager.ServerCertificateValidationCallback = null;
				}
			}

			// Returns the absolute end position; for example, rangeStart 1000 plus 1000 bytes
			// written gives 2000.
			return (rangeStart + totalReadedBytes);
        }//DownloadPackage(


        /// <summary>
        /// DownloadPackageWebExceptionDetailCode
        /// </summary>
        /// <param name="we"></param>
        /// <returns></returns>
        private String DownloadPackageWebExceptionDetailCode(WebException we) {
            // The response is null for failures such as timeouts or name resolution errors, and
            // then no status suffix is added.
            HttpWebResponse hwr = (HttpWebResponse)we.Response;
			string strCode	= string.Empty;
            // R02005 is the default for any WebException status not matched below.
            string detailCode = "R02005";
            if (null != hwr) {
                ValroTiaBase.WriteLogMsg(hwr);
                strCode = ((int)hwr.StatusCode).ToString();
            }

            if (we.Status == WebExceptionStatus.Timeout) {
                detailCode = "R02001";
            }
            else if (we.Status == WebExceptionStatus.NameResolutionFailure) {
                detailCode = "R02002";
            }
            else if (we.Status == WebExceptionStatus.ProtocolError) {
                detailCode = "R02004";

                if (null != hwr) {
                    System.Net.HttpStatusCode stat = hwr.StatusCode;
                    if (stat == System.Net.HttpStatusCode.ProxyAuthenticationRequired) {
                        // A 407 from the proxy inside a protocol error becomes R02003, giving for
                        // example "R02003-407 (MAP)".
                        detailCode = "R02003";
                    }
				}
            }

			if (string.Empty != strCode) {
				// For example, a timeout with no response yields "R02001 (MAP)", and a protocol
				// error with 404 yields "R02004-404 (MAP)".
				detailCode = detailCode + "-" + strCode;
			}
			if (string.Empty != _MapDlUrl) { detailCode += SrvURLKeyWord(_MapDlUrl); }

            return detailCode;
        }//DownloadPackageWebExceptionDetailCode(


        /// <summary>
        /// ParseResXML
        /// </summary>
        /// <param name="res"></param>
		private void ParseResXML(HttpWebResponse res) {

			XmlDocument doc = new XmlDocument();
			// With no resolver set, external references in the reply are not fetched.
			doc.XmlResolver = null;

			// レスポンスストリームから本文を取得してXMLパースする
			string str;
			try {
				using (StreamReader sr = new StreamReader(res.GetResponseStream(), System.Text.Encoding.UTF8)) {
					// The whole body is read as UTF-8 and logged before it is parsed.
					str = sr.ReadToEnd();
					NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MAP, "ResposeXML:" + str);
				}
			} catch (IOException ioex) {
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_STREAM_READ, ioex);
				throw new NMException("R02010", NMException.ERRKIND.STATUS_QUIT, ioex);
			}

			try {
				doc.LoadXml(str);
			} catch (XmlException xmlex) {
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_XML_EXCEPTION, xmlex);
				// Malformed XML maps to R02014, the same code used for an oversize XML reply and a
				// missing status.
				throw new NMException("R02014", NMException.ERRKIND.OTHER);
			}

			// XML解析成功
			XmlNode nd = doc.SelectSingleNode("/cic_response/status");
			// The status must sit at /cic_response/status.
			if (null == nd) {
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_XML_STATUS);
				throw new NMException("R02014", NMException.ERRKIND.OTHER);
			}

			// A status starting with HAWME999 means the concurrent connection limit was hit and
			// maps to R02012; every other status maps to R02013.
			if (nd.InnerText.StartsWith("HAWME999")) {
				// ValroTia1.0規約で対応が書かれている
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_XML_STATUS_HAWME999);
				throw new NMException("R02012", NMException.ERRKIND.OTHER);
			}
			else {
				// ValroTiaホストから同時接続数エラー以外のエラー返却がある場合
				// R02013としてエラーをあげ、フロントでリトライをあげる
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.MAP, ERRMSG_XML_STATUS_OTHER);
				throw new NMException("R02013", NMException.ERRKIND.OTHER);
			}
		}//ParseResXML(


		/// <summary>
		/// akamaiサーバ判定処理
		/// </summary>
		private string SrvURLKeyWord(string srvUrl) {
			// A URL containing the CDN domain anywhere is tagged " (CDN)", and every other URL "
			// (MAP)"; the leading space separates the tag from the code it is appended to.
			if (-1 < srvUrl.IndexOf(URL_DOMAIN_AKAMAI)) {
				return " " + URL_KEYWORD_CDN;
			}
			return " " + URL_KEYWORD_MAP;
		}//SrvURLKeyWord(

#endregion

    }//public class CICAccessIF

}//namespace WelnoRia.ELNENO.Srv
