/*
 * Wraps either a parameterless delegate or a one-argument delegate with its stored argument, so
 * NmuiIdleTaskManager can queue the call and run it later through Execute.
 */
namespace WelnoRia.ELNENO.UI
{
    internal class Task
    {
        internal delegate void IdleEventHandler();
        internal delegate void IdleEventHandler1(
                               object obj);
        private IdleEventHandler _func;
        private IdleEventHandler1 _func1;
        private object _obj1;

        public Task(IdleEventHandler func)
        {
            _func = func;
        }

        public Task(IdleEventHandler1 func, object obj)
        {
            _func1 = func;
            _obj1 = obj;
        }

        public void Execute()
        {
            // Each delegate field is cleared after its call, so running the same Task again does
            // nothing.
            if (_func != null)
            {
                _func();
                _func = null;
            }

            if (_func1 != null)
            {
                _func1(_obj1);
                _func1 = null;
            }
        }
    }

}
