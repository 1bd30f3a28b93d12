/*
 * Groups LinkInfo entries under one contents-type string. The type is fixed when the object is
 * constructed, and AddLinkInfo appends links to the list in call order.
 */
using System;
using System.Collections.Generic;

namespace WelnoRia.ELNENO.Ctl
{
    public class WebLinkInfo
    {
        /// <summary>
        /// Web リンクエリア種別コード
        /// </summary>
        private string _strContentsType = String.Empty;
        public string ContentsType {
            get { return _strContentsType; }
        }

        /// <summary>
        /// リンク情報リスト
        /// </summary>
        private List<LinkInfo> _linkInfoList = null;
        public List<LinkInfo> LinkInfoList {
            get { return _linkInfoList; }
        }

        /// <summary>
        /// The list is created here, so LinkInfoList is never null once the object exists; strType
        /// is stored exactly as given, including null.
        /// </summary>
        public WebLinkInfo(string strType)
        {
            _strContentsType = strType;
            _linkInfoList = new List<LinkInfo>();
        }

        /// <summary>
        /// リンク情報のエリア追加
        /// </summary>
        /// <param name="strName">名称</param>
        /// <param name="strUrl">URL</param>
        /// <param name="strDescription">説明</param>
        public void AddLinkInfo(string strName, string strUrl, string strDescription)
        {
            LinkInfo link = new LinkInfo(strName, strUrl, strDescription);
            // Links are appended with no duplicate check. LinkInfoList returns this same list
            // object, so callers can also add to or remove from it directly.
            _linkInfoList.Add(link);
        }
    }
}
