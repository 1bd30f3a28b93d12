/*
 * Holds the program's error codes as public string constants, grouped by screen or operation, and
 * has no logic of its own. In each R-series constant the value is the same text as its name, R
 * followed by a two-digit section and a three-digit sequence. The ERR_DLMGR constants are
 * eight-digit strings whose leading digits are shared within a group. The ERR_OPCON constants
 * carry short codes for OpCon registration. Because these are const fields, C# copies their values
 * into every compiled caller, so changing a value takes effect in another assembly only after that
 * assembly is rebuilt.
 */
namespace WelnoRia.ELNENO.Util
{
    /// <summary>
    /// エラーコード
    /// </summary>
    public class NmErrCode
    {
        // -----------------メイン画面--------------------
        // メイン画面開始エラー
        public const string R01001 = "R01001";
        // 言語設定読込エラー
        public const string R01002 = "R01002";
        // 言語リソース読込エラー
        public const string R01003 = "R01003";
        // 設定ファイル読込エラー
        public const string R01004 = "R01004";
        // OS判定エラー
        public const string R01005 = "R01005";
        // OS整合性エラー
        public const string R01006 = "R01006";
        // ログイン情報があるが、OpConのプロキシ認証エラー
        public const string R01007 = "R01007";
        // ログイン情報あり、OpCon通信エラー
        public const string R01008 = "R01008";
        // ログイン情報なし、OpCon通信エラー
        public const string R01009 = "R01009";
        // ログイン情報絶対るエラー
        public const string R01010 = "R01010";
        // 未編集が存在エラー
        public const string R01011 = "R01011";

        // -----------------SD保存--------------------
        // SD保存エラー
        public const string R07001 = "R07001";
        // SD書込み確認エラー
        public const string R07002 = "R07002";
        // 地図更新エラー
        public const string R07003 = "R07003";
        // -----------------最新エンジン取得--------------------

        // サーバ認証エラー
        public const string R02001 = "R02001";
        // サーバ認証エラー
        public const string R02002 = "R02002";
        // プロキシ認証エラー
        public const string R02003 = "R02003";
        // サーバ名解決エラー
        public const string R02004 = "R02004";
        // プロトコルエラー
        public const string R02005 = "R02005";
        // 通信エラー
        public const string R02006 = "R02006";
        // エンジン取得エラー
        public const string R02007 = "R02007";
        // エンジン数エラー
        public const string R02008 = "R02008";
        // エンジンファイル公開日取得エラー
        public const string R02009 = "R02009";
        // 同一バージョンのエンジンが公開されていません。
        public const string R02010 = "R02010";
        // エンジン公開日が前回実行当時より古く、ロールバックを行います。
        public const string R02011 = "R02011";
        // リソースファイル数エラー
        public const string R02012 = "R02012";
        // リソースファイル公開日取得エラー
        public const string R02013 = "R02013";
        // 予想外エラー
        public const string R02014 = "R02014";

        // -----------------定義ファイル取得--------------------
        // サーバ認証エラー
        public const string R03001 = "R03001";
        // サーバ認証エラー
        public const string R03002 = "R03002";
        // プロキシ認証エラー
        public const string R03003 = "R03003";
        // サーバ名解決エラー
        public const string R03004 = "R03004";
        // プロトコルエラー
        public const string R03005 = "R03005";
        // 通信エラー
        public const string R03006 = "R03006";
        // ディレクトリ作成エラー
        public const string R03007 = "R03007";
        // ファイル展開エラー
        public const string R03008 = "R03008";
        // ファイル削除エラー
        public const string R03009 = "R03009";
        // 定義ファイル取得エラー
        public const string R03010 = "R03010";
        // 定義ファイル数エラー
        public const string R03011 = "R03011";
        // 定義ファイル公開日取得エラー
        public const string R03012 = "R03012";
        // 定義ファイル存在エラー
        public const string R03013 = "R03013";
        // 予想外エラー
        public const string R03014 = "R03014";

        // -----------------日付取得--------------------
        // サーバ認証エラー
        public const string R04001 = "R04001";
        // サーバ認証エラー
        public const string R04002 = "R04002";
        // プロキシ認証エラー
        public const string R04003 = "R04003";
        // サーバ名解決エラー
        public const string R04004 = "R04004";
        // プロトコルエラー
        public const string R04005 = "R04005";
        // 通信エラー
        public const string R04006 = "R04006";
        // 日付情報取得エラー
        public const string R04007 = "R04007";
        // 日付情報なし
        public const string R04008 = "R04008";
        // 日付情報複数
        public const string R04009 = "R04009";
        // 同一日付のものがない
        public const string R04010 = "R04010";
        // 同一日付のものが複数
        public const string R04011 = "R04011";
        // 日付情報未確定
        public const string R04012 = "R04012";
        // 予想外エラー
        public const string R04013 = "R04013";

