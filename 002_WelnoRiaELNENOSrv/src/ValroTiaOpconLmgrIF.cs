/*
 * Calls three POST endpoints of a license service and checks their XML replies: one registers
 * start dates, one fetches the installed license list and one cancels a license maintenance
 * request. Each public method builds a body of name=value pairs joined by &. It hands the body,
 * the endpoint URL and the ID to SetupRequestData, which sets headers, cookie and proxy and writes
 * the body. SendRequest then requires the X-Status and X-App-Res headers to be exactly OK before
 * reading the UTF-8 reply. The reply is loaded as XML, and ParseRegStartDateXml requires
 * /RESPONSE/RESULT to be OK. Failures surface as NMException codes in the R06 range. Endpoint URLs
 * come from appSettings, with built-in defaults as fallback.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// Web API接続クラス(opcon.lmgrアクセス用)
    /// </summary>
    public class ValroTiaOpconLmgrIF : ValroTiaBase
    {
        /** Web接続関連エラー **/
        private const string ERRMSG_WEB_EXCEPTION = "WebExceptionが発生しました Status:{0}";
        /** Web接続関連エラー(空き不足)**/
        private const string ERRMSG_MEM_EXCEPTION = "OutOfMemoryExceptionが発生しました";
        /** Web接続関連エラー **/
        private const string ERRMSG_EXCEPTION = "例外が発生しました";
        /** 認証エラー **/
        private const string ERRMSG_RES_XSTATUS = "認証に失敗しました。\r\nX-Status:";
        /** 認証エラー **/
        private const string ERRMSG_RES_XAPPRES = "認証に失敗しました。\r\nX-App-Res:";
        /** 認証エラー(X-StatusなしNG) **/
        private const string ERRMSG_RES_XSTATUS_NON = "ヘッダにX-Statusがありません";
        /** 認証エラー(X-App-ResなしNG) **/
        private const string ERRMSG_RES_XAPPRES_NON = "ヘッダにX-App-Resがありません";
        /** レスポンスXMLの読込エラー **/
        private const string ERRMSG_INF_STREAM_READ = "ストリーム読込中にIOExceptionが発生しました";
        /** XmlException **/
        private const string ERRMSG_XML_EXCEPTION = "XmlExceptionが発生しました";
        /** XML解析：XML解析関連エラー**/
        private const string ERRMSG_XML = "XML解析エラー:";
        /** XML解析：XML解析関連エラー(ステータスあり)**/
        private const string ERRMSG_XML_RESULT = "RESULTがありません";
        /** XML解析：XML解析関連エラー(サーバエラー)**/
        private const string ERRMSG_ERROR_CODE = "ERROR_CODEがありません";
        /** XML解析：サーバエラー**/
        private const string ERRMSG_RES_ERROR = "サーバ応答エラー :";
        /** 拠点開始日登録APIのURL(既定値) **/
        private const string URL_REG_START_DATE = "https://www.updater.example/tif/v1/?smt-service=opcon.lmgr.registDevStartDate&smt-content=";
        /** 導入ライセンス一覧取得APIのURL(既定値) **/
        private const string URL_LICENCE_LIST = "https://www.updater.example/tif/v1/?smt-service=opcon.lmgr.getLicenceList&smt-content=";
        /** ライセンス維持申請取消APIのURL(既定値) **/
        private const string URL_UPDATE_LICENCE = "https://www.updater.example/tif/v1/?smt-service=opcon.lmgr.updateLicence&smt-content=";
        // 拠点開始日登録APIのURL
        private string _UrlRegStartDate               = "https://www.updater.example/tif/v1/?smt-service=opcon.lmgr.registDevStartDate&smt-content=";
        // 導入ライセンス一覧取得APIのURL
        private string _UrlLicenceList                = "https://www.updater.example/tif/v1/?smt-service=opcon.lmgr.getLicenceList&smt-content=";
        // ライセンス維持申請取消APIのURL
        private string _UrlUpdateLicence              = "https://www.updater.example/tif/v1/?smt-service=opcon.lmgr.updateLicence&smt-content=";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ValroTiaOpconLmgrIF()
        {
            // A missing key gives null, and null or an empty value leaves the built-in default in
            // the field. The same rule is applied to each of the three URLs below.
            string url = ConfigurationSettings.AppSettings["UrlRegStartDate"];
            if (!string.IsNullOrEmpty(url))
            {
                _UrlRegStartDate = url;
            }
            url = ConfigurationSettings.AppSettings["UrlLicenceList"];
            if (!string.IsNullOrEmpty(url))
            {
                _UrlLicenceList = url;
            }
            url = ConfigurationSettings.AppSettings["UrlUpdateLicence"];
            if (!string.IsNullOrEmpty(url))
            {
                _UrlUpdateLicence = url;
            }
        }

        /// <summary>
        /// 拠点開始日登録
        /// </summary>
        /// <param name="reqData">リクエスト情報</param>
        public void RegStartDate(RegStartDateData reqData)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "RegStartDate start");
            //エラー情報を初期化
            ClearErrStatus();
            // WebClient リクエストオブジェクト
            HttpWebRequest req = null;
            try
            {
                // Empty date fields are replaced by the placeholder 00000000 directly on the
                // caller's reqData object, so the caller sees the changed values after the call. A
                // null field is not equal to string.Empty and is left as is. StringBuilder.Append
                // adds nothing for null, giving e.g. freeUpdateDate=& in the body. ActivateDate
                // and DetectionKey get no default.
                if (reqData.FreeUpdateDate == string.Empty)
                {
                    reqData.FreeUpdateDate = "00000000";
                }
                if (reqData.PaidUpdateDate == string.Empty)
                {
                    reqData.PaidUpdateDate = "00000000";
                }
                if (reqData.WebUpdateDate == string.Empty)
                {
                    reqData.WebUpdateDate = "00000000";
                }
                if (reqData.WebUpdateAdminDate == string.Empty)
                {
                    reqData.WebUpdateAdminDate = "00000000";
                }
                if (reqData.MarketDevStartDate == string.Empty)
                {
                    reqData.MarketDevStartDate = "00000000";
                }
                if (reqData.Reserve1 == string.Empty)
                {
                    reqData.Reserve1 = "00000000";
                }
                if (reqData.Reserve2 == string.Empty)
                {
                    reqData.Reserve2 = "00000000";
                }
                /*
                 * 拠点開始日登録
                 */
                // リクエスト情報を作る
                string strData = CreateStartDateRequestData(reqData);
                NMLOG.WriteLog(NMLOG.LOGTYPE.NON, NMLOG.FUNCTYPE.SRV, "RegStartDate Reqest URL:" + _UrlRegStartDate);
                // The body is already written to the request stream inside SetupRequestData, so
                // req is ready for GetResponse in SendRequest.
                req = SetupRequestData(strData, _UrlRegStartDate, reqData.Pid);
                //リクエスト送信
                string resXML = SendRequest(req);
                // The whole reply is logged at debug level before it is checked as XML.
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "ResposeXML:" + resXML);
                XmlDocument resXMLDoc;
                // 文法チェック
                try
                {
                    resXMLDoc = new XmlDocument();
                    // LoadXml fails on malformed text and also on an empty string, such as an
                    // empty reply body; both are reported as R06009 with kind INTERNAL.
                    resXMLDoc.LoadXml(resXML);
                }
                catch (XmlException ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_XML_EXCEPTION, ex);
                    // This NMException is thrown inside the outer try, so the NMException handler
                    // below catches it, and its code passes through GetErrMsg there.
                    throw new NMException("R06009", NMException.ERRKIND.INTERNAL, ex);
                }
                // 解析
                ParseRegStartDateXml(resXMLDoc);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "RegStartDate end");
            }
            catch (NMException nmex)
            {
                // サーバエラーの場合
                string strErrCode = GetErrMsg(nmex.ErrCode);
                // Each NMException raised in the try is handled here, whether it comes from
                // SendRequest, the XML check or ParseRegStartDateXml. The same exception object is
                // rethrown with its ErrCode replaced by GetErrMsg's result for the original code.
                nmex.ErrCode = strErrCode;
                throw nmex;
            }
            catch (OutOfMemoryException memex)
            {
                // Webexception空き容量不足
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_MEM_EXCEPTION, memex);
                // An exception thrown from a catch block is not handled by the sibling catch
                // blocks of the same try. This wrapped R06006 therefore leaves the method
                // directly, without passing the NMException handler above.
                throw new NMException("R06006", NMException.ERRKIND.SYSTEM, memex);
            }
            catch (WebException webex)
            {
                // Webexception共通エラー
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, string.Format(ERRMSG_WEB_EXCEPTION, webex.Status), webex);
                // WebExceptionDetailCode picks the code from the WebException status and already
                // runs it through GetErrMsg. Because this throw also bypasses the NMException
                // handler, the code is mapped only once.
                throw new NMException(WebExceptionDetailCode(webex), NMException.ERRKIND.WEB, webex);
            }
            catch (Exception e)
            {
                // 例外
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_EXCEPTION, e);
                // Any other exception type is logged and rethrown without being converted to an
                // NMException.
                throw e;
            }
        }

        /// <summary>
        /// 導入ライセンス一覧取得
        /// </summary>
        /// <param name="pid">ID(PID又はAID)</param>
        /// <param name="licenceInfoList">導入ライセンス情報リスト</param>
        public void GetLicenceInfo(string pid, List<LicenceInfo> licenceInfoList)
        {
            // Follows the same request, header check, XML check and error mapping steps as
            // RegStartDate. The body is fixed, and there is an extra step that reads the license
            // entries.
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "GetLicenceList start");
            //エラー情報を初期化
            ClearErrStatus();
            // WebClient リクエストオブジェクト
            HttpWebRequest req = null;
            try
            {
                /*
                 * 導入ライセンス一覧取得
                 */
                // リクエスト情報を作る
                string strData = CreateLicenceListRequestData();
                NMLOG.WriteLog(NMLOG.LOGTYPE.NON, NMLOG.FUNCTYPE.SRV, "GetLicenceList Reqest URL:" + _UrlLicenceList);
                // The pid reaches the server only through the Cookie header built in
                // SetupRequestData; the body is the constant text from
                // CreateLicenceListRequestData.
                req = SetupRequestData(strData, _UrlLicenceList, pid);
                //リクエスト送信
                string resXML = SendRequest(req);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "ResposeXML:" + resXML);
                XmlDocument resXMLDoc;
                // 文法チェック
                try
                {
                    resXMLDoc = new XmlDocument();
                    resXMLDoc.LoadXml(resXML);
                }
                catch (XmlException ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_XML_EXCEPTION, ex);
                    throw new NMException("R06009", NMException.ERRKIND.INTERNAL, ex);
                }
                // 解析
                ParseLicenceXml(resXMLDoc);
                // Reached only after ParseLicenceXml has found RESULT equal to OK. licenceInfoList
                // is passed as given, and this method does not clear it beforehand.
                LicenceInfo.ParseXml("/RESPONSE/LICENCE", resXMLDoc, licenceInfoList);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "GetLicenceList end");
            }
            catch (NMException nmex)
            {
                // サーバエラーの場合
                string strErrCode = GetErrMsg(nmex.ErrCode);
                nmex.ErrCode = strErrCode;
                throw nmex;
            }
            catch (OutOfMemoryException memex)
            {
                // Webexception空き容量不足
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_MEM_EXCEPTION, memex);
                throw new NMException("R06006", NMException.ERRKIND.SYSTEM, memex);
            }
            catch (WebException webex)
            {
                // Webexception共通エラー
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, string.Format(ERRMSG_WEB_EXCEPTION, webex.Status), webex);
                throw new NMException(WebExceptionDetailCode(webex), NMException.ERRKIND.WEB, webex);
            }
            catch (Exception e)
            {
                // 例外
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_EXCEPTION, e);
                throw e;
            }
        }

        /// <summary>
        /// ライセンス維持申請取消
        /// </summary>
        /// <param name="pid">ID(PID又はAID)</param>
        /// <param name="reqLicenceId">削除するライセンスのライセンスID</param>
        public void UpdateLicence(string pid, string reqLicenceId)
        {
            // Same flow as GetLicenceInfo, except that the body carries the licence ID and only
            // the RESULT check is made on the reply. Nothing is returned, so success shows only as
            // the absence of an exception.
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "UpdateLicence start");
            //エラー情報を初期化
            ClearErrStatus();
            // WebClient リクエストオブジェクト
            HttpWebRequest req = null;
            try
            {
                /*
                 * ライセンス維持申請取消
                 */
                // リクエスト情報を作る
                string strData = CreateUpdateLicenceRequestData(reqLicenceId);
                NMLOG.WriteLog(NMLOG.LOGTYPE.NON, NMLOG.FUNCTYPE.SRV, "UpdateLicence Reqest URL:" + _UrlUpdateLicence);
                // reqLicenceId goes into the body, while pid again travels in the cookie.
                req = SetupRequestData(strData, _UrlUpdateLicence, pid);
                //リクエスト送信
                string resXML = SendRequest(req);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "ResposeXML:" + resXML);
                XmlDocument resXMLDoc;
                // 文法チェック
                try
                {
                    resXMLDoc = new XmlDocument();
                    resXMLDoc.LoadXml(resXML);
                }
                catch (XmlException ex)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_XML_EXCEPTION, ex);
                    throw new NMException("R06009", NMException.ERRKIND.INTERNAL, ex);
                }
                // 解析
                ParseLicenceXml(resXMLDoc);
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "UpdateLicence end");
            }
            catch (NMException nmex)
            {
                // サーバエラーの場合
                string strErrCode = GetErrMsg(nmex.ErrCode);
                nmex.ErrCode = strErrCode;
                throw nmex;
            }
            catch (OutOfMemoryException memex)
            {
                // Webexception空き容量不足
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_MEM_EXCEPTION, memex);
                throw new NMException("R06006", NMException.ERRKIND.SYSTEM, memex);
            }
            catch (WebException webex)
            {
                // Webexception共通エラー
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, string.Format(ERRMSG_WEB_EXCEPTION, webex.Status), webex);
                throw new NMException(WebExceptionDetailCode(webex), NMException.ERRKIND.WEB, webex);
            }
            catch (Exception e)
            {
                // 例外
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_EXCEPTION, e);
                throw e;
            }
        }

        /// <summary>
        /// 拠点開始日登録リクエストボディ作成
        /// </summary>
        /// <param name="reqData">リクエスト情報</param>
        /// <returns>リクエスト情報ボディ文字列</returns>
        private string CreateStartDateRequestData(RegStartDateData reqData)
        {
            // Builds the pairs in a fixed key order with & between them, and each value is placed
            // as it is. Example: with ActivateDate A, every date field defaulted and DetectionKey
            // K, the body is
            // activateDate=A&freeUpdateDate=00000000&…&reserve2=00000000&detectionKey=K.
            StringBuilder bodyData = new StringBuilder();
            bodyData.Append("activateDate=");
            bodyData.Append(reqData.ActivateDate);
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("freeUpdateDate=");
            bodyData.Append(reqData.FreeUpdateDate);
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("paidUpdateDate=");
            bodyData.Append(reqData.PaidUpdateDate);
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("webUpdateDate=");
            bodyData.Append(reqData.WebUpdateDate);
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("webUpdateAdminDate=");
            bodyData.Append(reqData.WebUpdateAdminDate);
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("marketDevStartDate=");
            bodyData.Append(reqData.MarketDevStartDate);
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("reserve1=");
            bodyData.Append(reqData.Reserve1);
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("reserve2=");
            bodyData.Append(reqData.Reserve2);
            bodyData.Append("&");                       // パラメータの区切り文字
            // detectionKey is the last pair, so the body ends without a trailing &.
            bodyData.Append("detectionKey=");
            bodyData.Append(reqData.DetectionKey);
            return bodyData.ToString();
        }

        /// <summary>
        /// リクエスト情報セットアップ
        /// </summary>
        /// <param name="strData">リクエスト情報ボディ文字列</param>
        /// <param name="url">接続先URL</param>
        /// <param name="pid">ID(PID又はAID)</param>
        /// <returns>リクエストオブジェクト</returns>
        protected HttpWebRequest SetupRequestData(string strData, string url, string pid)
        {
            // The body is logged at debug level before the request is created, including every
            // value it carries.
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.SRV, "RequestBody:" + strData);
            // WebClient リクエストオブジェクト
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            // メソッド
            req.Method = "POST";
            // ACCEPT(レスポンスのmimetype指定)
            req.Accept = "text/xml";
            // コネクションKeepAlive：リクエスト送信後、サーバが接続を維持するかどうかを示す値
            req.KeepAlive = true;
            // mimetype、文字コード
            req.ContentType = "application/x-www-form-urlencoded";
            // キャッシュの指定
            req.Headers.Add("Cache-Control", "no-cache");
            // Cookie
            string strCookie = "PVR=0; PID=" + pid + "; AVR=1; CONSUMERKEY=" + _ConsumerKey + "; CONSUMERSECRET=" + _ConsumerSecret;
            // The cookie combines the given pid with the consumer key and secret fields of the
            // base class, e.g. PVR=0; PID=P1; AVR=1; CONSUMERKEY=…; CONSUMERSECRET=….
            req.Headers.Add("Cookie", strCookie);
            // プロキシ認証
            if (!string.IsNullOrEmpty(_ProxyId) && !string.IsNullOrEmpty(_ProxyPwd))
            {
                // Credentials are set only when both proxy ID and password are non-empty;
                // otherwise req.Proxy is left as it was created.
                req.Proxy.Credentials = new NetworkCredential(_ProxyId, _ProxyPwd);    // プロキシサーバ認証のパラメータをセット
            }
            // タイムアウト
            req.Timeout = SrvConfigInfo.PostTimeout;
            // ボディのセット
            // StreamWriter着目
            StreamWriter sw = new StreamWriter(req.GetRequestStream(), new UTF8Encoding(false));
            // UTF8Encoding(false) writes no byte order mark, so the body starts directly with its
            // first key. GetRequestStream runs before this try, so if it throws there is no writer
            // to dispose.
            try
            {
                sw.Write(strData);
                sw.Flush();
            }
            finally
            {
                // Disposing the writer also closes the request stream underneath it, which
                // completes the body before SendRequest asks for the response.
                if (sw != null) sw.Dispose();
            }
            // The caller receives a request whose body is already written; only GetResponse
            // remains.
            return req;
        }

        /// <summary>
        /// リクエスト送信
        /// </summary>
        /// <param name="req">リクエスト情報</param>
        /// <returns>レスポンスXML文字列</returns>
        private string SendRequest(HttpWebRequest req)
        {
            // Non-success HTTP statuses never reach the header checks here. GetResponse throws
            // WebException for them, and the public methods map that through
            // WebExceptionDetailCode.
            HttpWebResponse rep = null;
            string resXML = string.Empty;
            try
            {
                // 送信
                rep = (HttpWebResponse)req.GetResponse();
                // サーバからのエラーメッセージを保存
                SetHttpErrMsg(rep);
                // 認証情報を取得
                string resHeadXStatus = rep.Headers["X-Status"];
                // X-Statusが「OK」以外は異常終了とする
                if (resHeadXStatus != null)
                {
                    // Equals is exact and case-sensitive: only "OK" passes, so "ok" or "OK " also
                    // fails with R06007. The log entry includes all response headers.
                    if (!resHeadXStatus.Equals("OK"))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                            ERRMSG_RES_XSTATUS + resHeadXStatus + string.Format("\r\n{0}", rep.Headers));
                        throw new NMException("R06007", NMException.ERRKIND.INTERNAL);
                    }
                }
                else
                {
                    // A missing X-Status header is treated like a non-OK value: same code R06007,
                    // with a different log text.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_RES_XSTATUS_NON + string.Format("\r\n{0}", rep.Headers));
                    throw new NMException("R06007", NMException.ERRKIND.INTERNAL);
                }
                // アプリケーション返却値
                string resHeadXAppRes = rep.Headers["X-App-Res"];
                // X-App-Resが「OK」以外は異常終了とする
                if (resHeadXAppRes != null)
                {
                    // X-App-Res is checked only after X-Status has passed and must likewise be
                    // exactly OK. A missing header also gives R06007.
                    if (!resHeadXAppRes.Equals("OK"))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                            ERRMSG_RES_XAPPRES + resHeadXAppRes + string.Format("\r\n{0}", rep.Headers));
                        throw new NMException("R06007", NMException.ERRKIND.INTERNAL);
                    }
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                        ERRMSG_RES_XAPPRES_NON + string.Format("\r\n{0}", rep.Headers));
                    throw new NMException("R06007", NMException.ERRKIND.INTERNAL);
                }
                // レスポンス本文の読込み
                // StreamReader着目
                try
                {
                    // The body is read as UTF-8 regardless of any charset in the response headers,
                    // and only after both headers have passed.
                    using (StreamReader sr = new StreamReader(rep.GetResponseStream(), Encoding.UTF8))
                    {
                        resXML = sr.ReadToEnd();
                    }
                }
                catch (IOException ioex)
                {
                    // A read failure gets its own code, R06011 with kind WEB, distinct from the
                    // R06005 used by default for a WebException.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_INF_STREAM_READ, ioex);
                    // 送受信別コード
                    throw new NMException("R06011", NMException.ERRKIND.WEB, ioex);
                }
            }
            finally
            {
                // 受信の終了
                if (rep != null) rep.Close();
            }
            // rep is closed in the finally block on every path, including the NMExceptions thrown
            // above, before the text is returned.
            return resXML;
        }

        /// <summary>
        /// WebExceptionの場合のエラーコード取得
        /// </summary>
        /// <param name="we">WebException</param>
        /// <returns>エラーコード文字列</returns>
        private string WebExceptionDetailCode(WebException we)
        {
            // WebException詳細情報
            HttpWebResponse res = (HttpWebResponse)we.Response;
            // R06005 remains the code for any WebException status not tested below, for example
            // ConnectFailure.
            string errCode = "R06005";

            // HTTP応答情報があればログ出力・保存
            if (res != null)
            {
                // LOG
                WriteLogMsg(res);
                // 保存
                SetHttpErrMsg(res);
            }
            // エラーコードをセット
            if (we.Status == WebExceptionStatus.Timeout)
            {
                // Timeout is tested first; the four outcomes are mutually exclusive.
                errCode = "R06001";
            }
            else if (we.Status == WebExceptionStatus.NameResolutionFailure)
            {
                errCode = "R06002";
            }
            else if (we.Status == WebExceptionStatus.ProtocolError)
            {
                // ProtocolError means the server answered with an error status. The code is R06004
                // unless a response is present and its status is 407.
                errCode = "R06004";
                // プロトコルエラーの場合
                if (res != null)
                {
                    // プロトコルエラーからHTTPエラーを取得
                    HttpStatusCode status = res.StatusCode;
                    if (status == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        // Example: a proxy answering 407 Proxy Authentication Required gives
                        // status ProtocolError with StatusCode 407, so the code becomes R06003.
                        errCode = "R06003";
                    }
                }
            }
            // The chosen code is mapped through GetErrMsg here, and the caller wraps the result
            // directly in an NMException without mapping it again.
            errCode = GetErrMsg(errCode);
            return errCode;
        }

        /// <summary>
        /// XMLのパース エラー、パース後のXMLデータをセットする
        /// </summary>
        /// <param name="doc">レスポンスXML</param>
        private void ParseRegStartDateXml(XmlDocument doc)
        {
            // 結果をチェック
            // resultタグ内のデータ
            XmlNode resultNode = doc.SelectSingleNode("/RESPONSE/RESULT");
            // A reply without /RESPONSE/RESULT gives R06010 before any result value is looked at.
            if (resultNode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_RESULT);
                throw new NMException("R06010", NMException.ERRKIND.INTERNAL);
            }
            // サーバ処理結果が「OK」以外はエラー
            if (resultNode.InnerText != "OK")
            {
                // errorタグ内のデータ
                XmlNode errNode = doc.SelectSingleNode("/RESPONSE/ERROR_CODE");
                // When RESULT is not exactly OK, the server's ERROR_CODE element is required. If
                // it is missing too, the code is R06010 and no server code is stored.
                if (errNode == null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_ERROR_CODE);
                    throw new NMException("R06010", NMException.ERRKIND.INTERNAL);
                }
                string errCode = errNode.InnerText;
                // The server's code is stored through SetServerErrCode and is also passed to the
                // R06101 exception. That exception then goes through the public method's
                // NMException handler, which remaps its ErrCode with GetErrMsg.
                SetServerErrCode(errCode);
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV, ERRMSG_RES_ERROR + errCode);
                throw new NMException("R06101", NMException.ERRKIND.INTERNAL, errCode);
            }
        }

        /// <summary>
        /// 導入ライセンス一覧取得リクエストボディ作成
        /// </summary>
        /// <returns>リクエスト情報ボディ文字列</returns>
        private string CreateLicenceListRequestData()
        {
            // The body is constant:
            // id_type=pid&service=mapmgr.licencekey&app_id=&status=0&num=&page=. app_id, num and
            // page are sent as empty values.
            StringBuilder bodyData = new StringBuilder();
            bodyData.Append("id_type=");
            bodyData.Append("pid");
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("service=");
            bodyData.Append("mapmgr.licencekey");
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("app_id=");
            bodyData.Append("");
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("status=");
            bodyData.Append("0");
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("num=");
            bodyData.Append("");
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("page=");
            bodyData.Append("");
            return bodyData.ToString();
        }

        /// <summary>
        /// ライセンス維持申請取消リクエストボディ作成
        /// </summary>
        /// <param name="reqLicenceId">削除するライセンスのライセンスID</param>
        /// <returns>リクエスト情報ボディ文字列</returns>
        private string CreateUpdateLicenceRequestData(string reqLicenceId)
        {
            // Example: licence ID L1 gives licence_id=L1&decrement=1. decrement is always 1, and
            // the ID is appended as given.
            StringBuilder bodyData = new StringBuilder();
            bodyData.Append("licence_id=");
            bodyData.Append(reqLicenceId);
            bodyData.Append("&");                       // パラメータの区切り文字
            bodyData.Append("decrement=");
            bodyData.Append("1");
            return bodyData.ToString();
        }

        /// <summary>
        /// XMLのパース エラー、パース後のXMLデータをセットする
        /// </summary>
        /// <param name="doc">レスポンスXML</param>
        private void ParseLicenceXml(XmlDocument doc)
        {
            // 拠点開始日登録のXML解析部を流用
            ParseRegStartDateXml(doc);
        }
    }
}
