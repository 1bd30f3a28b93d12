/*
 * Talks to an update server over HTTPS: it posts XML requests for the update listing, per-entry
 * details and map licence keys, checks the reply headers and XML envelope, and streams program
 * packages to disk with optional byte ranges. GetUpdateInfo validates the request data and keeps
 * it in _requestData, builds the listing XML, sends it through SetupRequest and SendRequest, then
 * parses the reply into _updateInfo and fetches detail replies through GetDetailInfo. SetupRequest
 * and SetupDownloadRequest read the model and serial number from _requestData, so GetUpdateInfo
 * has to run first on the same instance before licence or download calls. The request and download
 * methods pass NMException codes through GetErrMsg, wrap memory, network and file failures in
 * NMException with their own codes, and log and rethrow anything else. A download can be stopped
 * by another caller through a flag that the read loop polls after each written block.
 */
using System;
using System.Configuration;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// REUアクセス向けSMT-Access （サーバ管理I/F）クラス
    /// </summary>
    public class ValroTiaIF : ValroTiaBase
    {
        /// <summary>
        /// Receives the absolute byte position in the package after each written block, that is
        /// rangeStart plus the bytes read in this call, so a resumed download reports progress
        /// against the whole file.
        /// </summary>
        public delegate void DownloadProgressCallback(long readedBytes);

        #region 定数
        // 要求URL
        private const string URL_LIST_INFO = @"https://www.update-portal.example/tif/v1?smt-service=udug.info&smt-content=";
        /// <summary>
        /// These defaults apply unless the constructor finds a non-empty app setting for them; the
        /// download and licence addresses carry a {0} placeholder that string.Format fills later.
        /// </summary>
        private const string URL_DETAIL_INFO = @"https://www.update-portal.example/tif/v1?smt-service=progmgr.detail&smt-content=";
        /// <summary>
        /// {0} receives the package name in SetupDownloadRequest.
        /// </summary>
        private const string URL_PROGRAM_DL = @"https://www.update-portal.example/tif/v1?smt-service=progmgr.download&smt-content=update&package={0}";
        /// <summary>
        /// {0} receives "all" or "part" in GetMapLicence.
        /// </summary>
        private const string URL_LICENCE = @"https://www.update-portal.example/tif/v1?smt-service=mapmgr.licencekey&smt-content={0}";

        // 定数
        private const string ERRMSG_WEB_EXCEPTION = "WebExceptionが発生しました Status:{0}";
        /// <summary>
        /// Most of these texts only go to the log; the CheckReqData texts also become the message
        /// of the plain Exception that method throws.
        /// </summary>
        private const string ERRMSG_RES_XSTATUS = "認証に失敗しました。\r\nX-Status:";
        private const string ERRMSG_RES_XAPPRES = "認証に失敗しました。\r\nX-App-Res:";
        private const string ERRMSG_RES_XSTATUS_NON = "ヘッダにX-Statusがありません";
        private const string ERRMSG_RES_XAPPRES_NON = "ヘッダにX-App-Resがありません";
        private const string ERRMSG_RES_ERROR = "サーバ応答エラー :";
        private const string ERRMSG_INF_STREAM_READ = "ストリーム読込中にIOExceptionが発生しました";
        private const string ERRMSG_XML_EXCEPTION = "XmlExceptionが発生しました";
        private const string ERRMSG_XML = "XML解析エラー:";
        private const string ERRMSG_XML_ERRCODE = "err_codeがありません";
        private const string ERRMSG_XML_LICENCE = "licenceがありません";
        private const string ERRMSG_LICENCE_ITEMID = "all、partに該当しない商品IDです";
        private const string ERRMSG_REQDATA_NON = "CheckReqData：パラメタがありません";
        private const string ERRMSG_REQDATA_INVALID = "CheckReqData：{0}パラメタが不正です [{1}]";
        private const string ERRMSG_REQDATA_INVALID_MODULE = "CheckReqData： {0}パラメタ{1}が不正です [{2}]";
        private const string ERRMSG_IO_EXCEPTION = "IOExceptionが発生しました";
        private const string ERRMSG_MEM_EXCEPTION = "OutOfMemoryExceptionが発生しました";
        private const string ERRMSG_EXCEPTION = "例外が発生しました";
        /// <summary>
        /// The format argument is the number of bytes already written to the file when the download
        /// failed.
        /// </summary>
        private const string ERRMSG_DL_EXCEPTION = "ダウンロード中に例外が発生しました" +
            " totalReadedBytes:{0}";

        private const string ERRMSG_DL_STREAM_READ = "ストリーム読込中にIOExceptionが発生しました" +
            " totalReadedBytes:{0}";

        /// <summary>
        /// Written at trace level when a cancel request ends the read loop; no exception follows
        /// it.
        /// </summary>
        private const string INFMSG_DL_CANCEL = "ダウンロードキャンセル要求によりダウンロードを中止しました" +
            " totalReadedBytes:{0}";

        /// <summary>
        /// Used when a reply lacks /coud_response/mode or carries a mode that does not belong to
        /// the request just sent.
        /// </summary>
        private const string ERRMSG_XML_MODE = "modeがありません";
        private const string ERRMSG_XML_MODE_INVALID = "modeが不正です";
        #endregion 定数

        #region メンバ変数
        // 更新情報
        UpdateInfo _updateInfo;

        //  プロパティ
        public UpdateInfo UpdateInfoInstance { get { return _updateInfo; } }

        //  更新情報要求リクエストデータ
        private UpdateInfoRequestData _requestData;

        //  ダウンロード中中止フラグ
        private bool _DownLoadCancelReq = false;

        /// <summary>
        /// Stays true unless the CICAccess setting is exactly "false"; when false, the listing
        /// request sends an empty map_ver element and an empty init_item_id.
        /// </summary>
        private bool _cicAccess = true;

        // 要求URL
        private string _UrlListInfo = URL_LIST_INFO;
        private string _UrlDetailInfo = URL_DETAIL_INFO;
        private string _UrlProgramDl = URL_PROGRAM_DL;
        /// <summary>
        /// A configured UrlLicence value is used verbatim, so it must contain its own {0};
        /// string.Format silently ignores the licence kind when the placeholder is absent.
        /// </summary>
        private string _UrlLicence = URL_LICENCE;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ValroTiaIF()
        {
            // Each address is overridden from appSettings only when the key exists and is
            // non-empty; otherwise the compiled default stays.
            string url = System.Configuration.ConfigurationSettings.AppSettings["UrlListInfo"];
            if (!string.IsNullOrEmpty(url))
            {
                _UrlListInfo = url;
            }
            url = System.Configuration.ConfigurationSettings.AppSettings["UrlDetailInfo"];
            if (!string.IsNullOrEmpty(url))
            {
                _UrlDetailInfo = url;
            }
            url = System.Configuration.ConfigurationSettings.AppSettings["UrlProgramDl"];
            if (!string.IsNullOrEmpty(url))
            {
                // The configured download address gets {0} appended, so the package name always
                // lands at the very end of it, whereas the list and detail values are taken as
                // they are.
                _UrlProgramDl = url + "{0}";
            }
            url = System.Configuration.ConfigurationSettings.AppSettings["UrlLicence"];
            if (!string.IsNullOrEmpty(url))
            {
                _UrlLicence = url;
            }
            // The comparison is case-sensitive: only the exact text "false" turns the flag off,
            // while "False" or "0" leave it on.
            _cicAccess = true;
            string isCICAccess = System.Configuration.ConfigurationSettings.AppSettings["CICAccess"];
            if (!string.IsNullOrEmpty(isCICAccess) && isCICAccess.Equals("false"))
            {
                _cicAccess = false;
            }

        }
        #endregion

        #region パブリック メソッド
        /// <summary>
        /// 更新情報の要求
        /// </summary>
        /// <param name="reqData">要求情報</param>
        /// <param name="fileRecoveryUdug">回復用ファイル名(udug)</param>
        /// <param name="filePrgDetail">回復用ファイル名(prgmgr.detail)</param>
        public void GetUpdateInfo(UpdateInfoRequestData reqData, string fileRecoveryUdug, string filePrgDetail)
        {
            // Runs the listing request and then up to two detail requests, for the program and the
            // map-program entries the listing returned, leaving all results in UpdateInfoInstance.
            // When a recovery file name is given, the server is still contacted and its reply must
            // still parse as XML, but the file's content replaces that reply before it is
            // analysed.
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "GetUpdateInfo start");
            ClearErrStatus();

            HttpWebRequest req = null;
            try
            {
                // Stored before validation because CreateUpdateInfoRequestXml, SetupRequest and
                // later downloads read the field; a request rejected by CheckReqData still
                // replaces the previous value.
                _requestData = reqData;

                // パラメータチェック
                CheckReqData(_requestData);

                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "一覧取得要求開始");

                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_DEBUG, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "URL:" + _UrlListInfo);
                // Built only after CheckReqData has passed, so every value placed in the XML has
                // its checked length.
                XmlDocument docReq = CreateUpdateInfoRequestXml();
                req = SetupRequest(docReq, _UrlListInfo);
                // サーバ要求＆応答内容取得
                string resXml = SendRequest(req);
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "ResposeXML:" + resXml);

                // レスポンスに対するXML解析
                XmlDocument docRes;
                // A malformed server reply maps to R01009, while a malformed recovery file below
                // maps to R03014, so the two sources can be told apart.
                try
                {
                    docRes = new XmlDocument();
                    docRes.LoadXml(resXml);
                }
                catch (XmlException xe)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML_EXCEPTION, xe);
                    throw new NMException("R01009", NMException.ERRKIND.ERRKIND_SRV_OTHER, xe);
                }

                // 回復用ファイル名が存在する場合は、回復用ファイル読込
                if (!String.IsNullOrEmpty(fileRecoveryUdug))
                {
                    // 回復用ファイル情報の内容をXMLに読込
                    try
                    {
                        docRes = new XmlDocument();
                        // Load takes a path here; a missing or unreadable file raises an I/O
                        // exception that this inner catch does not handle, so it reaches the
                        // general catch and leaves without an R-code.
                        docRes.Load(fileRecoveryUdug);
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "ReadXML:" + docRes.InnerXml);
                    }
                    catch (XmlException xe)
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML_EXCEPTION, xe);
                        throw new NMException("R03014", NMException.ERRKIND.ERRKIND_SRV_OTHER, xe);
                    }
                }

                // 更新情報XMLを解析
                ParseUpdateInfoXml(docRes);

                // ParseUpdateInfoXml has just replaced _updateInfo, so this stores the XML that
                // was actually analysed, which is the recovery file's content when one was loaded.
                _updateInfo.UdugInfoXml = docRes.InnerXml;
                // Each detail request is made only when the listing contained that kind of entry;
                // the program entry never uses a recovery file, the map-program entry uses
                // filePrgDetail.
                if (_updateInfo.ProgUpdateInfo != null)
                {

                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "プログラム詳細情報取得開始(Prog)");

                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_DEBUG, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "URL:" + _UrlDetailInfo);
                    // The detail request body is built by the entry itself from the same request
                    // data that was sent in the listing.
                    XmlDocument docProgDtlReq = _updateInfo.ProgUpdateInfo.CreateDetailInfoRequestXml(_requestData);
                    XmlDocument docProgDtlRes = GetDetailInfo(docProgDtlReq, string.Empty);
                    _updateInfo.ProgUpdateInfo.ParseDetailInfoXml(docProgDtlRes);
                }
                if (_updateInfo.ProgmapUpdateInfo != null)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "プログラム詳細情報取得開始(Progmap)");

                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_DEBUG, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "URL:" + _UrlDetailInfo);
                    XmlDocument docPrgmapDtlReq = _updateInfo.ProgmapUpdateInfo.CreateDetailInfoRequestXml(_requestData);
                    XmlDocument docPrgmapDtlRes = GetDetailInfo(docPrgmapDtlReq, filePrgDetail);
                    _updateInfo.ProgmapUpdateInfo.ParseDetailInfoXml(docPrgmapDtlRes);
                    // Only the map-program detail XML is kept as text; the program detail is
                    // parsed into its entry and then dropped.
                    _updateInfo.ProgmgrDetailXml = docPrgmapDtlRes.InnerXml;
                }
            }
            catch (NMException nme)
            {
                // Codes raised inside the try pass through GetErrMsg here; exceptions created in
                // the sibling catch blocks below are not caught by this clause, so the
                // WebException path applies GetErrMsg inside GetUpdateInfoWebExceptionDetailCode
                // instead.
                nme.ErrCode = GetErrMsg(nme.ErrCode);
                throw nme;
            }
            catch (OutOfMemoryException oe)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_MEM_EXCEPTION, oe);
                throw new NMException("R01006", NMException.ERRKIND.ERRKIND_MEMORY, oe);
            }
            catch (WebException we)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, string.Format(ERRMSG_WEB_EXCEPTION, we.Status), we);
                // Timeout, name-resolution, protocol and proxy-authentication failures each get a
                // distinct code from GetUpdateInfoWebExceptionDetailCode.
                throw new NMException(GetUpdateInfoWebExceptionDetailCode(we), NMException.ERRKIND.ERRKIND_SRV_NET, we);
            }
            catch (Exception e)
            {
                // Reached by CheckReqData's plain Exception, an XmlException from GetDetailInfo,
                // recovery-file I/O errors and anything else not matched above; these are logged
                // and rethrown without an R-code.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_EXCEPTION, e);
                throw e;
            }

            // Logged only when every step above completed without an exception.
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "GetUpdateInfo end");
        }

        /// <summary>
        ///  プログラム更新ファイルのダウンロード
        /// </summary>
        /// <param name="packageName">アップデート対象パッケージ名</param>
        /// <param name="outputFilePath">出力ファイルパス</param>
        public void DownloadProgramPackage(string packageName, string outputFilePath, long rangeStart, long rangeEnd)
        {
            // Synchronous download of one package into outputFilePath; a positive rangeEnd
            // requests only bytes rangeStart to rangeEnd. No progress callback is passed, so
            // DownloadProgramPackageCancel has no effect on this call and the cancel flag is
            // neither read nor reset.
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "DownloadProgramPackage start" +
                string.Format(" rangeStart:{0},rangeEnd:{1}", rangeStart, rangeEnd));
            ClearErrStatus();

            HttpWebRequest req = null;
            try
            {
                //要求リクエストの構築
                req = SetupDownloadRequest(packageName, rangeStart, rangeEnd);

                //ダウンロード実施
                DownloadPackage(req, outputFilePath, rangeStart, rangeEnd, null);
            }
            catch (NMException nme)
            {
                // Same GetErrMsg handling as GetUpdateInfo, but the memory, network and file
                // branches use the R02 codes of the download path.
                nme.ErrCode = GetErrMsg(nme.ErrCode);
                throw nme;
            }
            catch (OutOfMemoryException oe)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_MEM_EXCEPTION, oe);
                throw new NMException("R02006", NMException.ERRKIND.ERRKIND_MEMORY, oe);
            }
            catch (WebException we)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, string.Format(ERRMSG_WEB_EXCEPTION, we.Status), we);
                // DownloadPackage rethrows a WebException from GetResponse unchanged, so it lands
                // here and is classified by DownloadPackageWebExceptionDetailCode.
                throw new NMException(DownloadPackageWebExceptionDetailCode(we), NMException.ERRKIND.ERRKIND_SRV_NET, we);
            }
            catch (IOException ioe)
            {
                // Catches file errors escaping DownloadPackage, for example FileMode.CreateNew on
                // a path that already exists; read failures on the response stream arrive already
                // wrapped as NMException R02010 and go to the first catch instead.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_IO_EXCEPTION, ioe);
                throw new NMException("R02008", NMException.ERRKIND.ERRKIND_FILE, ioe);
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_EXCEPTION, e);
                throw e;
            }
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "DownloadProgramPackage end");
        }

        /// <summary>
        ///  プログラム更新ファイルのダウンロード(非同期呼出し用)
        /// </summary>
        /// <param name="packageName">アップデート対象パッケージ名</param>
        /// <param name="outputFilePath">出力ファイルパス</param>
        public delegate ulong DownloadCallback(
            string packageName,
            string outputFilePath,
            long rangeStart,
            long rangeEnd,
            DownloadProgressCallback progress);

        /// <summary>
        ///  プログラム更新ファイルのダウンロード
        /// </summary>
        /// <param name="packageName">アップデート対象パッケージ名</param>
        /// <param name="outputFilePath">出力ファイルパス</param>
        public ulong DownloadProgramPackageAsync(
            string packageName,
            string outputFilePath,
            long rangeStart,
            long rangeEnd,
            DownloadProgressCallback progress)
        {
            // Same download as DownloadProgramPackage, with a signature matching DownloadCallback;
            // it forwards progress, honours cancel requests and returns the absolute byte position
            // reached.
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "DownloadProgramPackageAsync start" +
                string.Format(" rangeStart:{0},rangeEnd:{1}", rangeStart, rangeEnd));
            ClearErrStatus();

            HttpWebRequest req = null;
            // Initialised to rangeStart so the variable is assigned before the try; it is only
            // returned after DownloadPackage completed or was cancelled, since every failure
            // throws.
            ulong totalRange = (ulong)rangeStart;
            try
            {
                //要求リクエストの構築
                req = SetupDownloadRequest(packageName, rangeStart, rangeEnd);

                //ダウンロード実施
                _DownLoadCancelReq = false;
                // The cancel flag was cleared just before this call so a request left over from an
                // earlier download cannot stop this one. Example: resuming at 5000 and writing
                // 3000 bytes returns 8000; a cancel after the first 1024 of those bytes returns
                // 6024.
                totalRange = (ulong)(DownloadPackage(req, outputFilePath, rangeStart, rangeEnd, progress));
            }
            catch (NMException nme)
            {
                nme.ErrCode = GetErrMsg(nme.ErrCode);
                throw nme;
            }
            catch (OutOfMemoryException oe)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_MEM_EXCEPTION, oe);
                throw new NMException("R02006", NMException.ERRKIND.ERRKIND_MEMORY, oe);
            }
            catch (WebException we)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, string.Format(ERRMSG_WEB_EXCEPTION, we.Status), we);
                throw new NMException(DownloadPackageWebExceptionDetailCode(we), NMException.ERRKIND.ERRKIND_SRV_NET, we);
            }
            catch (IOException ioe)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_IO_EXCEPTION, ioe);
                throw new NMException("R02008", NMException.ERRKIND.ERRKIND_FILE, ioe);
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_EXCEPTION, e);
                throw e;
            }
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "DownloadProgramPackageAsync end");
            // The value is the offset of the next unread byte, which is the rangeStart a resumed
            // call would need.
            return totalRange;
        }

        /// <summary>
        ///  プログラム更新ファイルのダウンロードキャンセル要求
        /// </summary>
        public void DownloadProgramPackageCancel()
        {
            // Only sets the flag; the loop in DownloadPackage sees it after its current block is
            // written, and only when a progress callback was supplied, then clears it and ends
            // without an error. If no download is running, the next DownloadProgramPackageAsync
            // clears it before starting.
            _DownLoadCancelReq = true;
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "_DownLoadCancelReq:true");
        }

        /// <summary>
        /// 地図ライセンスキーの要求
        /// </summary>
        /// <param name="targetId">制御ターゲットID</param>
        /// <param name="itemId">商品ID(初市周18桁)</param>
        /// <param name="ticket">更新権利保有確認コード</param>
        /// <returns>ライセンスキー</returns>
        public string GetMapLicence(string targetId, string itemId, string ticket)
        {
            // Requests a map licence key whose kind, all or part, is chosen from three characters
            // of itemId. Returns the key text, or an empty string when those characters are
            // neither 013 nor 003; that case logs an error but throws nothing, so callers must
            // treat an empty result as failure. The request is identified by model and serial
            // number taken from _requestData, stored by an earlier GetUpdateInfo.
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "GetMapLicence start");
            ClearErrStatus();

            HttpWebRequest req = null;
            try
            {
                // 地図ライセンス要求リクエストデータ構築
                XmlDocument docReq = CreateLicenceRequestXml(targetId, itemId, ticket);

                // 商品ID 初市周18桁の中に差分地図更新か全地図更新かの情報がある
                // （013：全地図更新、003：差分地図更新）
                string licenceKind = "all";
                // Takes the characters at indexes 10, 11 and 12, so itemId needs at least 13
                // characters; a shorter or null value throws from Substring and leaves through the
                // general catch. Example: an 18-character id whose indexes 10 to 12 read 003
                // selects "part".
                string kind = itemId.Substring(10, 3);
                if ("013" == kind)
                {
                    // 全地図更新ライセンスの要求
                    licenceKind = "all";
                }
                else if ("003" == kind)
                {
                    // 差分地図更新ライセンスの要求
                    licenceKind = "part";
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_LICENCE_ITEMID);
                    return string.Empty;
                }

                // 地図ライセンス要求URL作成
                string ReqUrlLicence = string.Format(_UrlLicence, licenceKind);

                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_DEBUG, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "GetMapLicence Reqest URL:" + ReqUrlLicence);
                // ライセンス要求リクエストの構築
                req = SetupRequest(docReq, ReqUrlLicence);
                // サーバ要求＆応答内容取得
                string resXml = SendRequest(req);
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "ResposeXML:" + resXml);

                // レスポンスに対するXML解析
                XmlDocument docLicence;
                // A malformed licence reply maps to R01009, the same code as a malformed listing
                // reply.
                try
                {
                    docLicence = new XmlDocument();
                    docLicence.LoadXml(resXml);
                }
                catch (XmlException xe)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML_EXCEPTION, xe);
                    throw new NMException("R01009", NMException.ERRKIND.ERRKIND_SRV_OTHER, xe);
                }

                // ライセンスIDほかを解析求
                string Licence = ParseLicenceXml(docLicence);

                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "GetMapLicence end");

                return Licence;
            }
            catch (NMException nme)
            {
                nme.ErrCode = GetErrMsg(nme.ErrCode);
                throw nme;
            }
            catch (OutOfMemoryException oe)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_MEM_EXCEPTION, oe);
                throw new NMException("R01006", NMException.ERRKIND.ERRKIND_MEMORY, oe);
            }
            catch (WebException we)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, string.Format(ERRMSG_WEB_EXCEPTION, we.Status), we);
                // Network failures here are classified with the download mapping, so they carry
                // R02 codes rather than R01 codes.
                throw new NMException(DownloadPackageWebExceptionDetailCode(we), NMException.ERRKIND.ERRKIND_SRV_NET, we);
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_EXCEPTION, e);
                throw e;
            }
        }
        #endregion  パブリック メソッド

        #region プロテクト メソッド

        /// <summary>
        /// 更新情報要求用XML生成
        /// </summary>
        /// <returns>更新要求情報XML</returns>
        private XmlDocument CreateUpdateInfoRequestXml()
        {
            // Builds coud_request with children in this order: model_no, serial_no, target_id,
            // id_code, map_ver, one module element per ModuleInfo entry holding name and version,
            // then init_item_id. It reads _requestData, so it must run after GetUpdateInfo has
            // stored the request; with an empty module list no module elements are written.
            XmlDocument docReq = new XmlDocument();
            // rootノード設定
            XmlNode nodeRoot = docReq.CreateNode(XmlNodeType.Element, "coud_request", "");
            docReq.AppendChild(nodeRoot);

            // model_noノード
            XmlNode nodeModelNo = docReq.CreateNode(XmlNodeType.Element, "model_no", "");
            nodeModelNo.InnerText = _requestData.ModelNo;
            nodeRoot.AppendChild(nodeModelNo);

            // serial_noノード
            XmlNode nodeSerialNo = docReq.CreateNode(XmlNodeType.Element, "serial_no", "");
            nodeSerialNo.InnerText = _requestData.SerialNo;
            nodeRoot.AppendChild(nodeSerialNo);

            // target_idノード
            XmlNode nodeTargetNo = docReq.CreateNode(XmlNodeType.Element, "target_id", "");
            nodeTargetNo.InnerText = _requestData.TargetId;
            nodeRoot.AppendChild(nodeTargetNo);

            // id_codeノード
            XmlNode nodeIdCode = docReq.CreateNode(XmlNodeType.Element, "id_code", "");
            nodeIdCode.InnerText = _requestData.IdCode;
            nodeRoot.AppendChild(nodeIdCode);


            // map_verノード
            XmlNode nodeMapVer = docReq.CreateNode(XmlNodeType.Element, "map_ver", "");
            // With CIC access map_ver carries all and diff children; otherwise it is sent empty.
            // Either way the element is present and keeps its position before the modules.
            if (_cicAccess)
            {
                nodeRoot.AppendChild(nodeMapVer);
                XmlNode nodeAll = docReq.CreateNode(XmlNodeType.Element, "all", "");
                nodeAll.InnerText = _requestData.MapVerAll;
                nodeMapVer.AppendChild(nodeAll);

                XmlNode nodeDiff = docReq.CreateNode(XmlNodeType.Element, "diff", "");
                nodeDiff.InnerText = _requestData.MapVerDiff;
                nodeMapVer.AppendChild(nodeDiff);
            }
            else
            {
                nodeMapVer.InnerText = "";
                nodeRoot.AppendChild(nodeMapVer);
            }
            // モジュールリスト
            foreach (var progVer in _requestData.ModuleInfo)
            {
                // module
                XmlNode nodeModule = docReq.CreateNode(XmlNodeType.Element, "module", "");
                nodeRoot.AppendChild(nodeModule);

                // name
                XmlNode nodeName = docReq.CreateNode(XmlNodeType.Element, "name", "");
                nodeName.InnerText = progVer.Id;
                nodeModule.AppendChild(nodeName);

                // version
                XmlNode nodeVersion = docReq.CreateNode(XmlNodeType.Element, "version", "");
                nodeVersion.InnerText = progVer.Version;
                nodeModule.AppendChild(nodeVersion);
            }

            // init_item_idノード
            XmlNode nodeInitId = docReq.CreateNode(XmlNodeType.Element, "init_item_id", "");
            // init_item_id is written on every call, empty when CIC access is off even though
            // CheckReqData still required a 16-character value.
            if (_cicAccess)
            {
                nodeInitId.InnerText = _requestData.InitItemId;
            }
            else
            {
                nodeInitId.InnerText = "";
            }
            nodeRoot.AppendChild(nodeInitId);

            return docReq;
        }

        /// <summary>
        /// 地図ライセンス要求用XML生成
        /// </summary>
        /// <param name="targetId">制御ターゲットＩＤ</param>
        /// <param name="itemId">商品ＩＤ</param>
        /// <param name="ticket">更新権利保有確認コード</param>
        /// <returns>更新要求情報XML</returns>
        private XmlDocument CreateLicenceRequestXml(string targetId, string itemId, string ticket)
        {
            // Licence request body: coud_request holding target_id, item_id and ticket in that
            // order, copied unchanged from the arguments; the licence kind travels in the URL, not
            // in this XML.
            XmlDocument docReq = new XmlDocument();
            // rootノード設定
            XmlNode nodeRoot = docReq.CreateNode(XmlNodeType.Element, "coud_request", "");
            docReq.AppendChild(nodeRoot);

            // target_idノード
            XmlNode nodeTargetId = docReq.CreateNode(XmlNodeType.Element, "target_id", "");
            nodeTargetId.InnerText = targetId;
            nodeRoot.AppendChild(nodeTargetId);

            // item_idノード
            XmlNode nodeItemId = docReq.CreateNode(XmlNodeType.Element, "item_id", "");
            nodeItemId.InnerText = itemId;
            nodeRoot.AppendChild(nodeItemId);

            // ticketノード
            XmlNode nodeTicket = docReq.CreateNode(XmlNodeType.Element, "ticket", "");
            nodeTicket.InnerText = ticket;
            nodeRoot.AppendChild(nodeTicket);

            return docReq;
        }

        /// <summary>
        /// サーバエラー応答チェック
        /// </summary>
        /// <param name="serverErrCode">サーバエラー値</param>
        private void CheckError(string serverErrCode)
        {
            // A code starting with 0000 means success and returns silently; anything else,
            // including an empty string, is recorded through SetServerErrCode and thrown as
            // R01008. Only the error kind differs: prefixes 0001, 0003 and 0004 give
            // ERRKIND_SRV_NET, for example 0003, while 0002 or 9999 give ERRKIND_SRV_OTHER.
            if (!serverErrCode.StartsWith("0000"))
            {
                SetServerErrCode(serverErrCode);
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_ERROR + serverErrCode);
                if (serverErrCode.StartsWith("0001") ||
                    serverErrCode.StartsWith("0003") ||
                    serverErrCode.StartsWith("0004"))
                {
                    NMException nme = new NMException("R01008", NMException.ERRKIND.ERRKIND_SRV_NET);
                    throw nme;
                }
                else
                {
                    NMException nme = new NMException("R01008", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                    throw nme;
                }
            }
        }

        /// <summary>
        /// Request要求リクエストの構築
        /// <param name="reqXml">要求XMLデータ</param>
        /// <param name="url">要求url</param>
        /// </summary>
        private HttpWebRequest SetupRequest(XmlDocument reqXml, string url)
        {
            // Identifies the device to the three-argument overload by model number followed
            // directly by serial number, e.g. ABCDEFGH and 12345678 give ABCDEFGH12345678; without
            // stored request data this dereferences null.
            return SetupRequest(reqXml, url, _requestData.ModelNo + _requestData.SerialNo);
        }

        /// <summary>
        /// Download要求リクエストの構築
        /// </summary>
        /// <param name="packageName">プログラム更新パッケージ名</param>
        /// <returns>要求リクエスト</returns>
        private HttpWebRequest SetupDownloadRequest(string packageName, long rangeStart, long rangeEnd)
        {
            // URL作成
            string reqUrl = _UrlProgramDl;
            // string.Format inserts packageName into the address as it is.
            string updateurl = string.Format(reqUrl, packageName);
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_DEBUG, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "\r\nダウンロードURL:" + updateurl);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(updateurl);
            req.Method = "GET";
            req.Accept = "application/zip";
            req.KeepAlive = true;

            // プロキシ認証の要求
            if (!string.IsNullOrEmpty(_ProxyId) && !string.IsNullOrEmpty(_ProxyPwd))
            {
                // Proxy credentials are set only when both id and password are non-empty;
                // otherwise the request keeps its default proxy settings.
                req.Proxy.Credentials = new NetworkCredential(_ProxyId, _ProxyPwd);
            }

            // A Range header is added only when rangeEnd is positive; rangeEnd 0 requests the
            // whole file, whatever rangeStart is.
            if (rangeEnd > 0)
            {
                //レンジ取得要求の場合はRangeヘッダを設定する
                System.Reflection.MethodInfo addWithoutValidate = typeof(WebHeaderCollection).GetMethod("AddWithoutValidate",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                string keyName = "Range";
                // Both ends are inclusive in HTTP byte ranges, so bytes=0-1023 asks for the first
                // 1024 bytes.
                string keyValue = string.Format("bytes={0}-{1}", rangeStart, rangeEnd);
                // Range is a restricted header that WebHeaderCollection.Add rejects on an
                // HttpWebRequest, so the non-public AddWithoutValidate is invoked by reflection to
                // set it.
                addWithoutValidate.Invoke(req.Headers, new object[] { keyName, keyValue });
            }

            req.Headers.Add("Accept-Encoding", "zip");
            req.Headers.Add("Cache-Control", "no-cache");
            // The PID value is the same model-plus-serial string SetupRequest uses, and the
            // consumer key and secret come from _ConsumerKey and _ConsumerSecret.
            string cookieInfo = "PVR=0; PID=" + _requestData.ModelNo + _requestData.SerialNo + "; AVR=1; CONSUMERKEY=" + _ConsumerKey + "; CONSUMERSECRET=" + _ConsumerSecret;
            req.Headers.Add("Cookie", cookieInfo);

            // The timeout comes from SrvConfigInfo and is the same for full and ranged downloads.
            req.Timeout = SrvConfigInfo.GetTimeout;
            return req;
        }

        /// <summary>
        /// 要求送信
        /// </summary>
        /// <param name="req">要求リクエスト</param>
        /// <returns>サーバからの応答</returns>
        private string SendRequest(HttpWebRequest req)
        {
            // Sends the prepared request, requires both X-Status and X-App-Res headers to exist
            // and equal OK, then returns the whole body decoded as UTF-8. Error statuses such as
            // 4xx and 5xx never reach the header checks because GetResponse throws WebException
            // for them. A missing or non-OK header raises R01007; a failure while reading the body
            // raises R01011.
            HttpWebResponse res = null;
            string retXml = string.Empty;
            try
            {
                res = (HttpWebResponse)req.GetResponse();
                // エラーの場合に取得したい情報は事前に退避
                SetHttpErrMsg(res);

                // レスポンスヘッダのチェック
                string resXStatus = res.Headers["X-Status"];
                if (resXStatus != null)
                {
                    // Equals is ordinal and case-sensitive, so a lowercase ok is treated as a
                    // failure.
                    if (!resXStatus.Equals("OK"))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_XSTATUS + resXStatus + string.Format("\r\n{0}", res.Headers));
                        throw new NMException("R01007", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                    }
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_XSTATUS_NON + string.Format("\r\n{0}", res.Headers));
                    throw new NMException("R01007", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                }
                string resXAppRes = res.Headers["X-App-Res"];
                if (resXAppRes != null)
                {
                    if (!resXAppRes.Equals("OK"))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_XAPPRES + resXAppRes + string.Format("\r\n{0}", res.Headers));
                        throw new NMException("R01007", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                    }
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_XAPPRES_NON + string.Format("\r\n{0}", res.Headers));
                    throw new NMException("R01007", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                }

                // レスポンスボディを取得
                try
                {
                    using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                    {
                        retXml = sr.ReadToEnd();
                    }
                }
                catch (IOException ie)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_INF_STREAM_READ, ie);
                    throw new NMException("R01011", NMException.ERRKIND.ERRKIND_SRV_NET, ie);
                }
            }
            finally
            {
                // The response is closed on every path, including when a header check throws.
                if (res != null)
                {
                    res.Close();
                }
            }
            return retXml;
        }

        /// <summary>
        /// データダウンロード＆ファイル保存
        /// </summary>
        /// <param name="req">通信要求リクエスト</param>
        /// <param name="outputFilePath">モジュールダウンロード時保存先</param>
        /// <param name="rangeStart">取得範囲始点</param>
        /// <param name="rangeEnd">取得範囲終点</param>
        /// <param name="progress">進捗コールバック</param>
        private long DownloadPackage(
            HttpWebRequest req,
            string outputFilePath,
            long rangeStart,
            long rangeEnd,
            DownloadProgressCallback progress)
        {
            // Streams the response body into outputFilePath block by block and returns rangeStart
            // plus the bytes written. It applies the same X-Status and X-App-Res checks as
            // SendRequest, but raises R02007. The loop is bounded by ContentLength: when the
            // server sends no length, ContentLength is -1 and nothing is read, leaving an empty
            // new file or an unchanged appended one.
            HttpWebResponse res = null;
            long totalReadedBytes = 0;
            try
            {
                res = (HttpWebResponse)req.GetResponse();
                // エラーの場合に取得したい情報は事前に退避
                SetHttpErrMsg(res);

                // レスポンスヘッダのチェック
                string resXStatus = res.Headers["X-Status"];
                if (resXStatus != null)
                {
                    if (!resXStatus.Equals("OK"))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_XSTATUS + resXStatus + string.Format("\r\n{0}", res.Headers));
                        throw new NMException("R02007", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                    }
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_XSTATUS_NON + string.Format("\r\n{0}", res.Headers));
                    throw new NMException("R02007", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                }
                string resXAppRes = res.Headers["X-App-Res"];
                if (resXAppRes != null)
                {
                    if (!resXAppRes.Equals("OK"))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_XAPPRES + resXAppRes + string.Format("\r\n{0}", res.Headers));
                        throw new NMException("R02007", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                    }
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_RES_XAPPRES_NON + string.Format("\r\n{0}", res.Headers));
                    throw new NMException("R02007", NMException.ERRKIND.ERRKIND_SRV_OTHER);
                }

                // ストリーム取得＆ファイル保存
                long resDataLen = res.ContentLength;
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_DEBUG, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF,
                    string.Format("ContentLength={0}", res.ContentLength));
                // The buffer is sized once from the configured block size, and every read fills it
                // from offset 0 because nowRequestSize stays 0.
                byte[] readBuf = new byte[SrvConfigInfo.ProgReadBlockSize];
                int nowRequestSize = 0;
                // The request size starts at one full block and only shrinks for the last partial
                // block. Example with a 4096-byte block and ContentLength 10000: requests of 4096,
                // 4096 and then 1808 bytes, when each read returns what was asked.
                int nowReadedSize = SrvConfigInfo.ProgReadBlockSize;
                int actualReadedSize = 0;
                // A new file is required unless this is a ranged request starting after byte 0,
                // which appends to the part already on disk; a full download or a range from 0
                // therefore fails with IOException when the file already exists.
                FileMode fileMode = FileMode.CreateNew;
                if ((rangeEnd > 0) && (rangeStart > 0))
                {
                    fileMode = FileMode.Append;
                }
                using (BinaryWriter bw = new BinaryWriter(File.Open(outputFilePath, fileMode)))
                {
                    using (BinaryReader br = new BinaryReader(res.GetResponseStream()))
                    {
                        while (totalReadedBytes < resDataLen)
                        {
                            // 残りデータ長が読込サイズに満たない場合、
                            // 読込サイズを残りデータ長とする
                            if ((resDataLen - totalReadedBytes) < nowReadedSize)
                            {
                                nowReadedSize = (int)(resDataLen - totalReadedBytes);
                            }

                            // ストリーム読込、読込時の例外はファイルをクローズして上に投げる
                            try
                            {
                                // Read may return fewer bytes than requested; only
                                // actualReadedSize is written and counted, and the next request
                                // size is recomputed from what remains. A zero-byte read before
                                // ContentLength is reached is treated as a truncated stream and
                                // becomes R02010.
                                actualReadedSize = br.Read(readBuf, nowRequestSize, nowReadedSize);
                                if (actualReadedSize == 0)
                                {
                                    throw new IOException("Response stream ended before ContentLength bytes were read.");
                                }
                            }
                            catch (IOException ie)
                            {
                                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, string.Format(ERRMSG_DL_STREAM_READ, totalReadedBytes), ie);
                                throw new NMException("R02010", NMException.ERRKIND.ERRKIND_SRV_NET, ie);
                            }

                            // ファイル書込
                            bw.Write(readBuf, nowRequestSize, actualReadedSize);
                            totalReadedBytes += actualReadedSize;
                            if (progress != null)
                            {
                                // Progress and cancel are checked only after a block has been
                                // written, so a cancel stops at a block boundary and the file
                                // holds exactly the counted bytes.
                                progress((rangeStart + totalReadedBytes));
                                if (_DownLoadCancelReq)
                                {
                                    // Cleared so the same cancel request does not also stop the
                                    // next download.
                                    _DownLoadCancelReq = false;
                                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF,
                                        string.Format(INFMSG_DL_CANCEL, totalReadedBytes));
                                    // Leaving the loop this way closes both streams and returns
                                    // the partial position without an exception.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (NMException)
            {
                // NMExceptions from the header checks and reads pass up untouched; everything
                // else, including WebException from GetResponse and file-open errors, is logged
                // with the byte count and rethrown for the public method to classify.
                throw;
            }
            catch (Exception)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF,
                    string.Format(ERRMSG_DL_EXCEPTION, totalReadedBytes));
                throw;
            }
            finally
            {
                if (res != null)
                {
                    res.Close();
                }
            }
            return (rangeStart + totalReadedBytes);
        }

        /// <summary>
        /// XML解析（更新情報）
        /// </summary>
        /// <param name="resXml">更新情報XML</param>
        private void ParseUpdateInfoXml(XmlDocument resXml)
        {
            // 応答内容用XMLノードオブジェクト
            XmlNode nodeMode, nodeErrCode;

            // modeノードの値で要求に対する応答か確認
            nodeMode = resXml.SelectSingleNode("/coud_response/mode");
            // modeノードがなければ異常が発生してるため上に投げてメソッド終了
            if (nodeMode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_MODE);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }

            // The mode must be reply_info, the value for a listing reply; a missing or different
            // mode and a missing err_code all give the same R01010.
            if (nodeMode.InnerText != "reply_info")
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }

            // err_code確認
            nodeErrCode = resXml.SelectSingleNode("/coud_response/err_code");
            // err_codeがなければ異常が発生してるため上に投げてメソッド終了
            if (nodeErrCode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_ERRCODE);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }
            // Server-reported errors surface as CheckError's R01008, apart from the R01010 used
            // for a malformed envelope.
            CheckError(nodeErrCode.InnerText);

            // A new UpdateInfo replaces the old one only after every check has passed, so a
            // rejected reply leaves the previous result in UpdateInfoInstance.
            _updateInfo = new UpdateInfo();
            _updateInfo.ParseUpdateInfoXml(resXml);
        }

        /// <summary>
        /// 詳細情報の取得とXML解析
        /// </summary>
        /// <param name="detailReqXml">詳細情報要求XML</param>
        /// <param name="filePrgDetail">回復用ファイル名(prgmgr.detail)</param>
        private XmlDocument GetDetailInfo(XmlDocument detailReqXml, string filePrgDetail)
        {
            // Fetches one detail reply, checks its envelope and returns the document for the
            // caller to parse. A malformed server reply is not caught here, so its XmlException
            // passes to GetUpdateInfo's general catch without an R-code.
            ClearErrStatus();

            // 詳細情報要求リクエストの構築
            HttpWebRequest updateinforeq = SetupRequest(detailReqXml, _UrlDetailInfo);
            // サーバ要求＆応答内容取得
            string resXml = SendRequest(updateinforeq);

            NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "ResposeXML:" + resXml);

            // レスポンスに対するXML解析
            XmlDocument resDetailXml = new XmlDocument();
            resDetailXml.LoadXml(resXml);

            // 回復用ファイル名が存在する場合は、回復用ファイル読込
            if (!String.IsNullOrEmpty(filePrgDetail))
            {
                // 回復用ファイル情報の内容をXMLに読込
                try
                {
                    // As with the listing, the server reply is parsed first and then discarded in
                    // favour of the recovery file's content.
                    resDetailXml = new XmlDocument();
                    resDetailXml.Load(filePrgDetail);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_TRACE, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, "ReadXML:" + resDetailXml.InnerXml);
                }
                catch (XmlException xe)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML_EXCEPTION, xe);
                    throw new NMException("R03014", NMException.ERRKIND.ERRKIND_SRV_OTHER, xe);
                }
            }

            // modeノードの値で要求に対する応答か確認
            XmlNode nodeMode = resDetailXml.SelectSingleNode("/coud_response/mode");
            // modeノードがなければ異常が発生してるため上に投げてメソッド終了
            if (nodeMode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_MODE);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }

            // Detail replies must carry mode reply_detail.
            if (nodeMode.InnerText != "reply_detail")
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }

            // err_code確認
            XmlNode nodeErrCode = resDetailXml.SelectSingleNode("/coud_response/err_code");
            // err_codeがなければ異常が発生してるため上に投げてメソッド終了
            if (nodeErrCode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_ERRCODE);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }
            CheckError(nodeErrCode.InnerText);
            return resDetailXml;
        }

        /// <summary>
        /// XML解析（地図ライセンス）
        /// </summary>
        /// <param name="docLicence">地図ライセンスXML</param>
        private string ParseLicenceXml(XmlDocument docLicence)
        {
            // 応答内容用XMLノードオブジェクト
            XmlNode nodeMode, nodeErrCode, nodeLicence;

            // modeノードの値で要求に対する応答か確認
            nodeMode = docLicence.SelectSingleNode("/coud_response/mode");
            // modeノードがなければ異常が発生してるため上に投げてメソッド終了
            if (nodeMode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_MODE);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }

            // Licence replies must carry mode reply_licencekey.
            if (nodeMode.InnerText != "reply_licencekey")
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }

            // err_code確認
            nodeErrCode = docLicence.SelectSingleNode("/coud_response/err_code");
            // err_codeがなければ異常が発生してるため上に投げてメソッド終了
            if (nodeErrCode == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_ERRCODE);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }
            // err_code is checked before licence, so a server error reports R01008 even when a
            // licence node is present.
            CheckError(nodeErrCode.InnerText);

            // licence確認
            nodeLicence = docLicence.SelectSingleNode("/coud_response/licence");
            // licenceがなければ異常が発生してるため上に投げてメソッド終了
            if (nodeLicence == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_XML + ERRMSG_XML_LICENCE);
                throw new NMException("R01010", NMException.ERRKIND.ERRKIND_SRV_OTHER);
            }

            // Returns the node text unchanged; an empty licence element yields an empty string,
            // the same result GetMapLicence gives for an unknown item kind.
            return nodeLicence.InnerText;
        }

        /// <summary>
        /// HttpWebExceptionの詳細エラーコライズ取得
        /// </summary>
        /// <param name="we">HTTP通信時の例外オブジェクト</param>
        /// <returns>デバック用詳細コード</returns>
        private string GetUpdateInfoWebExceptionDetailCode(
            WebException we)
        {
            // Maps a WebException from the listing and detail requests to a code: R01005 by
            // default, R01001 for Timeout, R01002 for NameResolutionFailure, R01004 for
            // ProtocolError, narrowed to R01003 when the HTTP status is 407 Proxy Authentication
            // Required. we.Response is null for failures without an HTTP reply, such as timeouts
            // and DNS errors, so logging and the 407 check are skipped then; the chosen code
            // passes through GetErrMsg before it is returned.
            HttpWebResponse res = (HttpWebResponse)we.Response;
            string detailCode = "R01005";
            if (res != null)
            {
                ValroTiaIF.WriteLogMsg(res);
                SetHttpErrMsg(res);
            }
            if (we.Status == WebExceptionStatus.Timeout)
            {
                detailCode = "R01001";
            }
            else if (we.Status == WebExceptionStatus.NameResolutionFailure)
            {
                detailCode = "R01002";
            }
            else if (we.Status == WebExceptionStatus.ProtocolError)
            {
                detailCode = "R01004";
                if (res != null)
                {
                    HttpStatusCode code = res.StatusCode;
                    if (code == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        detailCode = "R01003";
                    }
                }
            }
            detailCode = GetErrMsg(detailCode);
            return detailCode;
        }

        /// <summary>
        /// HttpWebExceptionの詳細エラーコライズ取得(プログラムダウンロード)
        /// </summary>
        /// <param name="we">HTTP通信時の例外オブジェクト</param>
        /// <returns>デバック用詳細コード</returns>
        private string DownloadPackageWebExceptionDetailCode(
            WebException we)
        {
            // Same decision table as GetUpdateInfoWebExceptionDetailCode with the R02 codes:
            // default R02005, timeout R02001, name resolution R02002, protocol error R02004 and
            // 407 R02003.
            HttpWebResponse res = (HttpWebResponse)we.Response;
            string detailCode = "R02005";
            if (res != null)
            {
                ValroTiaIF.WriteLogMsg(res);
                SetHttpErrMsg(res);
            }
            if (we.Status == WebExceptionStatus.Timeout)
            {
                detailCode = "R02001";
            }
            else if (we.Status == WebExceptionStatus.NameResolutionFailure)
            {
                detailCode = "R02002";
            }
            else if (we.Status == WebExceptionStatus.ProtocolError)
            {
                detailCode = "R02004";
                if (res != null)
                {
                    HttpStatusCode code = res.StatusCode;
                    if (code == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        detailCode = "R02003";
                    }
                }
            }
            detailCode = GetErrMsg(detailCode);
            return detailCode;
        }


        /// <summary>
        /// 更新情報要求用リクエストが正しいかチェック
        /// </summary>
        /// <param name="reqData"></param>
        private void CheckReqData(UpdateInfoRequestData reqData)
        {
            // Enforces fixed lengths on the listing request: 8 characters for ModelNo, SerialNo,
            // ProgPackVer and IdCode, 12 for TargetId, 16 or empty for MapVerAll and MapVerDiff, 2
            // and 3 for each module's Id and Version, and 16 for InitItemId. The first failing
            // field is logged and thrown as a plain Exception whose message names it and its
            // value; only lengths are checked, and a null field fails with NullReferenceException
            // instead.
            string strlog = null;

            // 更新情報要求リクエストパラメータチェック
            int cycNum = 0;

            if (reqData != null)
            {
                if (8 != reqData.ModelNo.Length)
                {
                    strlog = string.Format(ERRMSG_REQDATA_INVALID, "ModelNo", reqData.ModelNo);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                    throw new Exception(strlog);
                }

                if (8 != reqData.SerialNo.Length)
                {
                    strlog = string.Format(ERRMSG_REQDATA_INVALID, "SerialNo", reqData.SerialNo);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                    throw new Exception(strlog);
                }

                if (8 != reqData.ProgPackVer.Length)
                {
                    strlog = string.Format(ERRMSG_REQDATA_INVALID, "ProgPackVer", reqData.ProgPackVer);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                    throw new Exception(strlog);
                }

                if (12 != reqData.TargetId.Length)
                {
                    strlog = string.Format(ERRMSG_REQDATA_INVALID, "TargetId", reqData.TargetId);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                    throw new Exception(strlog);
                }

                if (8 != reqData.IdCode.Length)
                {
                    strlog = string.Format(ERRMSG_REQDATA_INVALID, "IdCode", reqData.IdCode);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                    throw new Exception(strlog);
                }

                // An empty value passes as well as 16 characters, so either map version may be
                // omitted; a length of 15, for instance, is rejected.
                if ((16 != reqData.MapVerAll.Length)
                    && (0 != reqData.MapVerAll.Length))
                {
                    strlog = string.Format(ERRMSG_REQDATA_INVALID, "MapVerAll", reqData.MapVerAll);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                    throw new Exception(strlog);
                }

                if ((16 != reqData.MapVerDiff.Length)
                    && (0 != reqData.MapVerDiff.Length))
                {
                    strlog = string.Format(ERRMSG_REQDATA_INVALID, "MapVerDiff", reqData.MapVerDiff);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                    throw new Exception(strlog);
                }

                foreach (var progVer in reqData.ModuleInfo)
                {
                    // Counted from 1, so the message names the first module as 1.
                    cycNum++;
                    if (2 != progVer.Id.Length)
                    {
                        strlog = string.Format(ERRMSG_REQDATA_INVALID_MODULE, "progVer.Id", cycNum, progVer.Id);
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                        throw new Exception(strlog);
                    }

                    if (3 != progVer.Version.Length)
                    {
                        strlog = string.Format(ERRMSG_REQDATA_INVALID_MODULE, "progVer.Version", cycNum, progVer.Version);
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                        throw new Exception(strlog);
                    }
                }

                // Checked even when CIC access is off and the value is then not sent.
                if (16 != reqData.InitItemId.Length)
                {
                    strlog = string.Format(ERRMSG_REQDATA_INVALID, "InitItemId", reqData.InitItemId);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, strlog);
                    throw new Exception(strlog);
                }
            }
            else
            {
                // A null request object is rejected before any field is read.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOGTYPE_ERROR, NMLOG.FUNCTYPE.FUNCTYPE_SRV_IF, ERRMSG_REQDATA_NON);
                throw new Exception(ERRMSG_REQDATA_NON);
            }
        }

        #endregion
    }
}
