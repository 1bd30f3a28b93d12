/*
 * Bridges managed map-update callers to native entry points in nmnative.dll and MUM.dll, passing
 * data through fixed-layout structs whose field offsets must match the native side byte for byte.
 * The update methods encode strings into fixed byte buffers, using Shift_JIS for update paths and
 * keys and UTF-8 for SMD writes. They then call one native function on stack locals, log its
 * return code, and copy outputs back into the caller's objects only when that code is 0.
 * MapUpdateModule_Init stores caller callbacks in instance fields; MapUpdateModule_InitSub reads
 * them, falls back to the static defaults for null, and keeps the chosen delegates in static
 * fields before passing them to MUM_Initialize. Each public method maps OutOfMemoryException,
 * IOException and any other non-NMException to an NMException kind, and rethrows NMException as it
 * is. The SMD and file-creation methods throw on a nonzero native code, while the initialization,
 * finalization, update, status and clear methods return it.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// 地図更新機能クラス
    /// </summary>
    public class NmMapUpdate
    {
        /// <summary>
        /// 地図更新キャンセルコールバックデリゲート
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool MapUpdateCancelCallback();
        /// <summary>
        /// 進捗状況通知コールバックデリゲート
        /// </summary>
        /// <param name="tnumUpdStatus"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MapUpdateProgressCallback(NmUpdStatus tnumUpdStatus);
        /// <summary>
        /// 進捗状況通知コールバック関数
        /// </summary>
        /// <param name="intproc"></param>
        public delegate void MapUpdateProgerssCallbakFnk(System.IntPtr intproc);
        /// <summary>
        /// 地図更新コールバックデリゲート
        /// </summary>
        /// <param name="tnumUpdStatus"></param>
        /// <param name="progress"></param>
        public delegate void MapUpdateCallback(NmUpdStatus tnumUpdStatus,NmMapUpdate.MapUpdateProgressCallback progress);


        /// <summary>
        /// 地図更新用メッセージバッファ確保構造体
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct T_MUM_UPDSTATUS
        {
            /// <summary>
            /// 地図更新状態
            /// </summary>
            [FieldOffset(0)]
            public uint status;
            /// <summary>
            /// 情報更新進捗状況
            /// </summary>
            [FieldOffset(4)]
            public int progressNum;
            /// <summary>
            /// 情報更新進捗状況（Max値）
            /// </summary>
            [FieldOffset(8)]
            public int progressAllNum;
        }
        /// <summary>
        /// 地図更新準備関数の入力パラメータ
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct PT_MAP_UPDDATA_PREIN
        {
            /// <summary>
            /// 地図ファイル配置ルートフォルダフルパス
            /// </summary>
            [FieldOffset(0)]
            public fixed byte mapDirPath[256];
            /// <summary>
            /// 地図バージョン値
            /// </summary>
            [FieldOffset(256)]
            public int mapVersion;
            /// <summary>
            /// ナビID
            /// </summary>
            [FieldOffset(260)]
            public fixed byte naviId[12];
            /// <summary>
            /// 更新データ有効件数
            /// </summary>
            [FieldOffset(272)]
            public int updDataNum;
            /// <summary>
            /// CICファイル配置フォルダフルパス
            /// </summary>
            [FieldOffset(276)]
            public fixed byte cicDirPath[256];
            /// <summary>
            /// 更新データ配置フォルダフルパス
            /// </summary>
            [FieldOffset(532)]
            public fixed byte updDataDirPath[256];
            /// <summary>
            /// ライセンスキー
            /// </summary>
            [FieldOffset(788)]
            public fixed byte licenceKey[16];

        };

        /// <summary>
        /// 地図更新関数の入力パラメータ
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct PT_MAP_UPDDATA_IN
        {
            /// <summary>
            /// CICファイル配置フォルダフルパス
            /// </summary>
            [FieldOffset(0)]
            public fixed byte cicDirPath[256];
            /// <summary>
            /// 更新データ配置フォルダフルパス
            /// </summary>
            [FieldOffset(256)]
            public fixed byte updDataDirPath[256];
            /// <summary>
            /// ライセンスキー
            /// </summary>
            [FieldOffset(512)]
            public fixed byte licenceKey[16];
            /// <summary>
            /// データ種別ID格納数
            /// </summary>
            [FieldOffset(528)]
            public int dataTypeIdNum;
            /// <summary>
            /// データ種別ID格納配列
            /// </summary>
            [FieldOffset(532)]
            public fixed int dataTypeIdList[10];
            /// <summary>
            /// 基本DB更新区分
            /// </summary>
            [FieldOffset(572)]
            public int baseInfo;
            /// <summary>
            /// 都市地図DB更新区分
            /// </summary>
            [FieldOffset(576)]
            public int makeInfo;
        }

        /// <summary>
        /// 地図更新出力用メッセージバッファ確保構造体
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct PT_MAP_UPDDATA_OUT
        {
            /// <summary>
            /// ステータス
            /// </summary>
            [FieldOffset(0)]
            public uint result;
            /// <summary>
            /// 今回インストールしたCICが持つID
            /// </summary>
            [FieldOffset(4)]
            public fixed byte id[16];
            /// <summary>
            /// 更新対象CIC のDBバージョン値
            /// </summary>
            [FieldOffset(20)]
            public int baseVer;
            /// <summary>
            /// 今回インストールした更新データが持つDBバージョン値
            /// </summary>
            [FieldOffset(24)]
            public int updVer;
            /// <summary>
            /// 更新されたデータ（基本）
            /// </summary>
            [FieldOffset(28)]
            public int updBbaseInfo;
            /// <summary>
            /// 更新されたデータ（都市地図）
            /// </summary>
            [FieldOffset(32)]
            public int updMakeInfo;
        }

        /// <summary>
        /// SMD情報構造体
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct PSEC_SMD
        {
            /// <summary>
            /// 最終検索日時（基本地図）
            /// </summary>
            [FieldOffset(0)]
            public fixed byte bySearchBase[8];
            /// <summary>
            /// 最終検索日時（都市地図）
            /// </summary>
            [FieldOffset(8)]
            public fixed byte bySearchMake[8];
            /// <summary>
            /// 地図用途
            /// </summary>
            [FieldOffset(16)]
            public fixed byte byMapOrg[8];
            /// <summary>
            /// 地図バージョン（基本地図）
            /// </summary>
            [FieldOffset(24)]
            public fixed byte byMapUpdateBase[8];
            /// <summary>
            /// 地図バージョン（都市地図）
            /// </summary>
            [FieldOffset(32)]
            public fixed byte byMapUpdate[8];
            /// <summary>
            /// 監査時刻
            /// </summary>
            [FieldOffset(40)]
            public fixed byte byCddb[4];
        }

        // 地図更新関数定義
        [DllImport("nmnative.dll", EntryPoint = "Map_Init")]
        public static extern uint Map_Init(
              bool bIsErr,
              System.String strMUMTmpDirPath, 
              [MarshalAs(UnmanagedType.FunctionPtr)]MapUpdateCancelCallback muCancel, 
              [MarshalAs(UnmanagedType.FunctionPtr)]MapUpdateProgerssCallbakFnk muProgress);
        /// <summary>
        /// Only this entry point comes from MUM.dll; the others declared here come from
        /// nmnative.dll. With no CharSet given, the path string is marshalled as an ANSI char
        /// pointer in the system code page, and each bool as a 4-byte Win32 BOOL. The cancel
        /// delegate type is marked Cdecl, while the progress delegate type carries no
        /// calling-convention attribute, so the marshaller uses the platform default for it.
        /// </summary>
        [DllImport("MUM.dll", EntryPoint = "MUM_Initialize")]
        public static extern uint MUM_Initialize(
              bool bIsErr,
              System.String strMUMTmpDirPath,
              [MarshalAs(UnmanagedType.FunctionPtr)]MapUpdateCancelCallback muCancel,
              [MarshalAs(UnmanagedType.FunctionPtr)]MapUpdateProgerssCallbakFnk muProgress);

        /// <summary>
        /// Takes only the error flag and returns the native status code, which
        /// MapUpdateModule_Finalize passes through without interpreting it.
        /// </summary>
        [DllImport("nmnative.dll", EntryPoint = "Map_Finalize")]
        public static extern uint Map_Finalize(
            bool bIsErr);

        /// <summary>
        /// The first pointer must address an 804-byte block laid out as PT_MAP_UPDDATA_PREIN (256 +
        /// 4 + 12 + 4 + 256 + 256 + 16 bytes). The second receives a 32-bit preparation result that
        /// is separate from the returned status. Both point at stack locals in MapUpdateModule_Pre,
        /// so they are valid only for the duration of the call.
        /// </summary>
        [DllImport("nmnative.dll", EntryPoint = "Map_Pre")]
        public static extern unsafe uint Map_Pre(
            PT_MAP_UPDDATA_PREIN* tnumPreParam, 
            uint* tnumout 
            );
        /// <summary>
        /// Reads a 580-byte PT_MAP_UPDDATA_IN: byte buffers of 256, 256 and 16 bytes, the ID count
        /// at 528, ten ints at 532 to 571, and the two update flags at 572 and 576. It writes a
        /// 36-byte PT_MAP_UPDDATA_OUT through the second pointer.
        /// </summary>
        [DllImport("nmnative.dll", EntryPoint = "Map_Up")]
        public static extern unsafe uint Map_Up(
            PT_MAP_UPDDATA_IN* tmapUpdateIn, 
            PT_MAP_UPDDATA_OUT* tmapUpdateOut
            );
        /// <summary>
        /// Receives the temporary folder path as an ANSI string and fills the 12-byte
        /// T_MUM_UPDSTATUS: status at offset 0, current progress at 4, progress maximum at 8.
        /// </summary>
        [DllImport("nmnative.dll", EntryPoint = "Map_Get")]
        public static extern unsafe uint Map_Get(
            System.String strMUMTmpDirPath, 
            T_MUM_UPDSTATUS* tnumUpdStatus
            );
        /// <summary>
        /// Uses the same path marshalling as Map_Get; no struct is exchanged, only the status code
        /// comes back.
        /// </summary>
        [DllImport("nmnative.dll", EntryPoint = "Map_Clear")]
        public static extern uint Map_Clear(
            System.String strMUMTmpDirPath
            );

        /// <summary>
        /// With the default ANSI character set the drive letter travels as a single byte. The
        /// pointer must address a 44-byte PSEC_SMD: five 8-byte fields at offsets 0 to 39 and a
        /// 4-byte field at 40.
        /// </summary>
        [DllImport("nmnative.dll", EntryPoint = "ReadSMD")]
        public static extern unsafe uint ReadSMD(
             char cDriveID,
            PSEC_SMD* pSmd,
            uint uKeyNo
            );
        /// <summary>
        /// Reads the same 44-byte PSEC_SMD layout that ReadSMD fills, so each field is expected at
        /// the same offset in both directions.
        /// </summary>
        [DllImport("nmnative.dll", EntryPoint = "WriteSMD")]
        public static unsafe extern uint WriteSMD(
            char cDriveID, 
            PSEC_SMD* pSmd, 
            uint uKeyNo
            );

        /// <summary>
        /// Takes one folder path as an ANSI string; MapCreateFile treats any nonzero return as an
        /// error.
        /// </summary>
        [DllImport("nmnative.dll", EntryPoint = "Map_CreateFile")]
        public static extern uint Map_CreateFile(
            System.String strSDDBDIRPath
            );

        /// <summary>
        /// Appended to the log text in the catches that wrap OutOfMemoryException, IOException and
        /// other exceptions; the NMException catch appends the method's strErrorString instead.
        /// </summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary>
        /// Prefix for every log line this class writes, followed by the method name.
        /// </summary>
        private const string STR_CLASSNAME = "NmMapUpdate";

        // 呼び出し元指定のコールバック
        private MapUpdateCancelCallback _muCancel;
        /// <summary>
        /// Caller-supplied callbacks recorded by MapUpdateModule_Init and read by
        /// MapUpdateModule_InitSub. A null in either field makes InitSub substitute the matching
        /// static default. Both persist on the instance until the next Init call.
        /// </summary>
        private MapUpdateProgerssCallbakFnk _muProgress;
        // ネイティブ側へ渡したコールバックの参照保持
        private static MapUpdateCancelCallback _cancelCallback;
        /// <summary>
        /// These references are static, so all instances share them. Every InitSub call on any
        /// instance replaces the delegates held here with the ones it has just handed to
        /// MUM_Initialize.
        /// </summary>
        private static MapUpdateProgerssCallbakFnk _progressCallback;


        /// <summary>
        /// 地図更新初期化
        /// </summary>
        /// <param name="bIsErr">異常フラグ</param>
        /// <param name="strMUMTmpDirPath">MUM一時ファイルフォルダパス</param>
        /// <returns>リターンコード</returns>
        public uint MapUpdateModule_Init(bool bIsErr,
                                         string strMUMTmpDirPath,
                                         MapUpdateCancelCallback muCancel, 
                                         MapUpdateProgerssCallbakFnk muProgress)
        {
            // Used only in the NMException catch, and nothing in this method assigns it, so that
            // log line carries no extra text.
            String strErrorString = "";

            uint uiRet = 0;

            try
            {

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init() call.");
                // The flag is only logged here; it reaches native code unchanged through
                // MapUpdateModule_InitSub.
                if (bIsErr == true)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init() bIsErr:異常あり");
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init() bIsErr:異常なし");
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init() strMUMTmpDirPath:{0}",
                                                                            strMUMTmpDirPath);

                // The callbacks must be stored before the next call, because InitSub reads these
                // fields rather than taking the delegates as parameters. Swapping the order would
                // hand native code the previous Init call's callbacks, or the defaults.
                _muCancel = muCancel;
                _muProgress = muProgress;
                // A fresh zeroed T_MUM_UPDSTATUS is passed as the third argument. The native
                // status comes back unchanged: a nonzero code is logged and returned, not turned
                // into an exception.
                uiRet = MapUpdateModule_InitSub(bIsErr, strMUMTmpDirPath, new T_MUM_UPDSTATUS());
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init() [MapUpdateModule_InitSub-->]RTN:{0}",
                                                                    uiRet.ToString());
                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                // The original exception is kept as the inner exception of the NMException, so the
                // allocation failure's details survive the wrap.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                // IOException and its subclasses, such as FileNotFoundException, become
                // ERR_FILEIO.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                // An NMException, for example one already wrapped by InitSub's own catches, is
                // logged again here and rethrown with its kind unchanged. A failure inside InitSub
                // therefore produces two error log lines.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                // Any other exception type becomes ERROR_OTHER, with the original kept as the
                // inner exception.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Init()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// 地図更新初期化（サブ）
        /// </summary>
        /// <param name="bIsErr">異常フラグ</param>
        /// <param name="strMUMTmpDirPath">MUM一時ファイルフォルダパス</param>
        /// <param name="tmumupdstatus">地図更新ステータス情報</param>
        /// <returns>リターンコード</returns>
        public uint MapUpdateModule_InitSub(bool bIsErr,
                                            string strMUMTmpDirPath,
                                            T_MUM_UPDSTATUS tmumupdstatus
                                            )
        {
            // As in MapUpdateModule_Init, this is never assigned here, so the NMException log line
            // adds nothing after the method name.
            String strErrorString = "";

            uint uiRet = 0;

            try
            {

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS,
                               STR_CLASSNAME + ":MapUpdateModule_InitSub() call.");
                if (bIsErr == true)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS,
                                    STR_CLASSNAME + ":MapUpdateModule_InitSub() bIsErr:異常あり");
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS,
                                   STR_CLASSNAME + ":MapUpdateModule_InitSub() bIsErr:異常なし");
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_InitSub() strMUMTmpDirPath:{0}",
                                                                            strMUMTmpDirPath);

                // キャンセル用・プログレス用コールバック
                NmMapUpdate.MapUpdateCancelCallback cancelCallback = _muCancel ?? new NmMapUpdate.MapUpdateCancelCallback(MapUpdateCallBackCancel);
                // These delegates are passed to native code as function pointers. The managed
                // objects are also held in static fields so they stay alive for the native module.
                NmMapUpdate.MapUpdateProgerssCallbakFnk progressCallback = _muProgress ?? new NmMapUpdate.MapUpdateProgerssCallbakFnk(MapUpdateCallBackProgress);
                // With the ?? fallbacks above, a call such as MapUpdateModule_Init(false, path,
                // null, handler) ends with MapUpdateCallBackCancel as the cancel delegate and the
                // caller's handler as the progress delegate.
                _cancelCallback = cancelCallback;
                _progressCallback = progressCallback;

                // The same delegate instances stored in the static fields are passed here, so the
                // objects native code calls back into are the ones those fields reference. The
                // native status is logged and returned as is.
                uiRet = MUM_Initialize(bIsErr, strMUMTmpDirPath, cancelCallback, progressCallback);

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_InitSub() [MUM_Initialize-->]RTN:{0}",
                               uiRet.ToString());

                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_InitSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_InitSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_InitSub()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                // Any other exception becomes ERROR_OTHER. A missing MUM.dll or MUM_Initialize
                // export, which the runtime reports as DllNotFoundException or
                // EntryPointNotFoundException, is caught here and reaches Init already wrapped.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_InitSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// 地図更新キャンセル用コールバック
        /// </summary>
        /// <returns></returns>
        static private bool MapUpdateCallBackCancel()
        {
            // Returns a constant false; this is the cancel callback used whenever the caller
            // passed none.
            return false;
        }

        /// <summary>
        /// 地図更新状況通知用コールバック
        /// </summary>
        /// <param name="iptr"></param>
        static private void MapUpdateCallBackProgress(IntPtr iptr)
        {
            // Default progress callback, invoked from native code with a pointer to a status
            // block.
            T_MUM_UPDSTATUS mumps;
            mumps = new T_MUM_UPDSTATUS();
            // Marshal.PtrToStructure reads 12 bytes at the pointer into status, progressNum and
            // progressAllNum at offsets 0, 4 and 8, so the native block must use that layout.
            mumps = (T_MUM_UPDSTATUS)Marshal.PtrToStructure(iptr, typeof(T_MUM_UPDSTATUS));
        }

        /// <summary>
        /// 地図更新終了
        /// </summary>
        /// <param name="bIsErr">異常フラグ</param>
        /// <returns>リターンコード</returns>
        public uint MapUpdateModule_Finalize(bool bIsErr)
        {
            // Never assigned here, so the NMException log line carries only the class and method
            // name.
            String strErrorString = "";

            uint uiRet = 0;

            try
            {

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Finalize() call.");
                if (bIsErr == true)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Finalize() bIsErr:異常あり");
                }
                else
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Finalize() bIsErr:異常なし");
                }

                // Finalization goes to nmnative.dll, while initialization went to MUM.dll through
                // MUM_Initialize. The static callback fields are not cleared, so those delegates
                // stay referenced after this call.
                uiRet = Map_Finalize(bIsErr);

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Finalize() [Map_Finalize-->]RTN:{0}",
                                                                    uiRet.ToString());
                // A nonzero native code is returned to the caller, not thrown.
                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Finalize()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Finalize()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Finalize()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                // A missing nmnative.dll or Map_Finalize export surfaces here and is reported as
                // ERROR_OTHER.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Finalize()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// 地図更新準備
        /// </summary>
        /// <param name="tnumPreParam">[IN]構造体 準備関数の入力パラメータ</param>
        /// <returns>リターンコード</returns>
        public unsafe uint MapUpdateModule_Pre(NmPreparationParam tnumPreParam)
        {
            String strErrorString = "";

            uint uiRet = 0;

            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Pre() call.");

                // This is a zero-initialised stack local, so every byte buffer starts as zeros,
                // which is what leaves a terminator after short strings. Because it is a local,
                // its fixed buffers can be addressed without a fixed statement.
                PT_MAP_UPDDATA_PREIN pPreParam = new PT_MAP_UPDDATA_PREIN();
 
                // 地図ファイル配置ルートフォルダフルパス
                System.Byte[] sjisPreParaDirPath = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(tnumPreParam.PreParaDirPath);
                // At most 256 bytes of the Shift_JIS encoding are copied into the 256-byte field,
                // and no terminator is added. For example, a 20-byte path fills bytes 0–19 and
                // byte 20 is still 0 from initialisation. A path of 256 or more encoded bytes
                // leaves no terminator.
                System.Runtime.InteropServices.Marshal.Copy(
                    sjisPreParaDirPath,
                    0,
                    (IntPtr)pPreParam.mapDirPath,
                    Math.Min(sjisPreParaDirPath.Length, 256));
                
                // 地図バージョン値
                pPreParam.mapVersion = tnumPreParam.PreParaMapVersion;

                // ナビID
                System.Byte[] sByted = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(tnumPreParam.PreParaNaviId);
                // Exactly 12 bytes are copied, whatever the encoded length. A NaviId longer than
                // 12 bytes is cut to its first 12. A shorter one makes Marshal.Copy throw
                // ArgumentOutOfRangeException, which the final catch turns into ERROR_OTHER. A
                // null NaviId fails earlier, in GetBytes, with ArgumentNullException and also ends
                // as ERROR_OTHER.
                System.Runtime.InteropServices.Marshal.Copy(
                    sByted,
                    0,
                    (IntPtr)pPreParam.naviId,
                    12);
                
                // 更新データ有効件数
                pPreParam.updDataNum = 1;

                // The index is fixed at 0, so only the first entry of PreParaUpdDataInf is read,
                // matching the count of 1 sent in updDataNum. An empty array throws
                // IndexOutOfRangeException, which is reported as ERROR_OTHER.
                int i = 0;

                // CICファイル配置フォルダフルパス
                System.Byte[] sjisUpdInfCicDirPath = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(tnumPreParam.PreParaUpdDataInf[i].UpdInfCicDirPath);
                // The same 256-byte cap applies as for the map folder path. A 300-byte Shift_JIS
                // path sends its first 256 bytes and no terminator, while a shorter one keeps the
                // zero that follows it.
                System.Runtime.InteropServices.Marshal.Copy(
                    sjisUpdInfCicDirPath,
                    0,
                    (IntPtr)pPreParam.cicDirPath,
                    Math.Min(sjisUpdInfCicDirPath.Length, 256));

                // 更新データ配置フォルダフルパス
                System.Byte[] sjisUpdInfUpdDataDirPath = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(tnumPreParam.PreParaUpdDataInf[i].UpdInfUpdDataDirPath);
                // Capped at 256 bytes like the CIC path and written at offset 532 of the input
                // block.
                System.Runtime.InteropServices.Marshal.Copy(
                    sjisUpdInfUpdDataDirPath,
                    0,
                    (IntPtr)pPreParam.updDataDirPath,
                    Math.Min(sjisUpdInfUpdDataDirPath.Length, 256));

                // ライセンスキー
                System.Byte[] sjisUpdInfLicenceKey = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(tnumPreParam.PreParaUpdDataInf[i].UpdInfLicenceKey);
                // Like NaviId, exactly 16 bytes are copied. A 16-character ASCII key fills the
                // field, and so does a key of 8 full-width characters at 2 Shift_JIS bytes each.
                // Any key under 16 bytes throws and ends as ERROR_OTHER.
                System.Runtime.InteropServices.Marshal.Copy(
                    sjisUpdInfLicenceKey,
                    0,
                    (IntPtr)pPreParam.licenceKey,
                    16);

                // 準備結果
                uint result = 0;

                // Both arguments are addresses of stack locals. Map_Pre writes its preparation
                // result into result, and the returned value is the call status.
                uiRet = Map_Pre(&pPreParam, &result);

                NMLOG.WriteLog(
                    NMLOG.LOGTYPE.INFO,
                    NMLOG.FUNCTYPE.TS,
                    STR_CLASSNAME + ":MapUpdateModule_Pre() [Map_Pre-->]RTN:{0}",
                    uiRet.ToString());

                // The preparation result is stored only on status 0. On any other status the
                // entry's UpdInfResult keeps its earlier value, and the code is returned without
                // an exception.
                if (uiRet == 0)
                {
                    // Map_Pre()のout値を保存
                    tnumPreParam.PreParaUpdDataInf[i].UpdInfResult = result;
                }

                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Pre()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Pre()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Pre()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                // Encoding or copy failures, such as a key that is too short or a null path, and a
                // missing native library all land here as ERROR_OTHER.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Pre()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// 地図更新
        /// </summary>
        /// <param name="tnumUpdInf">[IN-OUT]構造体 更新ＣＩＣデータ情報</param>
        /// <param name="tnumUpdParam">[IN-OUT]更新パラメータ情報</param>
        /// <returns>リターンコード</returns>
        public unsafe uint MapUpdateModule_Up(
            NmUpdInf tnumUpdInf,
            NmUpdParam tnumUpdParam
            )
        {
            String strErrorString = "";

            uint uiRet = 0;

            try
            {

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Up() call.");
              
                PT_MAP_UPDDATA_IN       pmapUpdateIn;
                PT_MAP_UPDDATA_OUT      pmapUpdateOut;
                // Zeroing the input leaves a terminator after short paths and zeros in any unused
                // ID slots.
                pmapUpdateIn = new PT_MAP_UPDDATA_IN();
                // This value is replaced as a whole by MapUpdateModule_UpSub's out argument.
                pmapUpdateOut = new PT_MAP_UPDDATA_OUT();

                // CICファイル配置フォルダフルパス
                System.Byte[] sjisUpdInfCicDirPath = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(tnumUpdInf.UpdInfCicDirPath);
                // The same Shift_JIS encoding and 256-byte cap apply as in MapUpdateModule_Pre;
                // here the CIC path lands at offset 0 of the input block.
                System.Runtime.InteropServices.Marshal.Copy(
                            sjisUpdInfCicDirPath,
                            0,
                            (IntPtr)pmapUpdateIn.cicDirPath,
                            Math.Min(sjisUpdInfCicDirPath.Length, 256));

                // 更新データ配置フォルダフルパス
                System.Byte[] sjisUpdInfUpdDataDirPath = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(tnumUpdInf.UpdInfUpdDataDirPath);
                System.Runtime.InteropServices.Marshal.Copy(
                    sjisUpdInfUpdDataDirPath,
                    0,
                    (IntPtr)pmapUpdateIn.updDataDirPath,
                    Math.Min(sjisUpdInfUpdDataDirPath.Length, 256));

                // ライセンスキー
                System.Byte[] sjisUpdInfLicenceKey = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(tnumUpdInf.UpdInfLicenceKey);
                // Exactly 16 bytes are copied. A key that encodes to fewer bytes throws
                // ArgumentOutOfRangeException, reported as ERROR_OTHER, and a longer one is cut to
                // 16.
                System.Runtime.InteropServices.Marshal.Copy(
                    sjisUpdInfLicenceKey,
                    0,
                    (IntPtr)pmapUpdateIn.licenceKey,
                    16);

                // 対象データ種別ID格納数
                pmapUpdateIn.dataTypeIdNum = tnumUpdParam.UpdParamDataTypeIdNum;

                // 対象データ種別ID格納配列
                int idx = 0;
                // A staging array of ten ints, zero-filled and sized to match the fixed
                // dataTypeIdList buffer.
                int[] tmpAry;
                tmpAry = new int[10];
                // Copies the list in order, so {5, 7, 9} gives 5, 7, 9 followed by seven zeros. An
                // eleventh entry throws IndexOutOfRangeException, reported as ERROR_OTHER. The
                // count sent in dataTypeIdNum is taken from UpdParamDataTypeIdNum as given,
                // separately from how many entries were copied.
                foreach (int tmpVal in tnumUpdParam.UpdParamDataTypeIdList)
                {
                    tmpAry[idx]= tmpVal;
                    idx++;
                }
                // Ten ints (40 bytes) go to offsets 532 to 571 of the input block.
                System.Runtime.InteropServices.Marshal.Copy(
                    tmpAry,
                    0,
                    (IntPtr)pmapUpdateIn.dataTypeIdList,
                    10);

                // 基本DB更新区分
                pmapUpdateIn.baseInfo = tnumUpdParam.UpdParamBaseInfo;

                // 都市地図DB更新区分
                pmapUpdateIn.makeInfo = tnumUpdParam.UpdParamMakeInfo;

                // The input goes by address; the 36-byte output comes back by value through the
                // out parameter.
                uiRet = MapUpdateModule_UpSub(&pmapUpdateIn, out pmapUpdateOut);

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS,
                               STR_CLASSNAME + ":MapUpdateModule_Up() [MapUpdateModule_UpSub-->]RTN:{0}",
                                uiRet.ToString());

                // 正常時は更新データのメッセージバッファ（PT_MAP_UPDDATA_OUT）からコピーを行う
                if (uiRet == 0)
                {
                    // Runs only on status 0; otherwise the caller's objects keep their earlier
                    // values and only the native code is returned.
                    tnumUpdInf.UpdInfResult = pmapUpdateOut.result;
                    
                    byte[] bid;
                    bid = new byte[16];
                    // All 16 ID bytes are copied out of the fixed buffer into a managed array
                    // before decoding.
                    System.Runtime.InteropServices.Marshal.Copy(
                        (IntPtr)pmapUpdateOut.id,
                        bid,
                        0,
                        bid.Length);
                    // Code page 932 is the Shift_JIS table that the input side names as
                    // "shift_jis". All 16 bytes are decoded, so an ID of 3 ASCII bytes followed by
                    // 13 zero bytes becomes a 16-character string ending in 13 NUL characters.
                    tnumUpdParam.UpdParamId = System.Text.Encoding.GetEncoding(932).GetString(bid);
                    // The versions and update flags are plain ints copied straight from the output
                    // block, at offsets 20, 24, 28 and 32.
                    tnumUpdParam.UpdParamBaseVer = pmapUpdateOut.baseVer;
                    tnumUpdParam.UpdParamUpdVer = pmapUpdateOut.updVer;
                    tnumUpdParam.UpdParamUpdBbaseInfo = pmapUpdateOut.updBbaseInfo;
                    tnumUpdParam.UpdParamUpdMakeInfo = pmapUpdateOut.updMakeInfo;
                }

                // A nonzero native code is returned, not thrown.
                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Up()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Up()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Up()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Up()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// 地図更新（サブ）
        /// </summary>
        /// <param name="tmapUpdateIn">[IN]構造体 更新関数の入力パラメータ</param>
        /// <param name="tmapUpdateOut">[OUT]構造体 更新データのメッセージバッファ</param>
        /// <returns>リターンコード</returns>
        public unsafe uint MapUpdateModule_UpSub(
            PT_MAP_UPDDATA_IN* tmapUpdateIn,
            out PT_MAP_UPDDATA_OUT tmapUpdateOut
            )
        {
            String strErrorString = "";

            uint uiRet = 0;

            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_UpSub() call.");

                PT_MAP_UPDDATA_OUT pmapUpdateOut;
                // A zeroed local, so its address can be handed to Map_Up and its contents copied
                // afterward.
                pmapUpdateOut = new PT_MAP_UPDDATA_OUT();

                // Map_Up writes through the output pointer; the returned status is separate from
                // what it wrote.
                uiRet = Map_Up(tmapUpdateIn, &pmapUpdateOut);
                // The out parameter is assigned right after the call, before logging, so it holds
                // whatever Map_Up wrote even when the status is nonzero.
                tmapUpdateOut = pmapUpdateOut;

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS,
                               STR_CLASSNAME + ":MapUpdateModule_UpSub() [Map_Up-->]RTN:{0}",
                              uiRet.ToString());

                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_UpSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_UpSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_UpSub()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                // A missing Map_Up export becomes ERROR_OTHER here, and MapUpdateModule_Up then
                // logs it again in its own NMException catch.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_UpSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// 地図更新情報取得
        /// </summary>
        /// <param name="tnumUpdStatus">[OUT]地図更新状態</param>
        /// <returns>リターンコード</returns>
        public unsafe uint MapUpdateModule_Get(
            string strMUMTmpDirPath, 
            NmUpdStatus tnumUpdStatus
            )
        {
            String strErrorString = "";

            uint uiRet = 0;

            try
            {

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Get() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Get() strMUMTmpDirPath:{0}",
                                                                            strMUMTmpDirPath);

                
                T_MUM_UPDSTATUS tmumupdstatus;
                // A zeroed local whose address Map_Get fills.
                tmumupdstatus = new T_MUM_UPDSTATUS();

                // The three status fields are copied into tnumUpdStatus only when this returns 0,
                // so on failure tnumUpdStatus keeps its earlier values.
                uiRet = Map_Get(strMUMTmpDirPath, &tmumupdstatus);

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Get() [Map_Get-->]RTN:{0}",
                                                                    uiRet.ToString());

                // 地図更新情報取得成功時のみ
                if (uiRet == 0)
                {
                    // 更新状態
                    tnumUpdStatus.UpdStatus = tmumupdstatus.status;
                    // 進捗状況（現在値）
                    tnumUpdStatus.UpdStatusProgressNum = tmumupdstatus.progressNum;
                    // 進捗状況（最大値）
                    tnumUpdStatus.UpdStatusProgressAllNum = tmumupdstatus.progressAllNum;
                }

                // The status is returned as is; a nonzero code is not an exception here.
                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Get()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Get()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Get()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Get()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// 地図更新情報クリア
        /// </summary>
        /// <param name="strMUMTmpDirPath">MUM一時ファイルフォルダパス</param>
        /// <returns>リターンコード</returns>
        public uint MapUpdateModule_Clear(string strMUMTmpDirPath)
        {
            String strErrorString = "";

            uint uiRet = 0;

            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Clear() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Clear() strMUMTmpDirPath:{0}",
                                                                            strMUMTmpDirPath);
                
                // The path is marshalled as ANSI text, and the native status is logged and
                // returned as is, nonzero included.
                uiRet = Map_Clear(strMUMTmpDirPath);

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Clear() [Map_Clear-->]RTN:{0}",
                                                                    uiRet.ToString());

                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Clear()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Clear()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Clear()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_Clear()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// SMD情報の取得
        /// </summary>
        /// <param name="cDriveID">メディアのドライブ文字</param>
        /// <param name="tnumUpdSmd">[OUT]SMD情報を格納する変数</param>
        /// <param name="uKeyNo">鍵番号</param>
        /// <returns>リターンコード</returns>
        public unsafe uint MapUpdateModule_GetSMD(char cDriveID, 
                                                  NmUpdSmd tnumUpdSmd, 
                                                  uint uKeyNo)
        {
            // Set only in the failure branch below, so the NMException catch can repeat the native
            // code in its log line.
            String strErrorString = "";

            uint uiRet = 0;

            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMD() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMD() cDriveID:{0}",
                                                                            cDriveID.ToString());
                
                
                PSEC_SMD smd;
                // The out parameter of MapUpdateModule_GetSMDSub assigns this variable in full.
                smd = new PSEC_SMD();


                // MapUpdateModule_GetSMDSub throws its own NMException when ReadSMD fails. That
                // exception reaches this method's NMException catch, is logged a second time and
                // rethrown. When this call returns, the code is 0.
                uiRet = MapUpdateModule_GetSMDSub(cDriveID, out smd, uKeyNo);

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMD() [MapUpdateModule_GetSMDSub-->]RTN:{0}",
                                                                    uiRet.ToString());

                if (uiRet == 0)
                {
                    // Each managed buffer matches its fixed field size: four of 8 bytes and one of
                    // 4.
                    byte[] searchBase = new byte[8];
                    byte[] searchMake = new byte[8];
                    byte[] mapUpdateBase = new byte[8];
                    byte[] mapUpdate = new byte[8];
                    byte[] cddb = new byte[4];

                    // ASCII decoding turns every byte at or above 0x80 into '?' and every zero
                    // byte into a NUL character, so each string has exactly 8 characters (4 for
                    // the last field).
                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)smd.bySearchBase, searchBase, 0, 8);
                    tnumUpdSmd.UpdSmdBySearchBase = System.Text.Encoding.ASCII.GetString(searchBase);

                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)smd.bySearchMake, searchMake, 0, 8);
                    tnumUpdSmd.UpdSmdBySearchMake = System.Text.Encoding.ASCII.GetString(searchMake);

                    // The map-use field is copied into the searchMake array, reusing it after its
                    // own string was built on the preceding line. Moving this copy earlier would
                    // overwrite the bySearchMake bytes before they are decoded.
                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)smd.byMapOrg, searchMake, 0, 8);
                    tnumUpdSmd.UpdSmdByMapOrg = System.Text.Encoding.ASCII.GetString(searchMake);

                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)smd.byMapUpdateBase, mapUpdateBase, 0, 8);
                    tnumUpdSmd.UpdSmdByMapUpdateBase = System.Text.Encoding.ASCII.GetString(mapUpdateBase);

                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)smd.byMapUpdate, mapUpdate, 0, 8);
                    tnumUpdSmd.UpdSmdByMapUpdate = System.Text.Encoding.ASCII.GetString(mapUpdate);

                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)smd.byCddb, cddb, 0, 4);
                    // Only four bytes, read from offset 40 of the block.
                    tnumUpdSmd.UpdSmdByCddb = System.Text.Encoding.ASCII.GetString(cddb);
                }
                else
                {
                    // The code is put into strErrorString so the NMException catch repeats it in
                    // its log line.
                    strErrorString = "MapUpdateModule_GetSMDSub() Error. rc:" + uiRet.ToString();
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMD()" + strErrorString);
                    // Thrown without an inner exception, so the native code survives only in the
                    // log.
                    throw new NMException(NMException.ERRKIND.ERROR_OTHER);
                }
                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMD()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMD()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMD()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMD()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// SMD情報の取得（サブ）
        /// </summary>
        /// <param name="cDriveID">メディアのドライブ文字</param>
        /// <param name="stSmd">[OUT]SMD情報を格納する変数</param>
        /// <param name="uKeyNo">鍵番号</param>
        /// <returns>リターンコード</returns>
        public unsafe uint MapUpdateModule_GetSMDSub(char cDriveID, 
                                                     out PSEC_SMD stSmd, 
                                                     uint uKeyNo)
        {
            String strErrorString = "";

            uint uiRet = 0;

            try
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMDSub() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMDSub() cDriveID:{0}, uKeyNo:{1}",
                                                                            cDriveID.ToString(), uKeyNo.ToString());
                
                PSEC_SMD pSmd;
                pSmd = new PSEC_SMD();

                // ReadSMD fills the zeroed local through its address.
                uiRet = ReadSMD(cDriveID, &pSmd, uKeyNo);
                // Copied to the out parameter before the status check, so the caller's variable is
                // assigned even when ReadSMD fails and the method then throws.
                stSmd = pSmd;

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMDSub() [ReadSMD-->]RTN:{0}",
                                                                    uiRet.ToString());
                // Any nonzero code becomes NMException ERROR_OTHER, so this method only ever
                // returns 0; the code itself appears only in the log, through strErrorString.
                if (uiRet != 0)
                {
                    strErrorString = "ReadSMD() Error. rc:" + uiRet.ToString();
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMDSub()" + strErrorString);
                    throw new NMException(NMException.ERRKIND.ERROR_OTHER);
                }

                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMDSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMDSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                // Catches the NMException raised for a nonzero ReadSMD code and logs the message a
                // second time before rethrowing.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMDSub()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_GetSMDSub()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// SMD情報の設定
        /// </summary>
        /// <param name="cDriveID">メディアのドライブ文字</param>
        /// <param name="tnumUpdSmd">SMD情報</param>
        /// <param name="uKeyNo">鍵番号</param>
        /// <returns>リターンコード</returns>
        public unsafe uint MapUpdateModule_SetSMD(
            char cDriveID, 
            NmUpdSmd tnumUpdSmd, 
             uint uKeyNo
            )
        {
            String strErrorString = "";

            uint uiRet = 0;

            try
            {

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_SetSMD() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_SetSMD() cDriveID:{0}",
                                                                            cDriveID.ToString());


                PSEC_SMD smd;
                // A zeroed local; every field is overwritten below, or the method throws first.
                smd = new PSEC_SMD();

                byte[] searchBase = new byte[8];
                byte[] searchMake = new byte[8];
                byte[] mapUpdateBase = new byte[8];
                byte[] mapUpdate = new byte[8];
                byte[] cddb = new byte[4];
                // UTF-8 gives one byte per ASCII character and two to four bytes for others, so a
                // field's length in bytes can exceed its length in characters.
                UTF8Encoding enc = new UTF8Encoding();

                searchBase = enc.GetBytes(tnumUpdSmd.UpdSmdBySearchBase);
                // Exactly 8 bytes go into each 8-byte field. "ABCDEFGH" fills it exactly, and
                // "ABCDEFGHIJ" is cut to its first 8 bytes. "ABC" makes Marshal.Copy throw
                // ArgumentOutOfRangeException, which the final catch reports as ERROR_OTHER. A
                // null string fails in GetBytes and ends the same way.
                System.Runtime.InteropServices.Marshal.Copy(searchBase, 0,
                                                            (IntPtr)smd.bySearchBase, 8);

                searchMake = enc.GetBytes(tnumUpdSmd.UpdSmdBySearchMake);
                System.Runtime.InteropServices.Marshal.Copy(searchMake, 0,
                                                            (IntPtr)smd.bySearchMake, 8);


                // The map-use bytes reuse the searchMake variable. Its previous contents were
                // already copied into bySearchMake on the line above, so the reuse leaves that
                // field intact.
                searchMake = enc.GetBytes(tnumUpdSmd.UpdSmdByMapOrg);
                System.Runtime.InteropServices.Marshal.Copy(searchMake, 0,
                                                            (IntPtr)smd.byMapOrg, 8);

                mapUpdateBase = enc.GetBytes(tnumUpdSmd.UpdSmdByMapUpdateBase);
                System.Runtime.InteropServices.Marshal.Copy(mapUpdateBase, 0,
                                                            (IntPtr)smd.byMapUpdateBase, 8);

                mapUpdate = enc.GetBytes(tnumUpdSmd.UpdSmdByMapUpdate);
                System.Runtime.InteropServices.Marshal.Copy(mapUpdate, 0,
                                                            (IntPtr)smd.byMapUpdate, 8);

                cddb = enc.GetBytes(tnumUpdSmd.UpdSmdByCddb);
                // The last field takes exactly 4 bytes: "ABCD" fits, and "ABC" throws and ends as
                // ERROR_OTHER.
                System.Runtime.InteropServices.Marshal.Copy(cddb, 0,
                                                            (IntPtr)smd.byCddb, 4);

                // The address of the stack local stays valid for the length of the call.
                uiRet = WriteSMD(cDriveID, &smd, uKeyNo);

                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_SetSMD() [WriteSMD-->]RTN:{0}",
                                                                    uiRet.ToString());
                // A nonzero write status becomes NMException ERROR_OTHER, with the code kept only
                // in strErrorString and the log, so this method returns only 0.
                if (uiRet != 0)
                {
                    strErrorString = "WriteSMD() Error. rc:" + uiRet.ToString();
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_SetSMD()" + strErrorString);
                    throw new NMException(NMException.ERRKIND.ERROR_OTHER);
                }
                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_SetSMD()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_SetSMD()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_SetSMD()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapUpdateModule_SetSMD()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }

        /// <summary>
        /// システム向けファイル生成用API
        /// </summary>
        /// <param name="strSDDBDIRPath"></param>
        /// <returns></returns>
        public uint MapCreateFile(string strSDDBDIRPath)
        {
            String strErrorString = "";

            uint uiRet = 0;

            try
            {

                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapCreateFile() call.");
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapCreateFile() strSDDBDIRPath:{0}",
                                                                            strSDDBDIRPath);
                
                // The folder path is marshalled as ANSI text in the system code page.
                uiRet = Map_CreateFile(strSDDBDIRPath);
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapCreateFile() [Map_CreateFile-->]RTN:{0}",
                                                                    uiRet.ToString());
                // A nonzero code becomes ERROR_OTHER, so callers see either 0 or an exception.
                if (uiRet != 0)
                {
                    strErrorString = "Map_CreateFile() Error. rc:" + uiRet.ToString();
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapCreateFile()" + strErrorString);
                    throw new NMException(NMException.ERRKIND.ERROR_OTHER);
                }

                return uiRet;
            }
            catch (OutOfMemoryException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapCreateFile()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FAIL_ALLOCATE, e);
            }
            catch (System.IO.IOException e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapCreateFile()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERR_FILEIO, e);
            }
            catch (NMException e)
            {
                // Reached by the NMException thrown just above; it logs strErrorString a second
                // time and rethrows.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapCreateFile()" + strErrorString, e);
                throw e;
            }
            catch (Exception e)
            {
                // A missing nmnative.dll or Map_CreateFile export lands here as ERROR_OTHER, with
                // the runtime's exception kept as the inner exception.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.TS, STR_CLASSNAME + ":MapCreateFile()" + STR_EXCEPTION_STRING, e);
                throw new NMException(NMException.ERRKIND.ERROR_OTHER, e);
            }
        }
    }
}
