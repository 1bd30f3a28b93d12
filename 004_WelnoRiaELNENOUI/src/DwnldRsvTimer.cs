/*
 * Runs one repeating Windows Forms timer per reservation ID and raises _TimerEvent with that ID on
 * each tick until Stop is called. Start and Restart both go through start, which first stops and
 * disposes any existing timer, so at most one timer is live. Start clears the retry state, while
 * Restart marks a retry and counts it. The event-argument classes carry the ID and a reservation
 * outcome.
 */
using System;
using System.Windows.Forms;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    internal static class DwnldRsvTimer
    {
        public const int TimerIntervalMaxDays = 24;
        public delegate void TimerEventHandler(DwnldRsvTimerEventArgs e);
        public static event TimerEventHandler _TimerEvent;

        private static System.Windows.Forms.Timer _timer = null;
        private static string _pid = string.Empty;

        private static bool _bRetry = false;
        public static bool Retry
        {
            get { return _bRetry; }
        }

        private static int _retryCnt = 0;
        public static int RetryCnt
        {
            get { return _retryCnt; }
        }

        /// <summary>
        /// Counters are reset after the timer is created, so a Start after two Restarts gives Retry
        /// false and RetryCnt 0.
        /// </summary>
        public static void Start(string pid, int interval)
        {
            start(pid, interval);

            _bRetry = false;
            _retryCnt = 0;

            NMLOG.WriteLog(
                NMLOG.LOGTYPE.NORMAL,
                NMLOG.FUNCTYPE.ELNENO_UI,
                "[通常タイマー起動/PID({0}) interval({1})]",
                pid, interval.ToString());
        }

        public static void Restart(string pid, int interval)
        {
            start(pid, interval);

            _bRetry = true;
            // Counts Restart calls since the last Start: Start, Restart, Restart leaves RetryCnt
            // at 2.
            _retryCnt++;

            NMLOG.WriteLog(
                NMLOG.LOGTYPE.NORMAL,
                NMLOG.FUNCTYPE.ELNENO_UI,
                "[監視タイマー起動/PID({0}) 回数({1}) interval({2})]",
                pid, _retryCnt.ToString(), interval.ToString());
        }

        private static void start(string pid, int interval)
        {
            // Must run before _pid is assigned, because Stop clears _pid; the reverse order would
            // send an empty ID on every tick.
            Stop();

            _timer = new System.Windows.Forms.Timer();
            _pid = pid;

            // Milliseconds; a Windows Forms Timer rejects values of zero or less with
            // ArgumentOutOfRangeException.
            _timer.Interval = interval; // ms

            _timer.Tick += new EventHandler(tick);
            _timer.Start();
        }

        public static void Stop()
        {
            // Cleared even when no timer exists, so a later tick can never report an old ID.
            _pid = string.Empty;

            if (_timer != null)
            {
                // Disposing also stops the timer, so its Tick handler no longer fires.
                _timer.Dispose();
                _timer = null;

                NMLOG.WriteLog(
                    NMLOG.LOGTYPE.NORMAL,
                    NMLOG.FUNCTYPE.ELNENO_UI,
                    "[タイマー停止]");
            }
        }

        private static void tick(object sender, EventArgs e)
        {
            // Fires once every interval with the ID stored by the latest start.
            _TimerEvent(new DwnldRsvTimerEventArgs(_pid));
        }
    }

    public class DwnldRsvTimerEventArgs : EventArgs
    {
        public string PID { get { return _pid; } }

        private string _pid = string.Empty;

        public DwnldRsvTimerEventArgs(string pid)
        {
            _pid = pid;
        }
    }


    public class DwnldRsvEventArgs : EventArgs
    {
        public DWNLDRSV_STATUS STATUS { get { return _status; } }
        private DWNLDRSV_STATUS _status = DWNLDRSV_STATUS.RSV_BACK;

        public enum DWNLDRSV_STATUS
        {
            RSV_SUCCESS,
            RSVDEL_SUCCESS,
            RSV_BACK,
            RSV_FAIL_ALREADY_RSVED,
            RSV_FAIL_NOT_RSVED
        }

        public DwnldRsvEventArgs(DWNLDRSV_STATUS status)
        {
            _status = status;
        }
    }
}
