/*
 * Holds one program package description read from an XML element: ParseXml fills the fields and
 * get-only properties expose them. ParseXml reads name, size and check in that order. If any of
 * them is missing it logs and throws NMException "R01010". A zero info_num ends parsing early.
 * Otherwise def_lang is required, and each info element is handed to
 * ProgramPackageUpdateInfo.ParseXml to build the update list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// プログラムパッケージ情報のデータクラス。
	/// </summary>
	public class ProgramPackageInfo
	{
		private string _name;		// ファイル名
		private ulong _size;		// ファイルサイズ
		private string _checkValue;	// チェック用の値
		private string _defaultLang;	// 端末設定言語
		/// <summary>
		/// Stays null whenever info_num is 0, so callers of PackageUpdateInfoList must handle null
		/// as well as an empty list.
		/// </summary>
		private List<ProgramPackageUpdateInfo> _packageUpdateInfoList;	// 補填更新情報リスト

		#region プロパティ取得
		/// <summary>
		/// ファイル名取得。
		/// </summary>
		public string Name
		{
			get { return _name; }
		}
		/// <summary>
		/// ファイルサイズ取得。
		/// </summary>
		public ulong Size
		{
			get { return _size; }
		}
		/// <summary>
		/// チェック用の値取得。
		/// </summary>
		public string CheckValue
		{
			get { return _checkValue; }
		}
		/// <summary>
		/// 端末設定言語取得。
		/// </summary>
		public string DefaultLang
		{
			// Null when parsing stopped at a zero info_num, because def_lang is never read in that
			// case.
			get { return _defaultLang; }
		}
		/// <summary>
		/// 補填更新情報リスト取得。
		/// </summary>
		public List<ProgramPackageUpdateInfo> PackageUpdateInfoList
		{
			get { return _packageUpdateInfoList; }
		}
		#endregion

		#region XML解析
		private const string ERRMSG_XML = "XML解析エラー:";
		private const string ERRMSG_XML_NAME = "nameがありません";
		private const string ERRMSG_XML_SIZE = "sizeがありません";
		private const string ERRMSG_XML_CHECK = "checkがありません";
		private const string ERRMSG_XML_INFO_NUM = "info_numがありません";
		private const string ERRMSG_XML_DEF_LANG = "def_langがありません";
		private const string ERRMSG_XML_INFO = "infoがありません";
		/// <summary>
		/// プログラム配信情報のXML解析
		/// </summary>
		/// <param name="node_pack_info"></param>
		internal void ParseXml(XmlNode node_pack_info)
		{
			//nameがあるか確認
			XmlNode name_node = node_pack_info.SelectSingleNode("name");
			if (name_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_NAME);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			_name = name_node.InnerText;
			//sizeがあるか確認
			XmlNode size_node = node_pack_info.SelectSingleNode("size");
			if (size_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_SIZE);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			// ulong.Parse throws FormatException or OverflowException, not NMException, for text
			// such as "abc", "-1" or a value above ulong.MaxValue. For example, "1024" becomes
			// 1024.
			_size = ulong.Parse(size_node.InnerText);
			//checkがあるか確認
			XmlNode check_node = node_pack_info.SelectSingleNode("check");
			if (check_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_CHECK);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			_checkValue = check_node.InnerText;
			//infonumが0ならここで終わり
			XmlNode infonum_node = node_pack_info.SelectSingleNode("info_num");
			if (infonum_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_INFO_NUM);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			// info_num only acts as a gate and is never compared with the number of info elements.
			// A value of "2" with three info elements still builds three entries. Non-numeric text
			// makes int.Parse throw.
			if (int.Parse(infonum_node.InnerText) == 0)
			{
				// Returning here leaves _defaultLang and _packageUpdateInfoList null.
				return;
			}
			//def_langがあるか確認
			XmlNode def_lang_node = node_pack_info.SelectSingleNode("def_lang");
			if (def_lang_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_DEF_LANG);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			_defaultLang = def_lang_node.InnerText;
			//補填情報List作成
			XmlNodeList packUpdInfoList = node_pack_info.SelectNodes("info");
			if (packUpdInfoList == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_INFO);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			// A new list is created on each call, sized from the element count, so a repeated
			// parse replaces the earlier list rather than appending to it.
			_packageUpdateInfoList = new List<ProgramPackageUpdateInfo>(packUpdInfoList.Count);
			foreach (XmlNode packUpdInfo in packUpdInfoList)
			{
				ProgramPackageUpdateInfo info = new ProgramPackageUpdateInfo();
				// An exception from a child parse propagates. By then the field already holds a
				// list with the entries parsed so far.
				info.ParseXml(packUpdInfo);
				//補填配信情報の格納
				_packageUpdateInfoList.Add(info);
			}
		}
		#endregion
	}
}
