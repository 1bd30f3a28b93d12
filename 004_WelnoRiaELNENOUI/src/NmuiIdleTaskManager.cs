/*
 * Defers work to the Windows Forms idle loop. Callers queue a parameterless or one-argument
 * delegate wrapped in a Task, and each Application.Idle event dequeues and runs at most one of
 * them. The static constructor creates the queue and hooks the event before any Enqueue call can
 * run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// Queues tasks and runs one of them each time the UI thread becomes idle.
    /// </summary>

    internal static class NmuiIdleTaskManager
    {
        private static Queue<Task> _taskQueue;

        static NmuiIdleTaskManager()
        {
            _taskQueue = new Queue<Task>();
            Application.Idle += OnIdle;
        }

        public static void Enqueue(Task.IdleEventHandler func)
        {
            _taskQueue.Enqueue((new Task(func)));
        }

        public static void Enqueue(Task.IdleEventHandler1 func, object obj)
        {
            _taskQueue.Enqueue((new Task(func, obj)));
        }
        
        private static void Dispatch()
        {
            // An empty queue makes an idle event do nothing; tasks still queued wait for later
            // idle events, one per event.
            if (_taskQueue.Count > 0)
            {
                var task = _taskQueue.Dequeue();
                task.Execute();
            }
        }

        private static void OnIdle(object s, EventArgs e)
        {
            Dispatch();
        }

    }

}
