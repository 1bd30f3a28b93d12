/*
 * Runs at most one launcher per session: if an earlier instance holds the named mutex, a new one
 * exits at once; otherwise Launcher.Execute runs, and any exception it throws is shown in a
 * dialog.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Threading;

#endregion

namespace WelnoRia.Launcher
{
    static class Program
    {
        static Mutex _mutex;
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {

			try
			{
				//↓↓Cncm00655対応↓↓
				//アプリケーションの2重起動防止処理を追加
				_mutex = new Mutex(false, @"WelnoRia.Launcher");

				if (!_mutex.WaitOne(0, false))
				{
					return;
				}
				Launcher launcher = new Launcher();
				launcher.Execute(args);
			}
			catch(ApplicationException aex)
			{
				// ApplicationException messages are codes such as L06001, so they are shown as the
				// detail code; other exceptions show their message as the cause.
				MessageBox.Show("ValroTia Updaterを起動できませんでした。\r\n" +
				       			"詳細コード：" + aex.Message,
				               "WelnoRia",
				               MessageBoxButtons.OK,
				               MessageBoxIcon.Hand);
			}
			catch (Exception ex) 
			{
				MessageBox.Show("ValroTia Updaterを起動できませんでした。\r\n" +
				       			"要因：" + ex.Message,
				               "WelnoRia",
				               MessageBoxButtons.OK,
				               MessageBoxIcon.Hand);
			}
			finally
			{
				_mutex.Close();
			}
			//↑↑Cncm00655対応↑↑
        }
    }
}
