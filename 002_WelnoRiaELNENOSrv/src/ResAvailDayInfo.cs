/*
 * Checks the server's XML reply to an available-day query and copies its values into read-only
 * properties, which stay empty, or null for the list, until the internal ParseResXml is called.
 * ParseResXml reads mode, svr_date and err_code under /coud_response in that order. Only when
 * err_code shows a normal end does it also read date and pass the document and a new list to
 * ResAvailDayDetailInfo.ParseXml. Any missing node or wrong length logs a warning and throws
 * NMException "R05010" with STOP, and fields assigned before that point keep their new values.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv{

	public class ResAvailDayInfo{
		/// <summary>
		/// Null until ParseResXml runs, then replaced by a new list on every call, so rows from an
		/// earlier reply never carry over.
		/// </summary>
		private List<ResAvailDayDetailInfo> _availDayDetailInfo;
		private string _date = string.Empty;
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
		private const string ERRMSG_XML_DATE = "dateがありません";
		private const string ERRMSG_XML_DATE_LENGTH = "dateの文字数が不正です";
		private const int DATE_LENGTH = 10;
		/// <summary>
		/// err_code must already be exactly 8 characters, so StartsWith here works as an equality
		/// test: "00000000" passes and "01234567" does not.
		/// </summary>
		private const string NORMAL_END = "00000000";

		/// <summary>
		/// 答詳細情報のリストを取得する。。
		/// 検索条件に合うデータが１件もない場合はcount＝0で返却される。
		/// </summary>
		public List<ResAvailDayDetailInfo> AvailDayDetailInfo{
			// Returns null if ParseResXml has not been called yet.
			get{
				return _availDayDetailInfo;
			}
		}
		/// <summary>
		/// 検索日付を返却する。
		/// </summary>
		public string Date{
			get{
				return _date;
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
		#region ParseResXml
		/// <summary>
		/// 返却されたXMLからクラスの属性を更新する。
		/// </summary>
		/// <param name="resXml">レスポンスから得られたXML</param>
		internal void ParseResXml(XmlDocument resXml){

			//応答データのmodeを取得
			XmlNode resMode = resXml.SelectSingleNode("/coud_response/mode");
			if(resMode == null){
				NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_MODE);
				// Every check throws the same code R05010, so only the logged message tells which
				// node was wrong.
				throw new NMException("R05010", NMException.ERRKIND.STOP);
			}
			if(resMode.InnerText != "reply_info_avail_d"){
				NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
				throw new NMException("R05010", NMException.ERRKIND.STOP);
			}
			//応答データのsvr_dateを取得
			XmlNode resSvrDate = resXml.SelectSingleNode("/coud_response/svr_date");
			if(resSvrDate == null){
				NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_SVRDATE);
				throw new NMException("R05010", NMException.ERRKIND.STOP);
			}
			// Only the length is checked and the text is not parsed as a date, so any 16
			// characters pass while 15 or 17 are rejected.
			if(resSvrDate.InnerText.Length != SVRDATE_LENGTH){
				NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_SVRDATE_LENGTH);
				throw new NMException("R05010", NMException.ERRKIND.STOP);
			}
			// Stored before err_code is checked, so a later failure still leaves the new server
			// time in place.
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


			// Created before the error-code branch, so an abnormal reply leaves an empty list
			// rather than null.
			_availDayDetailInfo = new List<ResAvailDayDetailInfo>();

			// On any code other than normal end, date is not read and keeps its previous value,
			// which is empty on a new instance.
			if(_errCode.StartsWith(NORMAL_END)){
				//応答データのdateを取得
				XmlNode date = resXml.SelectSingleNode("/coud_response/date");
				if(date == null){
					NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_DATE);
					throw new NMException("R05010", NMException.ERRKIND.STOP);
				}
				// For example, a 10-character value such as "2000/01/01" passes, while an
				// 8-character "20000101" throws.
				if(date.InnerText.Length != DATE_LENGTH){
					NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SERVER, ERRMSG_XML + ERRMSG_XML_DATE_LENGTH);
					throw new NMException("R05010", NMException.ERRKIND.STOP);
				}
				_date = date.InnerText;


				ResAvailDayDetailInfo.ParseXml(resXml, _availDayDetailInfo);
			}
		}
		#endregion
	}
}
