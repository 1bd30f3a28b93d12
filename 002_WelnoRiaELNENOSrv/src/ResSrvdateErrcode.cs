/*
 * Reads a response document that carries a server date and an error code. It first checks that
 * /coud_response/mode equals the expected resId. It then requires svr_date to be exactly 16
 * characters and err_code exactly 8. Every failed check logs and throws NMException "R05010". Both
 * fields start empty and are set only after their own checks pass, so a failure at err_code leaves
 * SvrDate filled and ErrCode empty.
 */
using System;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// 取得日時コード返却レスポンスに関するクラス。
	/// </summary>
	public class ResSrvdateErrcode
	{
		private string _svrDate = String.Empty;		// サーバー日時
		private string _errCode = String.Empty;		// エラーコード

		#region プロパティ取得
		/// <summary>
		/// サーバー日時取得。
		/// </summary>
		public string SvrDate
		{
			get { return _svrDate; }
		}

		/// <summary>
		/// エラーコード取得。
		/// </summary>
		public string ErrCode
		{
			get { return _errCode; }
		}
		#endregion

		#region XML解析
		private const string ERRMSG_XML = "XML解析エラー:";
		private const string ERRMSG_XML_MODE = "modeがありません";
		private const string ERRMSG_XML_MODE_INVALID = "modeが不正です";
		private const string ERRMSG_XML_SVRDATE = "svr_dateがありません";
		private const string ERRMSG_XML_SVRDATE_LENGTH = "svr_dateの文字数が不正です";
		/// <summary>
		/// Only the length is enforced and the content is never parsed as a date, so any 16
		/// characters are accepted.
		/// </summary>
		private const int SVRDATE_LENGTH = 16;
		private const string ERRMSG_XML_ERRCODE = "err_codeがありません";
		private const string ERRMSG_XML_ERRCODEE_LENGTH = "err_codeの文字数が不正です";
		private const int ERRCODE_LENGTH = 8;
		/// <summary>
		/// 返却レスポンスのXML解析
		/// </summary>
		/// <param name="resXml">返却レスポンスのXML文字列</param>
		/// <param name="resId">レスポンスモード</param>
		internal void ParseResXml(XmlDocument resXml, string resId)
		{
			//モード取得
			XmlNode mode_node = resXml.SelectSingleNode("/coud_response/mode");
			if (mode_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_MODE);
				throw new NMException("R05010", NMException.ERRKIND.NONE);
			}
			//モード確認
			if (mode_node.InnerText != resId)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_MODE_INVALID);
				throw new NMException("R05010", NMException.ERRKIND.NONE);
			}
			//サーバー日時取得
			XmlNode svr_date_node = resXml.SelectSingleNode("/coud_response/svr_date");
			if (svr_date_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_SVRDATE);
				throw new NMException("R05010", NMException.ERRKIND.NONE);
			}
			//サーバー日時文字数確認
			if (svr_date_node.InnerText.Length != ResSrvdateErrcode.SVRDATE_LENGTH)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_SVRDATE_LENGTH);
				throw new NMException("R05010", NMException.ERRKIND.NONE);
			}
			_svrDate = svr_date_node.InnerText;
			//エラーコード取得
			XmlNode err_code_node = resXml.SelectSingleNode("/coud_response/err_code");
			if (err_code_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_ERRCODE);
				throw new NMException("R05010", NMException.ERRKIND.NONE);
			}
			//エラーコード文字数確認
			if (err_code_node.InnerText.Length != ResSrvdateErrcode.ERRCODE_LENGTH)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_ERRCODEE_LENGTH);
				throw new NMException("R05010", NMException.ERRKIND.NONE);
			}
			_errCode = err_code_node.InnerText;
		}
		#endregion
	}
}
