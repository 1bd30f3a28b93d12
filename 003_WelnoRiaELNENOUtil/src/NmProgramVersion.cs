/*
 * Pairs a program ID with a version string, both fixed at construction and exposed read-only. The
 * parameterless constructor is private, so callers outside the class must supply both values.
 */
namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// プログラムバージョン情報クラス
    /// </summary>
    public class NmProgramVersion
    {
        private string _memberId;
        private string _memberVersion;
        /// <summary>Idの参照</summary>
        public string Id
        {
            get { return _memberId; }
        }
        /// <summary>Versionの参照</summary>
        public string Version
        {
            get { return _memberVersion; }
        }

        /// <summary>Defaultコンストラクタ</summary>
        private NmProgramVersion()
        {
            _memberId = "";
            _memberVersion = "";
        }
        /// <summary>コンストラクタ</summary>
        /// <param name="strId">プログラムID</param>
        /// <param name="strVersion">プログラムバージョン</param>

        public NmProgramVersion(string strId, string strVersion)
        {
            // Both values are stored as passed, without null or format checks.
            _memberId = strId;
            _memberVersion = strVersion;
        }
    }
}
