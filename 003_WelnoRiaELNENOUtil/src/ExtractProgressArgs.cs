/*
 * Carries extraction progress to event handlers: a process type, overall byte counts for the whole
 * archive, and the name and byte counts of the entry currently being extracted. The parameterless
 * constructor gives an idle state, while the other copies six values as given. Every property is
 * settable, so a handler can read the values and a sender can update them. The overall counts are
 * unsigned 64-bit while the per-file counts are signed 64-bit, so a ratio across the two pairs
 * needs a conversion.
 */
using System;
using System.Windows.Forms;
using Ionic.Zip;

namespace WelnoRia.ELNENO.Util
{
    /// <summary>解凍通知時のイベントクラス</summary>
    public class ExtractProgressArgs : EventArgs
    {
        /// <summary>コンストラクタ</summary>
        public ExtractProgressArgs()
        {
            // The idle state is process type NONE with zero counts and an empty name, so a handler
            // can read the name without a null check.
            this.ProcType = NmZip.EXTRACT_PROCESS_TYPE.NONE;
            this.UnzipTotalSize = 0;
            this.UnzipNowSize = 0;
            this.UnzipNowFileName = "";
            this.UnzipTotalSizeNowFile = 0;
            this.UnzipNowSizeNowFile = 0;
        }
        /// <summary>コンストラクタ</summary>
        /// <param name="procType">処理種別</param>
        /// <param name="unzipTotalSize">展開中のデータの総バイト数</param>
        /// <param name="unzipNowSize">現在処理したバイト数</param>
        /// <param name="unzipNowFileName">現在展開中のファイルの名前</param>
        /// <param name="unzipTotalSizeNowFile">現在のファイルの総バイト数</param>
        /// <param name="unzipNowSizeNowFile">現在のファイルの解凍中のバイト数</param>
        public ExtractProgressArgs(NmZip.EXTRACT_PROCESS_TYPE procType,
                                    ulong unzipTotalSize,
                                    ulong unzipNowSize,
                                    string unzipNowFileName,
                                    long unzipTotalSizeNowFile,
                                    long unzipNowSizeNowFile)
        {
            // Nothing is validated here: a current count above its total, or a null file name, is
            // stored as passed.
            this.ProcType = procType;
            this.UnzipTotalSize = unzipTotalSize;
            this.UnzipNowSize = unzipNowSize;
            this.UnzipNowFileName = unzipNowFileName;
            this.UnzipTotalSizeNowFile = unzipTotalSizeNowFile;
            this.UnzipNowSizeNowFile = unzipNowSizeNowFile;
        }
        /// <summary>処理種別</summary>
        public NmZip.EXTRACT_PROCESS_TYPE ProcType { get; set;}
        /// <summary>展開中のデータの総バイト数</summary>
        public ulong UnzipTotalSize { get; set; }
        /// <summary>現在処理したバイト数</summary>
        public ulong UnzipNowSize { get; set; }
        /// <summary>現在展開中のファイルの名前</summary>
        public string UnzipNowFileName { get; set; }
        /// <summary>現在のファイルの総バイト数</summary>
        public long UnzipTotalSizeNowFile { get; set; }
        /// <summary>現在のファイルの解凍中のバイト数</summary>
        public long UnzipNowSizeNowFile { get; set; }
    }
}
