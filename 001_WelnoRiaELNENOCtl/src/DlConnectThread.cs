/*
 * Sends a periodic connect notification. DownloadConnect creates a System.Threading.Timer that
 * calls ConnectNotice every ConnectInterval minutes on a pool thread, then blocks its caller in a
 * one-second polling loop until _threadExec turns false. RequestStop, called from another thread,
 * disposes the timer, clears _noticeExec so timer callbacks already queued skip the call, waits a
 * second, then clears _threadExec to release the loop. ConnectNotice forwards each tick to
 * DlMgrMngIns.DownloadConnect and disposes the timer on any exception, which stops further ticks
 * while the loop keeps waiting.
 */
using System;
using WelnoRia.ELNENO.Util;
using System.Threading;

namespace WelnoRia.ELNENO.Ctl {

    public class DlConnectThread {

        private const string STR_CLASSNAME = "DlConnectThread";
        private const string STR_EXCEPTION_STRING = ":例外発生";
        /// <summary>
        /// Turns minutes into milliseconds: a ConnectInterval of 5 gives a due time and period of
        /// 300000 ms, so the first notice fires one full interval after start.
        /// </summary>
        private const int MSEC = 60000;
        private MapSDInfo _mapSDInstance;
        private int _connectInterval;
        private Timer _threadTmr;
        /// <summary>
        /// Only RequestStop clears this, which ends the wait loop in DownloadConnect.
        /// </summary>
        private bool _threadExec = true;
        /// <summary>
        /// Read on every tick, so a callback that starts after RequestStop does no work.
        /// </summary>
        private bool _noticeExec = true;

        //===========================================================
        // コンストラクタ
        //===========================================================
        public DlConnectThread(MapSDInfo mapSDInfo) {
            _mapSDInstance = mapSDInfo;
            // The interval is read once here, so later changes to it do not reach an already
            // running timer.
            _connectInterval = mapSDInfo.DlMgrMngIns.DlInfoIns.ConnectInterval;
        }

        //===========================================================
        // 接続通知開始
        //===========================================================
        public void DownloadConnect()
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.NONE, "DlConnectThread:DownloadConnect() call.");
            try {
                NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.NONE, "接続通知スレッドを開始します。");

                // タイマの初期化
                _threadTmr = new Timer(ConnectNotice, // イベントハンドラの登録
                                        null,
                                        _connectInterval * MSEC,
                                        _connectInterval * MSEC);
                NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.NONE, "接続通知間隔を[{0}]分に設定します。", _connectInterval.ToString());

                // 割り込み応答待ち (1秒毎の判定)
                while (_threadExec) {
                    // Keeping the caller here lets the finally block dispose the timer only after
                    // a stop request.
                    Thread.Sleep(1000);
                }
                NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.NONE, "接続通知スレッドを終了しました。");

            } catch (Exception ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE, "接続通知開始で異常を検出しました。");
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE, STR_CLASSNAME + ":DownloadConnect()" + STR_EXCEPTION_STRING, ex);
                return;
            } finally {
                // The field stays null if the Timer constructor threw, for example on a negative
                // interval.
                if (_threadTmr != null) {
                    _threadTmr.Dispose();
                }
            }

        }

        //===========================================================
        // 切断要求
        //===========================================================
        public void RequestStop() {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.NONE, "DlConnectThread:RequestStop() call.");
            try {
                if (_threadTmr != null) {
                    _threadTmr.Dispose();
                }
                // Cleared before the wait so an in-flight tick can finish and no new tick sends.
                _noticeExec = false;
                // 現在送信中のメッセージが処理されるまで待つ
                System.Threading.Thread.Sleep(1000);
                _threadExec = false;
            } catch (Exception ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE, "接続通知終了で異常を検出しました。");
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE, STR_CLASSNAME + ":RequestStop()" + STR_EXCEPTION_STRING, ex);
                return;
            } finally {
                if (_threadTmr != null) {
                    // The timer may already be disposed by the try block or by ConnectNotice, and
                    // Timer.Dispose accepts repeated calls.
                    _threadTmr.Dispose();
                }
            }
        }

        public void ConnectNotice(object state) {
            NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.NONE, "DlConnectThread:ConnectNotice() call.");
            try {
                if (_noticeExec ) {
                    NMLOG.WriteLog(NMLOG.LOGTYPE.NONE, NMLOG.FUNCTYPE.NONE, "接続通知を通知します。");
                    _mapSDInstance.DlMgrMngIns.DownloadConnect();

                }
            } catch (NMException nmEx) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE, "接続通知で異常を検出しました。[NMException]");
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE, STR_CLASSNAME + ":ConnectNotice()" + STR_EXCEPTION_STRING, nmEx);

                // This only stops future ticks, and DownloadConnect still waits until RequestStop
                // is called.
                if (_threadTmr != null) {
                    _threadTmr.Dispose();
                }

            } catch (Exception ex) {
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE, "接続通知で異常を検出しました。[Exception]");
                NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.NONE, STR_CLASSNAME + ":ConnectNotice()" + STR_EXCEPTION_STRING, ex);

                if (_threadTmr != null) {
                    _threadTmr.Dispose();
                }

            }
            return;
        }

    }

}
