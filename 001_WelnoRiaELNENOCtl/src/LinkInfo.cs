/*
 * An immutable link record of name, URL and description: the constructor sets all three values
 * once and get-only properties expose them.
 */
namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>リンク情報</summary>
    public struct LinkInfo
    {
        // Constructor
        public LinkInfo(string srtName, string strUrl, string strDescription)
        {
            // A default LinkInfo, such as new LinkInfo() or a fresh array element, skips this
            // constructor and has all three values null.
            _strName = srtName;
            _strUrl = strUrl;
            _strDescription = strDescription;
        }

        // 名称
        private string _strName;
        public string Name {
            get { return _strName; }
        }

        // URL
        private string _strUrl;
        public string Url {
            get { return _strUrl; }
        }

        // 説明
        private string _strDescription;
        public string Description {
            get { return _strDescription; }
        }
    }
}
