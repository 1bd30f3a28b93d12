/*
 * Reads a ZIP archive whose entry names are decoded with code page 932, extracts it into an
 * existing folder, totals its uncompressed size, reads size values out of outinf.ini entries
 * stored inside it, and hashes the archive file with SHA-256. Callers set ZipFileName, and
 * UnZipFolder for extraction, through the constructor or the properties before calling a method.
 * During ExtractAll the library's progress callbacks go to zip_ExtractProgress. That handler uses
 * _ulSize and _ulNowSize, which ExtractAll prepares before extracting, to raise
 * ExtractProgressEvent with START, PROCESSING and END stages. Memory, I/O and other failures are
 * rethrown as NMException, with the error kind chosen by the exception type.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace WelnoRia.ELNENO.Util
{
    //***********************************************************
    /// <summary>
    /// ZIP展開クラス
    /// </summary>
    //***********************************************************
    public class NmZip
    {
        //
        #region 定数定義

        /// <summary> ログ出力文字列:例外発生         </summary>
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary> ログ出力クラス名              </summary>
        private const string STR_CLASSNAME = "NmZip";

        #endregion

        #region メンバ変数

        /// <summary>zipファイル名称</summary>
        public string ZipFileName { set; get; }
        /// <summary>解凍先フォルダ名</summary>
        public string UnZipFolder { get; set; }
        /// <summary>解凍サイズ</summary>
        public ulong UnzipScale { get; set; }

        /// <summary>
        /// Total uncompressed size of all entries, summed before extraction, and reported by every
        /// progress event as the overall total. GetUnZipSize also overwrites it.
        /// </summary>
        ulong _ulSize = 0;                          // 展開するデータサイズ
        /// <summary>
        /// Sum of the uncompressed sizes of entries already fully extracted. ExtractAll resets it
        /// to 0 and the after-entry callback advances it, so it is the base offset for progress
        /// inside the current entry.
        /// </summary>
        ulong _ulNowSize = 0;                       // 現在の展開サイズ

        #endregion

        #region メソッド

        /// <summary>展開進捗通知デリゲート</summary>
        public delegate void ExtractProgressHandler(object sender, ExtractProgressArgs e);

        /// <summary>
        /// Raised from zip_ExtractProgress only while ExtractAll runs, as a direct delegate call
        /// inside the library callback, so handlers run on the extracting thread before extraction
        /// continues.
        /// </summary>
        public event ExtractProgressHandler ExtractProgressEvent;       // 展開進捗通知イベント

        /// <summary>
        /// Recomputes the digest of the whole ZIP file on every read, so each access rereads the
        /// file from disk; the result is 32 bytes.
        /// </summary>
        public byte[] Sha256HashVal
        {
            get
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                    STR_CLASSNAME + ":Sha256HashVal call.");
                // The name is checked for emptiness first, then for existence, so the two failures
                // log different messages but throw the same error kind.
                if (1 > ZipFileName.Length)
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                        STR_CLASSNAME + ":Sha256HashValzipファイルが設定されていません。");
                    throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR);
                }
                if (!File.Exists(ZipFileName))
                {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                        STR_CLASSNAME + ":Sha256HashValzipファイルが存在しません。");
                    throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR);
                }

                try
                {
                    // FileShare.Read lets other readers open the file while it is hashed but
                    // refuses opens for writing, so the digest covers one unchanged content.
                    using (FileStream fs = new System.IO.FileStream(ZipFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        // SHA256CryptoServiceProviderクラスまたはSHA256Managedでもよい  
                        SHA256Managed objSha256 = new SHA256Managed();

                        byte[] bs = objSha256.ComputeHash(fs);
                        return bs;
                    }
                }
                catch (OutOfMemoryException e)
                {
                    // Memory exhaustion maps to the limit-over kind; an IOException, for example
                    // the file disappearing between the existence check and the open, maps to the
                    // file-not-found kind.
                    throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_LIMITOVER_ERR, e);
                }
                catch (IOException e)
                {
                    throw new NMException(
                        NMException.ERRKIND.NM_ERR_NG_FILE_NOT_FOUND, e);
                }
                catch (NMException e)
                {
                    // An NMException is passed through here rather than reaching the general
                    // handler below, which would wrap it again.
                    throw e;
                }
                catch (Exception e)
                {
                    // Only unexpected exceptions are logged at this point before being wrapped as
                    // a system error.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                        STR_CLASSNAME + ":Sha256HashVal" + STR_EXCEPTION_STRING, e);
                    throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR, e);
                }
            }
        }


        /// <summary>
        /// コンストラクタ1
        /// </summary>
        public NmZip()
        {
            // Init gives both path properties empty strings instead of null, so the Length checks
            // in the public methods work on a fresh instance.
            Init();
        }

        /// <summary>
        /// コンストラクタ2
        /// </summary>
        /// <param name="strZipPath">
        /// zipパス
        /// </param>
        public NmZip(string strZipPath)
        {
            // Init runs first because it clears ZipFileName; swapping these two lines would blank
            // the given path.
            Init();
            ZipFileName = strZipPath;
        }

        /// <summary>
        /// クラス変数初期化メソッド 
        /// </summary>
        private void Init()
        {
            // Default buffer size in bytes that ExtractAll passes to the ZIP library after casting
            // it to int.
            UnzipScale = 65536;
            ZipFileName = "";
            UnZipFolder = "";
        }

        //-------------------------------
        //  ZIP展開プログレスイベント処理
        //-------------------------------
        /// <summary>
        /// zipプログレスイベント処理
        /// </summary>
        /// <param name="sender">未使用</param>
        /// <param name="e">zip展開プログレスイベント引数</param>
        void zip_ExtractProgress(object sender, Ionic.Zip.ExtractProgressEventArgs e)
        {

            // zipエントリの解凍前処理の場合
            if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_BeforeExtractEntry)
            {
                // 最初に解凍開始する場合
                if (0 == e.EntriesExtracted)
                {
                    // ログ出力
                    NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.UTIL,
                        "[zip展開開始]ZipFile:{0}, UnzipScale:{1}, UnzipFolder:{2}",
                        ZipFileName,
                        UnzipScale.ToString(),
                        UnZipFolder);
                    // 解凍進捗イベント通知
                    if (ExtractProgressEvent != null)
                    ExtractProgressEvent(this,
                        new ExtractProgressArgs(
                            EXTRACT_PROCESS_TYPE.START,
                            _ulSize,
                            0,
                            "",
                            0,
                            0)
                        );
                }

                // コンソール出力
                Console.WriteLine("ファイル解凍開始：{0}", e.CurrentEntry.FileName);
                // This branch runs once per entry, while the START notification above fires only
                // for the first entry, when EntriesExtracted is still 0.
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                    "ファイル解凍開始：{0}", e.CurrentEntry.FileName);
            }
            // zipエントリのファイルを展開する場合
            else if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_EntryBytesWritten)
            {
                // Overall position is the bytes of finished entries plus the bytes written so far
                // in this one. For example, with entries of 100 and 50 bytes, after 20 bytes of
                // the second entry this gives 100 + 20 = 120 out of a _ulSize of 150.
                ulong ulPosition = _ulNowSize + (ulong)e.BytesTransferred;

                // 解凍進捗イベント通知
                if (ExtractProgressEvent != null)
                ExtractProgressEvent(this,
                     new ExtractProgressArgs(
                        EXTRACT_PROCESS_TYPE.PROCESSING,
                        _ulSize,
                        ulPosition,
                        e.CurrentEntry.FileName,
                        e.TotalBytesToTransfer,
                        e.BytesTransferred)
                     );

            }
            // zipエントリの展開が完了した場合
            else if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_AfterExtractEntry)
            {
                // ＺＩＰファイルに格納された各ファイルを解凍した後に呼び出される。
                _ulNowSize = _ulNowSize + (ulong)e.CurrentEntry.UncompressedSize;

                // 最後のファイルを解凍した場合
                if (e.EntriesTotal == e.EntriesExtracted)
                {
                    // Once the extracted count equals the total, END reports the position equal to
                    // the total so listeners can show completion. For an archive with no entries
                    // no callback of this kind arrives, so neither START nor END is sent.
                    if (ExtractProgressEvent != null)
                    ExtractProgressEvent(this,
                        new ExtractProgressArgs(
                            EXTRACT_PROCESS_TYPE.END,
                            _ulSize,
                            _ulSize,
                            "",
                            0,
                            0)
                        );
                }
                // Printed after every entry, not only after the last one.
                Console.WriteLine("解凍終了");
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                   "解凍終了");
            }
        }


        /// <summary>
        /// Entry name suffix and the three keys whose values GetMapUnZipSize adds together.
        /// </summary>
        private const string STR_OUTINF = "outinf.ini";
        private const string STR_TOTAL_DB_SIZE = "total_db_size";
        private const string STR_TOTAL_E_SIZE = "total_e_size";
        private const string STR_TOTAL_EXT_SIZE = "total_ext_size";

        //-------------------------------
        //  ZIP展開実行
        //-------------------------------
        /// <summary>
        /// zip展開を実行します。
        /// </summary>
        /// <returns>
        /// 解凍サイズ
        /// </returns>
        public ulong ExtractAll()
        {
            // Both paths are logged before validation, so a failed run still shows what was
            // requested.
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":ExtractAll() call.");
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":ExtractAll()   解凍対象ファイル:{0}", ZipFileName);
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":ExtractAll()   解凍先フォルダ:{0}", UnZipFolder);


            //zipファイル名がセットされていない場合
            if (1 > ZipFileName.Length)
            {
                // Checks run in order: name set, folder set, file exists, folder exists. The
                // destination folder must already exist because this method does not create it.
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                    STR_CLASSNAME + ":ExtractAll()zipファイルが設定されていません。");
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR);
            }
            //解凍先フォルダ名がセットされていない場合
            if (1 > UnZipFolder.Length)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                 STR_CLASSNAME + ":ExtractAll()解凍先フォルダが設定されていません。");
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR);
            }
            //zipファイルが存在しない場合
            if (!File.Exists(ZipFileName))
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                 STR_CLASSNAME + ":ExtractAll()zipファイルが存在しません。");
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR);
            }
            //解凍先フォルダ名が存在しない場合
            if (!Directory.Exists(UnZipFolder))
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                 STR_CLASSNAME + ":ExtractAll()解凍先フォルダが存在しません。");
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR);
            }

            try
            {
                //　文字コードを指定してインスタンス化
                Ionic.Zip.ReadOptions options = new Ionic.Zip.ReadOptions();
                // Entry names are decoded with code page 932 so that names stored in that encoding
                // extract to the right file names; GetUnZipSize reads with the same option.
                options.Encoding = System.Text.Encoding.GetEncoding(932);
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(ZipFileName, options))
                {
                    // The buffer size comes from UnzipScale, 65536 unless the caller changed it.
                    zip.BufferSize = (int)UnzipScale;
                    // The handler is attached before extraction starts so that it sees the
                    // before-entry event of the first entry.
                    zip.ExtractProgress += new EventHandler<Ionic.Zip.ExtractProgressEventArgs>(zip_ExtractProgress);
                    // Counters are reset and the total is summed before extraction because the
                    // handler reads both from its first callback; without the reset a reused
                    // instance would carry offsets over from an earlier run.
                    _ulSize = 0;
                    _ulNowSize = 0;

                    foreach (Ionic.Zip.ZipEntry ent in zip.Entries)
                    {
                        _ulSize += (ulong)ent.UncompressedSize;
                    }

                    // Files already present in the destination are overwritten without prompting.
                    zip.ExtractAll(UnZipFolder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }
                // Returns the total taken from the entry headers, not a count of the bytes
                // actually written.
                return _ulSize;
            }
            catch (OutOfMemoryException e)
            {
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_LIMITOVER_ERR, e);
            }
            catch (IOException e)
            {
                //メソッドの戻り値は、 Exception に登録されているHResult プロパティにより返されます。
                uint hrret = (uint)Marshal.GetHRForException(e);
                //hres コードが 2147942419 の場合は、ディレクトリ追加エラーとする
                if (2147942419u == hrret)
                {
                    // The HResult comes from Marshal.GetHRForException and is compared as an
                    // unsigned value; only that single code maps to the directory-add kind.
                    throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ADDDIR_ERR, e);
                }
                else
                {
                    // Every other IOException maps to the file-not-found kind.
                    throw new NMException(
                       NMException.ERRKIND.NM_ERR_NG_FILE_NOT_FOUND, e);
                }

            }
            catch (NMException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":ExtractAll()" + STR_EXCEPTION_STRING, e);
                throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR, e);
            }



        }


        //-----------------------
        //  zipデータサイズ取得
        //-----------------------
        public ulong GetUnZipSize()
        {
            // Sums uncompressed sizes from the entry list without extracting anything, but it
            // still overwrites the _ulSize field that the progress handler reads.
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":GetUnZipSize() call.");

            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":GetUnZipSize()   解凍対象ファイル:{0}", ZipFileName);

            //zipファイル名がセットされていない場合
            if (1 > ZipFileName.Length)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                 STR_CLASSNAME + ":GetUnZipSize()zipファイルが設定されていません。");
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR);
            }
            //zipファイルが存在しない場合
            if (!File.Exists(ZipFileName))
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                 STR_CLASSNAME + ":GetUnZipSize()zipファイルが存在しません。");
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR);
            }

            try
            {

                //　文字コードを指定してインスタンス化
                Ionic.Zip.ReadOptions options = new Ionic.Zip.ReadOptions();
                options.Encoding = System.Text.Encoding.GetEncoding(932);
                // zipファイルの展開サイズを合計する
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(ZipFileName, options))
                {
                    // For example, entries of 100 and 50 bytes give 150; an archive with no
                    // entries gives 0.
                    _ulSize = 0;
                    foreach (Ionic.Zip.ZipEntry ent in zip.Entries)
                    {
                        _ulSize += (ulong)ent.UncompressedSize;
                    }
                }

                return _ulSize;
            }

            catch (OutOfMemoryException e)
            {
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_LIMITOVER_ERR, e);
            }

            catch (IOException e)
            {
                throw new NMException(
                    NMException.ERRKIND.NM_ERR_NG_FILE_NOT_FOUND, e);
            }

            catch (NMException e)
            {
                throw e;
            }

            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":GetUnZipSize()" + STR_EXCEPTION_STRING, e);
                throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR, e);
            }
        }


        /// <summary>
        /// outinf.ini内の展開サイズの値を取得する
        /// </summary>
        /// <returns></returns>
        public ulong GetMapUnZipSize()
        {
            // Unlike the other readers, this one opens the archive with default read options. It
            // collects sizes from every entry whose name ends with outinf.ini, which also matches
            // copies stored in subfolders.
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":GetMapUnZipSize() call.");

            // These flags are passed by ref into every ReadMapUnZipSize call, so each key is
            // counted at most once for the whole archive, from the first entry and line that carry
            // it.
            bool isExistTotalDbSize = false;
            bool isExistTotalESize = false;
            bool isExistTotalExtSize = false;
            // Stays 0 when no outinf.ini entry exists or none of the three keys is found.
            ulong ulSize = 0;

            try
            {
                // zipファイル読込
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(ZipFileName))

                foreach (Ionic.Zip.ZipEntry ent in zip)
                {
                    // outinf.iniの場合
                    if (ent.FileName.EndsWith(STR_OUTINF))
                    {
                        Ionic.Crc.CrcCalculatorStream zioreader;
                        StreamReader textreader;

                        // OpenReader returns a decompressing stream over the entry data, and the
                        // text is decoded as UTF-8.
                        zioreader = ent.OpenReader();
                        textreader = new System.IO.StreamReader(zioreader, System.Text.Encoding.GetEncoding("UTF-8"));

                        // The running total is passed in and returned, so sizes from later
                        // matching entries add to it.
                        ulSize = ReadMapUnZipSize(textreader, ulSize, ref isExistTotalDbSize,
                            ref isExistTotalESize, ref isExistTotalExtSize);
                        // Closing the StreamReader also closes the entry stream beneath it.
                        textreader.Close();
                    }
                }
                return ulSize;
            }
            catch (OutOfMemoryException e)
            {
                throw new NMException(
                    NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_LIMITOVER_ERR, e);
            }

            catch (IOException e)
            {
                throw new NMException(
                    NMException.ERRKIND.NM_ERR_NG_FILE_NOT_FOUND, e);
            }

            catch (NMException e)
            {
                throw e;
            }

            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":GetMapUnZipSize()" + STR_EXCEPTION_STRING, e);
                throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR, e);
            }
        }


        /// <summary>
        /// outinf.iniの内容から展開サイズ（total_db_size、total_e_size、total_ext_size の合計）を加算する。
        /// 既に取得済みの項目は加算しない。
        /// </summary>
        internal static ulong ReadMapUnZipSize(TextReader textreader, ulong ulSize, ref bool isExistTotalDbSize,
            ref bool isExistTotalESize, ref bool isExistTotalExtSize)
        {
            // 最後の行に達したら抜ける
            while (0 <= textreader.Peek())
            {
                // 取得
                string strBuff = textreader.ReadLine();

                // データチェック
                if ((0 <= strBuff.IndexOf(STR_TOTAL_DB_SIZE)) &&
                    (!isExistTotalDbSize))
                {
                    // IndexOf matches the key anywhere in the line, so "total_db_size=1024;" adds
                    // 1024. A line that holds more than one key adds each of them.
                    ulSize = ulSize + GetItemSize(strBuff);
                    isExistTotalDbSize = true;
                    NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.UTIL,
                        "STR_TOTAL_DB_SIZE:{0}", ulSize.ToString());
                }
                // "total_e_size" is not a substring of "total_ext_size", so this check and the
                // next do not match each other's lines.
                if ((0 <= strBuff.IndexOf(STR_TOTAL_E_SIZE)) &&
                    (!isExistTotalESize))
                {
                    ulSize = ulSize + GetItemSize(strBuff);
                    isExistTotalESize = true;
                    NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.UTIL,
                        "STR_TOTAL_E_SIZE:{0}", ulSize.ToString());
                }
                if ((0 <= strBuff.IndexOf(STR_TOTAL_EXT_SIZE)) &&
                    (!isExistTotalExtSize))
                {
                    ulSize = ulSize + GetItemSize(strBuff);
                    isExistTotalExtSize = true;
                    NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.UTIL,
                        "STR_TOTAL_EXT_SIZE:{0}", ulSize.ToString());
                }
            }
            // The loop ends when Peek returns a negative value at the end of the stream; the
            // caller's total is returned unchanged if no key is found.
            return ulSize;
        }


        /// <summary>
        /// Parses the number between the first '=' and the first ';'. For "total_db_size=1024;" the
        /// '=' is at 13 and the ';' at 18, so Substring(14, 4) yields "1024".
        /// </summary>
        private static ulong GetItemSize(string strBuff)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":GetItemSize() call.");
            ulong ulSize = 0;
            NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.UTIL,
                "strBuff:{0}", strBuff);

            try
            {
                int iPos1 = strBuff.IndexOf("=");
                int iPos2 = strBuff.IndexOf(";");

                // Without either separator the item counts as 0, yet the caller still marks the
                // key as found, so a later valid line for the same key is ignored.
                if (-1 == iPos1 || -1 == iPos2)
                {
                    return ulSize;
                }
                // A '=' that comes after the ';', as in "a;b=1", also yields 0.
                if (iPos1 >= iPos2)
                {
                    return ulSize;
                }

                string strSize = strBuff.Substring(iPos1 + 1, iPos2 - iPos1 - 1);
                // Convert.ToUInt64 throws for text that is empty, non-numeric, negative or too
                // large. The catch below turns that into a system error, which aborts the whole
                // GetMapUnZipSize call.
                ulSize = Convert.ToUInt64(strSize);
                NMLOG.WriteLog(NMLOG.LOGTYPE.NORMAL, NMLOG.FUNCTYPE.UTIL,
                    "strSize:{0}, ulSize:{1}", strSize, ulSize.ToString());
                return ulSize;
            }
            catch (Exception e)
            {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.UTIL,
                STR_CLASSNAME + ":GetItemSize()" + STR_EXCEPTION_STRING, e);
                throw new NMException(
                        NMException.ERRKIND.ADMIN_NMTOOL_USER_SYSTEM_ERR, e);
            }
        }


        #endregion
        
        #region 解凍進捗状態

        //-----------------------
        //  解凍進捗状態
        //-----------------------
        /// <summary> 解凍進捗状態 </summary>
        public enum EXTRACT_PROCESS_TYPE : short
        {
            /// <summary> 未決   </summary>
            NONE = 0,
            /// <summary> 解凍開始  </summary>
            START = 1,
            /// <summary>解凍中  </summary>
            PROCESSING = 2,
            /// <summary>解凍終了  </summary>
            END = 3
        }

        #endregion
    }
}
