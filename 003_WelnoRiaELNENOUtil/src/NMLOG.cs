/*
 * Writes tab-separated log lines through one log4net logger that Initialize must create first;
 * until it does, every WriteLog call returns without output. The formatting overloads fill a
 * composite format string with string.Format and pass the text, plus an optional exception, to the
 * core WriteLog(LOGTYPE, FUNCTYPE, string, Exception). That core method reads the call stack to
 * name the method that asked to log, turns the function type into a bracketed tag and the log type
 * into a log4net level.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using log4net.Config ;
namespace WelnoRia.ELNENO.Util
{
    public static class NMLOG
    {
        /// <summary>
        /// Tag texts placed between brackets in each line; FUNCTYPE.OTHER and any undefined value
        /// fall to the default case and get "[OTH]".
        /// </summary>
        private const string _strCTL = "CTL" ;
        private const string _strUI = "UI" ;
        private const string _strUOP = "UOP" ;
        private const string _strSVR = "SVR" ;
        private const string _strUTL = "UTL" ;
        private const string _strINS = "INS" ;
        private const string _strLNC = "LNC" ;
        private const string _strOTHER = "OTH";
        // ログの種類を表すenum
        public enum LOGTYPE : short
        {
            /// <summary>
            /// Aliases below share the numeric value of their base member, so the switch in the
            /// core WriteLog treats them alike; for example NONE and _NOLOG are DEBUG and still
            /// produce output at debug level.
            /// </summary>
            DEBUG = -1,
            INFO = 0 ,
            WARN,
            ERROR,  
            FATAL   ,
            // 呼出し元で使われている別名
            LOGTYPE_ERROR = ERROR, _ERROR = ERROR, error = ERROR, Error = ERROR, ERR = ERROR, LERROR = ERROR,
            LOG_ERROR = ERROR, CRITICAL = ERROR, SYSTEM = ERROR, ANY = ERROR,
            WARNING = WARN,
            INF = INFO, LOG_INFO = INFO, INFORM = INFO, Info = INFO, I = INFO, NORMAL = INFO, Normal = INFO,
            normal = INFO, NOMAL = INFO, STANDARD = INFO, APP_LOG = INFO, APP = INFO, APICALL = INFO, FE = INFO,
            LOGTYPE_TRACE = INFO, _LOW = INFO,
            LOG_DBG = DEBUG, LOGTYPE_DEBUG = DEBUG, LOG_DEBUG = DEBUG, DEBUG_S = DEBUG, DEBUG_E = DEBUG,
            TRACE = DEBUG, TRA_IN = DEBUG, INNER_CALL = DEBUG, METHOD_INTO = DEBUG, PARA1 = DEBUG, all = DEBUG,
            LFINE = DEBUG, DUMP = DEBUG, NONE = DEBUG, NON = DEBUG, _NOLOG = DEBUG,
        }
        /// <summary>
        /// Each alias equals one of the eight base values, so FUNCTYPE.SERVER is SVR and gives the
        /// tag "[SVR]".
        /// </summary>
        public enum FUNCTYPE : short
        {
            CTL = 0 ,
            UI,
            UOP,
            SVR,
            UTL,
            INS,
            LNC,
            OTHER,
            // 呼出し元で使われている別名
            SRV = SVR, COMNISRV = SVR, FUNCTYPE_SRV_IF = SVR, SERVER = SVR, ELNENO = SVR, MAP = SVR, UPDATE = SVR,
            TS = UTL, NM_IF = UTL, COM_COM = UTL, UTIL = UTL, LOBC = UTL,
            CONNECT = CTL, FUNC_ONLY = CTL, FUNCTION = CTL, COMMON = CTL, none = CTL, NOMAL = CTL, F_NOUSE = CTL,
            NONE = CTL,
            Operation = UOP, OPERATION = UOP, UIOPE = UOP, CLICK = UOP, EVENT = UOP, FM_C = UOP, STOP = UOP,
            Screen = UOP,
            MUI = UI, PROC = UI, DISP = UI, GUI = UI, FM_O = UI, TRACKING = UI, Function = UI, ELNENO_UI = UI,
            CHANGE_UP = UI, DIALOG = UI, START = UI,
        }
        /// <summary>
        /// Stays null until Initialize succeeds; the core WriteLog checks it and writes nothing
        /// while it is null.
        /// </summary>
        private static log4net.ILog _logger;

        /// <summary>
        /// Runs at most once per process in effect. If a logger already exists and LogBaseDirectory
        /// holds a non-empty value, it returns without configuring again. Any exception here is
        /// swallowed and leaves _logger null.
        /// </summary>
        public static void Initialize(string strLogFolder ) 
        {
            try
            {
                string strLogBaseDirectory = System.Environment.GetEnvironmentVariable("LogBaseDirectory");
                // Both conditions are needed to skip: if a logger exists but the variable is null
                // or empty, configuration runs again and the logger is replaced.
                if (_logger != null && strLogBaseDirectory != null && 0 < strLogBaseDirectory.Length)
                {
                    return;
                }
                // Set before Configure so the folder is already in the process environment while
                // the configuration is read.
                System.Environment.SetEnvironmentVariable("LogBaseDirectory", strLogFolder);
                log4net.Config.XmlConfigurator.Configure();
                // The logger is named after the type declaring Initialize, NMLOG, so every line is
                // written under that one logger name whatever class called.
                _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            }
            catch (Exception){}
        }
        // ログを書込む（例外情報なし）
        public static void WriteLog( LOGTYPE ltype , FUNCTYPE ftype , string strOutMsg ) 
        {
            WriteLog(ltype, ftype, strOutMsg, (Exception)null ) ;
        }
        // ログを書込む（文字列置換え可能）一つ引数あり
        public static void WriteLog(LOGTYPE ltype, FUNCTYPE ftype, string strOutMsg , string strRep1 )
        {
            // The two "" arguments only matter if the format uses {1} or {2}; for example "open
            // {0}" with "a.txt" gives "open a.txt". A placeholder {3} or higher, or a null format,
            // makes string.Format throw here, outside the core method's try, so the exception
            // reaches the caller.
            string strOutMSG = string.Format(strOutMsg, strRep1 , "" , "" ) ;
            WriteLog(ltype, ftype, strOutMSG , (Exception)null);
        }
        // ログを書込む（文字列置換え可能）2つ引数あり
        public static void WriteLog(LOGTYPE ltype, FUNCTYPE ftype, string strOutMsg, string strRep1, string strRep2 )
        {
            string strOutMSG = string.Format(strOutMsg, strRep1, strRep2 , "" );
            WriteLog(ltype, ftype, strOutMSG, (Exception)null);
        }
        // ログを書込む（文字列置換え可能）3つ引数あり
        public static void WriteLog(LOGTYPE ltype, FUNCTYPE ftype, string strOutMsg, string strRep1, string strRep2, string strRep3)
        {
            string strOutMSG = string.Format(strOutMsg, strRep1, strRep2 , strRep3 );
            WriteLog(ltype, ftype, strOutMSG, (Exception)null);
        }
        // ログを書込む（文字列置換え可能）5つ引数あり
        public static void WriteLog(LOGTYPE ltype, FUNCTYPE ftype, string strOutMsg, string strRep1, string strRep2, string strRep3 , string strRep4 , string strRep5 )
        {
            // Unlike the other overloads, this one passes exactly five arguments, so placeholders
            // {0} to {4} are usable.
            string strOutMSG = string.Format(strOutMsg, strRep1, strRep2, strRep3 , strRep4 , strRep5 );
            WriteLog(ltype, ftype, strOutMSG, (Exception)null);
        }
        // ログを書込む（文字列置換え可能）1つ引き数あり、例外情報あり
        public static void WriteLog(LOGTYPE ltype, FUNCTYPE ftype, string strOutMsg, string strRep1, Exception ex )
        {
            // Same formatting as the one-argument overload; the exception is passed on for log4net
            // to write with the message.
            string strOutMSG = string.Format(strOutMsg, strRep1 , "" , "" );
            WriteLog(ltype, ftype, strOutMSG, ex);
        }
        // ログを書込む（文字列置換え可能）2つ引き数あり、例外情報あり
        public static void WriteLog(LOGTYPE ltype, FUNCTYPE ftype, string strOutMsg, string strRep1, string strRep2, Exception ex)
        {
            string strOutMSG = string.Format(strOutMsg, strRep1, strRep2 , "" );
            WriteLog(ltype, ftype, strOutMSG, ex);
        }
        // ログを書込む（文字列置換え可能）3つ引き数あり、例外情報あり
        public static void WriteLog(LOGTYPE ltype, FUNCTYPE ftype, string strOutMsg, string strRep1, string strRep2, string strRep3 , Exception ex)
        {
            string strOutMSG = string.Format(strOutMsg, strRep1, strRep2 , strRep3  );
            WriteLog(ltype, ftype, strOutMSG, ex);
        }
        // ログを書込む
        public static void WriteLog(LOGTYPE ltype, FUNCTYPE ftype, string strOutMsg, Exception ex)
        {
            try
            {
                // Returning early keeps calls made before Initialize, or after a failed
                // Initialize, from throwing.
                if (_logger == null) 
                {
                    return ;
                }
                StringBuilder sbOutMsg = new StringBuilder();
                StackTrace tr  = new StackTrace();
                // Frame 0 is this method and frame 1 its caller, so frame 2 is the method one
                // level further up; for calls through a formatting overload that is the method
                // that asked to log. If the stack is too shallow, GetFrame gives null, the next
                // line throws, and the catch below drops the entry.
                StackFrame fr  = tr.GetFrame(2);
                MethodBase mb1 = fr.GetMethod();

                // ReflectedType supplies the namespace and class name; together with the method
                // name they form the first three fields of the line.
                string strNameSpace = mb1.ReflectedType.Namespace;
                string strClassName = mb1.ReflectedType.Name;
                string strMethodName = mb1.Name;
                String strFunctype =  "[" ;
                switch(ftype)
                {
                    case FUNCTYPE.CTL:
                        strFunctype += _strCTL;
                        break;
                    case FUNCTYPE.INS:
                        strFunctype += _strINS;
                        break;
                    case FUNCTYPE.LNC:
                        strFunctype += _strLNC;
                        break;
                    case FUNCTYPE.SVR:
                        strFunctype += _strSVR;
                        break;
                    case FUNCTYPE.UTL:
                        strFunctype += _strUTL;
                        break;
                    case FUNCTYPE.UI:
                        strFunctype += _strUI;
                        break;
                    case FUNCTYPE.UOP:
                        strFunctype += _strUOP;
                        break;
                    default:
                        strFunctype += _strOTHER ;
                        break;
                }
                strFunctype += "]";

                // Fields are joined with tabs in a fixed order: for a caller Foo.Bar.Form1.Load
                // and ftype SERVER the line starts "Foo.Bar", "Form1", "Load", "[SVR]", then the
                // message, each separated by a tab.
                sbOutMsg.Append(strNameSpace);
                sbOutMsg.Append("\t");
                sbOutMsg.Append(strClassName);
                sbOutMsg.Append("\t");
                sbOutMsg.Append(strMethodName);
                sbOutMsg.Append("\t");
                sbOutMsg.Append(strFunctype);
                sbOutMsg.Append("\t");
                sbOutMsg.Append(strOutMsg);

                // The StringBuilder is passed as the message object, and the exception, null for
                // the plain overloads, goes along with it.
                switch (ltype)
                {
                    case LOGTYPE.ERROR:
                        {
                            _logger.Error(sbOutMsg, ex);
                            break;
                        }
                    case LOGTYPE.FATAL:
                        {
                            _logger.Fatal(sbOutMsg, ex);
                            break;
                        }
                    case LOGTYPE.INFO:
                        {
                            _logger.Info(sbOutMsg, ex);
                            break;
                        }
                    case LOGTYPE.WARN:
                        {
                            _logger.Warn(sbOutMsg, ex);
                            break;
                        }
                    // DEBUG and every other value not matched above, including undefined numbers,
                    // are written at debug level.
                    default:
                        {
                            _logger.Debug(sbOutMsg, ex);
                            break;
                        }
                }
            }
            catch (Exception)
            {
            }
        }
    }

}
