/*
 * An exception that carries an error code string, a kind from ERRKIND, a list of extra info
 * strings and a server error code. Callers pick the constructor that matches what they know. Any
 * value a constructor does not set keeps its field default. Only the constructor taking sErr gives
 * the base Message text; every other one passes an empty string.
 */
using System;
using System.Collections.Generic;

namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// リモートアクセスユーティリティのエラークラス.
    /// </summary>
    public class NMException: Exception
    {
        /// <summary>
        /// Stored as a short. Each alias below shares the number of one base kind, so comparing
        /// ErrKind against an alias is the same as comparing against that base kind.
        /// </summary>
        public enum ERRKIND : short { 
			MEMORYEXCEPTION = 1,
			IOEXCEPTION = 2,
			SDWRITEERROR = 3,
			WRITELIMIT = 4,
            SRVRETRY = 5,
            // 比較される種別（投げる側と同じ値）
            FOLACCE = 6,                    // フォルダにアクセス（書込み）できない
            DETECT_COLLISION_SVGFOLDER = 7, // SDの登録情報がバックアップフォルダと衝突
            DLMGR = 8,                      // ダウンロード管理サーバのエラー
            /// <summary>
            /// Equal to short.MaxValue. It is also the default kind when a constructor is given
            /// none.
            /// </summary>
            OTHER = 32767,
            // 呼出し元で使われている別名
            NO_MEMORY = MEMORYEXCEPTION, ERR_FAIL_ALLOCATE = MEMORYEXCEPTION, MEMORYOVER = MEMORYEXCEPTION,
            ADMIN_NMTOOL_USER_SYSTEM_LIMITOVER_ERR = MEMORYEXCEPTION, ERRKIND_MEMORY = MEMORYEXCEPTION,
            SYSTEM = MEMORYEXCEPTION, SYSTEMERROR = MEMORYEXCEPTION, QUIT = MEMORYEXCEPTION, SYS = MEMORYEXCEPTION,
            NO_IO = IOEXCEPTION, ERR_FILEIO = IOEXCEPTION, IOERR = IOEXCEPTION, FILE_READ_ERR = IOEXCEPTION,
            NM_ERR_NG_FILE_NOT_FOUND = IOEXCEPTION, ERRKIND_FILE = IOEXCEPTION, CANCEL = IOEXCEPTION, ABORT = IOEXCEPTION,
            ERRKIND_SRV_NET = SRVRETRY, STATUS_QUIT = SRVRETRY, WEB = SRVRETRY, OPERATIONERROR = SRVRETRY,
            SDR_ERRORMSG = SRVRETRY, CONNECTION = SRVRETRY,
            FREE_SPACE = FOLACCE, DIALOG = FOLACCE, ADMIN_NMTOOL_USER_SYSTEM_ADDDIR_ERR = FOLACCE, SETTING = FOLACCE,
            ECO_INFO = FOLACCE,
            APPERR = DETECT_COLLISION_SVGFOLDER,
            MASTERERROR = DLMGR,
            INTERNAL = OTHER, ERRKIND_NONE = OTHER, ERRKIND_SRV_OTHER = OTHER, STOP = OTHER, NONE = OTHER,
            ERROR_OTHER = OTHER, UNEXPECTED = OTHER, ADMIN_NMTOOL_USER_SYSTEM_ERR = OTHER,
		};

        /// <summary>
        /// The public fields and the properties below share the same storage. Either one can change
        /// the values after construction.
        /// </summary>
        public string _errCode = "";
		public ERRKIND _errKind = ERRKIND.OTHER;
        public List<string> _errInfo = new List<string>();
        private string _serverErrCode = "";

        public NMException()
		{}

        public string ErrCode { get { return _errCode; } set { _errCode = value; } }
		public ERRKIND ErrKind { get{ return _errKind; } set { _errKind = value; } }
        /// <summary>
        /// The setter takes the value as given, including null, so ErrInfo is not guaranteed to be
        /// non-null.
        /// </summary>
        public List<string> ErrInfo { get { return _errInfo; } set { _errInfo = value; } }
        public string ServerErrCode { get { return _serverErrCode; } set { _serverErrCode = value; } }

        public NMException(string sCode)
            : base(string.Empty)
        {
            ErrCode = sCode;
        }

        /// <summary>
        /// ErrCode stays empty and ErrKind stays OTHER; only the inner exception is recorded.
        /// </summary>
        public NMException(Exception innerException)
            : base(string.Empty, innerException)
        {
            
        }
		public NMException(ERRKIND errkind)
			: base(string.Empty)
		{
			ErrKind = errkind;
		}
        public NMException(string sCode, ERRKIND errkind)
            : base(string.Empty)
		{
            ErrCode = sCode;
			ErrKind = errkind;
		}
        public NMException(string sErr, string sCode, ERRKIND errkind, Exception innerException)
            : base(sErr, innerException)
        {
            ErrCode = sCode;
            ErrKind = errkind;
        }

        public NMException(string sCode, ERRKIND errkind, Exception innerException)
            : base(string.Empty, innerException)
        {
            ErrCode = sCode;
            ErrKind = errkind;
        }

		public NMException(ERRKIND errkind, Exception innerException)
			: base(string.Empty, innerException)
		{
			ErrKind = errkind;
		}

        public NMException(string sCode,
                           ERRKIND errkind,
                           List<string> strInfo,
                           Exception innerException) : base(string.Empty, innerException)
        {
            ErrCode = sCode;
            ErrKind = errkind;
            // Stores the caller's list itself, not a copy, so later changes made through either
            // reference show in both.
            ErrInfo = strInfo;
        }

        public NMException(string sCode,
                           ERRKIND errkind,
                           string svErrCode) : base(string.Empty)
        {
            ErrCode = sCode;
            ErrKind = errkind;
            ServerErrCode = svErrCode;
        }
    }

}
