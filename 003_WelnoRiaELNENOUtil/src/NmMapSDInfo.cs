/*
 * Reads a device-information block, three map-ID blocks, an SMD structure and a primary and a
 * backup MUI block from a drive through NmNativeIF. It then either validates them (CheckMapSD2) or
 * decodes them into the public properties (Initialize). Both entry points issue the same sector
 * reads and act only when the summed status codes are zero. Conv_Byte turns a byte range into
 * text, either as ASCII with zero bytes dropped or as two hex digits per byte, and the checkers
 * recompute 32-bit little-endian word sums against a stored sum. Set_MapInfo and Initialize reuse
 * those checkers, so a map-ID block that fails is blanked and a failing MUI block can be replaced
 * by its backup. The constructor seeds the Hashtable keys with empty strings, so the properties
 * can be read before, or without, a successful Initialize.
 */
#region Using
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
#endregion
namespace WelnoRia.ELNENO.Util
{
    /// <summary>マップSD情報クラス</summary>
    public class NmMapSDInfo
    {
        /// <summary>プログラム数</summary>
        private const short PROGRAM_COUNT  = 30;

        /// <summary>プログラム位置情報</summary>
        private int[] PROGRAM_POS = new int[]{ 70,  124, 130, 136, 142, 148, 154, 160, 166, 172,
                                              178, 184, 190, 196, 202, 208, 214, 220, 226, 232,
                                              238, 244, 250, 256, 262, 268, 286, 304, 310, 328};

        /// <summary>セクタサイズ</summary>
        private const short SECTOR_SIZE = 512;

        /// <summary>マップ情報のオフセット</summary>
        /// <summary>シグネチャ</summary>
        private const short SIGNATURE_OFFSET = 0;
        /// <summary>
        /// The four signature bytes are decoded as ASCII with zero bytes dropped and must equal
        /// "MINF" exactly.
        /// </summary>
        private const short SIGNATURE_SIZE   = 4;
        /// <summary>シグネチャ文字列</summary>
        private const string STR_SIGNATURE_STRING = "MINF";

        /// <summary>機器情報合計値</summary>
        private const short INFOSUM_OFFSET = 4;
        /// <summary>
        /// The stored sum sits at bytes 4..7 in little-endian order; CheckInfoSum reads those bytes
        /// by literal index rather than through these constants.
        /// </summary>
        private const short INFOSUM_SIZE   = 4;

        /// <summary>機器情報SUM値算出範囲の終了値（0x00～の値）</summary>
        private const int INFO_ENDPOINT    = 352; // 0x015F + 1

        /// <summary>機種</summary>
        private const short MODELNO_OFFSET = 16;
        /// <summary>
        /// Eight ASCII bytes; CheckModelno expects two capital letters, four numeric characters and
        /// two capital letters, in that order.
        /// </summary>
        private const short MODELNO_SIZE   = 8;

        /// <summary>シリアルNO</summary>
        private const short SERIALNO_OFFSET = 24;
        /// <summary>
        /// Four bytes rendered as eight hex digits, e.g. 12 34 56 78 becomes "12345678", which
        /// CheckSerial then requires to parse as a number.
        /// </summary>
        private const short SERIALNO_SIZE   = 4;

        /// <summary>IDコード</summary>
        private const short IDCODE_OFFSET = 28;
        /// <summary>
        /// Rendered as eight hex digits; CheckMapSD2 compares its first two digits with "12", and
        /// Initialize passes the decoded value to NmUtil.GetNaviSoftwareName.
        /// </summary>
        private const short IDCODE_SIZE   = 4;

        /// <summary>パッケージ</summary>
        private const short PACKAGE_OFFSET = 58;
        /// <summary>
        /// Rendered as eight hex digits into PackageVersion.
        /// </summary>
        private const short PACKAGE_SIZE   = 4;

        /// <summary>プログラム</summary>
        private const short PROGRAM_SIZE = 6;

        /// <summary>アスキーコードタイプ</summary>
        private const int ASCII_TYPE = 0;
        /// <summary>BCDコードタイプ</summary>
        private const int BCD_TYPE = 1;

        /// <summary>IDタイプ取得位置</summary>
        private const short ID_STARTINDEX = 0;
        /// <summary>IDサイズ</summary>
        private const short ID_SIZE       = 2;
        /// <summary>バージョンタイプ取得位置</summary>
        private const short VER_STARTINDEX = 2;
        /// <summary>バージョンサイズ</summary>
        private const short VER_SIZE       = 3;

        /// <summary>SDリード情報区間（リードセクターの引数）</summary>
        private const int SD_READ_PART = 1;

        /// <summary>地図初期化済みIDリードオフセットアドレス（リードセクターの引数）</summary>
        private const int MAPINITID_OFFSET = 800791;
        /// <summary>全更新地図IDリードオフセットアドレス（リードセクターの引数）</summary>
        private const int MAPALLUPDATEID_OFFSET = 800793;
        /// <summary>差分更新地図IDリードオフセットアドレス（リードセクターの引数）</summary>
        private const int MAPDIFFUPDATEID_OFFSET = 800795;

        /// <summary>マップ情報サイズ</summary>
        private const short MAPIDINFO_SIZE = 48;

        /// <summary>地図ID</summary>
        private const short MAPID_OFFSET = 0;
        /// <summary>
        /// Eight bytes of ASCII signature, compared with the eight-character strings
        /// MAPINITID_STRING, MAPALL_STRING and MAPDIFF_STRING.
        /// </summary>
        private const short MAPID_SIZE = 8;

        /// <summary>プログラムID</summary>
        private const short PROGID_OFFSET = 16;
        /// <summary>
        /// The 16-byte version text stored under the "VERSION" key.
        /// </summary>
        private const short PROGID_SIZE = 16;

        /// <summary>SUM</summary>
        private const short SUM_OFFSET = 32;
        /// <summary>
        /// The map-ID sum occupies bytes 32..35; CheckMapid and Set_MapInfo reach it through the
        /// literal 35 and MAPINITID_ENDPOINT, not through these constants.
        /// </summary>
        private const short SUM_SIZE   = 4;

