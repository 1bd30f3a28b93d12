/*
 * Starts the application only when the first argument is a fixed token and the screen runs at
 * exactly 96 DPI. It then registers exception handlers, allows a single instance through a named
 * mutex, requires administrator rights, sets the process error mode and runs MainForm until it
 * closes. A failed DPI, instance or administrator check shows an error message; a wrong argument
 * exits silently. Any exception escaping startup shows an error dialog and is then logged.
 */
using System;
using System.Drawing;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using WelnoRia.ELNENO.UI.Properties;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    static class Program
    {
        /// <summary>
        /// The screen DPI must equal these exactly; 96 is the Windows default at 100% scaling.
        /// </summary>
        const float ElnenoDpiX = 96;
        const float ElnenoDpiY = 96;

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // 起動引数チェック
            if (CheckCommandlineArgs(args) == false)
            {
                return;
            }
            // DPI確認
            if (CheckDpi() == false)
            {
                NmuiUtil.Error(Resources.MSGE102);
                return;
            }
            try
            {
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                Thread.GetDomain().UnhandledException += new UnhandledExceptionEventHandler(Application_UnhandledException);
                // 多重起動禁止
                var mutex = new Mutex(false, Application.ProductName);
                // A zero timeout tests the mutex without waiting, so if another process already
                // holds the mutex named after the product, this returns false at once and MSGE101
                // is shown.
                if (mutex.WaitOne(0, false))
                {
                    if (ExistsAdministrativeRight() == true)
                    {
                        // エラーモード設定 (SEM_FAILCRITICALERRORS | SEM_NOOPENFILEERRORBOX)
                        uint newErrMode = 0x8001;
                        // The previous mode is only logged here and is not restored on exit.
                        uint oldErrMode = NmUtil.NmSetErrorMode(newErrMode);
                        NmuiCtlAcesr.Init();
                        NMLOG.WriteLog(NMLOG.LOGTYPE.Info, NMLOG.FUNCTYPE.Function, "[エラーモード設定/ErrorMode Old:0x" + Convert.ToString(oldErrMode, 16) + " -> New:0x" + Convert.ToString(newErrMode, 16) + "]");

                        // These must run before any window is created, which is why they come just
                        // before MainForm is built.
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new MainForm());
                    }
                    else
                    {
                        NmuiUtil.Error(Resources.MSGE100);
                    }
                }
                else
                {
                    NmuiUtil.Error(Resources.MSGE101);
                }
                // Referencing the mutex after Application.Run keeps it from being collected while
                // the form runs; otherwise its handle could be freed and a second copy could
                // start.
                GC.KeepAlive(mutex);
                mutex.Close();
            }
            catch (OutOfMemoryException ex)
            {
                // Application.Exit is called only when the dialog returns OK, and the exception is
                // logged after the dialog closes.
                if (DialogResult.OK == NmuiUtil.Error(string.Format(Resources.MSGE900, "メモリが不足しています。")))
                {
                    Application.Exit();
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.Function, "[例外]", ex);
            }
            catch (Exception ex)
            {
                if (DialogResult.OK == NmuiUtil.Error(string.Format(Resources.MSGE900, "不明")))
                {
                    Application.Exit();
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.Error, NMLOG.FUNCTYPE.Function, "[例外]", ex);
            }
        }

        /// <summary>
        /// 管理者検証
        /// </summary>
        private static bool ExistsAdministrativeRight()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(identity);

            // With User Account Control active, an administrator running without elevation gets
            // false here.
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// 処理継続不可能なエラー発生時のイベント
        /// </summary>
        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            if (e.Exception != null)
            {
                // The exception is rethrown rather than absorbed, so this handler does not hide
                // the error.
                throw e.Exception;
            }
        }
        /// <summary>
        /// マネージド以外の例外 発生時のイベント
        /// </summary>
        public static void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Objects that are not Exception instances are ignored.
            if (e.ExceptionObject as Exception != null)
            {
                throw (Exception)e.ExceptionObject;
            }
        }

        /// <summary>
        /// 起動引数チェック
        /// </summary>
        private static bool CheckCommandlineArgs(string[] args)
        {
            // cybOZuのIntrospectionによるExeに対するコマンドラインに反応しないようにする。
            // http://support.cybozu.co.jp/ja-jp/manual/703.html
            if (    args    .Length>0
                &&  args[0].CompareTo( "ivan-fpg" )==0
            )	return( true );
            // No arguments, or any other first argument, gives false; arguments after the first
            // are ignored.
            return( false );
        }

        /// <summary>
        /// DPI確認
        /// </summary>
        private static bool CheckDpi()
        {
            // A null window handle yields a Graphics for the whole screen; at 125% scaling DpiX is
            // 120, so the check fails and Main shows MSGE102.
            Graphics mGraphics = Graphics.FromHwnd(new IntPtr(0));

            if (mGraphics.DpiX == ElnenoDpiX &&
                mGraphics.DpiY == ElnenoDpiY)
            { return(true); }
            else
            { return(false); }
        }
    }
}
