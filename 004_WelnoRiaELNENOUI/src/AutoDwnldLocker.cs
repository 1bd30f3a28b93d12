namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// This class manages the locking flag while AutoDownload window is rendering ListView, while the variable is TRUE
    /// </summary>

    internal static class AutoDwnldLocker
    {
        /// <summary>
        /// One flag for the whole process, set and cleared only by callers.
        /// </summary>
        private static bool _bLock;

        public static bool BLock
        {
            get { return _bLock; }
            set { _bLock = value; }
        }

    }
}
