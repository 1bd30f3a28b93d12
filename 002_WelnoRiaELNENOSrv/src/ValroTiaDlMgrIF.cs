/*
 * Sends a series of small XML requests over HTTP and turns each XML reply into a result object.
 * The operations are schedule lookup, monthly and daily availability, reservation lookup,
 * registration, change and cancellation, and download begin, download end and connection notice.
 * Every public request method follows the same path. It clears the inherited error state and
 * builds a body under a coud_request root. SetupRequest receives that body with one configured URL
 * and the stored partner ID, and SendRequest reads the reply body, rejecting replies whose
 * X-Status or X-App-Res header is missing or not OK. The method then parses the reply into a fresh
 * result field and checks the reply's err_code with CheckError. Initialize should run before any
 * request because it supplies the partner ID sent with each one, and network, memory, XML and
 * header failures all leave as NMException.
 */
using System;
using System.Text;
using System.Xml;
using System.Net;
using System.IO;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// Holds the partner ID, ten endpoint URLs and one result field per operation; each call
	/// replaces only its own field, so results of different operations stay readable side by side.
	/// </summary>
	public class ValroTiaDlMgrIF : ValroTiaBase
	{
		/// <summary>
		/// Each of these read-only properties returns the object parsed by the most recent call of
		/// its request method; it is null until that method has received a loadable XML reply, and
		/// calls to other methods never reset it.
		/// </summary>
		public 	ResScheduleInfo		ScheduleInfoInstance
		{
			get { return 	_scheduleInfo;			}
		}

		public ResAvailDayInfo AvailDayInfoInstance
		{
			get { return _availDayInstance; }
		}

		public ResAvailMonthInfo AvailMonthInfoInstance
		{
			get { return _availMonthInstance; }
		}

		public ResMyReserveInfo MyReserveInfoInstance
		{
			get { return _myReserveInfo; }
		}

		public ResMyReserve MyReserveRegInstance
		{
			get { return _myReserveRegInstance; }
		}

		/// <summary>
		/// Registration and change both yield ResMyReserve but use separate fields, so a change
		/// does not overwrite the registration result.
		/// </summary>
		public ResMyReserve MyReserveChgInstance
		{
			get { return _myReserveChgInstance; }
		}

		/// <summary>
		/// Cancellation, download end and connection notice all return ResSrvdateErrcode, each
		/// parsed against its own reply element name and kept in its own field.
		/// </summary>
		public ResSrvdateErrcode MyReserveDelInstance
		{
			get { return _myReserveDelInstance; }
		}

		/// <summary>
		/// Among the three download-related calls, only download begin has a dedicated result type.
		/// </summary>
		public ResDownloadBegin DownloadBeginInstance
		{
			get { return _downloadBeginInstance; }
		}

		public ResSrvdateErrcode DownloadEndInstance
		{
			get { return _downloadEndInstance; }
		}

		public ResSrvdateErrcode ConnectNoticInstance
		{
			get { return _connectNoticInstance; }
		}


		/// <summary>
		/// Default endpoint addresses; they differ only in their query values. The constructor
		/// copies them into the instance fields below, where configuration may replace them.
		/// </summary>
		private const	string	URL_DLMGR_RELEASE 		= "https://www.update-center.example/tif/v1?smt-service=dlmgr.info&smt-content=&type=release";
		private const	string	URL_DLMGR_AVAIL_M 		= "https://www.update-center.example/tif/v1?smt-service=dlmgr.info&smt-content=&type=avail_m";
		private const	string	URL_DLMGR_AVAIL_D 		= "https://www.update-center.example/tif/v1?smt-service=dlmgr.info&smt-content=&type=avail_d";
		private const	string	URL_DLMGR_CHECK 		= "https://www.update-center.example/tif/v1?smt-service=dlmgr.res&smt-content=&type=check";
		private const	string	URL_DLMGR_MAKE 			= "https://www.update-center.example/tif/v1?smt-service=dlmgr.res&smt-content=&type=make";
		private const	string	URL_DLMGR_CHANGE 		= "https://www.update-center.example/tif/v1?smt-service=dlmgr.res&smt-content=&type=change";
		private const	string	URL_DLMGR_CANCEL 		= "https://www.update-center.example/tif/v1?smt-service=dlmgr.res&smt-content=&type=cancel";
		private const	string	URL_DLMGR_BEGIN 		= "https://www.update-center.example/tif/v1?smt-service=dlmgr.dl&smt-content=&type=begin";
		private const	string	URL_DLMGR_END 			= "https://www.update-center.example/tif/v1?smt-service=dlmgr.dl&smt-content=&type=end";
		private const	string	URL_DLMGR_NOTICE 		= "https://www.update-center.example/tif/v1?smt-service=dlmgr.dl&smt-content=&type=notice";

		/// <summary>
		/// Log texts for the failure branches. The first is a format string whose {0} receives the
		/// WebException Status, and the X-Status and X-App-Res texts get the header value and the
		/// full header dump appended.
		/// </summary>
		private const	string	ERRMSG_WEB_EXCEPTION 	= "WebExceptionが発生しました Status:{0}";
		private const	string	ERRMSG_RES_XSTATUS 		= "認証に失敗しました。\r\nX-Status:";
		private const	string	ERRMSG_RES_XAPPRES 		= "認証に失敗しました。\r\nX-App-Res:";
		private const	string	ERRMSG_RES_XSTATUS_NON 	= "ヘッダにX-Statusがありません";
		private const	string	ERRMSG_RES_XAPPRES_NON 	= "ヘッダにX-App-Resがありません";
		private const	string	ERRMSG_RES_ERROR 		= "サーバ応答エラー :";
		private const	string	ERRMSG_INF_STREAM_READ 	= "ストリーム読込中にIOExceptionが発生しました";
		private const	string	ERRMSG_XML_EXCEPTION 	= "XmlExceptionが発生しました";
		private const	string	ERRMSG_XML 				= "XML解析エラー:";
		private const	string	ERRMSG_XML_ERRCODE 		= "err_codeがありません";
		private const	string	ERRMSG_MEM_EXCEPTION 	= "OutOfMemoryExceptionが発生しました";
		private const	string	ERRMSG_EXCEPTION 		= "例外が発生しました";

		//エラーコードプレフィックス
		private const	string	ERRCODE_GETSCHEDULEINFO			= "R05101";
		/// <summary>
		/// Each request method passes exactly one of these prefixes to CheckError as mainCode, so a
		/// server-side error in err_code surfaces as an NMException whose code names the operation,
		/// while the raw server value travels separately.
		/// </summary>
		private const	string	ERRCODE_GETAVAILMONTHINFO		= "R05102";
		private const	string	ERRCODE_GETAVAILDAYINFO			= "R05103";
		private const	string	ERRCODE_GETMYRESERVEINFO		= "R05104";
		private const	string	ERRCODE_REGMYRESERVE			= "R05105";
		private const	string	ERRCODE_DELETEMYRESERVE			= "R05106";
		private const	string	ERRCODE_CHANGEMYRESERVE			= "R05107";
		private const	string	ERRCODE_DOWNLOADBEGINREQ		= "R05108";
		private const	string	ERRCODE_DOWNLOADENDREQ			= "R05109";
		private const	string	ERRCODE_CONNECTNOTICE			= "R05110";

		/// <summary>
		/// Partner ID stored by Initialize and passed to SetupRequest on every call; it stays
		/// string.Empty if Initialize is never called.
		/// </summary>
		private		string	_pid							= string.Empty;
		/// <summary>
		/// One result field per operation; each is replaced with a new object at the parse step of
		/// its method, before CheckError runs.
		/// </summary>
		private		ResScheduleInfo		_scheduleInfo		= null;
		private		ResAvailDayInfo		_availDayInstance	= null;
		private		ResAvailMonthInfo	_availMonthInstance	= null;
		private		ResMyReserveInfo	_myReserveInfo		= null;
		private		ResMyReserve		_myReserveRegInstance = null;
		private		ResMyReserve		_myReserveChgInstance = null;
		private		ResSrvdateErrcode	_myReserveDelInstance = null;
		private		ResDownloadBegin	_downloadBeginInstance = null;
		private		ResSrvdateErrcode	_downloadEndInstance = null;
		private		ResSrvdateErrcode	_connectNoticInstance = null;

		/// <summary>
		/// Effective endpoint URLs, initialised from the defaults above and overridden key by key
		/// in the constructor; the request methods read only these fields, never the constants.
		/// </summary>
		private string _UrlDlmgrRelease = URL_DLMGR_RELEASE;
		private string _UrlDlmgrAvailM = URL_DLMGR_AVAIL_M;
		private string _UrlDlmgrAvailD = URL_DLMGR_AVAIL_D;
		private string _UrlDlmgrCheck = URL_DLMGR_CHECK;
		private string _UrlDlmgrMake = URL_DLMGR_MAKE;
		private string _UrlDlmgrChange = URL_DLMGR_CHANGE;
		private string _UrlDlmgrCancel = URL_DLMGR_CANCEL;
		private string _UrlDlmgrBegin = URL_DLMGR_BEGIN;
		private string _UrlDlmgrEnd = URL_DLMGR_END;
		private string _UrlDlmgrNotice = URL_DLMGR_NOTICE;

		/// <summary>
		/// Applies optional appSettings overrides, one key per endpoint. A key that is absent or
		/// set to an empty string keeps the default; for example, UrlDlmgrCheck="" keeps the
		/// built-in check URL, while any non-empty value is used as it is.
		/// </summary>
		public ValroTiaDlMgrIF()
		{
            String config;

			// The same read, test and assign pattern repeats for all ten keys; the shared local
			// holds each value only until it is tested.
			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrRelease"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrRelease = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrAvailM"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrAvailM = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrAvailD"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrAvailD = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrCheck"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrCheck = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrMake"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrMake = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrChange"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrChange = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrCancel"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrCancel = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrBegin"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrBegin = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrEnd"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrEnd = config;
			}

			config = System.Configuration.ConfigurationSettings.AppSettings["UrlDlmgrNotice"];
			if (!string.IsNullOrEmpty(config))
			{
				_UrlDlmgrNotice = config;
			}
		}

		/**
		 * IFクラス初期化。
		 * 
		 * @param strPid パートナーＩＤ
		 */
		public void Initialize(string strPid)
		{
			// Logs the supplied ID and then stores it without any check, so a null or empty value
			// is kept and later handed to SetupRequest.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				string.Format("ValroTiaDlMgrIF Initialize strPid={0}", strPid));

			_pid = strPid;
		}


		/**
		 * スケジュール情報取得要求
		 * 
		 * @param sch_kind	スケジュール種別
		 */
		public void GetScheduleInfo(int sch_kind)
		{
			// Logs the start with the requested kind; the matching end log at the bottom is
			// written only when no exception escapes, because every catch clause rethrows.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				string.Format("ValroTiaDlMgrIF GetScheduleInfo start sch_kind={0}", sch_kind));


			// Runs before the request is built, so it happens on every call, including calls that
			// fail before any network traffic.
			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest	req	= null;
			XmlDocument resXml	= null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateGetScheduleRequestXml(sch_kind.ToString());

				// The URL is logged at DEBUG level, while the full response text below is logged
				// at INF.
				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF GetScheduleInfo URL:" + _UrlDlmgrRelease);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrRelease, _pid);
				// SendRequest returns only after X-Status and X-App-Res have both passed; an HTTP
				// error status or a transport failure surfaces here as a WebException and is
				// handled below.
				string resText	= SendRequest(req);

 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					// The resolver is cleared so that loading never fetches an external DTD or
					// entity referenced by the reply.
					resXml.XmlResolver = null;
					// An empty or malformed body makes LoadXml throw XmlException. The inner
					// handler wraps it as R05009, and that NMException then goes through the outer
					// NMException handler like any other.
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// スケジュール情報の解析
				_scheduleInfo = new ResScheduleInfo();
				// Parsing happens before CheckError, so ScheduleInfoInstance holds the new object
				// even when the reply carries an error code and the method then throws; callers
				// should not treat the property as proof of success.
				_scheduleInfo.ParseResXml(resXml);

				// Success requires /coud_response/err_code to start with 0000; any other value is
				// raised with this operation's prefix.
				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_GETSCHEDULEINFO);
			}
			catch (NMException ex)
			{
				// Every NMException from the try block (header check, stream read, XML load,
				// err_code) has its code passed through GetErrMsg, and the same object is rethrown
				// with the new value. Codes created in the sibling handlers below are not caught
				// here again, because a throw inside one catch clause is not handled by another
				// clause of the same try.
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				// Logged and wrapped as R05006 with SYSTEMERROR; this code does not go through
				// GetErrMsg.
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				// The status is logged first. WebExceptionDetailCode then picks a code from Status
				// and, for protocol errors, from the HTTP status, and applies GetErrMsg itself.
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				// Anything unclassified, such as a non-NMException from SetupRequest or
				// ParseResXml, is logged and rethrown without wrapping.
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw ex;
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF GetScheduleInfo end");
		}


		/**
		 * 予約照会要求
		 * 
		 * @param	strPid	パートナーＩＤ
		 */
		public void GetMyReserveInfo(string strPid)
		{
			// Same request cycle as GetScheduleInfo, sent to the check endpoint.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF GetMyReserveInfo start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest	req	= null;
			XmlDocument resXml	= null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateParamPidRequestXml(strPid);

				// strPid only fills the pid element of the body; SetupRequest still receives the
				// _pid stored by Initialize, so the two values can differ.
				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF GetMyReserveInfo URL:" + _UrlDlmgrCheck);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrCheck, _pid);
				string resText	= SendRequest(req);

 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// 予約照会情報の解析
				_myReserveInfo = new ResMyReserveInfo();
				// ResMyReserveInfo is parsed from the document alone, unlike the ResMyReserve and
				// ResSrvdateErrcode parsers, which also receive the expected reply element name.
				_myReserveInfo.ParseResXml(resXml);

				// Errors here carry ERRCODE_GETMYRESERVEINFO as the main code and the server's
				// err_code as detail.
				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_GETMYRESERVEINFO);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw ex;
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF GetMyReserveInfo end");
		}

		/**
		 * 空き照会日要求
		 * 
		 * @param	reqData		空き照会日要求情報
		 */
		public void GetAvailDayInfo(ReqAvailDayInfo reqData)
		{
			// Sends the daily availability query, built from all five fields of reqData, to the
			// UrlDlmgrAvailD endpoint.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF GetAvailDayInfo start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest	req	= null;
			XmlDocument resXml = null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateGetAvailDayRequestXml(reqData);

				// reqData is dereferenced while the body is built, so a null argument fails there
				// before any request is sent and reaches the general Exception handler as a
				// NullReferenceException.
				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF GetAvailDayInfo URL:" + _UrlDlmgrAvailD);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrAvailD, _pid);
				string resText	= SendRequest(req);

 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// 日別空き状況の解析
				_availDayInstance = new ResAvailDayInfo();
				// The field is replaced before parsing, so a reply that loads but reports an error
				// still leaves this new object in AvailDayInfoInstance.
				_availDayInstance.ParseResXml(resXml);

				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_GETAVAILDAYINFO);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				// This handler is the only exit for exceptions that are neither NMException,
				// OutOfMemoryException nor WebException.
				throw (ex);
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF GetAvailDayInfo end");
		}

		/**
		 * 空き照会月要求
		 * 
		 * @param	dis_kind	配信タイプ　1：月次 2：日次
		 * @param	strDate		空き照会月　yyyyMM
		 */
		public void GetAvailMonthInfo(int dis_kind, string strDate)
		{
			// The start, URL and end log lines of this method use the label GetMonthReserveInfo.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF GetMonthReserveInfo start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest req = null;
			XmlDocument resXml = null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateGetAvailMonthRequestXml(dis_kind.ToString(), strDate);

				// dis_kind is sent as its decimal text, so 1 becomes "1". strDate is sent as
				// given, in the documented yyyyMM form, and neither value is checked before
				// sending.
				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF GetMonthReserveInfo URL:" + _UrlDlmgrAvailM);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrAvailM, _pid);
				string resText	= SendRequest(req);

 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// 月別空き状況の解析
				_availMonthInstance = new ResAvailMonthInfo();
				// The parsed result is kept even when CheckError below rejects the reply.
				_availMonthInstance.ParseResXml(resXml);

				// Errors carry ERRCODE_GETAVAILMONTHINFO as the main code.
				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_GETAVAILMONTHINFO);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw (ex);
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF GetMonthReserveInfo end");
		}

		/**
		 * 予約登録要求
		 * 
		 * @param	reqData			予約登録情報
		 */
		public void RegMyReserve(ReqMyReserve reqData)
		{
			// Registers a reservation. The body is built from every ReqMyReserve field, including
			// res_from, and posted to the UrlDlmgrMake endpoint.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF RegMyReserve start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest	req	= null;
			XmlDocument resXml	= null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateMyReserveRequestXml(reqData);

				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF RegMyReserve URL:" + _UrlDlmgrMake);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrMake, _pid);
				string resText	= SendRequest(req);

 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// 予約登録結果の解析
				_myReserveRegInstance = new ResMyReserve();
				// The element name tells the shared ResMyReserve parser which reply element to
				// read; ChangeMyReserve uses the same class with reply_res_change.
				_myReserveRegInstance.ParseResXml(resXml, "reply_res_make");

				// A server error leaves the parsed registration result in MyReserveRegInstance and
				// throws with ERRCODE_REGMYRESERVE.
				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_REGMYRESERVE);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw ex;
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF RegMyReserve end");
		}


		/**
		 * 予約変更要求
		 * 
		 * @param	reqData			予約登録情報
		 */
		public void ChangeMyReserve(ReqMyReserve reqData)
		{
			// Same steps as RegMyReserve except for the endpoint, reply element name, error prefix
			// and result field. The same builder produces the body, and its res_from element
			// carries the reservation being changed.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF ChangeMyReserve start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest	req	= null;
			XmlDocument resXml	= null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateMyReserveRequestXml(reqData);

				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF ChangeMyReserve URL:" + _UrlDlmgrChange);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrChange, _pid);
				string resText	= SendRequest(req);

 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// 予約変更結果の解析
				_myReserveChgInstance = new ResMyReserve();
				// Parsed into a field separate from the registration result.
				_myReserveChgInstance.ParseResXml(resXml, "reply_res_change");

				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_CHANGEMYRESERVE);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw ex;
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF ChangeMyReserve end");
		}


		/**
		 * 予約削除要求
		 * @param	strPid	パートナーＩＤ
		 */
		public void DeleteMyReserve(string strPid)
		{
			// Cancels a reservation. Only the pid element is sent, to the UrlDlmgrCancel endpoint,
			// and the reply is read as a ResSrvdateErrcode.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF DeleteMyReserve start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest	req	= null;
			XmlDocument resXml	= null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateParamPidRequestXml(strPid);

				// Both the body's pid, taken from strPid, and the _pid handed to SetupRequest go
				// out with this request.
				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF GetMyReserveInfo URL:" + _UrlDlmgrCancel);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrCancel, _pid);
				string resText	= SendRequest(req);

 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// 予約削除結果の解析
				_myReserveDelInstance = new ResSrvdateErrcode();
				// The reply element name reply_res_cancel selects what the shared
				// ResSrvdateErrcode parser reads.
				_myReserveDelInstance.ParseResXml(resXml, "reply_res_cancel");

				// Errors carry ERRCODE_DELETEMYRESERVE as the main code.
				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_DELETEMYRESERVE);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw ex;
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF DeleteMyReserve end");
		}


		/**
		 * ダウンロード開始要求
		 * @param	reqData	要求情報
		 */
		public void DownloadBeginReq(ReqDownloadBegin reqData)
		{
			// Asks to begin a download. The body carries reqData's pid, kind, detail, sizes, bit
			// rate and url.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF DownloadBeginReq start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest	req	= null;
			XmlDocument resXml	= null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateDownloadBeginRequestXml(reqData);

				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF DownloadBeginReq URL:" + _UrlDlmgrBegin);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrBegin, _pid);
				// Header checks and body reading are the same as for every other operation.
				string resText	= SendRequest(req);

				// Only the logged copy of the reply passes through ModifyXmlLogMsg; LoadXml below
				// still receives the unmodified resText, so whatever that helper changes never
				// affects parsing.
				string modifiedText = ModifyXmlLogMsg(resText);
 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + modifiedText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// ダウンロード開始結果の解析
				_downloadBeginInstance = new ResDownloadBegin();
				// ResDownloadBegin is parsed without an element name, like the schedule and
				// availability results.
				_downloadBeginInstance.ParseResXml(resXml);

				// Errors carry ERRCODE_DOWNLOADBEGINREQ as the main code, and the parsed begin
				// result stays in DownloadBeginInstance.
				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_DOWNLOADBEGINREQ);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw ex;
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF DownloadBeginReq end");
		}


		/**
		 * ダウンロード終了要求
		 * @param	reqData	要求情報
		 */
		public void DownloadEndReq(ReqDownloadEnd reqData)
		{
			// Reports the end of a download with the pid, upd_kind and dl_id values from reqData.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF DownloadEndReq start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest	req	= null;
			XmlDocument resXml	= null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateDownloadEndRequestXml(reqData);

				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF DownloadEndReq URL:" + _UrlDlmgrEnd);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrEnd, _pid);
				string resText	= SendRequest(req);

 				// The end reply is logged as received, unlike the begin reply, which is logged
 				// through ModifyXmlLogMsg.
 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// ダウンロード終了結果の解析
				_downloadEndInstance = new ResSrvdateErrcode();
				// Parsed against the reply_dl_end element into its own field.
				_downloadEndInstance.ParseResXml(resXml, "reply_dl_end");

				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_DOWNLOADENDREQ);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw ex;
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, 
				"ValroTiaDlMgrIF DownloadEndReq end");
		}


		/**
		 * 接続通知要求
		 * @param	strPid	パートナーＩＤ
		 */
		public void ConnectNotice(string strPid)
		{
			// Sends a pid-only body to the UrlDlmgrNotice endpoint and keeps the parsed reply in
			// ConnectNoticInstance.
			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF ConnectNotice start");

			ClearErrStatus();	// ERROR Status Clear

			HttpWebRequest req = null;
			XmlDocument resXml = null;

			try
			{
				// 要求XML作成
				XmlDocument reqXml = this.CreateParamPidRequestXml(strPid);

				NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.COMNISRV, "ValroTiaDlMgrIF ConnectNotice URL:" + _UrlDlmgrNotice);

				// 要求処理
				req				= SetupRequest(reqXml, _UrlDlmgrNotice, _pid);
				string resText	= SendRequest(req);

 				NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV, "ResposeXML:" + resText);

				try
				{
					resXml = new XmlDocument();
					resXml.XmlResolver = null;
					resXml.LoadXml(resText);
				}
				catch (XmlException ex)
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_XML_EXCEPTION, ex);
					throw new NMException("R05009", NMException.ERRKIND.MASTERERROR, ex);
				}

				// 接続通知結果の解析
				_connectNoticInstance = new ResSrvdateErrcode();
				// Parsed against the reply_dl_notice element.
				_connectNoticInstance.ParseResXml(resXml, "reply_dl_notice");

				// Errors carry ERRCODE_CONNECTNOTICE as the main code.
				CheckError(resXml, ValroTiaDlMgrIF.ERRCODE_CONNECTNOTICE);
			}
			catch (NMException ex)
			{
				ex.ErrCode = GetErrMsg(ex.ErrCode);
				throw (ex);
			}
			catch (OutOfMemoryException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_MEM_EXCEPTION, ex);
				throw new NMException("R05006", NMException.ERRKIND.SYSTEMERROR, ex);
			}
			catch (WebException ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					string.Format(ERRMSG_WEB_EXCEPTION, ex.Status)	, ex);
				throw new NMException(
						WebExceptionDetailCode(ex),
						NMException.ERRKIND.OPERATIONERROR, ex);
			}
			catch (Exception ex)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
					ERRMSG_EXCEPTION, ex);
				throw ex;
			}

			NMLOG.WriteLog(NMLOG.LOGTYPE.INF, NMLOG.FUNCTYPE.COMNISRV,
				"ValroTiaDlMgrIF ConnectNotice end");
		}


		/**
		 * スケジュール情報取得　要求XML作成
		 * @retun	XmlDocumentインスタンス
		 */
		private XmlDocument CreateGetScheduleRequestXml(string sch_kind)
		{
			// Builds <coud_request><sch_kind>k</sch_kind></coud_request>, so sch_kind 2 gives
			// element text "2". No XML declaration is added, and the empty namespace argument puts
			// the elements in no namespace.
			XmlDocument xmldoc = new XmlDocument();

			XmlNode xRootNode = xmldoc.CreateNode(XmlNodeType.Element, "coud_request", "");
			xmldoc.AppendChild(xRootNode);

			// スケジュール情報
			XmlNode schInfo = xmldoc.CreateNode(XmlNodeType.Element, "sch_kind", "");
			schInfo.InnerText   = sch_kind;
			xRootNode.AppendChild(schInfo);

			return xmldoc;
		}

		/**
		 * ダウンロード日に対する空き状況取得　要求XML作成
		 * @retun	XmlDocumentインスタンス
		 */
		private XmlDocument CreateGetAvailDayRequestXml(ReqAvailDayInfo reqDate)
		{
			// Children are appended in the fixed order dis_kind, map_size, str_size, mbps, date,
			// with every value copied as a string from reqDate without conversion or checks.
			XmlDocument xmldoc = new XmlDocument();

			XmlNode xRootNode = xmldoc.CreateNode(XmlNodeType.Element, "coud_request", "");
			xmldoc.AppendChild(xRootNode);

			// 配信タイプタグ
			XmlNode disKind = xmldoc.CreateNode(XmlNodeType.Element, "dis_kind", "");
			// Setting InnerText stores the value as text, so characters such as < and & are
			// escaped when the document is written rather than read as markup.
			disKind.InnerText = reqDate.DisKind;
			xRootNode.AppendChild(disKind);

			// マップサイズタグ
			XmlNode mapSize = xmldoc.CreateNode(XmlNodeType.Element, "map_size", "");
			mapSize.InnerText        = reqDate.MapSize;
			xRootNode.AppendChild(mapSize);

			// ストリームサイズタグ
			XmlNode strSize = xmldoc.CreateNode(XmlNodeType.Element, "str_size", "");
			strSize.InnerText        = reqDate.StrSize;
			xRootNode.AppendChild(strSize);

			// ビットレートタグ
			XmlNode mbpstag    = xmldoc.CreateNode(XmlNodeType.Element, "mbps", "");
			mbpstag.InnerText  = reqDate.Mbps;
			xRootNode.AppendChild(mbpstag);

			// 要求日タグ
			XmlNode date    = xmldoc.CreateNode(XmlNodeType.Element, "date", "");
			date.InnerText  = reqDate.Date;
			xRootNode.AppendChild(date);
			
			return xmldoc;
		}

		/**
		 * 年月に対する空き状況取得　要求XML作成
		 * @retun	XmlDocumentインスタンス
		 */
		private XmlDocument CreateGetAvailMonthRequestXml(string strDisKind, string strDate)
		{
			// Two children, dis_kind then year_month, both already formatted as strings by
			// GetAvailMonthInfo.
			XmlDocument xmldoc = new XmlDocument();

			XmlNode xRootNode = xmldoc.CreateNode(XmlNodeType.Element, "coud_request", "");
			xmldoc.AppendChild(xRootNode);

			// 配信タイプタグ
			XmlNode disKind = xmldoc.CreateNode(XmlNodeType.Element, "dis_kind", "");
			disKind.InnerText   = strDisKind;
			xRootNode.AppendChild(disKind);

			// 要求月タグ
			XmlNode yearmonth   = xmldoc.CreateNode(XmlNodeType.Element, "year_month", "");
			yearmonth.InnerText = strDate;
			xRootNode.AppendChild(yearmonth);
			
			return xmldoc;
		}


		/**
		 *  PIDのみ添付する要求XML作成
		 * @retun	XmlDocumentインスタンス
		 */
		private XmlDocument CreateParamPidRequestXml(string strPid)
		{
			// Shared by reservation lookup, cancellation and connection notice, which differ only
			// in the endpoint that receives this body.
			XmlDocument xmldoc = new XmlDocument();

			XmlNode xRootNode = xmldoc.CreateNode(XmlNodeType.Element, "coud_request", "");
			xmldoc.AppendChild(xRootNode);

			// PID
			XmlNode pid = xmldoc.CreateNode(XmlNodeType.Element, "pid", "");
			pid.InnerText = strPid;
			xRootNode.AppendChild(pid);
			
			return xmldoc;
		}


		/**
		 * 予約登録・変更　要求XML作成
		 * 
		 * @param	reqDate	予約情報
		 */
		private XmlDocument CreateMyReserveRequestXml(ReqMyReserve reqDate)
		{
			// Shared by registration and change. Children go in the order pid, dis_kind,
			// data_detail, map_size, str_size, mbps, res_from, and res_from is always written, for
			// registrations too.
			XmlDocument xmldoc = new XmlDocument();

			XmlNode xRootNode = xmldoc.CreateNode(XmlNodeType.Element, "coud_request", "");
			xmldoc.AppendChild(xRootNode);

			// PID
			XmlNode pid = xmldoc.CreateNode(XmlNodeType.Element, "pid", "");
			pid.InnerText = reqDate.Pid;
			xRootNode.AppendChild(pid);

			// 配信タイプタグ
			XmlNode disKind = xmldoc.CreateNode(XmlNodeType.Element, "dis_kind", "");
			disKind.InnerText   = reqDate.DisKind;
			xRootNode.AppendChild(disKind);

			// ダウンロード日タグ
            XmlNode dataDetail = xmldoc.CreateNode(XmlNodeType.Element, "data_detail", "");
            dataDetail.InnerText = reqDate.DataDetail;
			xRootNode.AppendChild(dataDetail);

			// マップサイズタグ
            XmlNode mapSize = xmldoc.CreateNode(XmlNodeType.Element, "map_size", "");
            mapSize.InnerText = reqDate.MapSize;
			xRootNode.AppendChild(mapSize);

			// ストリームサイズタグ
            XmlNode strSize = xmldoc.CreateNode(XmlNodeType.Element, "str_size", "");
            strSize.InnerText = reqDate.StrSize;
			xRootNode.AppendChild(strSize);

			// ビットレートタグ
            XmlNode mbpstag = xmldoc.CreateNode(XmlNodeType.Element, "mbps", "");
            mbpstag.InnerText = reqDate.Mbps;
			xRootNode.AppendChild(mbpstag);

			// 変更元予約情報タグ
            XmlNode resFrom = xmldoc.CreateNode(XmlNodeType.Element, "res_from", "");
            resFrom.InnerText = reqDate.ResFrom;
			xRootNode.AppendChild(resFrom);
			
			return xmldoc;
		}


		/**
		 * ダウンロード開始要求　要求XML作成
		 * 
		 * @param	reqDate	ダウンロード開始要求情報
		 */
		private XmlDocument CreateDownloadBeginRequestXml(ReqDownloadBegin reqDate)
		{
			// Same first six elements as the reservation builder, with url in place of res_from.
			XmlDocument xmldoc = new XmlDocument();

			XmlNode xRootNode = xmldoc.CreateNode(XmlNodeType.Element, "coud_request", "");
			xmldoc.AppendChild(xRootNode);

			// PID
			XmlNode pid = xmldoc.CreateNode(XmlNodeType.Element, "pid", "");
			pid.InnerText = reqDate.Pid;
			xRootNode.AppendChild(pid);

			// 配信タイプタグ
			XmlNode disKind = xmldoc.CreateNode(XmlNodeType.Element, "dis_kind", "");
			disKind.InnerText = reqDate.DisKind;
			xRootNode.AppendChild(disKind);

			// ダウンロード日タグ
            XmlNode dataDetail = xmldoc.CreateNode(XmlNodeType.Element, "data_detail", "");
            dataDetail.InnerText = reqDate.DataDetail;
			xRootNode.AppendChild(dataDetail);

			// マップサイズタグ
            XmlNode mapSize = xmldoc.CreateNode(XmlNodeType.Element, "map_size", "");
            mapSize.InnerText = reqDate.MapSize;
			xRootNode.AppendChild(mapSize);

			// ストリームサイズタグ
            XmlNode strSize = xmldoc.CreateNode(XmlNodeType.Element, "str_size", "");
            strSize.InnerText = reqDate.StrSize;
			xRootNode.AppendChild(strSize);

			// ビットレートタグ
            XmlNode mbpstag = xmldoc.CreateNode(XmlNodeType.Element, "mbps", "");
            mbpstag.InnerText = reqDate.Mbps;
			xRootNode.AppendChild(mbpstag);

			// URL
              XmlNode url = xmldoc.CreateNode(XmlNodeType.Element, "url", "");
              url.InnerText = reqDate.Url;
			  xRootNode.AppendChild(url);
			
			return xmldoc;
		}


		/**
		 * ダウンロード終了要求　要求XML作成
		 * 
		 * @param	reqDate	ダウンロード終了要求情報
		 */
		private XmlDocument CreateDownloadEndRequestXml(ReqDownloadEnd reqDate)
		{
			// Three elements, pid, upd_kind and dl_id, in that order.
			XmlDocument xmldoc = new XmlDocument();

			XmlNode xRootNode = xmldoc.CreateNode(XmlNodeType.Element, "coud_request", "");
			xmldoc.AppendChild(xRootNode);

			// PID
			XmlNode pid = xmldoc.CreateNode(XmlNodeType.Element, "pid", "");
			pid.InnerText = reqDate.Pid;
			xRootNode.AppendChild(pid);

			// 更新タイプ
            XmlNode updKind = xmldoc.CreateNode(XmlNodeType.Element, "upd_kind", "");
            updKind.InnerText = reqDate.UpdKind;
			xRootNode.AppendChild(updKind);

			// ダウンロードIDタグ
            XmlNode dlId = xmldoc.CreateNode(XmlNodeType.Element, "dl_id", "");
            dlId.InnerText = reqDate.DlId;
			xRootNode.AppendChild(dlId);

			return xmldoc;
		}


        /**
 		 * 下り通信
 		 * 
         * @param	req	HttpWebRequestインスタンス
         * @retun	レスポンスデータ
         */
        private string SendRequest(HttpWebRequest req)
        {
			// resp starts as null so that the finally block closes only a response that was
			// actually obtained; if GetResponse itself throws, there is nothing to close here.
			HttpWebResponse	resp	= null;
			string			resText	= string.Empty;

			try
			{
				// レスポンスを得る
				resp				= (HttpWebResponse)req.GetResponse();

				// HTTPヘッダのエラー書式をメッセージに保持
				SetHttpErrMsg(resp);

				// The header check is exact and case-sensitive, so only the string OK passes. For
				// example, "ok", "OK " with a trailing space, or a missing header each log the
				// full header set and throw R05007.
				String xStatus = resp.Headers["X-Status"];
				if (xStatus != null)
				{
					if (!xStatus.Equals("OK"))
					{
						NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
							ERRMSG_RES_XSTATUS + xStatus + string.Format("\r\n{0}", resp.Headers));
						throw new NMException("R05007", NMException.ERRKIND.MASTERERROR);
					}
				}
				else
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_RES_XSTATUS_NON + string.Format("\r\n{0}", resp.Headers));
					throw new NMException("R05007", NMException.ERRKIND.MASTERERROR);
				}

				// X-App-Res is checked only after X-Status has passed, with the same rule and the
				// same R05007 code, so the code alone does not show which header failed; the log
				// line does.
				String xAppRes = resp.Headers["X-App-Res"];
				if (xAppRes != null)
				{
					if (!xAppRes.Equals("OK"))
					{
						NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
							ERRMSG_RES_XAPPRES + xAppRes + string.Format("\r\n{0}", resp.Headers));
						throw new NMException("R05007", NMException.ERRKIND.MASTERERROR);
					}
				}
				else
				{
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, 
						ERRMSG_RES_XAPPRES_NON + string.Format("\r\n{0}", resp.Headers));
					throw new NMException("R05007", NMException.ERRKIND.MASTERERROR);
				}

                //レスポンスからデータを得る
				try
				{
					// The body is decoded as UTF-8 whatever charset the response declares; the
					// using block disposes the reader and with it the response stream.
					using (StreamReader sr = new StreamReader(resp.GetResponseStream(), System.Text.Encoding.UTF8))
					{
						resText = sr.ReadToEnd();
					}
				}
				catch (IOException ex)
				{
					// A read failure becomes R05011 with OPERATIONERROR, and the exception still
					// passes through finally, which closes resp.
					NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, ERRMSG_INF_STREAM_READ, ex);
					throw new NMException("R05011", NMException.ERRKIND.OPERATIONERROR, ex);
				}

			}
			finally
			{
				// 開放
				if (resp != null)
				{
					// Runs on success and on every throw above, including the header checks, so
					// each obtained response is closed exactly once.
					resp.Close();
				}
			}

			// Reached only when both headers were OK and the body was read. An empty body returns
			// string.Empty, which LoadXml in the caller then rejects as R05009.
			return resText;
		}


		/**
		 * エラーチェック
		 * 
		 * @param		resXml		応答XML
		 * @param		mainCode	メインコード
		 */
		private void CheckError(XmlDocument resXml, String mainCode)
		{
            // The XPath is absolute, so err_code must be a direct child of a coud_response root;
            // otherwise R05010 is thrown even if an err_code element exists elsewhere.
            XmlNode node = resXml.SelectSingleNode("/coud_response/err_code");
			if (node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, ERRMSG_XML + "err_codeがありません");
				throw new NMException("R05010", NMException.ERRKIND.MASTERERROR);
			}

			// Only the first four characters decide. "0000" or "00001" pass, "0001" or "00012"
			// raise an operation error, and "0002", "9999" or an empty element raise a master
			// error.
			string err_code = node.InnerText;
			if (!err_code.StartsWith("0000"))
			{
				//エラーコードの退避
				SetServerErrCode(err_code);

				// The raw err_code has already been saved through SetServerErrCode, so it is
				// recorded even though the exception's own code is mainCode.
				NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.COMNISRV, ERRMSG_RES_ERROR + err_code);

				if (err_code.StartsWith("0001"))
				{
					// mainCode becomes the exception's code and err_code goes in as the third
					// constructor argument; the caller's NMException handler then runs mainCode
					// through GetErrMsg.
					throw new NMException(mainCode, NMException.ERRKIND.OPERATIONERROR, err_code);
				}
				else
				{
					throw new NMException(mainCode, NMException.ERRKIND.MASTERERROR, err_code);
				}
			}
		}


		/**
		 * WebExceptionでのエラーコード取得
		 * 
		 * @param		we		WebExceptionのexception
		 */
		private String WebExceptionDetailCode(WebException we)
		{
			// Fallback code for any Status not matched below, for example ConnectFailure or
			// SecureChannelFailure.
			String ErrorCode = "R05005";

			// HTTPヘッダのエラー書式をメッセージに保持
			HttpWebResponse resp = (HttpWebResponse)we.Response;
			// Response is null for failures where no reply arrived, so logging the reply and
			// capturing its headers happen only when the server answered.
			if (resp != null)
			{
				WriteLogMsg(resp);
				SetHttpErrMsg(resp);
			}

			// Status is tested in the order Timeout, NameResolutionFailure, ProtocolError, and at
			// most one branch applies.
			if (we.Status == WebExceptionStatus.Timeout)
			{
				ErrorCode = "R05001";
			}
			else if (we.Status == WebExceptionStatus.NameResolutionFailure)
			{
				ErrorCode = "R05002";
			}
			else if (we.Status == WebExceptionStatus.ProtocolError)
			{
				// Every HTTP error status lands here and 407 is the only one singled out, so 404
				// or 500 stays R05004 while 407 becomes R05003.
				ErrorCode = "R05004";
				if (resp != null)
				{
					HttpStatusCode httpStatus = resp.StatusCode;
					if (httpStatus == HttpStatusCode.ProxyAuthenticationRequired)
					{
						ErrorCode = "R05003";
					}
				}
			}

            // GetErrMsg is applied here, so the request methods place the returned value straight
            // into a new NMException without converting it again.
            ErrorCode = GetErrMsg(ErrorCode);
			return	ErrorCode;
		}
	}
}