        // -----------------OpCon連携(比較)--------------------
        // サーバ認証エラー         
        public const string R05001 = "R05001";
        // サーバ認証エラー         
        public const string R05002 = "R05002";
        // プロキシ認証エラー       
        public const string R05003 = "R05003";
        // サーバ名解決エラー       
        public const string R05004 = "R05004";
        // プロトコルエラー         
        public const string R05005 = "R05005";
        // 通信エラー               
        public const string R05006 = "R05006";
        //取得情報なし               
        public const string R05007 = "R05007";
        //ヘッダ行の取得失敗(該当列なし)
        public const string R05008 = "R05008";
        //取得した情報が異常
        public const string R05009 = "R05009";
        //予想外エラー
        public const string R05010 = "R05010";
        //管理会社読み込みリトライオーバー
        public const string R05011 = "R05011";
        //ログイン失敗した場合のエラーログ用
        public const string R051 = "R051";

        // -----------------OpCon連携(登録)--------------------
        // 【事前】
        // 予約なし件数取得失敗 
        public const string R05101 = "R05101";
        // 【比較】
        // サーバ認証エラー         
        public const string R05102 = "R05102";
        // サーバ認証エラー         
        public const string R05103 = "R05103";
        // プロキシ認証エラー       
        public const string R05104 = "R05104";
        // サーバ名解決エラー       
        public const string R05105 = "R05105";
        // プロトコルエラー         
        public const string R05106 = "R05106";
        // 通信エラー               
        public const string R05107 = "R05107";
        // 取得情報なし               
        public const string R05108 = "R05108";
        // 取得した情報が異常               
        public const string R05109 = "R05109";
        // 予想外エラー
        public const string R05110 = "R05110";

        // -----------------OpCon連携(参照)--------------------
        // サーバ認証エラー         
        public const string R06001 = "R06001";
        // サーバ認証エラー         
        public const string R06002 = "R06002";
        // プロキシ認証エラー       
        public const string R06003 = "R06003";
        // サーバ名解決エラー       
        public const string R06004 = "R06004";
        // プロトコルエラー         
        public const string R06005 = "R06005";
        // 通信エラー               
        public const string R06006 = "R06006";
        //取得情報なし               
        public const string R06007 = "R06007";
        //ヘッダ行の取得失敗(該当列なし)
        public const string R06008 = "R06008";
        //取得した情報が異常
        public const string R06009 = "R06009";
        //予想外エラー
        public const string R06010 = "R06010";
        //管理会社読み込みリトライオーバー
        public const string R06011 = "R06011";
        //ログイン失敗した場合のエラーログ用
        public const string R061 = "R061";
        //予約対象の件数が0件の場合のエラーログ用
        public const string R06101 = "R06101";


        //共通
        public const string ERR_DLMGR_COM_00000000 = "00000000";    // プログラム実行エラー

        /// <summary>
        /// The common group uses the middle digits for the failure kind: 0001 is server login, 0002
        /// proxy login, 0003 protocol or communication, 0005 communication.
        /// </summary>
        public const string ERR_DLMGR_COM_00010001 = "00010001";    // サーバへのログインが失敗した。

        /// <summary>
        /// Proxy login failure keeps the 0002 kind with sequence 0001, matching the layout of the
        /// server login code above.
        /// </summary>
        public const string ERR_DLMGR_COM_00020001 = "00020001";    // プロキシへのログインが失敗した。

        /// <summary>
        /// Protocol and communication errors share the 0003 kind and differ only in the last digit.
        /// </summary>
        public const string ERR_DLMGR_COM_00030001 = "00030001";    // プロトコルエラー
        /// <summary>
        /// This code and 00050001 below have the same Japanese description but different values, so
        /// callers can tell them apart only by value.
        /// </summary>
        public const string ERR_DLMGR_COM_00030002 = "00030002";    // 通信エラー

        /// <summary>
        /// This is the single code in the 0005 kind of the common group.
        /// </summary>
        public const string ERR_DLMGR_COM_00050001 = "00050001";    // 通信エラー


