/*
 * Loads the launcher's VersionInfo.xml from the common application data folder and sorts its
 * entries into five collections: per-target web link lists, full and differential map update
 * lists, one licence link holder and one unsupported-licence holder. The constructor first
 * initializes logging, then CreateWebLinkList loads the document and ParseVersionInfoXml streams
 * through it. The parser tracks the current section, child element, target ID and link type from
 * one element to the next, and passes each recognized leaf element to a Parse* helper. A missing
 * folder, a missing file and malformed XML are logged and leave the collections empty or partly
 * filled; any other exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>
    ///====================================================================
    /// Web Linkの読込み・管理クラス
    /// </summary>
    public class WebLinkMng
    {
        /// <summary>
        /// クラス名
        /// </summary>
        private const string STR_CLASSNAME = "WebLinkMng";
        /// <summary>
        /// Exception記載用接尾語
        /// </summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary>
        ///VersionInfo.xmlが存在しないエラーメッセージ
        /// </summary>
        private const string STR_ERR_XML_NOFILE = "VersionInfo.xmlがありません";
        /// <summary>
        ///VersionInfo.xml内部の構造が不正だった場合のエラーメッセージ
        /// </summary>
        private const string STR_ERR_XML_XMLNR = "VersionInfo.xmlの要素が不正です";
        /// <summary>
        ///VersionInfo.xml内部の構造が不正だった場合のエラーメッセージ
        /// </summary>
        private const string STR_ERR_XML_XMLEX = "VersionInfo.xmlの構造が不正です";
        /// <summary>
        ///ディレクトリがない場合のエラーメッセージ
        /// </summary>
        private const string STR_ERR_XML_NODIR = "SAU\\Launcher\\がありません"; 
        /// <summary>
        ///VersionInfo.xml 
        /// </summary>
        private const string STR_VERSIONINFO_XML = "VersionInfo.xml";

        /// <summary>
        ///VersionInfo.xml から読み込んだ値を格納し、管理するクラスインスタンス
        /// </summary>
        private List<WebLinkListInfo> _webLinkList;
        /// <summary>
        ///[R2.0]マップ更新情報(フル地図)
        /// </summary>
        private List<WebLinkListInfo> _mapAllUDInfo;
        /// <summary>
        ///[R2.0]マップ更新情報(差分地図)
        /// </summary>
        private List<WebLinkListInfo> _mapDeffUDInfo;
        /// <summary>
        ///[R2.0]使用許諾書リンクリスト
        /// </summary>
        private WebLinkListInfo _licenceInfo;
        /// <summary>
        ///[R2.0] 未対応ライセンス使用例
        /// </summary>
        private WebLinkListInfo _unsupportedLicenceInfo;

        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        private static WebLinkMng _webLinkMng = new WebLinkMng();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WebLinkMng()
        {
            /// ログの初期化
            NMLOG.Initialize( FolderMng.GetInstance().LogFolder );

            // The collections are created before CreateWebLinkList runs, so they exist, possibly
            // empty, even when loading fails.
            _webLinkList = new List<WebLinkListInfo>();
            _mapAllUDInfo = new List<WebLinkListInfo>();
            _mapDeffUDInfo = new List<WebLinkListInfo>();
            // The licence link and unsupported-licence holders are single objects rather than
            // per-target lists, and the parse helpers fill them in place.
            _licenceInfo = new WebLinkListInfo( "" );
            _unsupportedLicenceInfo = new WebLinkListInfo( "" );

            CreateWebLinkList();
        }

        /// <summary>
        /// VersionInfo.xml から読み込んだ値を格納し、管理するプロパティ
        /// </summary>
        public List<WebLinkListInfo> WebLinkList
        {
            // Returns the live list, so callers see, and can change, the parsed data itself.
            get { return _webLinkList; }
        }

        /// <summary>
        /// マップ更新情報(フル地図)
        /// </summary>
        public List<WebLinkListInfo> MapAllUDInfo
        {
            get { return _mapAllUDInfo; }
        }

        /// <summary>
        /// マップ更新情報(差分地図)
        /// </summary>
        public List<WebLinkListInfo> MapDeffUDInfo
        {
            get { return _mapDeffUDInfo; }
        }

        /// <summary>
        /// 使用許諾書リンクリスト
        /// </summary>
        public WebLinkListInfo LicenceLink
        {
            get { return _licenceInfo; }
        }

        /// <summary>
        /// 未対応ライセンス使用例
        /// </summary>
        public WebLinkListInfo UnSupportedLicence
        {
            get{ return _unsupportedLicenceInfo; }
        }

        /// <summary>
        /// WebLinkMngの唯一のインスタンスを返す
        /// </summary>
		/// <returns>
		/// WebLinkMngの唯一のインスタンス
		/// </returns>
        public static WebLinkMng GetInstance()
        {
            // The static field initializer creates the instance, so the file is read on first use
            // of the type, and an exception rethrown from that construction surfaces as
            // TypeInitializationException. The constructor is public, and each new instance reads
            // the file again.
            return _webLinkMng;
        }

        /// <summary>
        /// VersionInfo.xml を読み込みして、管理構造体を作成する。
        /// </summary>
        public void CreateWebLinkList()
        {
            // Calling this again parses into the same collections without clearing them, so
            // matching targets receive their entries a second time.
            try
            {
                loadVersionInfoXml();
            }
            catch (DirectoryNotFoundException directoryExp)
            {
                // The first four handlers only log and return, so construction continues with
                // whatever was parsed before the exception.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE,
                    STR_CLASSNAME + ":" + "loadVersionInfoXml()" + STR_EXCEPTION_STRING +
                    STR_ERR_XML_NODIR, directoryExp);
            }
            catch (FileNotFoundException fileExp)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE,
                    STR_CLASSNAME + ":" + "loadVersionInfoXml()" + STR_EXCEPTION_STRING +
                    STR_ERR_XML_NOFILE, fileExp);
            }
            catch (XmlException xmlExp)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE,
                    STR_CLASSNAME + ":" + "loadVersionInfoXml()" + STR_EXCEPTION_STRING + 
                    STR_ERR_XML_XMLEX, xmlExp);
            }
            catch (NullReferenceException nrExp)
            {
                // A NullReferenceException raised during parsing is treated as a malformed element
                // and logged.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE,
                    STR_CLASSNAME + ":" + "loadVersionInfoXml()" + STR_EXCEPTION_STRING + 
                    STR_ERR_XML_XMLNR, nrExp);
            }
            catch (Exception exp)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE,
                    STR_CLASSNAME + ":" + "loadVersionInfoXml()" + STR_EXCEPTION_STRING, exp);
                // Any other exception is logged and rethrown to the caller.
                throw exp;
            }
        }

        /// <summary>
        /// VersionInfo.xmlファイルを読み込む
        /// </summary>
        private void loadVersionInfoXml()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities that the file references are not
            // fetched.
            doc.XmlResolver = null;

            //ファイルパスは「C:\ProgramData\SAU\Launcher配下」
            string strFilePath = System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.CommonApplicationData)
                + "\\SAU\\Launcher\\";

            // Reads CommonApplicationData\SAU\Launcher\VersionInfo.xml.
            // DirectoryNotFoundException, FileNotFoundException or XmlException raised here reach
            // the handlers in CreateWebLinkList.
            doc.Load(strFilePath + STR_VERSIONINFO_XML);
            ParseVersionInfoXml(doc);
        }

        /// <summary>
        /// VersionInfo.xmlの内容を解析
        /// </summary>
        /// <param name="doc">
        /// [in]VersionInfo.xmlの内容
        /// </param>
        private void ParseVersionInfoXml(XmlDocument doc)
        {
            //ルート名
            string strRoot = "";
            //仕向けID
            string strTargetID = "--"; 
            //Web Link情報識別用文字列
            string strWebLinks = "";
            //子要素名
            string strChild = "";

            //http://msdn.microsoft.com/ja-jp/library/system.xml.xmlnodetype.aspx
            using (XmlReader reader = XmlReader.Create(new StringReader(doc.InnerXml)))
            {
                // The loaded document is read again from its InnerXml as a forward-only stream.
                // Only start-element nodes are acted on, and strRoot, strChild, strTargetID and
                // strWebLinks carry over from earlier elements.
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // 文章の開始タグ
                            // Depth 0 is the document element; each depth-1 element names the
                            // section that governs everything below it until the next depth-1
                            // element.
                            if (reader.Depth == 1)
                            {
                                //ルート名の取得。
                                strRoot = reader.Name;
                            }

                            if (reader.Depth == 2)
                            {
                                //子要素名
                                strChild = reader.Name;
                                // Only the first attribute of a depth-2 element is examined. A
                                // target element whose first attribute is id sets the target ID;
                                // any other depth-2 element with attributes resets it to the "--"
                                // sentinel; a depth-2 element without attributes leaves the
                                // previous ID in force.
                                if (reader.HasAttributes)
                                {
                                    //1番目の属性へ移動
                                    reader.MoveToAttribute(0);
                                    //子要素名が「target」で属性名が「id」だったら仕向けIDの取得、
                                    //それ以外の場合は仕向けIDを不明としておく。
                                    if ( strChild == "target" 
                                            && reader.Name == "id")
                                    {
                                        // Example: <target id="X"> makes X the key under which
                                        // later webinfo and mapinfo entries in this section are
                                        // grouped.
                                        strTargetID = reader.Value;
                                    }
                                    else
                                    {
                                        strTargetID = "--";
                                        // Logged at debug level for each such element, and parsing
                                        // continues.
                                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                                            STR_CLASSNAME + ":" + "ParseVersionInfoXml()" + STR_ERR_XML_XMLNR +
                                            "：仕向けIDに誤りがありました。");
                                    }
                                }
                            }

                            //仕向けIDが判明していたら
                            if (strTargetID != "--")
                            {
                                // With a target ID known, only the weblink, mapallupdateinfo and
                                // mapdefupdateinfo sections are handled; every element in any
                                // other section is logged as an unknown section.
                                switch (strRoot)
                                {
                                    //Web情報
                                    case "weblink":
                                        //属性がある場合
                                        if (reader.HasAttributes)
                                        {
                                            //1番目の属性へ移動
                                            reader.MoveToAttribute(0);
                                            if (reader.Name == "type")
                                            {
                                                // The type value is kept in strWebLinks and applies
                                                // to every later webinfo element until another
                                                // element whose first attribute is type replaces it.
                                                strWebLinks = reader.Value;
                                            }
                                        }
                                        //子要素へ移動
                                        reader.MoveToElement();
                                        //<webinfo>を検索。取得できた場合は、「name」「url」「description」
                                        //の解析を行う。
                                        if ( reader.Name == "webinfo" )
                                        {
                                            // strWebLinks may still be empty here if no type
                                            // attribute has been seen, and the link is added with
                                            // that value.
                                            ParseWebInfo(reader, strWebLinks, strTargetID);
                                        }
                                        break;
                                    //[R2.0]マップ情報（フル地図）
                                    case "mapallupdateinfo":
                                        //mapinfoを検索。取得できた場合は、「url」「description」の解析を行う。
                                        if (reader.Name == "mapinfo")
                                        {
                                            // The full and differential map sections share one
                                            // parser and differ only in the list they fill.
                                            ParseMapInfo(reader, _mapAllUDInfo, strTargetID);
                                        }
                                        break;
                                    //[R2.0]マップ情報（差分地図）
                                    case "mapdefupdateinfo":
                                        //mapinfoを検索。取得できた場合は、「url」「description」の解析を行う。
                                        if (reader.Name == "mapinfo")
                                        {
                                            ParseMapInfo(reader, _mapDeffUDInfo, strTargetID);
                                        }
                                        break;
                                    default:
                                        NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.NONE,
                                            STR_CLASSNAME + ":" + "ParseVersionInfoXml()" + STR_ERR_XML_XMLNR +
                                            "：ルート名に誤りがありました。");
                                        break;
                                }
                            }
                            else
                            {
                                // With no target ID, only the licencelink and
                                // unsupportedlicencekind sections are handled and other sections
                                // are skipped silently, so licence sections are read only before
                                // any target element or after the target ID is reset.
                                switch (strRoot)
                                {
                                    //[R2.0] ライセンスリンク情報
                                    case "licencelink":
                                        //子要素へ移動
                                        reader.MoveToElement();
                                        //<licenceinfo>を検索。取得できた場合は、「url」の解析を行う。
                                        if ( reader.Name == "licenceinfo" )
                                        {
                                            ParseLicenceInfo(reader, _licenceInfo);
                                        }
                                        break;

                                    //[R2.0]未対応ライセンス使用例
                                    case "unsupportedlicencekind":
                                        //子要素名…<licence>で来るはず
                                        if (reader.Depth == 2)
                                        {
                                            // The depth-2 element name is kept so that licence_id
                                            // elements below a licence element are recognized.
                                            strChild = reader.Name;
                                        }
                                        //子要素ごとに処理実施
                                        switch (strChild)
                                        {
                                            case "licence":
                                                //ちゃんと<licence_id>になっているか
                                                if (reader.Name == "licence_id")
                                                {
                                                    // Only licence_id elements under a licence element
                                                    // are taken, and the helper reads their text.
                                                    ParseUnSupportedLicenceInfo(reader, _unsupportedLicenceInfo);
                                                }
                                                break;
                                        }
                                        break;
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Web情報の<webinfo>の解析を行う
        /// </summary>
        /// <param name="contents">
        /// [in]識別用文字列
        /// </param>
        /// <param name="targetID">
        /// [in]仕向けID
        /// </param>
        private void ParseWebInfo(XmlReader reader, string contents, string targetID)
        {
            // Finds the entry for this target ID, keeping the last match if there are several, or
            // appends a new one at the end; that entry then receives one link per webinfo element.
            bool bSame = false;		//仕向けIDが一致するものがあるかどうか
            int iPos = 0;			//仕向けIDが一致するものがあったらその位置を入れておく
            string cName = "";      //名前
            string cUrl = "";       //URL
            string cDescription = "";       //説明

            //リストの中から仕向けIDが一致するものを検索する
            for (int i = 0; i < _webLinkList.Count; i++)
            {
                // Uses ordinal string equality on the target ID.
                if (_webLinkList[i].TargetID == targetID)
                {
                    //一致するものがあったら、その位置を記録しておく
                    bSame = true;
                    iPos = i;
                }
            }

            //一致するものがなかったら、新規追加する
            if (false == bSame)
            {
                // New targets are appended in the order they first appear in the file.
                WebLinkListInfo info = new WebLinkListInfo(targetID);
                _webLinkList.Add(info);
                iPos = _webLinkList.Count - 1;
            }

            //リストが空だったとき、新規追加する
            if (_webLinkList.Count == 0)
            {
                WebLinkListInfo info = new WebLinkListInfo(targetID);
                _webLinkList.Add(info);
                iPos = 0;
            }
            
            //属性情報を取得する前に属性へ移動
            if ( reader.MoveToAttribute( "name" ) )
            {
                // A missing name, url or description attribute gives an empty string, because
                // MoveToAttribute returns false and leaves the reader where it was.
                reader.MoveToAttribute( "name" );
                cName = reader.Value;
            }
            else
            {
                cName = "";
            }
            
            if ( reader.MoveToAttribute( "url" ) )
            {
                reader.MoveToAttribute( "url" );
                cUrl = reader.Value;
            }
            else
            {
                cUrl = "";
            }

            if (reader.MoveToAttribute("description"))
            {
                reader.MoveToAttribute("description");
                cDescription = reader.Value;
            }
            else
            {
                cDescription = "";
            }

            //マネージャクラスのWeb_Linkに格納する
            this._webLinkList[iPos].AddWebLinkInfo(contents, cName, cUrl, cDescription);
        }

        /// <summary>
        /// マップ更新情報の<mapinfo>の解析を行う。
        /// </summary>
        /// <param name="reader">
        /// [in]XmlOReader
        /// </param>
        /// <param name="targetList">
        /// [in]マップ更新情報のリスト
        /// </param>
        /// <param name="targetID">
        /// [in]仕向けID
        /// </param>
        private void ParseMapInfo(XmlReader reader, List<WebLinkListInfo> targetList, string targetID)
        {
            // Uses the same lookup-or-append by target ID as ParseWebInfo, but on the list passed
            // in, so full and differential map entries stay separate.
            bool bSame = false;		//仕向けIDが一致するものがあるかどうか
            int iPos = 0;			//仕向けIDが一致するものがあったらその位置を入れておく
            string cUrl = "";       //URL
            string cDescription = "";       //説明

            //リストの中から仕向けIDが一致するものを検索する
            for (int i = 0; i < targetList.Count; i++)
            {
                if (targetList[i].TargetID == targetID)
                {
                    //一致するものがあったら、その位置を記録しておく
                    bSame = true;
                    iPos = i;
                }
            }

            //一致するものがなかったら、新規追加する
            if (false == bSame)
            {
                WebLinkListInfo info = new WebLinkListInfo(targetID);
                targetList.Add(info);
                iPos = targetList.Count - 1;
            }

            //リストが空だったとき、新規追加する
            if (targetList.Count == 0)
            {
                WebLinkListInfo info = new WebLinkListInfo(targetID);
                targetList.Add(info);
                iPos = 0;
            }

            //属性情報を取得する前に属性へ移動
            if (reader.MoveToAttribute("url")) {
                // Only url and description are read; a name attribute, if present, is not.
                reader.MoveToAttribute("url");
                cUrl = reader.Value;
            } else {
                cUrl = "";
            }

            if (reader.MoveToAttribute("description")) {
                reader.MoveToAttribute("description");
                cDescription = reader.Value;
            } else {
                cDescription = "";
            }

            //マネージャクラスに格納する
            targetList[iPos].AddWebLinkInfo("__NONE__", string.Empty, cUrl, cDescription);
        }

        /// <summary>
        ///ライセンス使用許諾書リンク情報を解析
        /// </summary>
        /// <param name="reader">
        /// [in]XmlOReader
        /// </param>
        /// <param name="targetList">
        /// [in]リンク情報のリスト
        /// </param>
        private void ParseLicenceInfo(XmlReader reader, WebLinkListInfo targetList)
        {
            // Each licenceinfo element adds one entry that carries only its url, empty when the
            // attribute is absent, and repeated elements add repeated entries.
            string cUrl = "";       //URL

            //属性情報を取得する前に属性へ移動
            if (reader.MoveToAttribute("url")) {
                reader.MoveToAttribute("url");
                cUrl = reader.Value;
            } else {
                cUrl = "";
            }

            //リストへ格納する
            targetList.AddWebLinkInfo("__NONE__", string.Empty, cUrl, string.Empty);

        }

        /// <summary>
        ///未対応ライセンス情報を解析
        /// </summary>
        /// <param name="reader">
        /// [in]XmlOReader
        /// </param>
        /// <param name="targetList">
        /// [in]リンク情報のリスト
        /// </param>
        private void ParseUnSupportedLicenceInfo(XmlReader reader, WebLinkListInfo targetList)
        {
            // The licence ID is the element's text, passed in the name position of AddWebLinkInfo
            // with an empty url and description.
            string cUrl = "";       //ライセンスID

            //<licence_id>要素の内容を取得する
            if (reader.IsStartElement("licence_id")) {
                // ReadElementString consumes the element through its end tag and throws
                // XmlException if the element holds child elements; the outer loop's next Read
                // continues after it.
                cUrl = reader.ReadElementString("licence_id");
            } else {
                cUrl = "";
            }

            //リストへ格納する
            targetList.AddWebLinkInfo("__NONE__", cUrl, string.Empty, string.Empty);
        }
    }
}
