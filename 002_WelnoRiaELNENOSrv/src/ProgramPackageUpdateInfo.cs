/*
 * Fills one language entry from a single package-info XML node by looking up its direct children
 * lang, about and detail. lang is required and kept as raw text. about is required and
 * URL-decoded. detail may occur any number of times, including none, and each one is URL-decoded
 * into a list in document order. A missing lang or about logs the reason through NMLOG and throws
 * NMException "R01010". Values read before that failure stay set.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Srv
{
    /// <summary>
    /// プログラム配信パッケージ情報DMVOです
    /// </summary>
    public class ProgramPackageUpdateInfo
    {
        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML = "XML解析エラー:";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_LANG = "langがありません";

        /// <summary>XML取得エラーメッセージ</summary>
        private const string ERRMSG_XML_ABOUT = "aboutがありません";



        /// <summary>言語ID</summary>
        private string _lang;
        /// <summary>概略説明</summary>
        private string _about;
        /// <summary>詳細説明</summary>
        private List<string> _detailList;

        /// <summary>言語ID</summary>
        public string Lang
        {
            // Null until ParseXml has run.
            get { return _lang; }
        }

        /// <summary>概略説明</summary>
        public string About
        {
            get { return _about; }
        }

        /// <summary>詳細説明</summary>
        public List<string> DetailList
        {
            // Returns the live list, not a copy; null before ParseXml.
            get { return _detailList; }
        }

        /// <summary>
        /// XMLをパースする
        /// </summary>
        /// <param name="node_info"></param>
        internal void ParseXml(XmlNode node_info)
        {
            XmlNode _node;
            XmlNodeList _nodeList;

            // 言語ID
            _node = node_info.SelectSingleNode("lang");
            if (_node == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_LANG);
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }
            // Stored undecoded, unlike about and detail.
            _lang = _node.InnerText;


            // 概略説明
            _node = node_info.SelectSingleNode("about");
            if (_node == null)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.SRV,
                    ERRMSG_XML + ERRMSG_XML_ABOUT);
                throw new NMException("R01010",
                    NMException.ERRKIND.ERRKIND_NONE);
            }
            // UrlDecode turns "%xx" escapes and "+" into characters, so "Fix%20A+B" becomes "Fix A
            // B".
            _about = HttpUtility.UrlDecode(_node.InnerText);


            // 詳細説明
            _nodeList = node_info.SelectNodes("detail");
            // The capacity is taken from the match count, so the list is sized once for all
            // entries.
            _detailList = new List<string>(_nodeList.Count);
            foreach (XmlNode _tmpNode in _nodeList)
            {
                _detailList.Add(HttpUtility.UrlDecode(_tmpNode.InnerText));
            }
            return;
        }
    }
}