        // 利用可否フラグ取得（Engine.dll）
        public const string ERR_DLMGR_RELEASE_01000001 = "01000001";       // 利用可否フラグ取得失敗
        /// <summary>
        /// The 0100 codes cover failure to read the availability flag, 0101 a missing flag and 0102
        /// a flag outside the allowed Ini strings.
        /// </summary>
        public const string ERR_DLMGR_RELEASE_01010001 = "01010001";       // 利用可否フラグが存在しない
        /// <summary>
        /// A flag that is present but not one of the accepted Ini strings gets its own code,
        /// separate from a missing flag.
        /// </summary>
        public const string ERR_DLMGR_RELEASE_01020001 = "01020001";       // 利用可否フラグがIni許容文字列にない

        // 同一エンジン判定（ComparE.dll）
        public const string ERR_DLMGR_AVAILM_01100001 = "01100001";        // ファイルバージョン取得異常
        /// <summary>
        /// The 0110 codes mean the version or timestamp could not be read, and the 0111 codes below
        /// mean both were read but did not match.
        /// </summary>
        public const string ERR_DLMGR_AVAILM_01100002 = "01100002";        // ファイルタイムスタンプ取得異常
        /// <summary>
        /// The last digit pairs the codes: 1 is the file version and 2 the file timestamp, in both
        /// the read-failure and the mismatch codes.
        /// </summary>
        public const string ERR_DLMGR_AVAILM_01110001 = "01110001";        // ファイルバージョンが一致しない
        /// <summary>
        /// This is the timestamp counterpart of 01110001.
        /// </summary>
        public const string ERR_DLMGR_AVAILM_01110002 = "01110002";        // ファイルタイムスタンプが一致しない

        // 日付取得機能・ロールバック判定（CompareDt.dll）
        public const string ERR_DLMGR_AVAILM_01120001 = "01120001";        // ロールバック判定異常
        /// <summary>
        /// A mismatch caused by a time-zone change has its own code, so it can be told apart from a
        /// general rollback-check failure.
        /// </summary>
        public const string ERR_DLMGR_AVAILM_01120002 = "01120002";        // タイムゾーン変更に起因する判定不一致

        // 最新のエンジン一覧ファイル（SearH.dll）
        public const string ERR_DLMGR_AVAILD_01200001 = "01200001";        // 入力パラメータ異常
        /// <summary>
        /// In this group, 0120 is bad input, 0121 the existence check and 0122 the version checks.
        /// </summary>
        public const string ERR_DLMGR_AVAILD_01210001 = "01210001";        // 存在チェック異常
        /// <summary>
        /// The existence check failure has a single code in the 0121 kind.
        /// </summary>
        public const string ERR_DLMGR_AVAILD_01220001 = "01220001";        // 取得バージョン異常
        /// <summary>
        /// 01220001 is for a bad version value and 01220002 for a version that does not match.
        /// </summary>
        public const string ERR_DLMGR_AVAILD_01220002 = "01220002";        // バージョン取得不一致

        // ダウンロード要求（DlLst.dll）
        public const string ERR_DLMGR_DWLDRQ_03020001 = "03020001";       // プログラム実行エラー
        /// <summary>
        /// The suffixes in this group run 0001, 0002, 0004, 0008, then 0010, 0020, 0040, each
        /// doubling in hexadecimal, and a new code should follow that sequence.
        /// </summary>
        public const string ERR_DLMGR_DWLDRQ_03020002 = "03020002";       // 指定ディレクトリ異常
        /// <summary>
        /// In this group, a missing matching file (0004) is separate from a missing specified file
        /// (0020).
        /// </summary>
        public const string ERR_DLMGR_DWLDRQ_03020004 = "03020004";       // 該当ファイルなし
        /// <summary>
        /// Failing to identify the top directory (0008) is separate from a top directory that
        /// differs from the one specified (0040).
        /// </summary>
        public const string ERR_DLMGR_DWLDRQ_03020008 = "03020008";       // 最上位ディレクトリ特定不可
        /// <summary>
        /// A directory that does not exist (0010) is separate from a directory that is invalid
        /// (0002).
        /// </summary>
        public const string ERR_DLMGR_DWLDRQ_03020010 = "03020010";       // 指定ディレクトリなし
        /// <summary>
        /// A specified file that does not exist has this code, apart from the 0004 no-match case.
        /// </summary>
        public const string ERR_DLMGR_DWLDRQ_03020020 = "03020020";       // 指定ファイルなし
        /// <summary>
        /// This is the highest suffix in the request group.
        /// </summary>
        public const string ERR_DLMGR_DWLDRQ_03020040 = "03020040";       // ディレクトリの最上位と指定が異なる

