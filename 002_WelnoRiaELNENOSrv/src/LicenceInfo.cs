/*
 * Turns licence elements of an XML response into LicenceInfo objects, then reads their raw text
 * through typed accessors. ParseXml selects every node that matches the caller's XPath, reads
 * seven required child elements from each node into a new instance, and appends that instance to
 * the caller's list. A missing element is logged and thrown as NMException; instances already
 * appended stay in the list. The fields are private and are assigned only in ParseXml. ItemName,
 * LicenceType, LicenceStatus and RemainingNum read that stored text and give OTHER, false or 0
 * when it does not match.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Web;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// ライセンス情報
	/// </summary>
	public class LicenceInfo
	{
		//----------------定数-------------------------
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML = "XML解析エラー:";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_LICENCE_ID = "LICENCE_IDがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_ITEM_NAME = "ITEM_NAMEがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_LICENCE_TYPE = "LICENCE_TYPEがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_LICENCE_STATUS = "LICENCE_STATUSがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_LICENCE_START_DATE = "LICENCE_START_DATEがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_LICENCE_END_DATE = "LICENCE_END_DATEがありません";
		/// <summary>エラーメッセージ</summary>
		private const string ERRMSG_XML_REMAINING_NUM = "REMAINING_NUMがありません";

		#region メンバ変数

		/// <summary>LICENCE_ID</summary>
		private string _licenceId;
		/// <summary>ITEM_NAME</summary>
		private string _itemName;
		/// <summary>LICENCE_TYPE</summary>
		private string _licenceType;
		/// <summary>LICENCE_STATUS</summary>
		private string _licenceStatus;
		/// <summary>REMAINING_NUM</summary>
		private string _remainingNum;
		/// <summary>LICENCE_START_DATE</summary>
		private string _licenceStartDate;
		/// <summary>LICENCE_END_DATE</summary>
		private string _licenceEndDate;

		#endregion

		#region プロパティ

		/// <summary>LICENCE_ID</summary>
		public string LicenceId
		{
			get { return _licenceId; }
		}

		/// <summary>ITEM_NAME</summary>
		public enum Licence_ItemName
		{
			/// <summary>
			/// OTHER is the fallback that ItemName returns for any text not matched below,
			/// including a null field.
			/// </summary>
			OTHER, PART, ALL, CITY
		};

		public Licence_ItemName ItemName()
		{
			// Matching is exact and case-sensitive, so "Part" or " part" falls through to the
			// warning and OTHER.
			switch (_itemName)
			{
				case "part":
					return Licence_ItemName.PART;
				case "all":
					return Licence_ItemName.ALL;
				case "city":
					return Licence_ItemName.CITY;
			}
			// The warning is written on every call with an unknown value, so repeated calls log
			// repeatedly; the stored text itself is left unchanged.
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SRV, "未登録の列挙値です。:[{0}]", _itemName);
			return Licence_ItemName.OTHER;
		}

		/// <summary>LICENCE_TYPE</summary>
		public enum Licence_Type
		{
			/// <summary>
			/// OTHER is what LicenceType returns for any text not listed in its switch.
			/// </summary>
			OTHER, CONSUMABLE, NONCONSUMABLE ,SUBSCRIPTIONS, CONS_SUBS
		};

		public Licence_Type LicenceType()
		{
			// The comparison is case-sensitive and exact, so "cons_subs" needs its underscore and
			// lowercase letters to map to CONS_SUBS.
			switch (_licenceType)
			{
				case "consumable":
					return Licence_Type.CONSUMABLE;
				case "nonconsumable":
					return Licence_Type.NONCONSUMABLE;
				case "subscriptions":
					return Licence_Type.SUBSCRIPTIONS;
				case "cons_subs":
					return Licence_Type.CONS_SUBS;
			}
			// Unknown types are logged on each call and reported as OTHER rather than rejected.
			NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.SRV, "未登録の列挙値です。:[{0}]", _licenceType);
			return Licence_Type.OTHER;
		}

		/// <summary>LICENCE_STATUS</summary>
		/// <returns>チケットが有効かを返す。true:有効。false:無効。</returns>
		public bool LicenceStatus()
		{
			// string.CompareTo is culture-sensitive and case-sensitive, and only text equal to
			// "valid" returns true. "Valid", "invalid" and an empty element all return false.
			if (_licenceStatus.CompareTo("valid") == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>REMAINING_NUM</summary>
		/// <returns>数値として解釈できる場合はその値を返す。できない場合は 0 を返す。</returns>
		public int RemainingNum()
		{
			int num;
			// TryParse uses the current culture. "12" gives 12 and "-3" gives -3, but "", "abc" or
			// "3000000000" (beyond Int32) all give 0. A returned 0 therefore cannot be told apart
			// from unreadable text.
			if (Int32.TryParse(_remainingNum, out num))
			{
				return num;
			}
			return 0;
		}

		/// <summary>LICENCE_START_DATE</summary>
		public string LicenceStartDate
		{
			get { return _licenceStartDate; }
		}

		/// <summary>LICENCE_END_DATE</summary>
		public string LicenceEndDate
		{
			get { return _licenceEndDate; }
		}


		#endregion

		#region メソッド
		/// <summary>
		/// ライセンス情報 XML解析
		/// </summary>
		/// <param name="xPathToMapItem">解析対象のXMLノードへのXPATH</param>
		/// <exception cref="NMException">XML解析エラー</exception>
		internal static void ParseXml(string xPathToMapItem, XmlDocument doc, List<LicenceInfo> parent)
		{
			// An XPath that matches nothing gives an empty node list, so nothing is added and no
			// error is raised.
			XmlNodeList nl = doc.SelectNodes(xPathToMapItem);
			LicenceInfo licenceInfo;

			XmlNode node_licenceId;
			XmlNode node_itemName;
			XmlNode node_licenceType;
			XmlNode node_licenceStatus;
			XmlNode node_remainingNum;
			XmlNode node_licenceStartDate;
			XmlNode node_licenceEndDate;

			// Every matched node becomes its own LicenceInfo. Duplicate LICENCE_ID values are not
			// detected and produce separate entries.
			foreach (XmlNode node in nl)
			{
				licenceInfo = new LicenceInfo();
				//---------------------
				// LICENCE_ID
				//---------------------
				node_licenceId = node.SelectSingleNode("LICENCE_ID");
				// Only absence is checked here. An empty element gives an empty string, which is
				// stored as it is.
				if (null == node_licenceId)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_LICENCE_ID);

					// Throwing ends the whole parse. Entries appended for earlier nodes remain in
					// parent, and the current instance is discarded.
					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				licenceInfo._licenceId = node_licenceId.InnerText;

				//---------------------
				// ITEM_NAME
				//---------------------
				node_itemName = node.SelectSingleNode("ITEM_NAME");
				if (null == node_itemName)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_ITEM_NAME);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				// Kept as raw text; it is interpreted only when ItemName() is called.
				licenceInfo._itemName = node_itemName.InnerText;

				//---------------------
				// LICENCE_TYPE
				//---------------------
				node_licenceType = node.SelectSingleNode("LICENCE_TYPE");
				if (null == node_licenceType)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_LICENCE_TYPE);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				licenceInfo._licenceType = node_licenceType.InnerText;

				//---------------------
				// LICENCE_STATUS
				//---------------------
				node_licenceStatus = node.SelectSingleNode("LICENCE_STATUS");
				if (null == node_licenceStatus)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_LICENCE_STATUS);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				// Kept as raw text; LicenceStatus() later compares it with "valid".
				licenceInfo._licenceStatus = node_licenceStatus.InnerText;

				//---------------------
				// LICENCE_START_DATE
				//---------------------
				node_licenceStartDate = node.SelectSingleNode("LICENCE_START_DATE");
				if (null == node_licenceStartDate)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_LICENCE_START_DATE);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				// Start and end dates are stored as text with no format or order check.
				licenceInfo._licenceStartDate = node_licenceStartDate.InnerText;

				//---------------------
				// LICENCE_END_DATE
				//---------------------
				node_licenceEndDate = node.SelectSingleNode("LICENCE_END_DATE");
				if (null == node_licenceEndDate)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_LICENCE_END_DATE);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				licenceInfo._licenceEndDate = node_licenceEndDate.InnerText;


				//---------------------
				// REMAINING_NUM
				//---------------------
				node_remainingNum = node.SelectSingleNode("REMAINING_NUM");
				// REMAINING_NUM is looked up last. A node missing both a date and this element
				// therefore reports the date error.
				if (null == node_remainingNum)
				{
					//---------------------
					// ログ出力
					//---------------------
					NMLOG.WriteLog(NMLOG.LOGTYPE.SYSTEM, NMLOG.FUNCTYPE.SRV, ERRMSG_XML + ERRMSG_XML_REMAINING_NUM);

					throw new NMException(
						"R01010", NMException.ERRKIND.INTERNAL);
				}
				// Non-numeric text is accepted here and RemainingNum() turns it into 0. The
				// instance is appended just after this, once all seven elements were found, so
				// parent never receives a partly filled entry.
				licenceInfo._remainingNum = node_remainingNum.InnerText;

				//---------------------
				// 構造体の追加
				//---------------------
				parent.Add(licenceInfo);
			}
		}
		#endregion
	}
}
