/*
 * Holds process-wide settings for downloads, map expansion, applying updates, database update
 * blocks and automatic downloads as static fields. Each field starts at the default written in its
 * initializer and is read or replaced only through a matching get/set property. Because the
 * storage is static, a value assigned anywhere is what every later reader of the class sees until
 * it is assigned again. Nothing here loads values from a file or validates them, so any int or
 * long, including zero or a negative number, is stored and returned unchanged.
 */
namespace WelnoRia.ELNENO.Ctl
{
    /// <summary>設定情報</summary>
    public static class ConfigInfo
    {
        /// <summary>ダウンロードの再開 default=true</summary>
        private static bool _resumeDownload = true;
        /// <summary>ダウンロードの再開 default=true</summary>
        public static bool ResumeDownload {
            set {
                // Only this flag changes; the separate size thresholds in ResumeSizePrg and
                // ResumeSizeMap keep whatever values they already hold.
                _resumeDownload = value;
            }
            get {
                return _resumeDownload;
            }
        }

        /// <summary>通信リトライ回数 default=3</summary>
        private static int _communicateRetryCnt = 3;
        /// <summary>通信リトライ回数 default=3</summary>
        public static int CommunicateRetryCnt {
            set {
                // Counts are plain ints with no lower bound, so an assigned 0 or -1 is stored and
                // returned by the getter exactly as given.
                _communicateRetryCnt = value;
            }
            get {
                return _communicateRetryCnt;
            }
        }

        /// <summary>リトライ間隔 default=3000(ms)</summary>
        private static int _retryInterval = 3000;
        /// <summary>リトライ間隔 default=3000(ms)</summary>
        public static int RetryInterval {
            set {
                // The value is kept in milliseconds with no conversion on set or get; the default
                // 3000 is 3 seconds.
                _retryInterval = value;
            }
            get {
                return _retryInterval;
            }
        }

        /// <summary>ダウンロードの再開 プログラム時サイズ default=1000000</summary>
        private static long _resumeSizePrg = 1000000;
        /// <summary>ダウンロードの再開 プログラム時サイズ default=1000000</summary>
        public static long ResumeSizePrg {
            set {
                // Held as long rather than int, so a threshold above int.MaxValue (2,147,483,647)
                // can be stored here, unlike the disk-space settings below.
                _resumeSizePrg = value;
            }
            get {
                return _resumeSizePrg;
            }
        }

        /// <summary>ダウンロードの再開 地図時サイズ default=1000000</summary>
        private static long _resumeSizeMap = 1000000;
        /// <summary>ダウンロードの再開 地図時サイズ default=1000000</summary>
        public static long ResumeSizeMap {
            set {
                // Kept apart from ResumeSizePrg, so map and program packages can be given
                // different thresholds even though both start at the same default.
                _resumeSizeMap = value;
            }
            get {
                return _resumeSizeMap;
            }
        }

        /// <summary>地図のリトライ回数 default=3</summary>
        private static int _mapSDRetryCnt = 3;
        /// <summary>地図のリトライ回数 default=3</summary>
        public static int MapSDRetryCnt {
            set {
                // Map expansion has its own retry count and interval, independent of
                // CommunicateRetryCnt and RetryInterval, so changing one group leaves the other
                // alone.
                _mapSDRetryCnt = value;
            }
            get {
                return _mapSDRetryCnt;
            }
        }

        /// <summary>地図の最大展開数 default=1000</summary>
        private static int _maxMapSDCnt = 1000;
        /// <summary>地図の最大展開数 default=1000</summary>
        public static int MaxMapSDCnt {
            set {
                _maxMapSDCnt = value;
            }
            get {
                return _maxMapSDCnt;
            }
        }

        /// <summary>地図のリトライ間隔 default=3000(ms)</summary>
        private static int _mapSDRetryInterval = 3000;
        /// <summary>地図のリトライ間隔 default=3000(ms)</summary>
        public static int MapSDRetryInterval {
            set {
                _mapSDRetryInterval = value;
            }
            get {
                return _mapSDRetryInterval;
            }
        }

        /// <summary>地図ダウンロードの最小空きディスク容量(byte) default=60000000</summary>
        private static int _minFreeSpaceDowmload = 60000000;
        /// <summary>地図ダウンロードの最小空きディスク容量(byte) default=60000000</summary>
        public static int MinFreeSpaceDowmload {
            set {
                // Stored as int, so the largest value that can be set is 2,147,483,647 bytes
                // (about 2 GiB); the default 60000000 bytes is 60000000 / 1048576 ≈ 57.2 MiB.
                _minFreeSpaceDowmload = value;
            }
            get {
                return _minFreeSpaceDowmload;
            }
        }

