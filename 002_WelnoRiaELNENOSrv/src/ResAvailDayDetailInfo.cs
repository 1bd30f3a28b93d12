/*
 * Reads the reserve elements under /coud_response into ResAvailDayDetailInfo objects, each holding
 * a time string and a status string. ParseXml creates one object per reserve node and has
 * ParseReserveXml fill it; only objects that pass those checks are appended to the caller's list.
 * A missing child or a value of the wrong length is logged and thrown as NMException, leaving
 * earlier entries in the list.
 */
using System.Xml;
using System.Collections.Generic;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// reserve情報
	/// </summary>
	public class ResAvailDayDetailInfo
	{
		//----------------定数-------------------------
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML = "XML解析エラー:";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_TIME = "timeがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_TIME_LENGTH = "timeの文字数が不正です";
		/// <summary>timeの文字数</summary>
		private const int TIME_LENGTH = 5;		

		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_STATUS = "statusがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_STATUS_LENGTH = "statusの文字数が不正です";
		/// <summary>statusの文字数</summary>
		private const int STATUS_LENGTH = 1;

		#region メンバ変数

		/// <summary>time</summary>
		private string _time = string.Empty;

		/// <summary>status</summary>
		private string _status = string.Empty;

		#endregion

		#region プロパティ

		/// <summary>time</summary>
		public string Time
		{
			get { return _time; }
		}

		/// <summary>status</summary>
		public string Status
		{
			get { return _status; }
		}

		#endregion

		/// <summary>
		/// reserve一覧のXML解析
		/// </summary>
		internal static void ParseXml(XmlDocument doc, List<ResAvailDayDetailInfo> parent)
		{
			// The path is absolute and fixed. A document whose root has another name yields no
			// nodes, so nothing is added and no error is raised.
			XmlNodeList nl = doc.SelectNodes("/coud_response/reserve");
			ResAvailDayDetailInfo reserve;
			foreach (XmlNode node in nl)
			{
				// If ParseReserveXml throws for this object, it is never added to parent.
				reserve = new ResAvailDayDetailInfo();

				//---------------------
        // reserveの解析
				//---------------------
				reserve.ParseReserveXml(node);

				//---------------------
        // 構造体の追加
				//---------------------
				parent.Add(reserve);
			}
		}

		/// <summary>
		/// reserveノードのXML解析
		/// </summary>
		/// <param name="node_reserve">reserveノード</param>
		private void ParseReserveXml(XmlNode node_reserve)
		{
			XmlNode node;
			//---------------------
			// time
			//---------------------
			node = node_reserve.SelectSingleNode("time");
			// Presence is checked before length, so a missing time gets its own message rather
			// than a length error.
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_TIME);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (TIME_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_TIME_LENGTH);

				// Only the length is checked, and it must be exactly five UTF-16 characters.
				// "12345" passes, while a four-character value, or one padded with whitespace,
				// fails.
				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// _time is assigned only after both checks pass.
			_time = node.InnerText;
			//---------------------
			// status
			//---------------------
			node = node_reserve.SelectSingleNode("status");
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_STATUS);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (STATUS_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_STATUS_LENGTH);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// Status content is not checked, so any single character is stored.
			_status = node.InnerText;
		}
	}
}
