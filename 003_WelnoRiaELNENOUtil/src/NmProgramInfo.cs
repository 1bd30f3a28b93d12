/*
 * Checks that a destination directory tree holds the files of a source tree, walking the source
 * depth-first through recursive calls of CopyProgramCheck. Every source file must exist under the
 * same relative name in the destination. Files whose extension is three characters that pass
 * IsNumeric are also compared by SHA-256 digest, built in Sha256HashSumValue as lowercase hex. The
 * first missing file or digest mismatch ends the whole walk with false, and files present only in
 * the destination are never looked at. Read and other errors during hashing surface as NMException
 * rather than as false.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// ナビプログラム情報管理クラス
    /// </summary>
    public class NmProgramInfo
    {
        /// <summary>例外発生文言</summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary>クラス名（詳細なログを出すため）</summary>
        private const string STR_CLASSNAME = "NmProgramInfo";

        /// <summary>
        /// 書込前バックアップファイルとの比較チェック
        /// </summary>
        /// <param name="strSrcDirName"></param>
        /// <param name="strDstDirName"></param>
        public bool CopyProgramCheck(string strSrcDirName, string strDstDirName)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.START, "NmProgramInfo:CopyProgramCheck call.");

            // A trailing separator is added because the recursive call below builds the child
            // destination by plain concatenation; an empty destination string throws
            // IndexOutOfRangeException here.
            if (strDstDirName[strDstDirName.Length - 1] != Path.DirectorySeparatorChar)
            {
                strDstDirName = strDstDirName + Path.DirectorySeparatorChar;
            }
            // ファイル情報
            string[] strFilesPaths = Directory.GetFiles(strSrcDirName);
            foreach(string strSrcFilePath in strFilesPaths)
            {
                string strDstFilePath = Path.Combine(strDstDirName, Path.GetFileName(strSrcFilePath));
                FileInfo dstFi = new FileInfo(strDstFilePath);
                // A missing destination file fails the check at once, before its extension is
                // looked at.
                if (!dstFi.Exists)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.WARNING, NMLOG.FUNCTYPE.START,
                            "SD保存済みファイルがありません。：[{0}]",
                            strDstFilePath);
                    return false;
                }
                // For example "prog.001" yields ".001", which is trimmed to "001", while
                // "readme.txt" yields ".txt" and then "txt", which IsNumeric rejects.
                string strExtension = Path.GetExtension(strSrcFilePath);
                if ((strExtension.Length == 4)
                     && (strExtension.Substring(0, 1) == "."))
                {
                    strExtension = strExtension.Substring(1, 3);
                }
                // Files without such an extension are only checked for existence, not for content.
                if ((strExtension.Length == 3) && IsNumeric(strExtension))
                {
                    string strSrcChecksum = this.Sha256HashSumValue(strSrcFilePath);
                    string strDstChecksum = this.Sha256HashSumValue(strDstFilePath);

                    // Both digests come from the same formatting, so an exact string comparison is
                    // enough.
                    if (!strSrcChecksum.Equals(strDstChecksum))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.WARNING, NMLOG.FUNCTYPE.NONE,
                                "プログラムのチャック値が一致しません。：[{0}]",
                                dstFi.Name);
                        return false;
                    }
                    NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.NONE,
                                "プログラムのチャック値が一致します。：[{0}]",
                                 dstFi.Name);
                }
            }
            // ディレクトリ情報
            string[] strDirectoryPaths = Directory.GetDirectories(strSrcDirName);
            foreach (string strSrcDirectoryPath in strDirectoryPaths)
            {
                // "dst\" plus child "sub" gives "dst\sub", which the next call extends with its
                // own separator.
                if (false == CopyProgramCheck(strSrcDirectoryPath, strDstDirName + Path.GetFileName(strSrcDirectoryPath)))
                {
                    return false;
                }
            }
            // An empty source directory, or one whose files and subdirectories all pass, gives
            // true.
            return true;
        }

        /// <summary>
        /// Sha256計算
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private string Sha256HashSumValue(string file)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.START, "NmProgramInfo:Sha256HashSumValue call.");

            string sum = string.Empty;
            try
            {
                // FileMode.Open makes a missing file throw FileNotFoundException, which, as an
                // IOException, is reported as FILE_READ_ERR.
                using (FileStream sourceFs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    SHA256 cryptoObj = new SHA256Managed();
                    byte[] hashBytes = cryptoObj.ComputeHash(sourceFs);
                    foreach (byte b in hashBytes)
                    {
                        // Each byte becomes two lowercase hex digits, for example 0x0A becomes
                        // "0a", so a 32-byte SHA-256 digest gives 64 characters.
                        sum += b.ToString("x2");
                    }
                }
            }
            catch (OutOfMemoryException exc)
            {
                throw new NMException(NMException.ERRKIND.NO_MEMORY, exc);
            }
            catch (IOException exc)
            {
                // 読込ｴﾗｰ
                throw new NMException(NMException.ERRKIND.FILE_READ_ERR, exc);
            }
            catch (NMException exc)
            {
                // This catch comes before the general one so that an NMException is passed on as
                // it is instead of being wrapped as OTHER.
                throw exc;
            }
            catch (Exception exc)
            {
                // Only this unexpected case is logged before wrapping; the memory and read errors
                // above are rethrown without a log line.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.START, STR_CLASSNAME + ":Sha256HashSumValue" + STR_EXCEPTION_STRING, exc);
                throw new NMException(NMException.ERRKIND.OTHER, exc);
            }
            return sum;
        }
        /// <summary>
        /// 文字列が数字列であるか判定
        /// </summary>
        /// <param name="strTarget"></param>
        /// <returns></returns>
        private bool IsNumeric(string strTarget)
        {
            UInt64 numk;
            // The parsed value is discarded; only whether the parse succeeds matters.
            // NumberStyles.Any also accepts forms such as signs and padding, not only plain
            // digits.
            return UInt64.TryParse(strTarget, System.Globalization.NumberStyles.Any, null, out numk);
        }
    }
}