        /// <summary>地図ダウンロードの途中展開の最小空きディスク容量(byte) default=150000000</summary>
        private static int _minFreeSpaceTemp = 150000000;
        /// <summary>地図ダウンロードの途中展開の最小空きディスク容量(byte) default=150000000</summary>
        public static int MinFreeSpaceTemp {
            set {
                // The default 150000000 bytes is 150000000 / 1048576 ≈ 143 MiB; this value is
                // subject to the same int upper limit as MinFreeSpaceDowmload.
                _minFreeSpaceTemp = value;
            }
            get {
                return _minFreeSpaceTemp;
            }
        }

        /// <summary>適用のリトライ回数 default=3</summary>
        private static int _mapUpdateRetryCnt = 3;
        /// <summary>適用のリトライ回数 default=3</summary>
        public static int MapUpdateRetryCnt {
            set {
                _mapUpdateRetryCnt = value;
            }
            get {
                return _mapUpdateRetryCnt;
            }
        }

        /// <summary>適用のリトライ間隔 default=3000(ms)</summary>
        private static int _mapUpdateRetryInterval = 3000;
        /// <summary>適用のリトライ間隔 default=3000(ms)</summary>
        public static int MapUpdateRetryInterval {
            set {
                _mapUpdateRetryInterval = value;
            }
            get {
                return _mapUpdateRetryInterval;
            }
        }

        /// <summary>DB更新のブロック最大数 default=2500</summary>
        private static int _dbUpdateSize = 2500;
        /// <summary>DB更新のブロック最大数 default=2500</summary>
        public static int DbUpdateSize {
            set {
                // This is a count of blocks rather than a byte size; the default 2500 stays in
                // place until a caller assigns a new value.
                _dbUpdateSize = value;
            }
            get {
                return _dbUpdateSize;
            }
        }

        /// <summary>最大ファイル名長(パス名を含めたファイル名長) default=100</summary>
        private static int _maxPathLength = 100;
        /// <summary>最大ファイル名長(パス名を含めたファイル名長) default=100</summary>
        public static int MaxPathLength {
            set {
                // The limit is only stored here; this class does not check any real path against
                // it.
                _maxPathLength = value;
            }
            get {
                return _maxPathLength;
            }
        }

        /// <summary>自動ダウンロードのチェック間隔(分) default=60</summary>
        private static int _autoDwnldChkInterval = 60;
        /// <summary>自動ダウンロードのチェック間隔(分) default=60</summary>
        public static int AutoDwnldChkInterval {
            // The unit here is minutes, unlike the millisecond retry intervals: the default 60 is
            // one hour, which is 3,600,000 ms.
            set { _autoDwnldChkInterval = value; }
            get { return _autoDwnldChkInterval; }
        }

        /// <summary>自動ダウンロードのチェック回数 default=30</summary>
        private static int _autoDwnldChkCnt = 30;
        /// <summary>自動ダウンロードのチェック回数 default=30</summary>
        public static int AutoDwnldChkCnt {
            set {
                _autoDwnldChkCnt = value;
            }
            get {
                return _autoDwnldChkCnt;
            }
        }

        /// <summary>自動ダウンロードの過去適用済みパッケージを残す日数 default=24(日)</summary>
        private static int _autoDwnldMaxDays = 24;
        /// <summary>自動ダウンロードの過去適用済みパッケージを残す日数 default=24(日)</summary>
        public static int AutoDwnldMaxDays {
            set {
                // Counted in whole days, a unit no other setting in this class uses.
                _autoDwnldMaxDays = value;
            }
            get {
                return _autoDwnldMaxDays;
            }
        }

        /// <summary>ダウンロード管理エラー時リトライ回数 default=3</summary>
        private static int _dlmgrErrRetryCnt = 3;
        /// <summary>ダウンロード管理エラー時リトライ回数 default=3</summary>
        public static int DlmgrErrRetryCnt {
            set {
                _dlmgrErrRetryCnt = value;
            }
            get {
                return _dlmgrErrRetryCnt;
            }
        }

        /// <summary>ダウンロード管理エラー時リトライ間隔 default=1000(ms)</summary>
        private static int _dlmgrErrInterval = 1000;
        /// <summary>ダウンロード管理エラー時リトライ間隔 default=1000(ms)</summary>
        public static int DlmgrErrInterval {
            set {
                // The default 1000 ms is one second, a third of the 3000 ms used by the other
                // retry intervals.
                _dlmgrErrInterval = value;
            }
            get {
                return _dlmgrErrInterval;
            }
        }

    }
}