        // ダウンロード完了
        public const string ERR_DLMGR_DWLDCP_03120001 = "03120001";       // プログラム実行エラー
        /// <summary>
        /// The completion group reuses the doubling suffixes 0001, 0002, 0004 and 0008 under the
        /// 0312 prefix.
        /// </summary>
        public const string ERR_DLMGR_DWLDCP_03120002 = "03120002";       // 指定ディレクトリ異常
        /// <summary>
        /// A missing matching file has the same suffix as in the request group, under a different
        /// prefix.
        /// </summary>
        public const string ERR_DLMGR_DWLDCP_03120004 = "03120004";       // 該当ファイルなし
        /// <summary>
        /// The 0008 suffix here means a missing download-list file, which is not the same meaning
        /// as 03020008 in the request group.
        /// </summary>
        public const string ERR_DLMGR_DWLDCP_03120008 = "03120008";       // 指定ダウンロードリストファイルなし

        // ダウンロード中止（接続）
        public const string ERR_DLMGR_CONECT_03220001 = "03220001";       // プログラム実行エラー

        // 予約登録ポップアップ
        public const string ERR_DLMGR_RSVREG_02120001 = "02120001";        // プログラム実行エラー
        /// <summary>
        /// The reservation popups share the 02 prefix, with 0212 for register, 0232 for change,
        /// 0222 for cancel and 0202 for status.
        /// </summary>
        public const string ERR_DLMGR_RSVREG_02120002 = "02120002";        // 指定ディレクトリ異常
        /// <summary>
        /// Missing required parameters take the 0004 suffix in the register group.
        /// </summary>
        public const string ERR_DLMGR_RSVREG_02120004 = "02120004";        // 必須パラメータの不足
        /// <summary>
        /// Having more than one entry with the same company, login and engine name has its own
        /// code.
        /// </summary>
        public const string ERR_DLMGR_RSVREG_02120008 = "02120008";        // 管理会社＋ログイン＋エンジン名の一致で複数存在

        // 予約変更ポップアップ
        public const string ERR_DLMGR_RSVCHG_02320001 = "02320001";        // プログラム実行エラー
        /// <summary>
        /// The change group uses the suffixes 0001 through 0010, following the same doubling
        /// sequence.
        /// </summary>
        public const string ERR_DLMGR_RSVCHG_02320002 = "02320002";        // 指定ディレクトリ異常
        /// <summary>
        /// A change target that does not exist (0004) is separate from several matching targets
        /// (0008).
        /// </summary>
        public const string ERR_DLMGR_RSVCHG_02320004 = "02320004";        // 変更対象の存在なし
        /// <summary>
        /// Several change targets matching has this code, apart from no target at all.
        /// </summary>
        public const string ERR_DLMGR_RSVCHG_02320008 = "02320008";        // 変更対象の複数存在
        /// <summary>
        /// A date that does not match the yyyymm/dd format given in the comment has this code.
        /// </summary>
        public const string ERR_DLMGR_RSVCHG_02320010 = "02320010";        // 設定された日付の異常(yyyymm/dd)

        // 予約取消ポップアップ
        public const string ERR_DLMGR_RSVDEL_02220001 = "02220001";        // プログラム実行エラー
        /// <summary>
        /// The cancel group defines only the program and directory codes.
        /// </summary>
        public const string ERR_DLMGR_RSVDEL_02220002 = "02220002";        // 指定ディレクトリ異常

        // 予約状態取得ポップアップ
        public const string ERR_DLMGR_RSVGET_02020001 = "02020001";        // プログラム実行エラー



        // OPCon連携用エラーコード
        // OL001Eユーザログイン情報誤り
        public const string ERR_OPCON_REGIST_OL001E = "OL001E";
        // OL003E日付形式誤り
        public const string ERR_OPCON_REGIST_OL003E = "OL003E";
        // OL005E稼働日/休日コードが不正
        public const string ERR_OPCON_REGIST_OL005E = "OL005E";
        // OL009E未認証の通信
        public const string ERR_OPCON_REGIST_OL009E = "OL009E";
        // OL018E物理キー誤り
        public const string ERR_OPCON_REGIST_OL018E = "OL018E";
        // OL019E物理キー誤り
        public const string ERR_OPCON_REGIST_OL019E = "OL019E";
        // OL020E物理キー誤り
        public const string ERR_OPCON_REGIST_OL020E = "OL020E";
        // OL033E物理キー誤り
        public const string ERR_OPCON_REGIST_OL033E = "OL033E";
    }
}