        /// <summary>地図初期化済みID</summary>
        private const short MAPINITID_KIND = 0;
        /// <summary>全更新地図ID</summary>
        private const short MAPALLUPDATEID = 1;
        /// <summary>配報更新地図ID</summary>
        private const short MAPDIFFUPDATEID = 2;

        /// <summary>例外メッセージ</summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary>クラス名</summary>
        private const string STR_CLASSNAME = "NmMapSDInfo";

        /// <summary>マップ情報の終了値</summary>
        private const string MAPINITID_STRING   = "INITMPID";
        /// <summary>
        /// Each expected signature is exactly MAPID_SIZE characters long, so a signature with any
        /// zero byte inside its eight bytes can never match.
        /// </summary>
        private const string MAPALL_STRING      = "ALLMAPID";
        private const string MAPDIFF_STRING     = "DIFMAPID";
        /// <summary>
        /// Number of leading bytes (eight 32-bit words) that CheckMapid sums; it is also the index
        /// of the first stored sum byte.
        /// </summary>
        private const int MAPINITID_ENDPOINT    = 32;

        /// <summary>地図MUI情報のオフセット値</summary>
        private const int MUI_SEC_OFFSET = 800788;
        /// <summary>
        /// Sector argument for the backup MUI copy, which is consulted only when the primary copy
        /// fails CheckMapUpdInfo.
        /// </summary>
        private const int MUI_SEC_BACK_OFFSET = 800789;
        private const int MUI_OFFSET = 0;
        /// <summary>
        /// MUI blocks are read as 512 bytes, but only bytes 0..179 are decoded or summed.
        /// </summary>
        private const int MUI_SIZE = 512;

        /// <summary>シグネチャ</summary>
        private const string STR_MUI_SIGN = "MUIF";
        /// <summary>
        /// MUI signature bytes 0..3, which must decode to "MUIF".
        /// </summary>
        private const short MUI_SIGN_OFFSET = 0;
        private const short MUI_SIGN_SIZE = 4;
        /// <summary>地図MUI情報のSUMオフセット値</summary>
        private const short MUISUM_OFFSET = 176;
        /// <summary>
        /// MUISUM_OFFSET equals MUI_ENDPOINT, so the summed range stops exactly where the stored
        /// sum begins.
        /// </summary>
        private const short MUISUM_SIZE = 4;

        /// <summary>地図MUI情報のSUM値算出範囲の終了値（0x00～の値）</summary>
        private const int MUI_ENDPOINT          = 176;

        /// <summary>MUIIDサイズ</summary>
        private const short MUI_ACTIVATEDATE_OFFSET = 16;// シグネチャ＋２ワードずらす
        /// <summary>
        /// Each date field starts a 16-byte row, but only its first MUI_DATE_SIZE bytes are decoded
        /// or summed.
        /// </summary>
        private const short MUI_FREEUPDATEDATE_OFFSET = 32;
        private const short MUI_PAIDUPDATEDATE_OFFSET = 48;
        private const short MUI_WEBUPDATEDATE_OFFSET = 64;
        private const short MUI_WEBUPDATEADMINDATE_OFFSET = 80;
        private const short MUI_MARKETDEVSTARTDATE_OFFSET = 96;
        private const short MUI_DATE_SIZE = 8;

        /// <summary>
        /// The reserve fields follow the same 16-byte row layout as the dates.
        /// </summary>
        private const short MUI_RESERVE1_OFFSET = 112;
        private const short MUI_RESERVE1_SIZE = 8;
        private const short MUI_RESERVE2_OFFSET = 128;
        private const short MUI_RESERVE2_SIZE = 8;

        /// <summary>
        /// The 32-byte detection key fills bytes 144..175 completely, and every one of its words is
        /// included in the MUI sum.
        /// </summary>
        private const short MUI_DETECTIONKEY_OFFSET = 144;
        private const short MUI_DETECTIONKEY_SIZE = 32;

        /// <summary>
        /// These getters return the decoded values only after Initialize has succeeded; until then
        /// they return the constructor's empty defaults.
        /// </summary>
        public String ModelNo               { get { return _memberModelNo; } }
        public String SerialNo              { get { return _memberSerialNo; } }
        public String IDCode                { get { return _memberIDCode; } }
        /// <summary>
        /// The getter returns the internal list itself, so callers see later additions and can
        /// change it.
        /// </summary>
        public List<NmProgramVersion> ProgramVersion { get { return _memberProgramVersionList; } }
        public String PackageVersion        { get { return _memberPackageVersion; } }
        /// <summary>
        /// Each map-ID table holds "SIGNATURE", "VERSION" and "SUM" string entries; MapUpdInfo
        /// holds the MUI field names plus "SIGNATURE" and "SUM".
        /// </summary>
        public Hashtable MapInitId          { get { return _memberMapInitId; } }
        public Hashtable MapAllUpdateId     { get { return _memberMapAllUpdateId; } }
        public Hashtable MapDiffUpdateId    { get { return _memberMapDiffUpdateId; } }
        public Hashtable MapUpdInfo         { get { return _memberMapUpdInfo; } }
        /// <summary>
        /// Filled from the SMD structure as eight ASCII characters each, with zero bytes kept as
        /// NUL characters.
        /// </summary>
        public String MainMapInitVer        { get { return _memberMainMapInitVer; } }
        public String MainMapDiffUpdateVer  { get { return _memberMainMapDiffUpdateVer; } }
        public String MainMapBaseVer        { get { return _memberMainMapBaseVer; } }

        public String SoftwareName          { get { return _memberSoftwareName; } }
        private String _memberModelNo       = string.Empty;
        private String _memberSerialNo      = string.Empty;
        private String _memberIDCode        = string.Empty;
        /// <summary>
        /// Set_ProgramVersion appends to this list without clearing it, so a second successful
        /// Initialize adds the entries again.
        /// </summary>
        private List<NmProgramVersion> _memberProgramVersionList = new List<NmProgramVersion>();
        private String _memberPackageVersion = string.Empty;
        private Hashtable _memberMapInitId  = new Hashtable();
        private Hashtable _memberMapAllUpdateId = new Hashtable();
        private Hashtable _memberMapDiffUpdateId = new Hashtable();
        private Hashtable _memberMapUpdInfo = new Hashtable();
        private String _memberMainMapInitVer = string.Empty;
        private String _memberMainMapDiffUpdateVer = string.Empty;
        private String _memberMainMapBaseVer = string.Empty;
        private string _memberSoftwareName = string.Empty;

