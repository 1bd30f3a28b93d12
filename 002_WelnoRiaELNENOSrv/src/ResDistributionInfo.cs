/*
 * Reads each distribution element under /coud_response into a ResDistributionInfo holding seven
 * strings. These are a one-character dis_kind plus six thirteen-character values from the not_,
 * res_ and dis_ from/to pairs. ParseXml creates one object per node, and ParseDistXml fills it
 * field by field in a fixed order. The object is appended to the caller's list only after every
 * element has been found with the exact length. A missing element or a wrong length is logged with
 * its own message and thrown as NMException, which stops the parse; entries added for earlier
 * nodes remain in the list. Values are kept as raw text without any content check.
 */
using System.Xml;
using System.Collections.Generic;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// distribution情報
	/// </summary>
	public class ResDistributionInfo
	{
		//----------------定数-------------------------
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML = "XML解析エラー:";

		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_DISKIND = "dis_kindがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_DISKIND_LENGTH = "dis_kindの文字数が不正です";
		/// <summary>dis_kindの文字数</summary>
		private const int DISKIND_LENGTH = 1;

		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_NOTFROM = "not_fromがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_NOTFROM_LENGTH = "not_fromの文字数が不正です";
		/// <summary>not_fromの文字数</summary>
		private const int NOTFROM_LENGTH = 13;

		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_NOTTO = "not_toがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_NOTTO_LENGTH = "not_toの文字数が不正です";
		/// <summary>not_toの文字数</summary>
		private const int NOTTO_LENGTH = 13;

		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_RESFROM = "res_fromがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_RESFROM_LENGTH = "res_fromの文字数が不正です";
		/// <summary>res_fromの文字数</summary>
		private const int RESFROM_LENGTH = 13;

		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_RESTO = "res_toがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_RESTO_LENGTH = "res_toの文字数が不正です";
		/// <summary>res_toの文字数</summary>
		private const int RESTO_LENGTH = 13;

		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_DISFROM = "dis_fromがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_DISFROM_LENGTH = "dis_fromの文字数が不正です";
		/// <summary>dis_fromの文字数</summary>
		private const int DISFROM_LENGTH = 13;

		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_DISTO = "dis_toがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_DISTO_LENGTH = "dis_toの文字数が不正です";
		/// <summary>dis_toの文字数</summary>
		private const int DISTO_LENGTH = 13;

		#region メンバ変数
		/// <summary>dis_kind</summary>
		private string _disKind = string.Empty;
		/// <summary>not_from</summary>
		private string _notFrom = string.Empty;
		/// <summary>not_to</summary>
		private string _notTo = string.Empty;
		/// <summary>res_from</summary>
		private string _resFrom = string.Empty;
		/// <summary>res_to</summary>
		private string _resTo = string.Empty;
		/// <summary>dis_from</summary>
		private string _disFrom = string.Empty;
		/// <summary>dis_to</summary>
		private string _disTo = string.Empty;

		#endregion

		#region プロパティ

		/// <summary>dis_kind</summary>
		public string DisKind
		{
			// All seven properties are read-only, and their fields are assigned only by
			// ParseDistXml.
			get { return _disKind; }
		}

		/// <summary>not_from</summary>
		public string NotFrom
		{
			get { return _notFrom; }
		}

		/// <summary>not_to</summary>
		public string NotTo
		{
			get { return _notTo; }
		}

		/// <summary>res_from</summary>
		public string ResFrom
		{
			get { return _resFrom; }
		}

		/// <summary>res_to</summary>
		public string ResTo
		{
			get { return _resTo; }
		}

		/// <summary>dis_from</summary>
		public string DisFrom
		{
			get { return _disFrom; }
		}

		/// <summary>dis_to</summary>
		public string DisTo
		{
			get { return _disTo; }
		}
		#endregion

		/// <summary>
		/// distribution一覧のXML解析
		/// </summary>
		internal static void ParseXml(XmlDocument doc, List<ResDistributionInfo> parent)
		{
			// The path is absolute and fixed, so only distribution elements that are direct
			// children of a coud_response root are read. If none are found, nothing is added and
			// no error is raised.
			XmlNodeList nl = doc.SelectNodes("/coud_response/distribution");
			ResDistributionInfo distribution;
			foreach (XmlNode node in nl)
			{
				// Each node gets a fresh object. If ParseDistXml throws, this object is dropped
				// and never reaches parent.
				distribution = new ResDistributionInfo();

				//---------------------
        // distributionの解析
				//---------------------
				distribution.ParseDistXml(node);

				//---------------------
        // 構造体の追加
				//---------------------
				parent.Add(distribution);
			}
		}

		/// <summary>
		/// distributionノードのXML解析
		/// </summary>
		/// <param name="node_distribution">distributionノード</param>
		private void ParseDistXml(XmlNode node_distribution)
		{
			// One variable is reused for all seven lookups, so each check must run right after its
			// own SelectSingleNode.
			XmlNode node;
			//---------------------
			// dis_kind
			//---------------------
			node = node_distribution.SelectSingleNode("dis_kind");
			// Absence is tested before length, so a missing element is logged with the "がありません"
			// message rather than the length message.
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_DISKIND);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (DISKIND_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_DISKIND_LENGTH);

				// dis_kind must be exactly one character, so "" and "12" both fail here.
				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// The field is assigned only after both checks pass. Any failure throws, so a
			// half-filled object is never kept.
			_disKind = node.InnerText;
			//---------------------
			// not_from
			//---------------------
			node = node_distribution.SelectSingleNode("not_from");
			// Each of the six from/to elements repeats the same absence-then-length pattern with
			// its own messages, so the log names exactly which element failed.
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_NOTFROM);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (NOTFROM_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_NOTFROM_LENGTH);

				// The length counts UTF-16 characters of InnerText, including surrounding
				// whitespace. A 13-character value written with a trailing newline has length 14
				// and fails.
				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// Only the length is validated; any 13 characters are accepted and stored.
			_notFrom = node.InnerText;
			//---------------------
			// not_to
			//---------------------
			node = node_distribution.SelectSingleNode("not_to");
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_NOTTO);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (NOTTO_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_NOTTO_LENGTH);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// No relation between not_from and not_to is checked; both are stored exactly as
			// given.
			_notTo = node.InnerText;
			//---------------------
			// res_from
			//---------------------
			node = node_distribution.SelectSingleNode("res_from");
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_RESFROM);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (RESFROM_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_RESFROM_LENGTH);

				// RESFROM_LENGTH is 13, the same as every other from/to field.
				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// res_from is stored as raw text, just like the not_ pair.
			_resFrom = node.InnerText;
			//---------------------
			// res_to
			//---------------------
			node = node_distribution.SelectSingleNode("res_to");
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_RESTO);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (RESTO_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_RESTO_LENGTH);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// No relation between res_from and res_to is checked either.
			_resTo = node.InnerText;
			//---------------------
			// dis_from
			//---------------------
			node = node_distribution.SelectSingleNode("dis_from");
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_DISFROM);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (DISFROM_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_DISFROM_LENGTH);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// dis_from is stored as raw text with no content check.
			_disFrom = node.InnerText;
			//---------------------
			// dis_to
			//---------------------
			node = node_distribution.SelectSingleNode("dis_to");
			if (null == node)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_DISTO);

				// Checks run in element order, so when several are wrong only the first failure is
				// reported. The order is dis_kind, not_from, not_to, res_from, res_to, dis_from,
				// dis_to.
				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			//---------------------
			// 文字長チェック
			//---------------------
			if (DISTO_LENGTH != node.InnerText.Length)
			{
				//---------------------
				// ログ出力
				//---------------------
				NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_DISTO_LENGTH);

				throw new NMException(
					"R05010", NMException.ERRKIND.INTERNAL);
			}
			// This is the last assignment; once it runs, every field has passed its checks and
			// ParseXml appends the object.
			_disTo = node.InnerText;
		}
	}
}
