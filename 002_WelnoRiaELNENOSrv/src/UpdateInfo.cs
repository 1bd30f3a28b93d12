/*
 * Collects which updates the response announces: program, map and on-demand, each with a flag and
 * a detail object. The constructor sets defaults and reads the CICAccess app setting.
 * ParseUpdateInfoXml then checks prog_exist, map_exist and progmap_exist in that order, and a
 * missing node logs and throws NMException "R01010". A "YES" value parses the matching detail
 * object from the same document. Map and on-demand details are parsed only while CIC access is
 * enabled, whereas program updates are not gated. The two XML string properties are untouched by
 * parsing and are left for callers to set.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
	/// <summary>
	/// 更新情報取得に関するクラス。
	/// </summary>
	public class UpdateInfo
	{
		private bool _progExist;				//プログラム更新有無
		private bool _mapExist;					//地図更新情報有無
		private bool _progmapExist;				//オンデマンド更新有無

		private ProgramUpdateInfo _progUpdateInfo;			//プログラム更新情報
		private List<MapUpdateInfo> _mapUpdateInfoList;		//地図更新情報リスト
		private ProgmapUpdateInfo _progmapUpdateInfo;		//オンデマンド更新情報
		/// <summary>
		/// Gates only map and on-demand parsing. Program update parsing ignores this flag.
		/// </summary>
		private bool _cicAccess;                        //cicアクセスの可否

		private string _xmlUdugInfo;							//udug生成リクエスト用xml
		private string _xmlProgmgrDetail;						//プログラムマネージャ更新用xml

		#region プロパティ取得
		/// <summary>
		/// 更新プログラム存在取得。
		/// </summary>
		public bool ProgExist
		{
			get { return _progExist; }
		}

		/// <summary>
		/// 地図更新存在取得。
		/// </summary>
		public bool MapExist
		{
			get { return _mapExist; }
		}

		/// <summary>
		/// オンデマンド更新存在取得
		/// </summary>
		public bool ProgmapExist
		{
			get { return _progmapExist; }
		}

		/// <summary>
		/// プログラム更新情報取得。
		/// </summary>
		public ProgramUpdateInfo ProgUpdateInfo
		{
			get { return _progUpdateInfo; }
		}

		/// <summary>
		/// 地図更新情報リスト取得。
		/// </summary>
		public List<MapUpdateInfo> MapUpdateInfoList
		{
			get { return _mapUpdateInfoList; }
		}

		/// <summary>
		/// オンデマンド更新情報取得
		/// </summary>
		public ProgmapUpdateInfo ProgmapUpdateInfo
		{
			get { return _progmapUpdateInfo; }
		}

		/// <summary>
		/// UDUG向けレポート情報の取得
		/// </summary>
		public string UdugInfoXml
		{
			get { return _xmlUdugInfo; }
			set { _xmlUdugInfo = value; }
		}

		/// <summary>
		/// プログラムマネージャ向けレポート情報の取得
		/// </summary>
		public string ProgmgrDetailXml
		{
			get { return _xmlProgmgrDetail; }
			set { _xmlProgmgrDetail = value; }
		}
		#endregion

		/// <summary>
		/// Each new instance reads the configuration again, so a changed CICAccess value takes
		/// effect for objects created afterwards.
		/// </summary>
		internal UpdateInfo()
		{
			_progExist = false;
			_mapExist = false;
			_progmapExist = false;
			_progUpdateInfo = null;
			_mapUpdateInfoList = null;
			_progmapUpdateInfo = null;
			_cicAccess = true;
			_xmlUdugInfo = String.Empty;
			_xmlProgmgrDetail = String.Empty;

			// cic更新の成功不成功確認のためのAppSettings取得
			string cic_access = ConfigurationSettings.AppSettings["CICAccess"];
			if (cic_access != null && !String.IsNullOrEmpty(cic_access))
			{
				// Only the exact lowercase "false" disables access. "False", "0", an empty value
				// or a missing key all keep access enabled.
				if (cic_access.Equals("false"))
				{
					_cicAccess = false;
				}
			}
			NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.UPDATE, "_cicAccess:" + _cicAccess);

		}

		#region 更新通知XML解析
		private const string ERRMSG_XML = "XML解析エラー:";
		private const string ERRMSG_XML_PROG_EXIST = "prog_existがありません";
		private const string ERRMSG_XML_MAP_EXIST = "map_existがありません";
		private const string ERRMSG_XML_PROGMAP_EXIST = "progmap_existがありません";
		/// <summary>
		/// 更新通知のXML解析
		/// </summary>
		internal void ParseUpdateInfoXml(XmlDocument doc)
		{
			//プログラム更新判断
			XmlNode prog_exist_node = doc.SelectSingleNode("/coud_response/prog_exist");
			if (prog_exist_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_PROG_EXIST);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			// The comparison is case-sensitive, so "yes" or "YES " leaves the flag false without
			// any error.
			if (prog_exist_node.InnerText.Equals("YES"))
			{
				_progExist = true;
				//プログラム配信情報を解析
				_progUpdateInfo = new ProgramUpdateInfo();
				// An exception from the detail parser propagates after _progExist is already true,
				// and map_exist is then never examined.
				_progUpdateInfo.ParseXml(doc);
			}
			//地図更新判断
			XmlNode map_exist_node = doc.SelectSingleNode("/coud_response/map_exist");
			if (map_exist_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_MAP_EXIST);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			// With CIC access disabled, a map_exist of "YES" still yields MapExist false and a
			// null list, although the node must exist.
			if (map_exist_node.InnerText.Equals("YES") && _cicAccess)
			{
				_mapExist = true;
				//地図情報をListに格納
				_mapUpdateInfoList = new List<MapUpdateInfo>();
				// The static parser appends items matching the path into the supplied list, which
				// exists empty before parsing.
				MapUpdateInfo.ParseXml("/coud_response/map/item", doc, _mapUpdateInfoList);
			}
			//オンデマンド更新判断
			XmlNode progmap_exist_node = doc.SelectSingleNode("/coud_response/progmap_exist");
			if (progmap_exist_node == null)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.ANY, NMLOG.FUNCTYPE.UPDATE, ERRMSG_XML + ERRMSG_XML_PROGMAP_EXIST);
				throw new NMException("R01010", NMException.ERRKIND.NONE);
			}
			if (progmap_exist_node.InnerText.Equals("YES") && _cicAccess)
			{
				_progmapExist = true;
				//オンデマンド更新情報を解析
				_progmapUpdateInfo = new ProgmapUpdateInfo();
				// Parsing happens last, so a failure here leaves the program and map results
				// already stored.
				_progmapUpdateInfo.ParseXml(doc);
			}
		}
		#endregion
	}
}