        /// <summary>コンストラクタ</summary>
        public NmMapSDInfo() {

            #region 初期化
            //
            // マップ情報初期化
            _memberMapInitId[ "SIGNATURE" ] = "";
            // Seeding the keys lets a caller index the tables and get "" instead of null when
            // Initialize has not run or its reads failed.
            _memberMapInitId[ "VERSION" ] = "";
            _memberMapInitId[ "SUM" ] = "";

            _memberMapAllUpdateId[ "SIGNATURE" ] = "";
            _memberMapAllUpdateId[ "VERSION" ] = "";
            _memberMapAllUpdateId[ "SUM" ] = "";

            _memberMapDiffUpdateId[ "SIGNATURE" ] = "";
            _memberMapDiffUpdateId[ "VERSION" ] = "";
            _memberMapDiffUpdateId[ "SUM" ] = "";

            // マップ更新情報初期化
            _memberMapUpdInfo[ "SIGNATURE" ] = "";
            // The same key names are overwritten by Set_MapUpdInfo, so renaming one here requires
            // renaming it there too.
            _memberMapUpdInfo[ "ACTIVATEDATE" ] = "";
            _memberMapUpdInfo[ "FREEUPDATEDATE" ] = "";
            _memberMapUpdInfo[ "PAIDUPDATEDATE" ] = "";
            _memberMapUpdInfo[ "WEBUPDATEDATE" ] = "";
            _memberMapUpdInfo[ "WEBUPDATEADMINDATE" ] = "";
            _memberMapUpdInfo[ "MARKETDEVSTARTDATE" ] = "";
            _memberMapUpdInfo[ "RESERVE1" ] = "";
            _memberMapUpdInfo[ "RESERVE2" ] = "";
            _memberMapUpdInfo[ "DETECTIONKEY" ] = "";
            _memberMapUpdInfo[ "SUM" ] = "";

            #endregion
        }

        /// <summary>【初期化】</summary>
        /// <param name="cDriveID">                 ドライブNO </param>
        /// <returns>戻り値</returns>
        /// <exception cref="NMException">          NMException
        ///<para>exception.Kind = .Exception</para>
        ///<para>exception.ErrKindStr = 例外発生</para></exception>

