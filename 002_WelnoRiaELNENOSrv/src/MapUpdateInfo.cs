/*
 * Builds MapUpdateInfo entries from map update nodes selected by the caller's XPath. For each node
 * it reads the id and derives the map type from three characters of that id. It then reads the
 * ticket, the URL-decoded name and the numeric size, and appends the entry to the caller's list. A
 * missing element or an unknown type code is logged and thrown as NMException, which ends the
 * parse with earlier entries still in the list.
 */
using System.Xml;
using System.Collections.Generic;
using System.Web;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// 地図更新情報
	/// </summary>
	public class MapUpdateInfo
	{
		//----------------定数-------------------------
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML = "XML解析エラー:";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_ID = "idがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_TICKET = "ticketがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_NAME = "nameがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_SIZE = "sizeがありません";

		/// <summary>MapTypeCode（差分アップデート用）</summary>
		private const string CODE_MAP_DIF = "003";
		/// <summary>MapTypeCode（全件アップデート用）</summary>
		private const string CODE_MAP_ALL = "013";

		/// <summary>MapType（差分アップデート用）</summary>
		private const int TYPE_MAP_DIF = 1;
		/// <summary>MapType（全件アップデート用）</summary>
		private const int TYPE_MAP_ALL = 2;

		#region メンバ変数

		/// <summary>地図ID</summary>
		private string _id;
		/// <summary>地図種別</summary>
		private int _maptype;
		/// <summary>チケット情報</summary>
		private string _ticket;
		/// <summary>地図名</summary>
		private string _name;
		/// <summary>ファイルサイズ</summary>
		private ulong _size;

		#endregion

		#region プロパティ

		/// <summary>地図ID</summary>
		public string Id
		{
			get { return _id; }
		}

		/// <summary>地図種別</summary>
		public int Maptype
		{
			get { return _maptype; }
		}

		/// <summary>チケット情報</summary>
		public string Ticket
		{
			get { return _ticket; }
		}

		/// <summary>地図名</summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>ファイルサイズ</summary>
		public ulong Size
		{
			get { return _size; }
		}

		#endregion

		#region メソッド
		/// <summary>
		/// 地図更新情報XML解析
		/// </summary>
		/// <param name="xPathToMapItem">解析対象のXMLノードへのXPATH</param>
		/// <exception cref="NMException">XML解析エラー</exception>
		internal static void ParseXml(string xPathToMapItem, XmlDocument doc, List<MapUpdateInfo> parent)
		{
			XmlNodeList nl = doc.SelectNodes(xPathToMapItem);
			MapUpdateInfo mapUpdateInfo;
			string mapTypeCode;

			XmlNode node_id;
			XmlNode node_ticket;
			XmlNode node_name;
			XmlNode node_size;

			foreach (XmlNode node in nl)
			{
				mapUpdateInfo = new MapUpdateInfo();
				//---------------------
				// ID
				//---------------------
				node_id = node.SelectSingleNode("id");
				if (null == node_id)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_ID);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				mapUpdateInfo._id = node_id.InnerText;
				//---------------------
				// 地図種別登録
				//---------------------
				mapTypeCode = mapUpdateInfo._id.Substring(10, 3);
				// "013" maps to TYPE_MAP_ALL (2) and "003" to TYPE_MAP_DIF (1). Any other code
				// aborts the parse, so every stored entry has Maptype 1 or 2.
				if (mapTypeCode == CODE_MAP_ALL) {

					mapUpdateInfo._maptype = TYPE_MAP_ALL;
				}
				else if (mapTypeCode == CODE_MAP_DIF) {

					mapUpdateInfo._maptype = TYPE_MAP_DIF;
				}
				else {

					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, "MapTypeCode Invalid[{0}]", mapTypeCode);
					// The type is checked before ticket, name and size, so an unknown code is
					// reported even when later elements are also missing.
					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}

				//---------------------
				// チケット
				//---------------------
				node_ticket = node.SelectSingleNode("ticket");
				if (null == node_ticket)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_TICKET);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				// The ticket text is stored unchanged, with no length or content check.
				mapUpdateInfo._ticket = node_ticket.InnerText;
				//---------------------
				// name
				//---------------------
				node_name = node.SelectSingleNode("name");
				if (null == node_name)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_NAME);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				// UrlDecode turns percent escapes into characters and '+' into a space. For
				// example, "map+A%2B" becomes "map A+".
				mapUpdateInfo._name = HttpUtility.UrlDecode(node_name.InnerText);
				//---------------------
				// size
				//---------------------
				node_size = node.SelectSingleNode("size");
				if (null == node_size)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_SIZE);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				// ulong.Parse accepts only a non-negative integer in range. "-1" throws
				// OverflowException, and "" or "1.5" throw FormatException, neither of which is an
				// NMException. The entry is appended right after this, only when every field
				// parsed.
				mapUpdateInfo._size = ulong.Parse(node_size.InnerText);
				//---------------------
				// 構造体の追加
				//---------------------
				parent.Add(mapUpdateInfo);
			}
		}
		#endregion
	}
}
