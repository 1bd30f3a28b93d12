/*
 * A static facade the navigation UI uses to reach the shared SD-card, settings, folder and
 * web-link managers, and to answer questions about the current map SD card, its download items and
 * its licence state. Init must run first: it copies application settings into ConfigInfo and
 * SrvConfigInfo and stores the manager instances in static fields that nearly every other member
 * reads. DetectSd drives detection while AutoDwnldLocker is held. It searches for cards through
 * AttachSd, chooses the current SD from the card count, startup mode, last-used PID or a selection
 * dialog, raises warnings, and may show the map-deletion notice. The Current... string getters go
 * through CurrentSd and return an empty string when no card is current, and the reservation
 * helpers compare the current SD's reserved download window with server time. Licence checks cache
 * their results in static fields that the UI reads back through properties.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;

using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.Srv;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.UI.Properties;
using WelnoRia.ELNENO.UI;   //Mod 地図更新可能期間機能 2012/04/02

namespace WelnoRia.ELNENO.UI    //WelnoRia.ELNENO.UI
{
    /// <summary>
    /// ナビUI共通アクセサクラス
    /// </summary>
    internal static class NmuiCtlAcesr
    {
        /// <summary>
        /// Shared SD manager taken from InstanceMng in Init; InternalSdLst, CurrentSd and every SD
        /// operation read it, so it is null and unusable until Init runs.
        /// </summary>
        private static MapSDMng _mapSdMng = null;     // MapSDMngクラスのインスタンス
        /// <summary>
        /// Settings object from InstanceMng; it supplies LastMapSD, DownloadFolder, TempFolder and
        /// the folder checks that DetectSd and IsRecoveryCheck use.
        /// </summary>
        public static SetFunc _setFunc = null;      // SFクラスのインスタンス
        /// <summary>
        /// Folder manager from FolderMng.GetInstance in Init; within this class only
        /// IsRecoveryCheck uses it.
        /// </summary>
        public static FolderMng  _folderMng = null;   //追加 GUIファイル削除 2012/04/06
		/// <summary>
		/// Web-link manager set in Init; the link list properties, GetLicenceLink and
		/// ChkUnsupportedLicence read from it.
		/// </summary>
		private static WebLinkMng _webLinkMng = null;
		private static WebLinkMng _unSupportLicenseMng = null;	//非対応機種
		/// <summary>
		/// Result of ChkUnsupportedLicence: false when the current SD's PID contains a listed
		/// unsupported name, true otherwise; IsLicenceBuyBtn requires it to be true before it looks
		/// at licences.
		/// </summary>
		private static bool _bSupportLicence = false;			//対応機種判定
        /// <summary>
        /// Written by IsLicenceBuyBtn, which clears it first and sets it when any licence of the
        /// current SD reports an open status.
        /// </summary>
        private static bool _bLicenceBuy = false;				//期間中地図購入判定
        /// <summary>
        /// Only the LicenceMapStartDate and LicenceMapEndDate setters write this pair, so both keep
        /// DateTime's default until a caller assigns them.
        /// </summary>
        private static DateTime _dtLicenceMapStartDate = new DateTime();	//地図データ購入期間中可能開始日
        private static DateTime _dtLicenceMapEndDate = new DateTime();		//地図データ購入期間中可能終了日
        /// <summary>
        /// Set by IsSdDateMapVer to the earliest parsed licence start date; it keeps its previous
        /// value when that method finds no usable dates.
        /// </summary>
        private static DateTime _dtMapStartDate = new DateTime();			//更新可能範囲
        /// <summary>
        /// Set by IsSdDateMapVer to 23:59:59 on the day before the latest parsed licence end date.
        /// </summary>
        private static DateTime _dtMapEndDate = new DateTime();				//更新可能範囲
        /// <summary>
        /// Outcome of the last device start-date registration; it stays true when registration is
        /// skipped, so callers see success by default.
        /// </summary>
        private static bool _regDevStartDateOK = true;           //端末登録結果
        /// <summary>
        /// Switch that lets RegistStartDate run; Init turns it off only when the RegistDevStartDate
        /// app setting is exactly "false".
        /// </summary>
        private static bool _registDevStartDate = true;          //端末登録(リリース時に削除する)

        private const string TARGETID_OTHER = "01";
        private const string TARGETID_DRABETIX = "02";

        /// <summary>
        /// 地図ﾘﾝｸ情報ﾘｽﾄ
        /// </summary>
        public static List<WebLinkListInfo> WebLinkLst
        {
            get
            {
                // _webLinkMng is assigned in Init, so reading this property earlier throws
                // NullReferenceException; the same holds for MapAllLst and MapDiffLst.
                return _webLinkMng.WebLinkList;
            }
        }

        /// <summary>
        /// 地図更新ﾘﾝｸ情報ﾘｽﾄ(全)
        /// </summary>
        public static List<WebLinkListInfo> MapAllLst
        {
            get
            {
                return _webLinkMng.MapAllUDInfo;
            }
        }

        /// <summary>
        /// 地図更新ﾘﾝｸ情報ﾘｽﾄ(差分)
        /// </summary>
        public static List<WebLinkListInfo> MapDiffLst
        {
            get
            {
                return _webLinkMng.MapDeffUDInfo;
            }
        }

        /// <summary>
        /// 内部SDリスト
        /// </summary>
        public static List<MapSDListInfo> InternalSdLst
        {
            get
            {
                // Filled by MapSDMng.MapSDSearch. It can hold SDs whose DriveLetter is empty, and
                // the helpers below treat such entries as known but not inserted.
                return _mapSdMng.ListMapSD;
            }
        }


        /// <summary>
        /// ダウンロードアイテムリスト
        /// </summary>
        public static List<DownloadItem> DwnldItemLst
        {
            get
            {
                // Without a current SD there is no list; callers check for null.
                return CurrentSd == null ? null : CurrentSd.DownLoadMngInstance.DownloadListInstance;
            }
        }

        /// <summary>
        /// カレントSD取得
        /// </summary>
        public static MapSDInfo CurrentSd
        {
            get
            {
                // May be null when detection has chosen no card; the Current... string properties
                // below turn that case into an empty string instead of throwing.
                return NmuiCtlAcesr._mapSdMng.CurrentMapSD;
            }
        }

        /// <summary>
        /// カレントニックネーム取得
        /// </summary>
        public static string CurrentNickname
        {
            get
            {
                if (CurrentSd != null)
                {
                    return CurrentSd.NickName;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// カレントドライブレター取得
        /// </summary>
        public static string CurrentDrive
        {
            get
            {
                // IsCurrentSdInserted treats the empty string returned here as not inserted, so an
                // SD that is current but has no drive letter and the case with no current SD give
                // the same answer.
                if (CurrentSd != null)
                {
                    return CurrentSd.DriveLetter;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// カレントプログラムバージョン取得
        /// </summary>
        public static string CurrentPrgVer
        {
            get
            {
                if (CurrentSd != null)
                {
                    return CurrentSd.PkgVersion;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// カレント初期地図バージョン取得
        /// </summary>
        public static string CurrentInitMapVer
        {
            get
            {
                if (CurrentSd != null)
                {
                    return CurrentSd.InitMapVersion;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// カレント１次、２次地図バージョン取得
        /// </summary>
        public static string CurrentBaseMapVer
        {
            get
            {
                if (CurrentSd != null)
                {
                    return CurrentSd.BaseMapVersion;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// カレント３次地図バージョン取得
        /// </summary>
        public static string CurrentDiffMapVer
        {
            get
            {
                if (CurrentSd != null)
                {
                    return CurrentSd.DiffMapVersion;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// カレントPID取得
        /// </summary>
        public static string CurrentPid
        {
            get
            {
                if (CurrentSd != null)
                {
                    return CurrentSd.Pid;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// カレントModelNo取得
        /// </summary>
        public static string CurrentModelNo
        {
            get
            {
                if (CurrentSd != null)
                {
                    return CurrentSd.ModelNo;
                }
                else
                    return string.Empty;
            }
        }

        //Add 端末登録 2012/05/15 >>>>>>>>>>>>
        /// <summary>
        /// 端末登録開始日登録結果取得
        /// </summary>
        public static bool RegDevStartDateOK
        {
            get
            {
                return _regDevStartDateOK;
            }
        }
        //Add 端末登録 2012/05/15 <<<<<<<<<<<<

		/// <summary>
		/// 地図データ購入判定
		/// </summary>
		public static bool IsLicenceBuy
		{
			get
			{
				return _bLicenceBuy;
			}
			set
			{
				_bLicenceBuy = value;
			}
		}

		/// <summary>
		/// 対応機種判定
		/// </summary>
		public static bool IsSupportLicence
		{
			get
			{
				return _bSupportLicence;
			}
			set
			{
				_bSupportLicence = value;
			}
		}


		/// <summary>
		/// 購入可能期間中開始日時
		/// </summary>
		public static DateTime LicenceMapStartDate
		{
			get
			{
				return _dtLicenceMapStartDate;
			}
			set
			{
				_dtLicenceMapStartDate = value;
			}
		}

		/// <summary>
		/// 購入可能期間中終了日時
		/// </summary>
		public static DateTime LicenceMapEndDate
		{
			get
			{
				return _dtLicenceMapEndDate;
			}
			set
			{
				_dtLicenceMapEndDate = value;
			}
		}

		/// <summary>
		/// SD地図バージョンから抽出された更新可能開始日 
		/// </summary>
		public static DateTime MapStartDate
		{
			get
			{
				return _dtMapStartDate;
			}
			set
			{
				_dtMapStartDate = value;
			}
		}

		/// <summary>
		/// SD地図バージョンから抽出された更新可能終了日
		/// </summary>
		public static DateTime MapEndDate
		{
			get
			{
				return _dtMapEndDate;
			}
			set
			{
				_dtMapEndDate = value;
			}
		}

        /// <summary>
        /// NmuiCtlAcesr初期化処理
        /// </summary>
        public static void Init()
        {
            //設定ファイル値をConfigInfoにセット
            ConfigInfo.ResumeDownload = Settings.Default.ResumeDownload;
            // Resume, retry, free-space and size limits are copied into the static ConfigInfo
            // store at this point, where the download and SD layers read them.
            ConfigInfo.ResumeSizePrg = Settings.Default.ResumeSizePrg;
            ConfigInfo.ResumeSizeMap = Settings.Default.ResumeSizeMap;

            ConfigInfo.CommunicateRetryCnt = Settings.Default.CommunicateRetryCnt;
            ConfigInfo.MaxMapSDCnt = Settings.Default.MaxMapSDCnt;
            ConfigInfo.MapSDRetryCnt = Settings.Default.MapSDRetryCnt;

            ConfigInfo.RetryInterval = Settings.Default.RetryInterval;
            ConfigInfo.MapSDRetryInterval = Settings.Default.MapSDRetryInterval;

            ConfigInfo.MinFreeSpaceDowmload = Settings.Default.MinFreeSpaceDowmload;
            ConfigInfo.MinFreeSpaceTemp = Settings.Default.MinFreeSpaceTemp;

            //Mod SDリトライ 2012/04/06 >>>>>>>>>>>>
            ConfigInfo.MapUpdateRetryCnt = Settings.Default.MapUpdateRetryCnt;
            ConfigInfo.MapUpdateRetryInterval = Settings.Default.MapUpdateRetryInterval;
            //Mod SDリトライ 2012/04/06 <<<<<<<<<<<<

            //Add DB更新行数変更 2012/06/08 >>>>>>>>>>>>
            ConfigInfo.DbUpdateSize = Settings.Default.DbUpdateSize;
            //Add DB更新行数変更 2012/06/08 <<<<<<<<<<<<

            //Mod ダウンロードエラーリトライ 2012/06/08 >>>>>>>>>>>>
            ConfigInfo.DlmgrErrRetryCnt  = Settings.Default.DlmgrErrRetryCnt;
            ConfigInfo.DlmgrErrInterval = Settings.Default.DlmgrErrInterval;
            //Mod ダウンロードエラーリトライ 2012/06/08 <<<<<<<<<<<<

            //設定ファイル値をSrvConfigInfoにセット
            SrvConfigInfo.GetTimeout = Settings.Default.GetTimeout;
            // Timeouts and read block sizes for server communication go into SrvConfigInfo in the
            // same way.
            SrvConfigInfo.PostTimeout = Settings.Default.PostTimeout;
            SrvConfigInfo.MapTimeout = Settings.Default.MapTimeout;
            SrvConfigInfo.ProgReadBlockSize = Settings.Default.ProgReadBlockSize;
            SrvConfigInfo.MapReadBlockSize = Settings.Default.MapReadBlockSize;

            //以下の処理はアプリケーションが一度だけ実行すればよいが、
            //呼び出し元がpublicメソッドのため、この位置で呼び出している
            _mapSdMng = InstanceMng.MapSDMngInstance();
            // These manager fields back almost every other member of the class, so Init has to run
            // before DetectSd, the list properties or any SD operation.
            NmuiCtlAcesr._setFunc = InstanceMng.SettingsInstance();

            //追加 GUIファイル削除 2012/04/06   >>>>>>>>>>>>>>>>>>
            NmuiCtlAcesr._folderMng = FolderMng.GetInstance();
            //追加 GUIファイル削除 2012/04/06   <<<<<<<<<<<<<<<<<<

			_webLinkMng = WebLinkMng.GetInstance();
			
            //実行時に取得するAppSettingsもConfigInfoにセット(MaxPathLength)
            ConfigInfo.MaxPathLength = Settings.Default.MaxPathLength;



            //追加 自動ダウンロード機能実装 2012/04/24   >>>>>>>>>>>>>>>>>>
            ConfigInfo.AutoDwnldChkInterval = Settings.Default.AutoDwnldChkInterval;
            // Automatic download timing values; GetAutoDwnldMaxDays later caps AutoDwnldMaxDays at
            // 24.
            ConfigInfo.AutoDwnldChkCnt = Settings.Default.AutoDwnldChkCnt;
            ConfigInfo.AutoDwnldMaxDays = Settings.Default.AutoDwnldMaxDays;
            //追加 自動ダウンロード機能実装 2012/04/24   <<<<<<<<<<<<<<<<<<

            //Add 端末登録 2012/05/15 >>>>>>>>>>>> リリース時に削除する
            String registDevStartDateStr = ConfigurationSettings.AppSettings["RegistDevStartDate"];
            // The value must equal "false" exactly, compared case-sensitively; a missing key, an
            // empty value or "False" leaves registration enabled.
            if (!String.IsNullOrEmpty(registDevStartDateStr) && registDevStartDateStr.Equals("false"))
            {
                _registDevStartDate = false;
            }
            //Add 端末登録 2012/05/15 <<<<<<<<<<<<
        }

        /// <summary>
        /// SD検出処理
        /// </summary>
        public static void DetectSd(IWin32Window owner, bool startup)
        {
            //追加 自動ダウンロード機能実装 2012/04/24   >>>>>>>>>>>>>>>>>>
            AutoDwnldLocker.BLock = true;

            // Everything from the search to the deletion notice runs inside this try so that the
            // finally block below always releases AutoDwnldLocker.
            try
            {   //Mod 自動ダウンロード機能実装 2012/04/24  <<<<<<<<<<<<<<<<<<
                // orgSdCnt records how many SDs were known before this search and stays 0 on
                // startup; after selection it decides whether the map deletion notice is fetched.
                int orgSdCnt = 0;
                if ((startup == false) && (InternalSdLst != null))
                {   //変更前にリストあれば、カウント数記録
                    orgSdCnt = InternalSdLst.Count;
                }


                //SDを探査 ・リストに格納 ・カレントのSDを決定
                //地図SD自動検出マニュアルボタン処理と併せてMapSDSearchに変更 2012/03/21 >>>>>>>>>>>>
                NmuiCtlAcesr.AttachSd();    // 2012/03/21 

                //地図SD取出し異常を復帰させた場合
                if (_mapSdMng.IsRestoreMapSD)
                {
                    // IsRestoreMapSD, like the invalid-SD and over-limit flags checked next, is
                    // read from _mapSdMng after MapSDSearch has run, and each flag that is set
                    // raises its own message.
                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI, "[情報:\r\n{0}\r\n]", Resources.MSGI101);
                }

                //Mod 地図SD自動検出マニュアルボタン処理と併せてMapSDSearchに変更 2012/03/21 <<<<<<<<<<<<


                // 現状内部SDがあるかどうかが不明な為、総合情報ダウンロード時にチェックする


                //異常SD検出メッセージ
                if (_mapSdMng.IsExistsInValidMapSD)
                {
                    NmuiUtil.Warning(owner, Resources.MSGW903);
                }

                //地図SD最大数超過メッセージ
                if (_mapSdMng.IsMaxOverMapSD)
                {
                    NmuiUtil.Warning(owner, Resources.MSGW900);
                }


                //NMainUI初回起動時処理,自動検出時処理
                if (NmuiCtlAcesr.InternalSdLst.Count != MapSDMng.CntZero) //検出SDが0ではない時
                {

                    // With exactly one SD in the list, that SD becomes current by PID, even when
                    // its DriveLetter is empty and the card is not inserted.
                    if (NmuiCtlAcesr.InternalSdLst.Count == MapSDMng.CntOne)
                    {//検出リストにあるSDが１つの時
                        NmuiCtlAcesr.SetCurrentSd(NmuiCtlAcesr.InternalSdLst[0].Pid);
                    }
                    else
                    {//リストにあるSDが２つ以上
                        if (startup)
                        {//NMainUI初回起動時の処理
                         //検出リストにあるSDが２つ以上(初回起動時)
                         //SD選択リスト表示

                            //Add 地図更新選択画面 2012/05/15 >>>>>
                            {
                                // On startup with two or more known SDs, selection looks only at
                                // inserted cards. With none inserted it falls back to the PID
                                // saved as LastMapSD, with one it takes that drive, and with
                                // several it tries LastMapSD before asking the user.
                                List<string> DriveLst = GetInsertedSdDriveLst();
                                if (DriveLst.Count == MapSDMng.CntZero)
                                {   //前回のSDをカレントにセットする
                                    NmuiCtlAcesr.SetCurrentSd(_setFunc.LastMapSD);
                                }
                                else if (DriveLst.Count == MapSDMng.CntOne)
                                {   //ドライブが１つ
                                    SetCurrentSdFromDrive(DriveLst[0]);
                                }
                                else
                                {   //まず前回のSDが接続されていれば、カレントにセットする
                                    // SetCurrentInsertedSdFromLast returns true only when the
                                    // saved PID belongs to an SD that has a drive letter, so a
                                    // saved but unplugged card still leads to the dialog.
                                    if (!SetCurrentInsertedSdFromLast())
                                    {   //前回のSDが接続されていない
                                        SdSelectLstForm frm = new SdSelectLstForm();
                                        // ShowDialog is modal, so detection resumes and runs the
                                        // startup checks below only after the selection form
                                        // closes.
                                        frm.ShowDialog(owner);
                                    }
                                }
                            }
                            //Add 地図更新選択画面 2012/05/15 <<<<<
                        }
                        else
                        {//自動検出時の処理
                         //検出リストにあるSDが２つ以上(自動検出時)
                         //現在のカレントを継続
                            if (ExistsCurrentSd())
                            {//カレントSDがある場合
                                // Passing the current PID back through SetCurrentSd keeps the same
                                // card current, has _mapSdMng resolve it again after the fresh
                                // search, and writes the log line.
                                NmuiCtlAcesr.SetCurrentSd(CurrentPid);
                            }
                            else
                            {//カレントSDがない場合(全て取り外されているか、ニックネーム重複・地方毎重複エラー)
                                //SD選択リスト表示
                                SdSelectLstForm frm = new SdSelectLstForm();
                                frm.ShowDialog(owner);
                            }
                        }

                    }//リストにあるSDが２つ以上	
                }//検出SDが0ではない時

                //初回起動時処理
                if (startup)
                {
                    //カレントのSDが検出されている時
                    if (CurrentSd != null)
                    {
                        //DL完了、かつ、更新データ反映していない時
                        if (CurrentSd.IsFinish() == true
                            && NmuiCtlAcesr.IsCurrentSdInserted() == true	//接続SDカレントか
                            && CurrentSd.IsNaviInstall() == false)
                        {
                            // This warning needs all three conditions: the current SD's download
                            // is finished, the card is inserted, and IsNaviInstall reports false.
                            NmuiUtil.Warning(owner, Resources.MSGW100);
                        }

                        //地図SDのバージョンが異なる時
                        if (CurrentSd.IsMapSDUpdate() == false)
                        {
                            NmuiUtil.Warning(owner, Resources.MSGW101);
                        }

                        //地図更新中、中断状態で終了した時
                        if (CurrentSd.IsMapSDUpdateBreak())
                        {
                            NmuiUtil.Warning(owner, Resources.MSGW102);
                        }

                    } //end of if (CurrentSd != null)

                    //地図更新ステータス画面 不正操作修正 2012/02/20 不具合# 251>>>>>>>>>>>>>>>>>>>>>>>>
                    SetFunc.ReplaceFld ret;
                    // Three folder checks follow, each returning a ReplaceFld value. Any result
                    // other than NORMAL is turned into a folder label by GetLblSettingFolder and
                    // shown in that check's own warning.
                    ret = _setFunc.IsReplaceFld();
                    if (ret != SetFunc.ReplaceFld.NORMAL)
                    {
                        NmuiUtil.Warning(owner, string.Format(Resources.MSGW103, GetLblSettingFolder(ret)));
                    }

                    //ダウンロード/一時ファイル保存先プロテクト
                    ret = _setFunc.IsWriteProtect();
                    if (ret != SetFunc.ReplaceFld.NORMAL)
                    {
                        NmuiUtil.Warning(owner, string.Format(Resources.MSGW901, GetLblSettingFolder(ret)));
                    }
                    //地図更新ステータス画面 不正操作修正 2012/02/20 不具合# 251<<<<<<<<<<<<<<<<<<<<<<<<

                    //保存先SDと格納場所が同じ時
                    ret = _setFunc.IsReplaceFldMapSD();
                    if (ret != SetFunc.ReplaceFld.NORMAL)
                    {
                        NmuiUtil.Warning(owner, string.Format(Resources.MSGW104, GetLblSettingFolder(ret)));
                    }

                    //FAT32以外 NTFS使用時
                    string lbl;
                    // CheckFileSystem fills lbl with the folder label for the warning whenever it
                    // returns false.
                    if (CheckFileSystem(_setFunc.DownloadFolder, _setFunc.TempFolder, out lbl) == false)
                    {
                        NmuiUtil.Warning(owner, string.Format(Resources.MSGW105, lbl));
                    }

                    //通知エリアからバッテリー使用を判断
                    if (NmPCInformation.IsBatteryUse == true)
                    {
                        NmuiUtil.Warning(owner, Resources.MSGW109);
                    }

                }//初回起動時処理


                //追加 自動ダウンロード機能実装 2012/04/24   >>>>>>>>>>>>>>>>>>
                if (startup && CurrentSd != null || startup == false && orgSdCnt == 0 && CurrentSd != null)
                {
                    // && binds tighter than ||, so this runs on startup when a current SD exists,
                    // or on later detection when the list was empty or absent beforehand and a
                    // card is now current. Example: an auto-detect pass with two SDs known
                    // beforehand gives orgSdCnt 2 and skips the notice.
                    GetMapDelSchedule(owner);   //マップ削除日時取得
                }
                //追加 自動ダウンロード機能実装 2012/04/24   <<<<<<<<<<<<<<<<<<
            }
            catch (NMException nex)
            {
                // ECO_INFO exceptions carry a folder kind in ErrInfo and reuse the MSGW901 warning
                // also shown for the write-protection check. Every other NMException, like any
                // other exception below, shows the generic error and exits the application when
                // the user presses OK.
                if (NMException.ERRKIND.ECO_INFO == nex.ErrKind)
                {
                    NmuiUtil.Warning(owner, string.Format(Resources.MSGW901, NmuiUtil.GetLblSettingFolder(nex.ErrInfo)));
                }
                else if (NmuiUtil.Error(string.Format(Resources.MSGE900, "不明")) == DialogResult.OK)
                {
                    Application.Exit();
                }
            }
            catch (Exception)
            {
                if (NmuiUtil.Error(string.Format(Resources.MSGE900, "不明")) == DialogResult.OK)
                {
                    Application.Exit();
                }
            }

            //Add 自動ダウンロード機能実装 2012/04/24   <<<<<<<<<<<<<<<<<<
            finally
            {
                // Releasing the lock here covers a normal return, a handled exception and the
                // Application.Exit path alike.
                AutoDwnldLocker.BLock = false;
            }
            //Add 自動ダウンロード機能実装 2012/04/24   <<<<<<<<<<<<<<<<<<
        }

        //Add 地図更新ステータス画面で不正更新修正 2012/03/06 FS＃237>>>>>>>>>>>>>>>>>
        /// <summary>
        /// 選択先フォルダラベル取得
        /// </summary>
        /// <param name="rep">対象フォルダ種別</param>
        /// <returns>表示用文字列</returns>
        private static string GetLblSettingFolder(SetFunc.ReplaceFld rep)
        {
            // Only DOWNLOAD, TEMP and DLTEMP have labels; NORMAL or any other value gives an empty
            // string, so the folder part of the message is blank.
            string rt = string.Empty;

            if (rep == SetFunc.ReplaceFld.DOWNLOAD)
            {
                rt = "ダウンロード先";
            }
            else if (rep == SetFunc.ReplaceFld.TEMP)
            {
                rt = "一時ファイル保存先";
            }
            else if (rep == SetFunc.ReplaceFld.DLTEMP)
            {
                rt = "ダウンロード先および一時ファイル保存先";
            }

            return rt;
        }
        //Add 地図更新ステータス画面で不正更新修正 2012/03/06 FS＃263<<<<<<<<<<<<<<<<<

        //Add 地図更新選択画面 2012/03/09 >>>>>
        private static bool SetCurrentInsertedSdFromLast()
        {
            // An empty LastMapSD means no saved choice, so the method returns false without
            // scanning.
            if (!String.IsNullOrEmpty(_setFunc.LastMapSD))
            {   //前回のSDに対象がある

                foreach (MapSDListInfo info in InternalSdLst)
                {
                    // Only entries with a drive letter count as connected, and the PID must match
                    // the saved one (CompareTo returns 0); the first match becomes current.
                    if (!String.IsNullOrEmpty(info.DriveLetter) &&
                        info.Pid.CompareTo(_setFunc.LastMapSD) == 0)
                    {   //前回のSDが接続されている
                        SetCurrentSd(_setFunc.LastMapSD);
                        return true;
                    }
                }
            }
            return false;
        }
        //Add 地図更新選択画面 2012/03/09 <<<<<

        //Add 地図更新選択画面ステータス設定 2012/03/09 >>>>>
        /// <summary>
        /// SD检测
        /// </summary>
        public static void AttachSd()
        {
            // Refreshes InternalSdLst and the manager's detection flags; DetectSd calls it before
            // reading either.
            _mapSdMng.MapSDSearch();
        }

        /// <summary>
        /// 对应SD是否Attach到系统上
        /// </summary>
        /// <returns></returns>
        public static bool IsCurrentSdInserted()
        {
            // This relies on CurrentDrive being empty both when no SD is current and when the
            // current SD has no drive letter; both cases count as not inserted.
            if (String.IsNullOrEmpty(CurrentDrive) == true)
            {   //ドライブがなければ、接続していない
                return false;
            }

            return true;
        }

        /// <summary>
        /// Attach到系统上的SD数
        /// </summary>
        /// <returns></returns>
        public static int GetCountOfInsertedSd()
        {
            int nRet = 0;

            // Counts list entries with a non-empty DriveLetter and skips SDs that are known but
            // unplugged. Example: three known SDs, one of them with an empty drive letter, give 2.
            foreach (MapSDListInfo info in InternalSdLst)
            {
                if (String.IsNullOrEmpty(info.DriveLetter) == false)
                {
                    nRet++;
                }
            }

            return nRet;
        }

        /// <summary>
        /// 取得检出到的SD的盘符一览
        /// </summary>
        /// <returns>SD's Drive's list</returns>
        public static List<string> GetInsertedSdDriveLst()
        {
            List<string> rt = new List<string>();

            // Keeps list order and any duplicate letters; DetectSd branches on the Count of this
            // list.
            foreach (MapSDListInfo info in InternalSdLst)
            {
                if (!String.IsNullOrEmpty(info.DriveLetter))
                {
                    rt.Add(info.DriveLetter);
                }
            }

            return rt;
        }

        /// <summary>
        /// SDのドライブから、該当のカレントに設定
        /// </summary>
        /// <param name="drive"></param>
        private static void SetCurrentSdFromDrive(String drive)
        {
            // A null or empty drive does nothing. Otherwise the first SD whose DriveLetter equals
            // it becomes current and the loop stops, so later entries with the same letter are
            // ignored.
            if (!String.IsNullOrEmpty(drive))
            {
                foreach (MapSDListInfo info in InternalSdLst)
                {
                    if (info.DriveLetter.CompareTo(drive) == 0)
                    {
                        SetCurrentSd(info.Pid);
                        break;
                    }
                }
            }
        }
        //Add 地図更新選択画面ステータス設定 2012/03/09 <<<<<

        /// <summary>
        /// カレントSD設定
        /// </summary>
        /// <param name="pid"></param>
        public static void SetCurrentSd(string pid)
        {
            // GetCurrentMapSD selects the current SD by PID inside the manager; the log line then
            // dereferences CurrentSd, so this expects a current SD to exist afterwards.
            NmuiCtlAcesr._mapSdMng.GetCurrentMapSD(pid);
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI, "[カレントSD設定/{0}, {1}]", NmuiCtlAcesr.CurrentSd.Pid, NmuiCtlAcesr.CurrentSd.DriveLetter);
        }

        /// <summary>
        /// カレントSD有無
        /// </summary>
        /// <returns></returns>
        public static bool ExistsCurrentSd()
        {
            if (CurrentSd != null)
            {
                return true;
            }

            return false;
        }

		/// <summary>
		/// ニックネーム存在チェック
		/// </summary>
		/// <param name="pid"></param>
		/// <param name="nickname"></param>
		/// <returns></returns>
		public static bool ExistsNickname(string pid, string nickname)
		{
			foreach (MapSDListInfo info in InternalSdLst)
			{
				// The SD with the given PID is excluded, so keeping an SD's own nickname is not a
				// clash. Example: if SD A is named "Car", checking A's PID with "Car" returns
				// false, while checking any other PID with "Car" returns true.
				if (info.Pid.CompareTo(pid) != 0
					&& info.NickName.CompareTo(nickname) == 0)
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// SD情報削除
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static bool DetachSd(string pid)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI, "[SD取外し/PID:{0}]", pid);
            // Returns whatever MapSDDetach reports; the log line is written before the attempt,
            // whatever its outcome.
            return NmuiCtlAcesr._mapSdMng.MapSDDetach(pid);
        }


        /// <summary>
        /// ニックネーム変更
        /// </summary>
        public static void ChangeSdNickname(string pid, string nickname)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI, "[ニックネーム変更/PID:{0}, 変更後:{1}]", pid, nickname);
            // This does not call ExistsNickname itself; the nickname is forwarded as given.
            NmuiCtlAcesr._mapSdMng.ChangeNickName(pid, nickname);
        }



        /// <summary>
        /// SD情報削除
        /// </summary>
        /// <param name="pid"></param>
        public static void DeleteSdInfo(string pid)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI, "[削除/PID:{0}]", pid);
            NmuiCtlAcesr._mapSdMng.DeleteMapSD(pid);  //InternalSdList(ニックネーム、PID)
        }

        /// <summary>
        /// 接続中SDのメーカー情報を取得
        /// </summary>
        /// <returns></returns>
        public static NmUtil.MODELMAKER GetCurrentModelMaker()
        {
            // Any maker other than DRABETIX is returned as OTHER; CurrentSd must be non-null here.
            return (NmUtil.GetModelMaker2(NmuiCtlAcesr.CurrentSd.IdCode) == NmUtil.MODELMAKER.DRABETIX) ? NmUtil.MODELMAKER.DRABETIX : NmUtil.MODELMAKER.OTHER;
        }

        /// <summary>
        /// 接続中SDの対象者コード
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentTargetId()
        {
            // This is "02" for the DRABETIX maker and "01" for every other maker.
            return (GetCurrentModelMaker() == NmUtil.MODELMAKER.DRABETIX) ? TARGETID_DRABETIX : TARGETID_OTHER;
        }

        /// <summary>
        /// FAT32になっているかを調査する
        /// </summary>
        /// <returns>
        /// ・DLフォルダがFAT32の時true
        /// ・そうでないならfalse
        /// </returns>
        public static bool CheckFileSystem(String dwnld_folder, String tmp_folder, out String lbl)
        {
            bool blankDwnld = _setFunc.IsNoFAT32(dwnld_folder);
            bool blankTmp = _setFunc.IsNoFAT32(tmp_folder);

            lbl = string.Empty;
            // The result is true only when IsNoFAT32 returns true for both folders. Otherwise lbl
            // names the folders whose call returned false: download only, temp only, or both. lbl
            // is empty when the method returns true.
            if (blankDwnld == false)
            {
                if (blankTmp == false)
                {
                    lbl = "ダウンロード先および一時ファイル保存先";
                }
                else
                {
                    lbl = "ダウンロード先";
                }

                return false;
            }
            else
            {
                if (blankTmp == false)
                {
                    lbl = "一時ファイル保存先";

                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        //追加 自動ダウンロード機能実装 2012/04/24   >>>>>>>>>>>>>>>>>>
        /// <summary>
        /// SDカードマップ削除スケジュール情報取得処理
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        private static void GetMapDelSchedule(IWin32Window owner)
        {
            // The current SD's DlMgrMng is asked for NOTICE schedules, and only the first entry of
            // NoticeInfoList is shown; an absent or empty list shows nothing.
            try
            {
                // マップ削除スケジュール情報取得
                CurrentSd.DlMgrMngIns.GetScheduleInfo(DlMgrMng.SchKind.NOTICE);

                if (CurrentSd.DlMgrMngIns.NoticeInfoList != null && CurrentSd.DlMgrMngIns.NoticeInfoList.Count > 0)
                {
                    NoticeInfo noticeInfo = CurrentSd.DlMgrMngIns.NoticeInfoList[0];

                    String msg = Resources.MSGI100;

                    // Each range is appended only when its list holds at least two dates and is
                    // formatted as start～end. A list with fewer dates adds nothing, so the message
                    // can be MSGI100 alone.
                    if (noticeInfo.Distribution.Count >= 2)
                    {
                        msg += String.Format( Resources.MSGI100_DEL,
                                NmuiUtil.GetDateTimeString(noticeInfo.Distribution[0]) + "～" +
                                NmuiUtil.GetDateTimeString(noticeInfo.Distribution[1]) );
                    }

                    if( noticeInfo.Reserved.Count >= 2 )
                    {
                        msg += String.Format(Resources.MSGI100_RSV,
                                NmuiUtil.GetDateTimeString(noticeInfo.Reserved[0]) + "～" +
                                NmuiUtil.GetDateTimeString(noticeInfo.Reserved[1]) );
                    }

                    NmuiUtil.Information(owner, msg );
                }
            }
            catch (NMException nex)
            {
                // Server code 01020001 is only logged, not shown. Any other reservation error, and
                // any NMException that is not a reservation error, gets the MSGW106 warning with
                // ErrCode; other exception types are not caught here.
                if (NmuiUtil.IsDwnldRsvErr(nex))
                {
                    //通知情報なし
                    if (nex.ServerErrCode.CompareTo("01020001") == 0)
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI, "[配信スケジュール取得/なし]");
                    }
                    else
                    {
                        NmuiUtil.Warning(owner, String.Format(Resources.MSGW106, nex.ErrCode));
                    }
                }
                else
                {
                    NmuiUtil.Warning(owner, String.Format(Resources.MSGW106, nex.ErrCode));
                }
            }
        }
        //追加 自動ダウンロード機能実装 2012/04/24   <<<<<<<<<<<<<<<<<<


        //Add ダウンロード予約機能 2012/05/11 >>>>>>>>>>>>
        /// <summary>
        /// ダウンロード予約アイテム判定
        /// 予約アイテム　　 true
        /// 予約アイテムでない false
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static bool IsDrsvItem(DownloadItem item)
        {
            // An item counts as reserved only when its reserved status is RES_FINISH; null gives
            // false.
            if ((item != null) &&
                (item.GetReservedStatus() == DownloadPackage.Reserved_Status.RES_FINISH))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ダウンロード予約アイテム判定(非カレント地方もしくはダウンロード中以外)
        /// 予約アイテム　　 true
        /// 予約アイテムでない false
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool IsNotDwnldDrsvItem(DownloadItem item)
        {
            if ((item != null) && IsDrsvItem(item))
            {
                // For a reserved item, the result is true when the download status is DL_NONE or
                // DL_ING; any other status gives false.
                if (item.GetDownloadStatus() == DownloadPackage.Download_Status.DL_NONE ||
                    item.GetDownloadStatus() == DownloadPackage.Download_Status.DL_ING)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ダウンロード予約アイテム取得
        /// </summary>
        public static DownloadItem GetDRsvedItem()
        {
            if( DwnldItemLst != null )
            {
                // Returns the first reserved item in list order; null when no current SD exists or
                // no item is reserved.
                foreach (DownloadItem item in DwnldItemLst)
                {
                    if (IsDrsvItem(item))
                    {
                        return item;
                    }
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// マップのみアイテム取得
        /// </summary>
        /// <returns></returns>
        public static DownloadItem GetMapItem()
        {
            if (DwnldItemLst != null)
            {
                foreach (DownloadItem item in DwnldItemLst)
                {
                    // An item matches as soon as any one of its packages is of type MAP, even if
                    // it also holds other package types; the first such item is returned.
                    foreach (DownloadPackage pkg in item.PkgCollection)
                    {
                        if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                        {   //マップのみアイテムが見つかった
                            return item;
                        }
                    }
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// ダウンロード予約アイテムの存在判定
        /// 予約アイテム存在     true
        /// 予約アイテム存在しない false
        /// </summary>
        /// <returns></returns>
        public static bool ExistsDRsvItem()
        {
            if (GetDRsvedItem() == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ダウンロード予約アイテム(非カレント地方もしくはダウンロード中以外)
        /// 予約アイテム存在     true
        /// 予約アイテム存在しない false
        /// </summary>
        /// <returns>true/false</returns>
        public static bool ExistsNotDwnldDRsvItem()
        {
            // A null from GetDRsvedItem can be passed here because IsNotDwnldDrsvItem returns
            // false for null.
            return IsNotDwnldDrsvItem(GetDRsvedItem());
        }

        /// <summary>
        /// ダウンロード予約アイテム　開始日取得
        /// </summary>
        /// <returns></returns>
        public static DateTime GetStartDRsvDateTime()
        {
            DownloadItem item = GetDRsvedItem();

            if (item == null)
            {
                // new DateTime(0) equals DateTime.MinValue; callers get it when nothing is
                // reserved or fewer than two dates exist, the same two-date threshold the other
                // helpers use.
                return new DateTime(0);
            }

            List<DateTime> dates = item.GetReservedInfo();

            if (dates.Count >= 2)
            {
                return dates[0];
            }

            return new DateTime(0);
        }

        /// <summary>
        /// ダウンロード予約日取得
        /// </summary>
        /// <returns></returns>
        public static List<DateTime> GetDRsvDateTime()
        {
            DownloadItem item = GetDRsvedItem();

            if (item == null)
            {
                // A new empty list rather than null, so callers can test Count without a null
                // check.
                return new List<DateTime>();
            }

            return item.GetReservedInfo();
        }

        /// <summary>
        /// ダウンロード予約時刻文字列取得
        /// </summary>
        /// <returns></returns>
        public static string GetDRsvDateTimeStr()
        {
            List<DateTime> dates = GetDRsvDateTime();

            if (dates.Count >= 2)
            {
                // Only the first two dates are used, each formatted by NmuiUtil.GetDateTimeString
                // and joined as start～end; fewer than two dates give an empty string.
                return NmuiUtil.GetDateTimeString(dates[0]) + "～" + NmuiUtil.GetDateTimeString(dates[1]);
            }

            return string.Empty;
        }

        /// <summary>
        /// ダウンロード予約時刻判定
        /// </summary>
        /// <returns></returns>
        public enum MYRSV_TIME { BEFORE, WITHIN, AFTER };
        /// <summary>
        /// Classifies server time against the half-open reservation window from start up to end:
        /// before start is BEFORE, from start up to but not including end is WITHIN. Everything
        /// else is AFTER, including a missing current SD or DlMgrMng and a list with fewer than two
        /// dates.
        /// </summary>
        public static MYRSV_TIME CheckRsvTime()
        {
            if (CurrentSd != null && CurrentSd.DlMgrMngIns != null)
            {
                List<DateTime> dates = GetDRsvDateTime();
                if (dates.Count >= 2)
                {
                    DateTime start = dates[0];
                    DateTime end = dates[1];
                    // Server time from SrvTimesMngIns is compared here, not the PC clock.
                    DateTime now = CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime;

                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI,
                            "[ダウンロード予約/開始({0}) 終了({1}) 現在({2})]", 
                            start.ToString(), end.ToString(), now.ToString() );


                    if (now < start)
                    {   //ダウンロード開始前
                        return MYRSV_TIME.BEFORE;
                    }
                    else if (start <= now && now < end)
                    {   //ダウンロード中
                        return MYRSV_TIME.WITHIN;
                    }
                }
            }

            return MYRSV_TIME.AFTER;
        }



        /// <summary>
        /// ダウンロード予約開始日との間隔(ダウンロード開始側が大きい時)
        /// </summary>
        /// <returns></returns>
        public static int GetIntervalToDwnldRsvStart()
        {
            // 1 is returned when no reservation window exists or its start has already been
            // reached, so the result is never zero or negative.
            const int DWNLD_RSV_START_MIN = 1;	//経過している場合は細かい時間単位で

            List<DateTime> dates = GetDRsvDateTime();
            if (dates.Count >= 2)
            {
                DateTime start = dates[0];
                // CurrentSd is non-null here: two dates exist only when GetDRsvedItem found an
                // item, and that needs DwnldItemLst and therefore a current SD.
                DateTime now = CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime;

                if (now < start)
                {   //ダウンロード開始前
                    int intervalMs = 0;
                    // Example: a start of 10:00:05 and a server time of 10:00:00 give 5 seconds,
                    // returned as 5000 ms; the log line splits the same value into days, hours,
                    // minutes and seconds.
                    TimeSpan span = TimeSpan.FromTicks(start.Ticks - now.Ticks);
                    intervalMs = (int)span.TotalMilliseconds;

                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI,
                            "[ダウンロード予約/ダウンロード開始まで {0}ms({1}日{2}時間{3}分{4}秒)]", 
                            intervalMs.ToString(),
                            TimeSpan.FromMilliseconds(intervalMs).Days.ToString(),
                            TimeSpan.FromMilliseconds(intervalMs).Hours.ToString(),
                            TimeSpan.FromMilliseconds(intervalMs).Minutes.ToString(),
                            TimeSpan.FromMilliseconds(intervalMs).Seconds.ToString() );

                    return intervalMs;
                }
            }

            return DWNLD_RSV_START_MIN;
        }

        /// <summary>
        /// ダウンロード予約開始日との間隔(ダウンロード開始側が大きい時)
        /// </summary>
        /// <returns></returns>
        public static int GetDaysToDwnldRsvStart()
        {
            List<DateTime> dates = GetDRsvDateTime();
            if (dates.Count >= 2)
            {
                DateTime start = dates[0];
                DateTime now = CurrentSd.DlMgrMngIns.SrvTimesMngIns.SrvTime;

                if (now < start)
                {   //ダウンロード開始前
                    TimeSpan interVal = start - now;
                    // Partial days round up: 2 days 3 hours gives 3, exactly 2 days gives 2, and
                    // 30 minutes gives 1. The method returns 0 when there is no window or its
                    // start has passed.
                    if (new TimeSpan(interVal.Days, 0, 0, 0, 0) < interVal)
                    {   //Ｘ時間Ｙ分秒が経過していれば、１日繰り上げ
                        NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI,
                                "[ダウンロード予約/ダウンロード開始まで {0}日]", (interVal.Days + 1).ToString() );

                        return interVal.Days + 1;
                    }

                    NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI,
                            "[ダウンロード予約/ダウンロード開始まで {0}日]", interVal.Days.ToString() );

                    return interVal.Days;
                }
            }

            return 0;
        }

        /// <summary>
        /// 自動ダウンロード終了判定時間
        /// </summary>
        /// <returns></returns>
        public static int GetAutoDwnldMaxDays()
        {
            // Caps the configured value at 24: a setting of 30 returns 24, and a setting of 10
            // returns 10. Values at or below 24 pass unchanged, negatives included. 24 days is
            // 2,073,600,000 ms, which fits in an int.
            const int MAX_DAYS = 24;

            //最大値　２４日が終了判定時間となる
            return (ConfigInfo.AutoDwnldMaxDays > MAX_DAYS) ? MAX_DAYS : ConfigInfo.AutoDwnldMaxDays;
        }

        /// <summary>
        /// 端末登録
        /// </summary>
        public static void RegistStartDate(IWin32Window owner)
        {
            // With registration switched off by the app setting, _regDevStartDateOK keeps its
            // previous value.
            if (_registDevStartDate == false)
            {	//ローカル用
                return;
            }

            //地図バージョンが 12000以上の時
            if (CurrentSd != null && CurrentSd.IsMapSDV12Over())
            {
                // Registration runs only for a current SD whose IsMapSDV12Over is true; otherwise
                // the stored result is left as it was.
                _regDevStartDateOK = RegistDevStartDate(owner);
            }

        }

        /// <summary>
        /// 端末開始日の登録
        /// 2012/06/01 登録済み端末ならエラーになり更新できないので対応、エラーもメッセージ
        /// </summary>
        /// <returns></returns>
        private static bool RegistDevStartDate(IWin32Window owner)
        {
            try
            {
                // Success means RegistDevStartDate returned without throwing. Only NMException is
                // handled here; other exceptions propagate to the caller.
                CurrentSd.DownLoadMngInstance.RegistDevStartDate();

                //何も無かったら成功
                return true;
            }
            catch (NMException nex)
            {
                string msg = null;

                //メッセージの取得
                string errcode = NmuiUtil.GetRegistDevStartNmexErr(nex);

                // The five listed codes get MSGW108 without a code. A null from
                // GetRegistDevStartNmexErr, or any other code, falls back to MSGW107 with the
                // exception's ErrCode. Both paths warn and return false.
                if (errcode != null)
                {
                    if (errcode.CompareTo("OL001E") == 0 ||     //開始日時間変更
                        errcode.CompareTo("OL003E") == 0 ||     //パラメータエラー
                        errcode.CompareTo("OL005E") == 0 ||     //同一制開始日更新（比較対象のデータがない為放置（通常）
                        errcode.CompareTo("OL009E") == 0 ||     //期限切れ顧客
                        errcode.CompareTo("OL019E") == 0)       //先日登録された端末
                    {
                        //基本的に予定運用しか起きないエラー
                        msg = Resources.MSGW108;
                    }
                }


                if (msg == null)
                {
                    msg = String.Format(Resources.MSGW107, nex.ErrCode);
                }

                NmuiUtil.Warning(owner, msg);
                return false;
            }
        }
        //Add ダウンロード予約機能 2012/05/11 <<<<<<<<<<<<

		#region //対顧客解析用

		/// <summary>
		/// 地図データ購入ボタンリンク先取得
		/// </summary>
		public static string GetLicenceLink()
		{
			if (_webLinkMng.LicenceLink.WebLinkInfoList.Count > 0)
			{
				// Uses only the first link of the first WebLinkInfo and appends pid and date query
				// parameters, giving url?pid=Pid&date=ACTIVATEDATE. This needs a current SD, a
				// non-empty LinkInfoList and an ACTIVATEDATE entry in MapUpdInfo.
				return _webLinkMng.LicenceLink.WebLinkInfoList[0].LinkInfoList[0].Url + "?"
                     + "pid=" + NmuiCtlAcesr.CurrentSd.Pid + "&"
                     + "date=" + NmuiCtlAcesr.CurrentSd.MapUpdInfo["ACTIVATEDATE"].ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// 非対応機種判定
		/// </summary>
		public static void ChkUnsupportedLicence()
		{
			bool bRet = true;

			if (_webLinkMng.UnSupportedLicence.WebLinkInfoList.Count > 0)
			{
				foreach (WebLinkInfo unsupportedLinfo in _webLinkMng.UnSupportedLicence.WebLinkInfoList)
				{
					foreach (LinkInfo info in unsupportedLinfo.LinkInfoList)
					{
						// The match is by substring, so an entry name anywhere within the PID
						// marks the model unsupported. break leaves only the inner loop, so later
						// groups are still scanned and may log more matches; the result stays
						// false once set.
						if (NmuiCtlAcesr.CurrentSd.Pid.IndexOf(info.Name) >= 0)
						{
							bRet = false;
							NMLOG.WriteLog(NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.MUI,
										"[非対応機種判定/非対応機種{0}]", info.Name.ToString());
							break;
						}
					}
				}
			}

			// The cached flag is overwritten on every call; an empty unsupported list yields true.
			_bSupportLicence = bRet;
		}

		/// <summary>
		/// 期間中購入ボタン判定処理
		/// </summary>
		public static bool IsLicenceBuyBtn()
		{
			// Reset first so that a true from an earlier call does not survive when the current SD
			// has no open licence.
			NmuiCtlAcesr.IsLicenceBuy = false;

			//対応機種 かつ	
			//ライセンス購入期間
			NMLOG.WriteLog(NMLOG.LOGTYPE.ERR, NMLOG.FUNCTYPE.MUI,
						"[画面:SDカード管理][対応機種判定]{0}", NmuiCtlAcesr.IsSupportLicence.ToString());

			if (NmuiCtlAcesr.IsSupportLicence == true &&
				NmuiCtlAcesr.CurrentSd.DownLoadMngInstance.LicenceListInstance != null)
			{
				// The loop does not stop at the first open licence, since one LicenceStatus()
				// returning true is enough. When IsSupportLicence is false, the list is never read
				// and the flag stays false.
				foreach (LicenceInfo info in NmuiCtlAcesr.CurrentSd.DownLoadMngInstance.LicenceListInstance)
				{
					if (info != null)
					{
						if (info.LicenceStatus() == true)
						{
							//期間購入可能
							NmuiCtlAcesr.IsLicenceBuy = true;
						}
					}
				}
			}

			if (NmuiCtlAcesr.IsLicenceBuy == true)
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI,
							"[画面:SDカード管理][期間中購入ボタン]表示");
			}

			return NmuiCtlAcesr.IsLicenceBuy;
		}

		/// <summary>
		/// 地図バージョンから更新可能範囲取得
		/// </summary>
		public static bool IsSdDateMapVer()
		{
			bool bRet = false;

			if (NmuiCtlAcesr.CurrentSd.DownLoadMngInstance.LicenceListInstance != null)
			{
				// tmpDatestart holds the default DateTime and serves as the not-yet-set marker for
				// dateMapStart and dateMapEnd.
				DateTime tmpDatestart = new DateTime();
				DateTime dateMapStart = new DateTime();
				DateTime dateMapEnd = new DateTime();

				DateTime buf_start;
				DateTime buf_end;
				foreach (LicenceInfo info in NmuiCtlAcesr.CurrentSd.DownLoadMngInstance.LicenceListInstance)
				{
					if (info != null)
					{
						buf_start = tmpDatestart;
						buf_end = tmpDatestart;

						// Unparseable start dates are skipped; the first parsed one seeds
						// dateMapStart, and later ones keep the earliest.
						if (DateTime.TryParse(info.LicenceStartDate, out buf_start))
						{
							if (dateMapStart.CompareTo(tmpDatestart) == 0)
							{
								dateMapStart = buf_start;
							}

							if (buf_start < dateMapStart)
							{
								dateMapStart = buf_start;
							}
						}

						// End dates are handled the same way, but the latest parsed end is kept.
						if (DateTime.TryParse(info.LicenceEndDate, out buf_end))
						{
							if (dateMapEnd.CompareTo(tmpDatestart) == 0)
							{
								dateMapEnd = buf_end;
							}

							if (dateMapEnd < buf_end)
							{
								dateMapEnd = buf_end;
							}
						}

						// bRet becomes true once both a start and an end have been found, possibly
						// from different licences.
						if (dateMapStart.CompareTo(tmpDatestart) != 0 &&
							dateMapEnd.CompareTo(tmpDatestart) != 0)
						{
							bRet = true;
						}
					}
				}

				if (bRet == true)
				{
					//SD地図バージョンから取得した購入期間に更新可能範囲
					//終了日から１日を引く
					dateMapEnd = dateMapEnd.AddDays(-1);
					//終了日は23:59までの時間にする
					dateMapEnd = new DateTime(dateMapEnd.Year, dateMapEnd.Month, dateMapEnd.Day, 23, 59, 59);

					// By this point the end has been moved back one day and set to 23:59:59, so an
					// end on day D is stored as the last second of day D-1.
					NmuiCtlAcesr.MapStartDate = dateMapStart;
					NmuiCtlAcesr.MapEndDate = dateMapEnd;

					NMLOG.WriteLog(NMLOG.LOGTYPE.INFO, NMLOG.FUNCTYPE.MUI,
							"[画面:SDカード管理][地図更新可能期間]{0}～{1}",
							NmuiCtlAcesr.MapStartDate.ToString(),
							NmuiCtlAcesr.MapEndDate.ToString());
				}
			}

			// With no licence list, or no usable start and end, false is returned and MapStartDate
			// and MapEndDate keep their earlier values.
			return bRet;
		}

		#endregion //対顧客解析用

		//追加　地図更新リカバリー機能 2012/03/07〔不具合No.#14245対応〕>>>>>>>>>>>>>>>>>>
		/// <summary>
		/// リカバリチェック（処理自体は現在のTemp先のQueue内のファイル実在確認）
		/// </summary>
		/// <returns></returns>
		public static bool IsRecoveryCheck()
		{
			// Passes the current TempFolder setting to FolderMng and returns that check's result
			// unchanged.
			return _folderMng.IsTempFolderRecoveryCheck(_setFunc.TempFolder);
		}
		//追加　地図更新リカバリー機能 2012/03/07<<<<<<<<<<<<<<<<<<<<<
	}
}
