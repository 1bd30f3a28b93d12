/*
 * Groups web links by content type under one target ID. AddWebLinkInfo passes a link to every
 * WebLinkInfo whose ContentsType equals the given type, or else creates a new WebLinkInfo for that
 * type and appends it. GetContetsType and webLinkListLen then read the groups by position.
 */
using WelnoRia.ELNENO.Util;
using System.Collections.Generic;

namespace WelnoRia.ELNENO.Ctl {
    public class WebLinkListInfo {
        private string _strTargetID;
        /// <summary>
        /// Holds one entry per content type, kept in the order each type was first added.
        /// </summary>
        private List<WebLinkInfo>  _webLinkInfoList;

        /************************************************
         * [ 名称 ]
         * 　　WebLinkListInfo(コンストラクタ)
         * [ 機能 ]
         * 　　クラスのコンストラクタ。
         * [ 引数 ]
         *      strTargetID : 対象ID
         ************************************************/
        public WebLinkListInfo(string strTargetID) {
            _strTargetID = strTargetID;
            // The list is created here, so it is never null after construction.
            _webLinkInfoList = new List<WebLinkInfo>();
        }

        /************************************************
         * [ 名称 ]
         * 　　TargetID
         * [ 機能 ]
         * 　　対象ID設定/取得
         * [ 引数 ]
         *      なし。
         ************************************************/
        public string TargetID {
            get { return _strTargetID; }
            set { _strTargetID = value; }
        }

        /************************************************
         * [ 名称 ]
         * 　　WebLinkInfoList
         * [ 機能 ]
         * 　　WebLink情報取得
         * [ 引数 ]
         *      なし。
         ************************************************/
        public List<WebLinkInfo> WebLinkInfoList {
            // Returns the live list itself, so changes made by a caller affect this object
            // directly.
            get { return _webLinkInfoList; }
        }

        /************************************************
         * [ 名称 ]
         * 　　AddWebLinkInfo
         * [ 機能 ]
         * 　　WebLink情報格納メソッド
         * [ 引数 ]
         *      strType：コンテンツ種別
         *      strName：コンテンツ名称
         *      strUrl ：URL
         *      strDescription：説明
         ************************************************/
        public void AddWebLinkInfo(string strType, string strName, string strUrl, string strDescription) {
            // Records whether any existing entry matched the type. The loop below does not stop at
            // a match, so every entry with that type receives the link.
            bool isTypeFlg = false;

            // Listにあるコンテンツ種別を確認する。
            for (int intIndex = 0; intIndex < _webLinkInfoList.Count; intIndex++) {
                // String == is ordinal and case-sensitive, so "News" and "news" end up as separate
                // groups.
                if (_webLinkInfoList[intIndex].ContentsType == strType) {
                    isTypeFlg = true;

                    // 同じ種別のWebLink情報にリンクを追加する。
                    _webLinkInfoList[intIndex].AddLinkInfo(strName, strUrl, strDescription);
                }
            } // end of for

            // Listが空か同じ種別のWebLink情報がなかった場合。
            if ((_webLinkInfoList.Count == 0) || !isTypeFlg) {
                // 新規WebLink情報を作成する。
                WebLinkInfo webLinkInfo = new WebLinkInfo(strType);

                // 新規WebLink情報にリンクを追加する。
                webLinkInfo.AddLinkInfo(strName, strUrl, strDescription);

                // Listに新規WebLink情報を追加する。
                _webLinkInfoList.Add(webLinkInfo);
            }
        }

        /************************************************
         * [ 名称 ]
         * 　　GetContetsType
         * [ 機能 ]
         * 　　コンテンツ種別取得メソッド
         * [ 引数 ]
         *      intIndexNum：Listの番号
         ************************************************/
        public string GetContetsType (int intIndexNum) {
            // Valid indexes run from 0 to webLinkListLen() - 1. Any other index throws
            // ArgumentOutOfRangeException.
            return _webLinkInfoList [intIndexNum].ContentsType;
        }

        /************************************************
         * [ 名称 ]
         * 　　webLinkListLen
         * [ 機能 ]
         * 　　WebLink情報Listの要素数を取得するメソッド
         * [ 引数 ]
         ************************************************/
        public int webLinkListLen() {
            // Counts type groups, not links. For example, adding links of types A, B and A gives
            // 2.
            return _webLinkInfoList.Count;
        }

    }
}
