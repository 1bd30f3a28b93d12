/*
 * Holds five settable text values, each starting as an empty string rather than null, with no
 * validation or conversion.
 */
namespace WelnoRia.ELNENO.Srv
{
    public class ReqAvailDayInfo
    {
        // 配信区分
        private string _disKind = string.Empty;
        /// <summary>
        /// The setters accept any string, including null, which replaces the empty-string default.
        /// </summary>
        public string DisKind
        {
            get { return _disKind; }
            set { _disKind = value; }
        }
        // 地図更新サイズ
        private string _mapSize = string.Empty;
        public string MapSize
        {
            get { return _mapSize; }
            set { _mapSize = value; }
        }
        // 更新サイズ
        private string _strSize = string.Empty;
        public string StrSize
        {
            get { return _strSize; }
            set { _strSize = value; }
        }
        // 通信速度
        private string _mbps = string.Empty;
        public string Mbps
        {
            get { return _mbps; }
            set { _mbps = value; }
        }
        //DATE
        private string _date = string.Empty;
        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }
    }
}
