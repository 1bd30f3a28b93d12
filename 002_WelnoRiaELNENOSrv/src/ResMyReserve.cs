/*
 * Checks the server's XML reply to the caller's own-reservation request and stores its values in
 * read-only properties. The internal ParseResXml requires mode to match the resId the caller
 * passes, then svr_date of 16 characters and err_code of 8. If err_code is not "00000000" it
 * returns at that point, and res_from, res_to and dl_time keep their previous values, which are
 * empty on a new instance. Otherwise it reads res_from (16), res_to (16) and dl_time (5) in that
 * order. Each field is stored as soon as its own check passes, so an NMException "R05010" raised
 * partway leaves the earlier fields updated.
 */
using System;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv{

/// <summary>
/// 自分の予約情報取得に対する応答を表す。
/// </summary>
public class ResMyReserve{
	/// <summary>
	/// The three reservation fields below are only filled on a normal-end reply.
	/// </summary>
	private string _resFrom = string.Empty;
	private string _resTo = string.Empty;
	private string _dlTime = string.Empty;
	private string _svrDate = string.Empty;
	private string _errCode = string.Empty;
	
	private const string ERRMSG_XML = "XML解析エラー:";
	private const string ERRMSG_XML_MODE = "modeがありません";
	private const string ERRMSG_XML_MODE_INVALID = "modeが不正です";
	private const string ERRMSG_XML_SVRDATE = "svr_dateがありません";
	private const string ERRMSG_XML_SVRDATE_LENGTH = "svr_dateの文字数が不正です";
	private const int SVRDATE_LENGTH = 16;
	private const string ERRMSG_XML_ERRCODE = "err_codeがありません";
	private const string ERRMSG_XML_ERRCODEE_LENGTH = "err_codeの文字数が不正です";
	private const int ERRCODE_LENGTH = 8;
	private const string ERRMSG_XML_RESFROM = "res_fromがありません";
	private const string ERRMSG_XML_RESFROM_LENGTH = "res_fromの文字数が不正です";
	private const int RESFROM_LENGTH = 16;
	private const string ERRMSG_XML_RESTO = "res_toがありません";
	private const string ERRMSG_XML_RESTO_LENGTH = "res_toの文字数が不正です";
	private const int RESTO_LENGTH = 16;
	private const string ERRMSG_XML_DLTIME = "dl_timeがありません";
	private const string ERRMSG_XML_DLTIME_LENGTH = "dl_timeの文字数が不正です";
	/// <summary>
	/// Five characters fit the HH:mm form given for DlTime, such as "09:30".
	/// </summary>
	private const int DLTIME_LENGTH = 5;
	
	private const string NORMAL_END = "00000000";
	
	/// <summary>
	/// 予約可能開始時刻を取得する。
	/// </summary>
	public string ResFrom{
		get{
			return _resFrom;
		}
	}

	/// <summary>
	/// 予約可能終了時刻を取得する。
	/// </summary>
	public string ResTo{
		get{
			return _resTo;
		}
	}

	/// <summary>
	/// ダウンロード時間（HH:mm）を取得する。
	/// </summary>
	public string DlTime{
		get{
			return _dlTime;
		}
	}

	/// <summary>
	/// サーバ時刻を取得する。
	/// </summary>
	public string SvrDate{
		get{
			return _svrDate;
		}
	}

	/// <summary>
	/// エラーコードを取得する。
	/// Normal End	 ： 00000000
	/// Abnormal End ： 0XXXXXXX
	/// System Error ： 1XXXXXXX
	/// Abnormal End には、予約禁止理由を含む。
	/// </summary>
	public string ErrCode{
		get{
			return _errCode;
		}
	}

	#region Set Result

	/// <summary>
	/// 返却されたXMLを解析し、本クラスにセットする。
	/// </summary>
	/// <param name="resXml">解析済のresXml</param>
	/// <param name="resId">貸与モード</param>
	internal void ParseResXml(XmlDocument resXml, string resId){

		//応答データのmodeを取得
		XmlNode resMode = resXml.SelectSingleNode("/coud_response/mode");
		if(resMode == null){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_MODE);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		// Compared with the caller's resId rather than a fixed string, so one class handles
		// whichever mode the caller expects; the comparison is exact and case-sensitive.
		if(resMode.InnerText != resId){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}

		//応答データのsvr_dateを取得
		XmlNode resSvrDate = resXml.SelectSingleNode("/coud_response/svr_date");
		if(resSvrDate == null){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_SVRDATE);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		// Only the length is checked, so any 16 characters are accepted.
		if(resSvrDate.InnerText.Length != SVRDATE_LENGTH){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_SVRDATE_LENGTH);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		// Stored before err_code is validated, so a later failure still leaves the new server time
		// visible.
		_svrDate = resSvrDate.InnerText;

		//応答データのerr_codeを取得
		XmlNode resErrCode = resXml.SelectSingleNode("/coud_response/err_code");
		if(resErrCode == null){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_ERRCODE);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		if(resErrCode.InnerText.Length != ERRCODE_LENGTH){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_ERRCODEE_LENGTH);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		_errCode = resErrCode.InnerText;

		// err_code is already known to be 8 characters, so this test means "not exactly 00000000";
		// an abnormal code such as "0XXXXXXX" exits without an exception, and the caller must read
		// ErrCode to see why.
		if(!_errCode.StartsWith(NORMAL_END)){
			return;
		}

		//応答データのresFromを取得
		XmlNode resFrom = resXml.SelectSingleNode("/coud_response/res_from");
		if(resFrom == null){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_RESFROM);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		// From here on a missing or wrong-length node throws even though err_code said normal end,
		// because all three fields are required on success.
		if(resFrom.InnerText.Length != RESFROM_LENGTH){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_RESFROM_LENGTH);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		_resFrom = resFrom.InnerText;

		//応答データのresToを取得
		XmlNode resTo = resXml.SelectSingleNode("/coud_response/res_to");
		if(resTo == null){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_RESTO);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		if(resTo.InnerText.Length != RESTO_LENGTH){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_RESTO_LENGTH);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		// If dl_time then fails its check, ResFrom and ResTo already hold the new reply while
		// DlTime keeps its old value.
		_resTo = resTo.InnerText;

		//応答データのdlTimeを取得
		XmlNode dlTime = resXml.SelectSingleNode("/coud_response/dl_time");
		if(dlTime == null){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_DLTIME);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		// For example, "9:30" has 4 characters and is rejected; it must arrive as "09:30".
		if(dlTime.InnerText.Length != DLTIME_LENGTH){
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_DLTIME_LENGTH);
			throw new NMException("R05010", NMException.ERRKIND.STOP);
		}
		_dlTime = dlTime.InnerText;
	}
	#endregion
}
}
