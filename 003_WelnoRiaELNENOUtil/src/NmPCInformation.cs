/*
 * Reads and changes machine state for the program: whether it runs on battery, whether the system
 * may sleep, and how much disk space a folder can use. IsBatteryUse reads the power line status
 * fresh on each access and stores the result in one shared static field. CancelSuspend and
 * BackSuspend are a pair around SetThreadExecutionState, the first keeping the system awake and
 * the second clearing that request. GetDiskFreeSpace adds the drive's free space to the size that
 * GetFolderSize finds by recursion. Each method that can fail logs the error and rethrows it as an
 * NMException whose kind depends on the exception type.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// PC情報
    /// </summary>
    public static class NmPCInformation 
    {
        //----------------------------------------------------
        // 定数宣言
        //----------------------------------------------------
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary>
        /// クラス名
        /// </summary>
        private const string STR_CLASSNAME = "NmPCInformation";

        /// <summary>
        /// Overwritten on every IsBatteryUse read, so it holds only the last result and is shared
        /// by all threads without locking.
        /// </summary>
        private static bool _memberBatteryUse = false;


        /// <summary>
        /// Win32 call that sets this thread's power requirements; the previous state it returns is
        /// not used by the methods here.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
        static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

        /// <summary>
        /// スレッドの実行状態列挙子
        /// </summary>
        public enum ExecutionState : uint
        {
            /// <summary>
            /// Values match the Win32 ES_ flags, so they can be ORed together and passed straight
            /// to the native call.
            /// </summary>
            Null = 0,
            SystemRequired = 0x00000001,
            DisplayRequired = 0x00000002,            
            /// <summary>
            /// 0x80000000 is larger than int.MaxValue, which is why the enum is based on uint.
            /// </summary>
            Continuous = 0x80000000,
        }        

        /// <summary>
        /// 電源供給
        /// </summary>
        public static bool IsBatteryUse
        {
            // Each read logs an entry and queries the power status again; there is no caching
            // between reads.
            get
            {
                // Logged at the fine level on every access, so frequent polling adds a log line
                // each time.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LFINE, NMLOG.FUNCTYPE.LOBC
                                    , NmPCInformation.STR_CLASSNAME + ":IsBatteryUse get.");

                // Set in both branches below, so it always has a value before the comparison.
                PowerLineStatus lineStatus;
                // 電源状態を取得できない環境（Mono）ではAC電源とみなす
                try { lineStatus = SystemInformation.PowerStatus.PowerLineStatus; }
                catch (NotImplementedException) { lineStatus = PowerLineStatus.Online; }

                // 0:AC電源以外, 1:AC電源
                if (PowerLineStatus.Offline == lineStatus)
                {
                    // Only Offline counts as battery; an Unknown status falls to the else branch
                    // and is treated as AC power.
                    _memberBatteryUse = true;
                }
                else
                {
                    // Online, Unknown and the Mono fallback all end up here as not on battery.
                    _memberBatteryUse = false;
                }

                return _memberBatteryUse; 
            }
        }

        /// <summary>
        /// PC情報操作用クラス システムのサスペンド状態を解除
        /// </summary>
        public static void CancelSuspend()
        {
            try
            {
                // The log entry is written inside the try, so a failure while logging also goes
                // through the handlers below.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LFINE, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME + ":CancelSuspend() call.");

                // The flags combine to 0x80000001, which keeps the system awake until another call
                // with Continuous changes the state.
                SetThreadExecutionState(ExecutionState.SystemRequired | ExecutionState.Continuous);
            }
            catch (OutOfMemoryException ex)
            {
                // Catches are ordered from most to least specific, as C# requires, and each
                // handler logs before wrapping the original as the inner exception.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":CancelSuspend()" + NmPCInformation.STR_EXCEPTION_STRING, ex); 
                // NMException"メモリ不足エラー"
                throw new NMException(NMException.ERRKIND.MEMORYOVER, ex);
            }
            catch (IOException ex)
            {
                // An IOException becomes the IOERR kind.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":CancelSuspend()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"入出力エラー"
                throw new NMException(NMException.ERRKIND.IOERR, ex);
            }
            catch (Exception ex)
            {
                // Any other exception becomes the OTHER kind.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":CancelSuspend()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"予想外のエラー"
                throw new NMException(NMException.ERRKIND.OTHER, ex);
            }
        }

        /// <summary>
        /// PC情報操作用クラス サスペンド状態を元に戻す
        /// </summary>
        public static void BackSuspend()
        {
            try
            {
                // Mirrors CancelSuspend and should be called after it.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LFINE, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME + ":BackSuspend() call.");

                // Passing Continuous alone clears the system-required flag that CancelSuspend set,
                // so the system can sleep again.
                SetThreadExecutionState(ExecutionState.Continuous);
            }
            catch (OutOfMemoryException ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":BackSuspend()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"メモリ不足エラー"
                throw new NMException(NMException.ERRKIND.MEMORYOVER, ex);
            }
            catch (IOException ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":BackSuspend()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"入出力エラー"
                throw new NMException(NMException.ERRKIND.IOERR, ex);
            }
            catch (Exception ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":BackSuspend()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"予想外のエラー"
                throw new NMException(NMException.ERRKIND.OTHER, ex);
            }
        }


        /// <summary>
        /// 指定したフォルダのディスク空き容量(ディスク上の空き容量 + フォルダ内のサイズ)を返す
        /// </summary>
        /// <param name="strFolderPath">対象フォルダ</param>
        /// <returns>ディスクの空き容量</returns>
        public static ulong GetDiskFreeSpace(String strFolderPath)
        {
            try
            {
                // Logged before the path is checked, so a bad path still leaves a call entry.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LFINE, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME + ":GetDiskFreeSpace() call.");

                //戻り値
                ulong retDiskFreeSpace = 0;

                //対象フォルダのドライブ情報を取得
                string driveLetter = strFolderPath.Substring(0, 1);
                // Only the first character is used, so "C:\Data" gives "C". A UNC path starts with
                // a backslash, which DriveInfo rejects; an empty or null path fails in Substring.
                // Each of these ends up as the OTHER kind.
                DriveInfo objDriveInfo = new DriveInfo(driveLetter);

                //ディスク上の空き容量を取得
                long driveFreeSpace = objDriveInfo.AvailableFreeSpace;

                //■対象フォルダ内のファイル・フォルダサイズを算出
                //対象フォルダ内の総容量を取得
                //DirectoryInfoオブジェクトを生成
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(strFolderPath);
                //フォルダの総容量を計算
                long foldeSize = GetFolderSize(di);
                //ディスクの空き容量を返す（ディスクの空き容量＋対象フォルダのサイズ）
                retDiskFreeSpace = (ulong)(driveFreeSpace + foldeSize);

                // For example, 10 GB free on the drive plus a 2 GB folder returns 12 GB, the space
                // there would be if the folder's contents were removed.
                return retDiskFreeSpace;
            }
            catch (OutOfMemoryException ex)
            {
                // Each handler logs and rethrows, wrapping the original as the inner exception.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":GetDiskFreeSpace()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"メモリ不足エラー"
                throw new NMException(NMException.ERRKIND.MEMORYOVER, ex);
            }
            catch (IOException ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":GetDiskFreeSpace()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"入出力エラー"
                throw new NMException(NMException.ERRKIND.IOERR, ex);
            }
            catch (Exception ex)
            {
                // Also catches the NMException that GetFolderSize throws, so a failure inside it
                // is logged and wrapped again here.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":GetDiskFreeSpace()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"予想外のエラー"
                throw new NMException(NMException.ERRKIND.OTHER, ex);
            }

        }


        /// <summary>
        /// フォルダのサイズを計算する
        /// </summary>
        /// <param name="dirInfo">調べるフォルダのDirectoryInfo</param>
        /// <returns>フォルダのサイズ（バイト）</returns>
        public static long GetFolderSize(System.IO.DirectoryInfo dirInfo)
        {
            // A missing folder skips the loops and returns 0, so GetDiskFreeSpace then reports
            // only the drive's free space.
            long ret = 0;
            try
            {
                //フォルダが存在しているときだけ調べる
                if (dirInfo.Exists)
                {
                    //フォルダ内のファイルのサイズを計算する
                    foreach (System.IO.FileInfo fi in dirInfo.GetFiles())
                    {
                        // Adds the sizes of the files directly in this folder; subfolder contents
                        // are added by the recursion below.
                        ret += fi.Length;
                    }
                    //フォルダ内のフォルダのサイズを計算する
                    foreach (System.IO.DirectoryInfo di in dirInfo.GetDirectories())
                    {
                        // When a nested call throws an NMException, one of this level's handlers
                        // catches it again, logs it and wraps it once more, so a deep failure is
                        // logged once for each level.
                        ret += GetFolderSize(di);
                    }
                }

            }
            catch (OutOfMemoryException ex)
            {
                // A null dirInfo throws NullReferenceException, which reaches the general handler
                // below as the OTHER kind.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":GetFolderSize()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"メモリ不足エラー"
                throw new NMException(NMException.ERRKIND.MEMORYOVER, ex);
            }
            catch (IOException ex)
            {
                // An IOException while listing files or folders becomes the IOERR kind.
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":GetFolderSize()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"入出力エラー"
                throw new NMException(NMException.ERRKIND.IOERR, ex);
            }
            catch (Exception ex)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.LERROR, NMLOG.FUNCTYPE.LOBC, NmPCInformation.STR_CLASSNAME
                                                       + ":GetFolderSize()" + NmPCInformation.STR_EXCEPTION_STRING, ex);
                // NMException"予想外のエラー"
                throw new NMException(NMException.ERRKIND.OTHER, ex);
            }

            // Reached only when no exception was thrown; the result is the total bytes of all
            // files under the folder.
            return ret;
        }
    }
}
