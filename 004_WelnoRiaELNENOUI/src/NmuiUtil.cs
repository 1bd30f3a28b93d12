/*
 * Provides UI helpers: event arguments carrying a success flag, a rolling average over the most
 * recent 50 values, and a static helper class. The helper class formats byte counts with units by
 * repeatedly dividing by 1024, and estimates waiting minutes from a download size. It shows
 * message boxes that are logged first and that hold AutoDwnldLocker.BLock true while they are
 * open. It also tests exception error codes by prefix. CancelSuspend and BackSuspend share a
 * static flag, so BackSuspend calls through only after an earlier CancelSuspend.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WelnoRia.ELNENO.UI.Properties;
using WelnoRia.ELNENO.Util;


namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// 完了イベントの引数を表すクラス
    /// </summary>
    public class CompleteEventArgs : EventArgs
    {

        /// <summary>
        /// Assigned only by the constructor and exposed without a setter, so the flag is fixed for
        /// each instance.
        /// </summary>
        private bool _bOK = false;                  //! <summary>是非</summary>    
        public bool OK
        {
            get
            {
                return _bOK;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="OK">是非</param>
        public CompleteEventArgs(bool OK)
        {
            _bOK = OK;
        }

    }

    /// <summary>
    /// 平均値算出クラス
    /// </summary>
    public class Average
    {
        /// <summary>
        /// Holds the newest values in arrival order, with at most ELEMENT_NUM of them; the const
        /// can be used here even though it is declared below.
        /// </summary>
        private System.Collections.Generic.Queue<UInt64> _items = new System.Collections.Generic.Queue<UInt64>(ELEMENT_NUM);
        private const int ELEMENT_NUM = 50;

        /// <summary>
        /// 値存储
        /// </summary>
        /// <param name="item">値</param>
        public void add(UInt64 item)
        {
            // Once 50 values are held, the oldest is dropped before the new one is enqueued; for
            // example, the 51st add removes the first value added.
            if (_items.Count >= ELEMENT_NUM)
                _items.Dequeue();

            _items.Enqueue(item);
        }

        /// <summary>
        /// 値获取
        /// </summary>
        /// <returns>平均値</returns>
        public UInt64 get()
        {
            // The sum is kept in UInt64 and then divided as an integer, so the average is
            // truncated: values 1 and 2 give 3 / 2 = 1.
            UInt64 sum = 0;
            foreach (var val in _items)
            {
                sum += val;
            }

            return sum / (UInt64)_items.Count;
        }

        /// <summary>
        /// 値初期化
        /// </summary>
        public void clear()
        {
            _items.Clear();
        }
    }

    /// <summary>
    /// NMU I用のユーティリティクラス。
    /// </summary>
    internal static class NmuiUtil
    {
        #region 定数

        /// <summary>
        /// Used as the threshold for moving up a unit, while KB is the divisor; a value from 1000
        /// to 1023 of one unit is therefore shown as less than 1.0 of the next unit.
        /// </summary>
        private const int KB_BPS = 1000;
        private const int KB = 1024;

        // [REQ305]向け追加仕様 START
        //! <summary>ダウンロード速度（Mbps）</summary>
        private const int DwnldMbps = 12;
        //! <summary>SD保存速度（Mbps）</summary>
        private const int SdSaveMbps = 80;
        // [REQ305]向け追加仕様 END

        public const int MB = 1048576;
        //! <summary>GB値</summary>
        public const int GB = 1073741824;
        
        //! <summary>接続ドライブ一覧列名（ニックネーム）</summary>
        public const string SdLstNicknameColumnName = "ニックネーム";
        //! <summary>接続ドライブ一覧列名（ドライブ）</summary>
        public const string SdLstDriveColumnName = "ドライブ";

        //! <summary>接続ドライブ一覧列幅（ニックネーム）</summary>
        public const int SdLstNicknameColumnWidth = 283;
        //! <summary>接続ドライブ一覧列幅（ドライブ）</summary>
        public const int SdLstDriveColumnWidth = 60;
       
        //! <summary>ラベル（ダウンロード先）</summary>
        public const string LblDwnldFolder = "ダウンロード先";
        //! <summary>ラベル（一時ファイル保存先）</summary>
        public const string LblTmpFolder = "一時ファイル保存先";
        //! <summary>ラベル（ダウンロード先および一時ファイル保存先）</summary>
        public const string LblDwnldTmpFolder = "ダウンロード先および一時ファイル保存先";
       
        //! <summary>使用できない文字（ニックネーム）</summary>
        public const string ForbiddenCharsOfNickname = "[ \\\\ / : * ? \" < > | ]";
        #endregion 定数

        //! <summary>サイズ単位</summary>
        private static string[] _strSizeUnits = new string[] { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// サイズを文字列に変換します。
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <returns>単位付きのサイズ文字列</returns>
        public static string GetFormatSizeString(ulong size)
        {
            // Trace for 1,500,000: divided by 1024 gives 1464.84 (KB), which is still at least
            // 1000; divided again gives 1.43 (MB). This is truncated to 1.4 and gives "  1.4MB".
            // The "##0.0" format padded to 5 characters keeps columns aligned. An index past TB
            // shows "-".
            int unitIndex = 0;
            double dSize = size;
            while (dSize >= KB_BPS)
            {
                dSize /= KB;
                unitIndex++;
            }
            dSize = ToRoundDown(dSize, 1);
            return string.Format("{0}{1}",
                dSize.ToString("##0.0").PadLeft(5),
                (unitIndex < _strSizeUnits.Length ? _strSizeUnits[unitIndex] : "-"));
        }
        
        /// <summary>
        /// 処理ブロックに最もふさわしいサイズを計算します。
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <returns>処理ブロック</returns>
        public static ulong GetProperlySizedBlock(float size)
        {
            // Returns the power of 1024 for the unit GetFormatSizeString would pick: 1,500,000
            // gives 1048576, and anything under 1000 gives 1. Pass the result to ConvertToUnit and
            // ConvertToSize so that the label and the divisor match.
            ulong result = 1;
            while (size >= KB_BPS)
            {
                size /= KB;
                result *= KB;
            }
            return result;
        }

        /// <summary>
        /// 処理ブロックの単位を取得します。
        /// </summary>
        /// <param name="block">処理ブロック</param>
        /// <returns>単位</returns>
        public static string ConvertToUnit(ulong block)
        {
            // Maps a block back to its unit. 1048576 becomes 1024, which is at least 1000, then 1,
            // giving index 2 and "MB". 1024 gives "KB", and 1 gives "B".
            int unitIndex = 0;
            while (block >= KB_BPS)
            {
                block /= KB;
                unitIndex++;
            }
            if (unitIndex >= _strSizeUnits.Length)
            {
                return "-";
            }
            return _strSizeUnits[unitIndex];
        }


        /// <summary>
        /// サイズを文字列に変換します。
        /// </summary>
        /// <param name="block">処理ブロック</param>
        /// <param name="size">サイズ</param>
        /// <returns>サイズ文字列</returns>
        public static string ConvertToSize(ulong block, double size)
        {
            // A zero block skips the division and shows the size unscaled. Example: block 1048576
            // and size 1,500,000 give 1.43, which is truncated to "  1.4".
            if (block != 0)
            {
                size /= block;
            }
            size = ToRoundDown(size, 1);
            return string.Format(
                "{0}",
                size.ToString("##0.0").PadLeft(5));
        }
        
        /// <summary>
        /// ダウンロード終了待ち時間を算出します。
        /// </summary>
        /// <param name="dwnldSize">ダウンロードサイズ</param>
        /// <returns>時間（分）</returns>
        public static ulong GetDwnldMinutes(ulong dwnldSize)
        {
            // Integer division in two steps truncates each time: 180,000,000 gives 120, then 2
            // minutes. Any size under 90,000,000 gives 0, which is raised to 1, so the result is
            // at least one minute.
            ulong min = dwnldSize / 1500000 / 60;
            if (min == 0)
            {
                min = 1;
            }
            return min;
        }
        
        // [REQ305]向け追加仕様 START
        /// <summary>
        /// SD保存終了待ち時間を算出します。
        /// </summary>
        /// <param name="dwnldSize">ダウンロードサイズ</param>
        /// <returns>時間（分）</returns>
        public static ulong GetSdSaveMinutes(ulong dwnldSize)
        {
            // Integer steps with no minimum, so sizes under 314,572,800 give 0. Example:
            // 629,145,600 times 2 is 1,258,291,200; divided by 10485760 that is 120, and divided
            // by 60 it is 2.
            ulong min = dwnldSize * 2 / 10485760 / 60;// ダウンロードサイズ*2/10MBps(80Mbps)/60

            return min;
        }

        /// <summary>
        /// SD保存終了待ち時間を算出します。アップデート用
        /// </summary>
        /// <param name="dwnldSize">  ダウンロードサイズ</param>
        /// <returns>時間（分）</returns>
        public static ulong GetSdSaveMinutesAllMap(ulong dwnldSize)
        {
            // Computed in double and floored once at the end, so unlike its neighbours nothing is
            // truncated midway. Example: 629,145,600 times 1.4 is 880,803,840, which gives 84,
            // then 1.4, then 3.5 after the factor 2.5, and finally 3.
            ulong min = (ulong)Math.Floor((dwnldSize * 1.4) / 10485760 / 60 * 2.5);// ダウンロードサイズ*1.4/10MBps(80Mbps)/60*2.5

            return min;
        }

        /// <summary>
        /// SD保存終了待ち時間を算出します。差分チェック用
        /// </summary>
        /// <param name="dwnldSize">  ダウンロードサイズ</param>
        /// <returns>時間（分）</returns>
        public static ulong GetSdSaveMinutesDifMap(ulong dwnldSize)
        {
            // The integer steps truncate before the multiplication by 3, so results are always
            // multiples of 3. Example: 629,145,600 gives 2, then 6. Sizes under 314,572,800 give
            // 0.
            ulong min = dwnldSize * 2 / 10485760 / 60 * 3;

            return min;
        }

        // [REQ305]向け追加仕様 END

        /// <summary>
        /// 値を指定の桁数で切り捨てます。
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="digits">桁数。1の場合、小数点第1位までの値で切り捨てます。</param>
        /// <returns>切り捨て後の値</returns>
        private static double ToRoundDown(double value, int digits)
        {
            // Truncates toward zero at the given number of decimal places. Positive values use
            // Floor and others use Ceiling: 1.49 gives 14.9, then 14, then 1.4; -1.49 gives -14.9,
            // then -14, then -1.4.
            double r = Math.Pow(10, digits);
            if (value > 0)
            {
                return Math.Floor(value * r) / r;
            }
            return Math.Ceiling(value * r) / r;
        }
        
        /// <summary>
        /// エラーダイアログを表示します。
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="text">文字列</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Error(IWin32Window owner, string text)
        {
            // The raw text is logged before FormatErrCode reshapes it. BLock stays true while the
            // modal dialog is open. The finally block sets it back to false even if Show throws.
            NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.GUI, "[エラー:\r\n{0}\r\n]", text);
            AutoDwnldLocker.BLock = true;

            try
            {
                // Error text is passed through FormatErrCode, and the dialog is owned by the given
                // window.
                return MessageBox.Show(owner, FormatErrCode(text), Resources.Application_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            finally
            {
                AutoDwnldLocker.BLock = false;
            }
        }
        /// <summary>
        /// エラーダイアログを表示します。
        /// </summary>
        /// <param name="text">文字列</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Error(string text)
        {
            // Same as the owner overload, except the dialog has no explicit owner window.
            NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.GUI, "[エラー:\r\n{0}\r\n]", text);
            AutoDwnldLocker.BLock = true;
            
            try
            {
                return MessageBox.Show(FormatErrCode(text), Resources.Application_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
               
            }
            finally
            {
                AutoDwnldLocker.BLock = false;
            }
        }

        /// <summary>
        /// 警告ダイアログを表示します。
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="text">文字列</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Warning(IWin32Window owner, string text)
        {
            // Warnings are also reformatted by FormatErrCode.
            NMLOG.WriteLog(NMLOG.LOGTYPE.WARN, NMLOG.FUNCTYPE.GUI, "[警告:\r\n{0}\r\n]", text);
            AutoDwnldLocker.BLock = true;
            
            try
            {
                return MessageBox.Show(owner, FormatErrCode(text), Resources.Application_Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                AutoDwnldLocker.BLock = false;
            }
        }

        /// <summary>
        /// 情報ダイアログを表示します。
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="text">文字列</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Information(IWin32Window owner, string text)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.GUI, "[情報:\r\n{0}\r\n]", text);
            AutoDwnldLocker.BLock = true;
          
            try
            {
                // Information text is shown as given, without FormatErrCode.
                return MessageBox.Show(owner, text, Resources.Application_Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                AutoDwnldLocker.BLock = false;
            }
        }

        /// <summary>
        /// 質問ダイアログを表示します。
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="text">文字列</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Question(IWin32Window owner, string text)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.GUI, "[確認:\r\n{0}\r\n]", text);
            AutoDwnldLocker.BLock = true;

            try
            {
                // The Cancel button (Button2) is the default, so pressing Enter returns Cancel
                // rather than OK.
                return MessageBox.Show(owner, text, Resources.Application_Name, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            }
            finally
            {
                AutoDwnldLocker.BLock = false;
            }
        }
        /// <summary>
        /// Same as the two-argument Question, but the caller chooses which button is the default.
        /// </summary>
        public static DialogResult Question(IWin32Window owner, string text, MessageBoxDefaultButton defaultButton)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.GUI, "[確認:\r\n{0}\r\n]", text);
            AutoDwnldLocker.BLock = true;

            try
            {
                return MessageBox.Show(owner, text, Resources.Application_Name, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, defaultButton);
            }
            finally
            {
                AutoDwnldLocker.BLock = false;
            }
        }

        // [REQ102] START
        /// <summary>
        /// ダウンロード先および一時ファイル保存先ラベル文字列を取得します。
        /// </summary>
        /// <param name="list">文字列リスト</param>
        /// <returns>ダウンロード先および一時ファイル保存先ラベルに表示する文字列</returns>
        public static string GetLblSettingFolder(List<string> list)
        {
            // Joins the items with "および" only between them: ["A","B","C"] gives "AおよびBおよびC", one
            // item is returned as is, and an empty list gives an empty string.
            string retStr = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                retStr += list[i];

                if (i + 1 < list.Count)
                {
                    retStr += "および";
                }
            }
            return retStr;
        }
        // [REQ102] END

        /// <summary>
        /// SDリスト表示(ニックネーム&Drive)名前順ソートを行う
        /// </summary>
        /// <param name="list">SDリストｺﾝﾄﾛｰﾙ</param>
        /// <param name="nicknameColumn">Nickname列ｲﾝﾃﾞｯｸｽ</param>
        /// <param name="driveColumn">Drive列ｲﾝﾃﾞｯｸｽ</param>
        public static void AscendingSort(ListView list, int nicknameColumn, int driveColumn)
        {
            // Setting ListViewItemSorter makes the ListView sort with this comparer; the column
            // indices are passed to the comparer.
            list.ListViewItemSorter = new SdListViewItemComparer(nicknameColumn, driveColumn);
        }

        /// <summary>
        /// 日時情報を指定した書式で
        /// 文字列化して返す.
        /// </summary>
        /// <param name="dt">日時情報(DateTime)</param>
        /// <returns>指定した書式の文字列化した日時情報</returns>
        public static string GetDateTimeString(DateTime dt)
        {
            // In a custom format string, "/" and ":" are replaced by the current culture's date
            // and time separators. HH is the 24-hour clock.
            return dt.ToString("yyyy/MM/dd HH:mm");
        }

        // [REQ305]ダウンロード予約対応 Start
        /// <summary>
        /// 送信したモバイル機器側でビジーのためダウンロードできない場合のエラーかどうか調べる
        /// </summary>
        /// <param name="nmex">例外</param>
        /// <returns>該当する場合true</returns>
        public static bool IsDwnldRsvErr(NMException nmex)
        {
            // Any error code that begins with "R051" counts, whatever follows it.
            if (nmex.ErrCode.StartsWith("R051"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 詳細なエラーコードを含むサーバエラーコードのフォーマットを作成
        /// </summary>
        /// <param name="text">文字列</param>
        /// <returns>整形後の文字列</returns>
        private static string FormatErrCode(string text)
        {
            // Inserts a line break and full-width spaces before the first "[" only, so the
            // bracketed detail appears on its own indented line. Text with no "[" is returned
            // unchanged.
            int index = text.IndexOf("[");
            if (index != -1)
            {
                text = text.Insert(index, "\r\n　　　　　　　 ");
            }

            return text;
        }
        // [REQ305]ダウンロード予約対応 End

        // [REQ305] 追加仕様 START 

        private static bool bCancelSuspend = false;
        
        /// <summary>
        /// The flag is set so that BackSuspend knows there is a cancellation to undo. Calling this
        /// again only sets the flag again.
        /// </summary>
        public static void CancelSuspend()
        {
            bCancelSuspend = true;
            NmPCInformation.CancelSuspend();
        }
        public static void BackSuspend()
        {
            // Undoes the cancellation at most once per CancelSuspend, because the flag is cleared
            // after the call; a second BackSuspend does nothing.
            if (bCancelSuspend)
            {
                NmPCInformation.BackSuspend();
                bCancelSuspend = false;
            }
        }
        // [REQ305] 　追加仕様 END 
        
        /// <summary>
        /// R061系エラーの場合、サーバエラーコードを取得する
        /// </summary>
        /// <param name="nmex">例外</param>
        /// <returns>サーバエラーコード。該当しない場合null</returns>
        public static string GetRegistDevStartNmexErr(NMException nmex)
        { 
            // Only error codes that start with "R061" return the server code; for every other code
            // the result is null, and callers must check for it.
            if (nmex.ErrCode.StartsWith("R061"))
            {
                return nmex.ServerErrCode;
            }
            return null;
        }
    }
}