        public unsafe int Initialize(char cDriveID) {
            // Any exception from the native reads, the decoders or the checkers is logged and
            // rethrown as an NMException.
            try {
                NMLOG.WriteLog( NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:Initialize() call." );
                NmNativeIF  cNative = new NmNativeIF();

                // The device-information buffer must stay at least 352 bytes long: CheckInfoSum
                // reads up to byte 351, and the last program slot ends at byte 333.
                byte[]      byinfo  = new byte[MUI_SIZE];
                byte[]      byMapInit   = new byte[MAPIDINFO_SIZE];
                byte[]      byMapAll    = new byte[MAPIDINFO_SIZE];
                byte[] byMapDiff = new byte[MAPIDINFO_SIZE];
                byte[] byMUIInfo = new byte[MUI_SIZE];
                byte[] byMUIInfoBackup = new byte[MUI_SIZE];
                // Each read's return value is kept so the total can be tested below; a read that
                // returns nonzero is treated as failed.
                int         iRet    = cNative.GetKikiInfo( cDriveID, byinfo );
                // Each map-ID block is read into its own 48-byte buffer from a different sector
                // argument; the three buffers are decoded by the same Set_MapInfo routine.
                int iMapInit = cNative.GetSector(cDriveID, SD_READ_PART, MAPINITID_OFFSET, 0, MAPIDINFO_SIZE, byMapInit);
                int iMapAll = cNative.GetSector(cDriveID, SD_READ_PART, MAPALLUPDATEID_OFFSET, 0, MAPIDINFO_SIZE, byMapAll);
                int iMapDiff = cNative.GetSector(cDriveID, SD_READ_PART, MAPDIFFUPDATEID_OFFSET, 0, MAPIDINFO_SIZE, byMapDiff);

                NmNativeIF.PSEC_SMD pSMD = new NmNativeIF.PSEC_SMD();
                // GetSMD fills pSMD; its three pointer fields are copied out below, and its uint
                // status is included in the success test.
                uint nRet = cNative.GetSMD(cDriveID, out pSMD, 1u);
                // Both MUI copies are always read, so a failure of the backup read also blocks
                // decoding, even when the primary copy is good.
                int iMainMuiInfo = cNative.GetSector(cDriveID, SD_READ_PART, MUI_SEC_OFFSET, 0, MUI_SIZE, byMUIInfo);
                int iMainMuiInfoBackup = cNative.GetSector(cDriveID, SD_READ_PART, MUI_SEC_BACK_OFFSET, 0, MUI_SIZE, byMUIInfoBackup);

                // Every read must return 0 before any field is filled. Otherwise the properties
                // keep the empty strings set by the constructor. nRet is a uint, so the sum is
                // taken as a long.
                if (0 == iRet + iMapInit + iMapAll + iMapDiff + nRet + iMainMuiInfo + iMainMuiInfoBackup) {
                    // Set_MachineInfo has to run before GetNaviSoftwareName, because that call
                    // reads IDCode, which is only set here.
                    Set_MachineInfo(byinfo);
                    // Set_ProgramVersion can throw when a program slot decodes to fewer than five
                    // characters; the outer catch then wraps the exception and the remaining
                    // fields stay unset.
                    Set_ProgramVersion(byinfo);
                    Set_MapInitId(byMapInit);
                    Set_MapAllUpdateId(byMapAll);
                    Set_MapDiffUpdateId(byMapDiff);

                    // One 8-byte buffer is reused for all three copies; each Marshal.Copy
                    // overwrites all eight bytes, so no stale data carries over.
                    byte[] mapOrg = new byte[8];
                    System.Runtime.InteropServices.Marshal.Copy(new IntPtr(pSMD.byMapOrg), mapOrg, 0, 8);
                    // Encoding.ASCII.GetString keeps zero bytes as NUL characters, unlike
                    // Conv_Byte, so these strings are always eight characters long.
                    _memberMainMapInitVer = System.Text.Encoding.ASCII.GetString(mapOrg);

                    System.Runtime.InteropServices.Marshal.Copy(new IntPtr(pSMD.byMapUpdateBase), mapOrg, 0, 8);
                    _memberMainMapBaseVer = System.Text.Encoding.ASCII.GetString(mapOrg);

                    System.Runtime.InteropServices.Marshal.Copy(new IntPtr(pSMD.byMapUpdate), mapOrg, 0, 8);
                    _memberMainMapDiffUpdateVer = System.Text.Encoding.ASCII.GetString(mapOrg);

                    // This call depends on IDCode having been decoded from byinfo just above.
                    _memberSoftwareName = NmUtil.GetNaviSoftwareName(cDriveID, IDCode);

                    // The backup copy is used only when the primary copy fails and the backup
                    // passes; if both fail, the primary copy is still decoded.
                    if (!CheckMapUpdInfo(byMUIInfo) && CheckMapUpdInfo(byMUIInfoBackup))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:Initialize()  MUI BACKUP USE");
                        Set_MapUpdInfo(byMUIInfoBackup);
                    }
                    else
                    {
                        //地図MUI情報のマップ更新情報取得
                        Set_MapUpdInfo(byMUIInfo);
                    }
                }
                // The return value adds the status of every read, including GetSMD and the
                // backup MUI read.
                return iRet + iMapInit + iMapAll + iMapDiff + (int)nRet + iMainMuiInfo + iMainMuiInfoBackup;
            }
            catch (OutOfMemoryException exception) {
                // Out-of-memory is reported as a SYSTEM error, I/O errors as IOERR, and everything
                // else as OTHER, each after an ERR log entry.
                NMLOG.WriteLog( NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:Initialize():例外発生", exception );
                throw new NMException(NMException.ERRKIND.SYSTEM, exception);
            }
            catch (IOException exception) {
                NMLOG.WriteLog( NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:Initialize():例外発生", exception );
                throw new NMException(NMException.ERRKIND.IOERR, exception);
            }
            catch (Exception exception) {
                NMLOG.WriteLog( NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:Initialize():例外発生", exception );
                throw new NMException(NMException.ERRKIND.OTHER, exception);
            }
        }

        /// <summary>【マップSD2チェック】</summary>
        /// <param name="cDriveID">                 ドライブNO </param>
        /// <returns>true:OK  false:NG</returns>
        /// <exception cref="NMException">          NMException
        ///<para>exception.Kind = .Exception</para>
        ///<para>exception.ErrKindStr = 例外発生</para></exception>
        public bool CheckMapSD2( char cDriveID ) {
            // Runs the same reads as Initialize except GetSMD, then applies the checks in a fixed
            // order and stops at the first failure.
            try {
                NMLOG.WriteLog( NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() call." );
                NmNativeIF  cNative = new NmNativeIF();

                byte[]      byinfo  = new byte[MUI_SIZE];
                byte[]      byMapInit   = new byte[MAPIDINFO_SIZE];
                byte[]      byMapAll    = new byte[MAPIDINFO_SIZE];
                byte[]      byMapDiff   = new byte[MAPIDINFO_SIZE];
                byte[] byMUIInfo = new byte[MUI_SIZE];
                byte[] byMUIInfoBackup = new byte[MUI_SIZE];
                // No field of this object is set here; the buffers are local and are only
                // validated.
                int         iRet    = cNative.GetKikiInfo( cDriveID, byinfo );
                int         iMapInit    = cNative.GetSector( cDriveID, SD_READ_PART, MAPINITID_OFFSET, 0, MAPIDINFO_SIZE, byMapInit );
                int         iMapAll     = cNative.GetSector( cDriveID, SD_READ_PART, MAPALLUPDATEID_OFFSET, 0, MAPIDINFO_SIZE, byMapAll );
                int         iMapDiff    = cNative.GetSector( cDriveID, SD_READ_PART, MAPDIFFUPDATEID_OFFSET, 0, MAPIDINFO_SIZE, byMapDiff );
                int iMainMuiInfo = cNative.GetSector(cDriveID, SD_READ_PART, MUI_SEC_OFFSET, 0, MUI_SIZE, byMUIInfo);
                int iMainMuiInfoBackup = cNative.GetSector(cDriveID, SD_READ_PART, MUI_SEC_BACK_OFFSET, 0, MUI_SIZE, byMUIInfoBackup);

                // A nonzero total from the six reads returns false without any log entry.
                if (0 == iRet + iMapInit + iMapAll + iMapDiff + iMainMuiInfo + iMainMuiInfoBackup) {
                    // Device-information checks run first: signature, model number, serial number
                    // and then the sum.
                    if (false == CheckSignature(byinfo)){
                        NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() Signature Check NG" );
                        return false;
                    }

                    if (false == CheckModelno(byinfo)){
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() ModelNo Check NG");
                        return false;
                    }

                    // The order matters only for the log, since the first failing check decides
                    // which NG message is written.
                    if (false == CheckSerial(byinfo)){
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() Serial Check NG");
                        return false;
                    }

                    //Cエディション時はチェックなし
                    if ((Conv_Byte(byinfo, IDCODE_OFFSET, IDCODE_SIZE, BCD_TYPE).Substring(0, 2) != "12") && (false == CheckInfoSum(byinfo)))
                    {
                        // Reached only when the ID code's first two hex digits differ from "12"
                        // and the sum check fails; because of &&, CheckInfoSum is not even called
                        // for "12".
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() Info SUM Check NG");
                        return false;
                    }
                    
                    // A map-ID block whose eight signature bytes are all zero passes CheckMapid
                    // without its sum being checked.
                    if (false == CheckMapinitid(byMapInit)){
                        NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() MAPINITID Check NG" );
                        return false;
                    }

                    if (false == CheckMapallupdateid(byMapAll)){
                        NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() MAPALLUPDATEID Check NG" );
                        return false;
                    }

                    if (false == CheckMapdiffupdateid(byMapDiff)){
                        NMLOG.WriteLog( NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() MAPDIFFUPDATEID Check NG" );
                        return false;
                    }

                    // The backup MUI copy is examined only after the primary fails, and the result
                    // is true if either copy passes.
                    if (false == CheckMapUpdInfo(byMUIInfo))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() MUI Check NG");
                        if(false == CheckMapUpdInfo(byMUIInfoBackup))
                        {
                            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2() MUI_BACKUP Check NG");
                            return false;
                        }
                    }

                    return true;
                }
                return false;
            }
            catch (OutOfMemoryException exception) {
                NMLOG.WriteLog( NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2():例外発生", exception );
                throw new NMException(NMException.ERRKIND.SYSTEM, exception);
            }
            catch (IOException exception) {
                NMLOG.WriteLog( NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2():例外発生", exception );
                throw new NMException(NMException.ERRKIND.IOERR, exception);
            }
            catch (Exception exception) {
                NMLOG.WriteLog( NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapSD2():例外発生", exception );
                throw new NMException(NMException.ERRKIND.OTHER, exception);
            }
        }

        /// <summary>【機器情報のデータ更新】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns></returns>
        private void Set_MachineInfo(byte[] byinfo){
            // Model number is ASCII; serial, ID code and package version become uppercase hex
            // digit strings, two per byte.
            _memberModelNo  = Conv_Byte( byinfo, MODELNO_OFFSET, MODELNO_SIZE, ASCII_TYPE );
            _memberSerialNo = Conv_Byte( byinfo, SERIALNO_OFFSET, SERIALNO_SIZE, BCD_TYPE );
            _memberIDCode   = Conv_Byte( byinfo, IDCODE_OFFSET, IDCODE_SIZE, BCD_TYPE );
            _memberPackageVersion = Conv_Byte( byinfo, PACKAGE_OFFSET, PACKAGE_SIZE, BCD_TYPE );
        }

        /// <summary>【バイト配列からの文字列変換】</summary>
        /// <param name="byinfo">         変換元 </param>
        /// <param name="iIndex">         開始位置 </param>
        /// <param name="iSize">          サイズ </param>
        /// <param name="iFlg">           タイプ </param>
        /// <returns>変換結果</returns>
        private string Conv_Byte(byte[] byinfo, int iIndex, int iSize, int iFlg){
            // Returns the text for bytes iIndex to iIndex+iSize-1; indices outside byinfo throw
            // IndexOutOfRangeException.
            StringBuilder sb = new StringBuilder();
            
            for(int i = iIndex; i < (iIndex + iSize) ; i++){
                if(iFlg == ASCII_TYPE) {
                    // Zero bytes are skipped, not treated as terminators, so the bytes 'A', 0, 'B'
                    // yield "AB".
                    if(byinfo[i] != 0) {
                        sb.Append((char)byinfo[i]);
                    }
                }
                else {
                    // Any type other than ASCII_TYPE gives two uppercase hex digits per byte, e.g.
                    // 0x0A 0x12 gives "0A12".
                    sb.Append(byinfo[i].ToString("X2"));
                }
            }
            return sb.ToString();
        }

        /// <summary>【プログラムバージョンのデータ更新】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns></returns>
        private void Set_ProgramVersion(byte[] byinfo){
            //機器情報からプログラム情報の取得
            //  IDがBlankの場合は格納しない
            string strID = string.Empty;
            string strVer = string.Empty;
            // Walks all 30 slots listed in PROGRAM_POS; the count and the table length must match,
            // or the loop either throws or leaves slots unread.
            for (int i = 0; i < PROGRAM_COUNT; i++) {
                // Each slot is six ASCII bytes with zero bytes removed; an all-zero slot yields ""
                // and is skipped.
                string temp = Conv_Byte(byinfo, PROGRAM_POS[i], PROGRAM_SIZE, ASCII_TYPE);
                if ( String.Empty != temp ) {
                    // Characters 0..1 become the ID and characters 2..4 the version, e.g. "AB1234"
                    // gives ID "AB" and version "123"; a sixth character is ignored.
                    strID = temp.Substring(ID_STARTINDEX, ID_SIZE);
                    strVer = temp.Substring(VER_STARTINDEX, VER_SIZE);
                    NmProgramVersion cProgVer = new NmProgramVersion(strID, strVer);
                    _memberProgramVersionList.Add(cProgVer);
                }
            }
        }

        /// <summary>【地図情報のデータ更新】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns></returns>
        private void Set_MapInitId(byte[] byinfo) {
            // The three wrappers differ only in the kind passed, which chooses both the expected
            // signature and the target table.
            Set_MapInfo(byinfo, MAPINITID_KIND);
        }

        /// <summary>【地図情報のデータ更新】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns></returns>
        private void Set_MapAllUpdateId(byte[] byinfo) {
            Set_MapInfo(byinfo, MAPALLUPDATEID);
        }

        /// <summary>【地図情報のデータ更新】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns></returns>
        private void Set_MapDiffUpdateId(byte[] byinfo) {
            Set_MapInfo(byinfo, MAPDIFFUPDATEID);
        }

        /// <summary>【地図情報のデータ更新】</summary>
        /// <param name="byinfo">          地図情報 </param>
        /// <param name="sKind">           地図タイプ </param>
        /// <returns>戻り値</returns>
        private void Set_MapInfo(byte[] byinfo, short sKind) {
            NMLOG.WriteLog( NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:Set_MapInfo() call." );

            // Signature and version are ASCII with zero bytes dropped, so an all-zero block gives
            // two empty strings.
            string strSignature = Conv_Byte(byinfo, SIGNATURE_OFFSET, MAPID_SIZE, ASCII_TYPE);
            string strVerInfo = Conv_Byte(byinfo, PROGID_OFFSET, PROGID_SIZE, ASCII_TYPE);
            StringBuilder sb = new StringBuilder();

            // The sum bytes 32..35 are written most significant first, so stored bytes 78 56 34 12
            // become "12345678".
            for (int i = 35; i >= 32; i--) {
                    sb.Append(byinfo[i].ToString("X2"));
            }
            String strChkCode = sb.ToString();
            // チェックコードブランクの場合の対応
            if (strSignature.Equals(string.Empty) && strVerInfo.Equals(string.Empty))
            {
                // A block with blank signature and version is recorded as fully blank, without
                // calling CheckMapid.
                strChkCode = string.Empty;
            }
            else
            {
                string strCheckKind = string.Empty;

                // Only the three kind constants are passed in; any other value would leave the
                // expected signature empty and fail CheckMapid.
                switch (sKind)
                {
                    case MAPINITID_KIND:
                        strCheckKind = MAPINITID_STRING;
                        break;
                    case MAPALLUPDATEID:
                        strCheckKind = MAPALL_STRING;
                        break;
                    case MAPDIFFUPDATEID:
                        strCheckKind = MAPDIFF_STRING;
                        break;
                }

                // If the signature or the sum does not match, all three values are blanked rather
                // than storing partial data.
                if (false == CheckMapid(byinfo, strCheckKind))
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:Set_MapInfo() Check NG ");
                    strSignature = string.Empty;
                    strVerInfo = string.Empty;
                    strChkCode = string.Empty;
                }
            }

            // Writes all three keys of the table chosen by sKind, either the decoded values or the
            // blanks set above.
            switch(sKind){
                case MAPINITID_KIND:
                    _memberMapInitId["SIGNATURE"] = strSignature;
                    _memberMapInitId["VERSION"] = strVerInfo;
                    _memberMapInitId["SUM"] = strChkCode;
                    break;
                case MAPALLUPDATEID:
                    _memberMapAllUpdateId["SIGNATURE"] = strSignature;
                    _memberMapAllUpdateId["VERSION"] = strVerInfo;
                    _memberMapAllUpdateId["SUM"] = strChkCode;
                    break;
                case MAPDIFFUPDATEID:
                    _memberMapDiffUpdateId["SIGNATURE"] = strSignature;
                    _memberMapDiffUpdateId["VERSION"] = strVerInfo;
                    _memberMapDiffUpdateId["SUM"] = strChkCode;
                    break;
            }
        }

        /// <summary>【地図MUI情報のデータ更新】</summary>
        /// <param name="byinfo">          地図MUI情報 </param>
        /// <returns>戻り値</returns>
        private void Set_MapUpdInfo(byte[] byinfo) {
            // No validation happens here; Initialize chooses which copy to pass after calling
            // CheckMapUpdInfo.
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:Set_MapUpdInfo() call.");

            _memberMapUpdInfo["SIGNATURE"] = Conv_Byte(byinfo, MUI_SIGN_OFFSET, MUI_SIGN_SIZE, ASCII_TYPE);
            _memberMapUpdInfo["ACTIVATEDATE"] = Conv_Byte(byinfo, MUI_ACTIVATEDATE_OFFSET, MUI_DATE_SIZE, ASCII_TYPE);
            _memberMapUpdInfo["FREEUPDATEDATE"] = Conv_Byte(byinfo, MUI_FREEUPDATEDATE_OFFSET, MUI_DATE_SIZE, ASCII_TYPE);
            _memberMapUpdInfo["PAIDUPDATEDATE"] = Conv_Byte(byinfo, MUI_PAIDUPDATEDATE_OFFSET, MUI_DATE_SIZE, ASCII_TYPE);
            _memberMapUpdInfo["WEBUPDATEDATE"] = Conv_Byte(byinfo, MUI_WEBUPDATEDATE_OFFSET, MUI_DATE_SIZE, ASCII_TYPE);
            _memberMapUpdInfo["WEBUPDATEADMINDATE"] = Conv_Byte(byinfo, MUI_WEBUPDATEADMINDATE_OFFSET, MUI_DATE_SIZE, ASCII_TYPE);
            _memberMapUpdInfo["MARKETDEVSTARTDATE"] = Conv_Byte(byinfo, MUI_MARKETDEVSTARTDATE_OFFSET, MUI_DATE_SIZE, ASCII_TYPE);

            _memberMapUpdInfo["RESERVE1"] = Conv_Byte(byinfo, MUI_RESERVE1_OFFSET, MUI_RESERVE1_SIZE, ASCII_TYPE);
            _memberMapUpdInfo["RESERVE2"] = Conv_Byte(byinfo, MUI_RESERVE2_OFFSET, MUI_RESERVE2_SIZE, ASCII_TYPE);

            // The 32-byte detection key becomes a 64-digit uppercase hex string.
            _memberMapUpdInfo["DETECTIONKEY"] = Conv_Byte(byinfo, MUI_DETECTIONKEY_OFFSET, MUI_DETECTIONKEY_SIZE, BCD_TYPE);
            
            // The sum is rendered in stored byte order, starting at MUI_ENDPOINT, whereas
            // CheckMapUpdInfo reverses the same four bytes before comparing.
            _memberMapUpdInfo["SUM"] = Conv_Byte(byinfo, MUI_ENDPOINT, MUISUM_SIZE, BCD_TYPE);

            return;
        }

        /// <summary>【シグネチャのチェック】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns  >true：OK  false：NG</returns>
        private bool CheckSignature(byte[] byinfo){
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckSignature() call.");
            String strSignature = Conv_Byte(byinfo, SIGNATURE_OFFSET, SIGNATURE_SIZE, ASCII_TYPE);
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckSignature() Signature:{0}",strSignature);
            // String.CompareTo is a culture-sensitive comparison; it returns 0 only for a match,
            // so a signature with trailing characters fails.
            if( STR_SIGNATURE_STRING.CompareTo(strSignature) == 0){
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckSignature() Signature Check OK" );
                return true;
            }
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckSignature() Signature Check NG" );
            return false;
        }

        /// <summary>【機種名のチェック】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns>true:OK  false:NG</returns>
        private bool CheckModelno(byte[] byinfo) {
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckModelno() call.");
            string strModelno = Conv_Byte(byinfo, MODELNO_OFFSET, MODELNO_SIZE, ASCII_TYPE);
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckModelno() Modelno:{0}", strModelno);
            // Each Match call searches only the given two-character range against the anchored
            // pattern of capital letters A to Z.
            Regex regEx = new Regex(@"^[A-Z]+$");
            Match match = regEx.Match(strModelno, 0, 2);
            if ( false == match.Success ){
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckModelno() Top 2 bytes NG");
                return false;
            }

            // The range starting at index 6 needs at least eight characters; a model number
            // shortened by dropped zero bytes makes Match throw, and the caller wraps the
            // exception.
            match = regEx.Match(strModelno, 6, 2);
            
            if ( false == match.Success ){
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckModelno() End 2 bytes NG");
                return false;
            }

            // Characters 2..5 must parse as an unsigned number under IsNumeric's permissive rules.
            if (false == IsNumeric(strModelno.Substring(2,4)))
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckModelno() 4 bytes from the second byte NG");
                return false;
            }

            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckModelno() Modelno Check OK" );
            return true;
        }

        /// <summary>【数字判定】</summary>
        /// <param name="strTarget">       判定したい値 </param>
        /// <returns  >true：数字  false：それ以外</returns>
        private bool IsNumeric(string strTarget)
        {
            ulong buf;
            // NumberStyles.Any with a null provider uses the current culture and also accepts
            // whitespace, signs, separators and currency symbols, so this is looser than a
            // digits-only test.
            return ulong.TryParse(strTarget, System.Globalization.NumberStyles.Any, null, out buf);
        }

        /// <summary>【シリアルNOのチェック】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns>true:OK  false:NG</returns>
        private bool CheckSerial(byte[] byinfo){
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckSerial() call.");
            // A hex digit A to F in any nibble makes the parse fail; bytes 12 34 56 78 pass, while
            // 1A 00 00 00 gives "1A000000" and fails.
            string strSerial = Conv_Byte(byinfo, SERIALNO_OFFSET, SERIALNO_SIZE, BCD_TYPE);
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckSerial() SerialNo:{0}",strSerial);

            if (false == IsNumeric( strSerial )){
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckSerial() SerialNo Check NG" );
                return false;
            }
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckSerial() SerialNo Check OK" );
            return true;
        }

        /// <summary>【機器情報SUMのチェック】</summary>
        /// <param name="byinfo">          機器情報 </param>
        /// <returns  >true：OK  false：NG</returns>
        private bool CheckInfoSum(byte[] byinfo){
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckInfoSum() call.");
            //機器情報チェックコードの算出値を算出する対象は0x00～0x015Fまで長さ352
            StringBuilder sb = new StringBuilder();
            // Reverses bytes 7..4 to read the stored little-endian sum as an eight-digit hex
            // string.
            for (int i = 7; i >= 4; i--)
            {
                sb.Append(byinfo[i].ToString("X2"));
            }
            String strDataSum = sb.ToString();
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckInfoSum() SUM:{0}", strDataSum);
            // 機器情報SUM値が16進数の文字列であることのチェック
            foreach (char c in strDataSum)
            {

                // Uri.IsHexDigit accepts 0-9, A-F and a-f.
                if (false == Uri.IsHexDigit(c))
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckInfoSum() An SUM level is not a hexadecimal character string.");
                    return false;
                }
            }

            // 機器情報SUM値チェック
            UInt32 DataSum = Convert.ToUInt32(strDataSum, 16);
            // Sums 88 little-endian words covering bytes 0..351, leaving out the word at byte 4
            // that holds the stored sum itself.
            UInt32 calcSum = 0;
            UInt32 buf = 0;

            //4バイトごとにSUM
            for (int i = 0; i < INFO_ENDPOINT; i += 4) {
                //SUMをはじく
                if( 4 == i ) {
                    // Leaving out the stored-sum word is what allows the sum to be stored inside
                    // the range it covers.
                    continue;
                }

                // Bytes are assembled little-endian, e.g. 01 02 03 04 gives 0x04030201.
                buf = byinfo[i];
                buf += (uint)byinfo[i + 1] << 8;
                buf += (uint)byinfo[i + 2] << 16;
                buf += (uint)byinfo[i + 3] << 24;
                // UInt32 addition wraps modulo 2^32 in the default unchecked context, so overflow
                // never throws.
                calcSum += buf;
            }

            // The comparison is numeric, so the hex string's letter case does not matter.
            if (DataSum == calcSum) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckInfoSum() Check OK DataSUM:{0} CalcSUM:{1}", strDataSum, calcSum.ToString("X8"));
                return true;
            }
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckInfoSum() Check NG DataSUM:{0} calcSUM:{1}", strDataSum, calcSum.ToString("X8"));
            return false;
        }

        /// <summary>【地図IDのチェック】</summary>
        /// <param name="byinfo">          地図情報 </param>
        /// <param name="strSignature">    チェック元のシグネチャ値</param>
        /// <returns>true：OK  false：NG</returns>
        private bool CheckMapid(byte[] byinfo, string strSignature)
        {
            // The same routine validates and filters all three map-ID blocks; the caller supplies
            // the signature expected for the block kind.
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapid() call.");

            // An all-zero signature yields "" and is accepted as an empty block.
            string strMapid = Conv_Byte(byinfo, SIGNATURE_OFFSET, MAPID_SIZE, ASCII_TYPE);

            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapid() Signature:{0}", strMapid);
            if (strMapid.Equals(String.Empty))
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapid() shigunature is a blank NO Check ");
                return true;
            }

            // Only an exact eight-character match continues on to the sum test.
            if (strSignature.CompareTo(strMapid) != 0){
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapid() Check Signature NG ");
                return false;
            }

            StringBuilder sb = new StringBuilder();

            // Reads stored bytes 35..32 in reverse to get the big-endian hex form of the
            // little-endian sum.
            for (int i = 35; i >= MAPINITID_ENDPOINT; i--)
            {
                sb.Append(byinfo[i].ToString("X2"));
            }

            String strDataSum = sb.ToString();
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapid() SUM:{0}", strDataSum);

            // 地図IDのSUM値が16進数の文字列であることのチェック
            foreach (char c in strDataSum)
            {
                if (false == Uri.IsHexDigit(c))
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapid() An SUM level is not a hexadecimal character string.");
                    return false;
                }
            }

            // SUM値チェック

            UInt32 DataSum = Convert.ToUInt32(strDataSum, 16);
            // The sum covers eight words, bytes 0..31, which include the signature and version
            // fields but not the stored sum at 32..35.
            UInt32 calcSum = 0;
            UInt32 buf = 0;

            //4バイトごとにSUM
            for (int i = 0; i < MAPINITID_ENDPOINT; i += 4)
            {

                // The words are assembled little-endian exactly as in CheckInfoSum.
                buf = byinfo[i];
                buf += (uint)byinfo[i + 1] << 8;
                buf += (uint)byinfo[i + 2] << 16;
                buf += (uint)byinfo[i + 3] << 24;
                calcSum += buf;
            }

            // Equal sums confirm the block; any mismatch, including one caused by a wrong version
            // byte, returns false.
            if (DataSum == calcSum)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapid() Check OK DataSUM:{0} CalcSUM:{1}", strDataSum, calcSum.ToString("X8"));
                return true;
            }
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapid() Check NG DataSUM:{0} CalcSUM:{1}", strDataSum, calcSum.ToString("X8"));
            return false;
        }

        /// <summary>【地図初期化済みIDのチェック】</summary>
        /// <param name="byinfo">          地図初期化済みID情報 </param>
        /// <returns>true：OK  false：NG</returns>
        private bool CheckMapinitid(byte[] byinfo){
            return CheckMapid(byinfo, MAPINITID_STRING);
        }

        /// <summary>【全更新地図IDのチェック】</summary>
        /// <param name="byinfo">          全更新地図ID情報 </param>
        /// <returns>true：OK  false：NG</returns>
        private bool CheckMapallupdateid(byte[] byinfo){
            return CheckMapid(byinfo, MAPALL_STRING);
        }

        /// <summary>【配信更新地図IDのチェック】</summary>
        /// <param name="byinfo">          配信更新地図ID情報 </param>
        /// <returns>true：OK  false：NG</returns>
        private bool CheckMapdiffupdateid(byte[] byinfo){
            return CheckMapid(byinfo, MAPDIFF_STRING);
        }

        /// <summary>【地図MUI情報のSUMのチェック】</summary>
        /// <param name="byinfo">          地図MUI情報 </param>
        /// <returns  >true：OK  false：NG</returns>
        private bool CheckMapUpdInfo(byte[] byinfo)
        {
            // Checks a MUI block's "MUIF" signature, then compares the stored sum at bytes
            // 176..179 with a sum taken over selected words.
            NMLOG.WriteLog(NMLOG.LOGTYPE.TRA_IN, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapUpdInfo() call.");

            //シグネチャ確認
            string strSignature = Conv_Byte(byinfo, MUI_SIGN_OFFSET, MUI_SIGN_SIZE, ASCII_TYPE);

            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapUpdInfo() Signature:{0}", strSignature);

            // A wrong or missing signature returns false before the sum is computed.
            if (STR_MUI_SIGN.CompareTo(strSignature) != 0)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapUpdInfo() Signature Check NG");
                return false;
            }

            StringBuilder sb = new StringBuilder();

            //SumのEndianを逆転する
            for (int i = MUI_ENDPOINT + MUISUM_SIZE -1; i >= MUI_ENDPOINT; i--)
            {
                // Starts at byte 179 and ends at byte 176, so stored bytes 78 56 34 12 give
                // "12345678".
                sb.Append(byinfo[i].ToString("X2"));
            }

            String strDataSum = sb.ToString();
            NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapUpdInfo() SUM:{0}", strDataSum);

            // 地図MUI情報SUM値が16進数の文字列であることのチェック
            foreach (char c in strDataSum)
            {
                if (false == Uri.IsHexDigit(c))
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapUpdInfo() An SUM level is not a hexadecimal character string.");
                    return false;
                }
            }

            // SUM値チェック
            UInt32 DataSum = Convert.ToUInt32(strDataSum, 16);
            // The summed words are the signature word at 0, the first two words of each 16-byte
            // row from 16 through 128, and all eight words from 144 through 172, 25 words in
            // total.
            UInt32 calcSum = 0;
            UInt32 buf = 0;

            //4バイトごとにSUM
            //各項目の後ろの空き領域ははじく
            for (int i = 0; i < MUI_ENDPOINT; i += 4)
            {
                // Skips offsets 4, 8 and 12, plus the words at row offsets 8 and 12 below 144,
                // e.g. 24, 28, 40 and 44.
                if ((SIGNATURE_OFFSET < i && i < MUI_ACTIVATEDATE_OFFSET)
                    || (i < MUI_DETECTIONKEY_OFFSET && MUI_DATE_SIZE <= i % 16))
                {
                    continue;
                }

                // Each included word is read little-endian and added with 32-bit wrap-around, as
                // in CheckInfoSum.
                buf = byinfo[i];
                buf += (uint)byinfo[i + 1] << 8;
                buf += (uint)byinfo[i + 2] << 16;
                buf += (uint)byinfo[i + 3] << 24;
                calcSum += buf;
            }

            // Only an exact numeric match of stored and computed sums passes.
            if (DataSum == calcSum)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapUpdInfo() Check OK DataSUM:{0} CalcSUM:{1}", strDataSum, calcSum.ToString("X8"));
                return true;
            }
            else
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LOG_DBG, NMLOG.FUNCTYPE.COM_COM, "NmMapSDInfo:CheckMapUpdInfo() Check NG DataSUM:{0} calcSUM:{1}", strDataSum, calcSum.ToString("X8"));
            }
            // Reached only after a sum mismatch has been logged.
            return false;
        }
    }
}
