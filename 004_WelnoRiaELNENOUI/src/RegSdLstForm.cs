/*
 * Shows a modal list of registered SD cards, with nickname and drive letter, where the user can
 * switch the current card, refresh, detach, rename or delete. Every action ends in UpdateForm,
 * which rebuilds the rows from NmuiCtlAcesr.InternalSdLst and then sets button visibility from the
 * inserted-card count, the row count and the recovery check. Each row keeps its card's Pid in Tag;
 * after a rebuild, Lvw_SdList_SelectCurrentSd or the rename handler uses that Pid to select a row
 * again. ShowDialog clears _bChangeCurrentSd before the modal loop and returns it afterwards, so
 * the owner can tell whether to reload its SD information.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.UI.Properties;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// SDカード一覧画面
    /// </summary>
    public partial class RegSdLstForm : Form
    {
        #region プライベート変数定義

        private ImageList   _imgLst = new ImageList();      // iconイメージリスト
        /// <summary>
        /// Set to true by Btn_UpdateSd_Click, by Btn_SdSelect_Click and by a confirmed delete, and
        /// cleared at the start of each ShowDialog; cancel and detach leave it unchanged.
        /// </summary>
        private bool        _bChangeCurrentSd;              // 登録SDカード一覧ダイアログが画面を閉じた場合に、
                                                            // 現在管理対象のSDカードに変更が加わっているか判定するフラグ
                                                            // (FlaseならSDカード情報リフレッシュ不要)
        #endregion

        #region インターフェース

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegSdLstForm()
        {
            // Must run first, because it creates the list view and labels that the following lines
            // fill in.
            InitializeComponent();

            this.Lbl_LstCaption.Text  = Resources.LBL304;
            this.Lbl_EditCaption.Text = Resources.LBL305;

            // 画像格納(装飾用)
            this._imgLst.ImageSize = new Size(16, 16);
            // LoadSdLst creates every row with image index 0, so this icon must stay the first
            // image in the list.
            this._imgLst.Images.Add("sd", Resources.B011a);   // アイコン
            this.Lvw_SdLst.SmallImageList = this._imgLst;

            // SDリスト初期設定
            this.InitSdLst();
        }

        ///  <summary>
        /// SDカード一覧画面オープン
        /// </summary>
        /// <param name="owner">オーナフォーム</param>
        /// <returns>TrueならメインフォームSDカード情報リロード</returns>
        public bool ShowDialog(IWin32Window owner)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UI, "[画面表示:登録SDカード一覧]");

            // Cleared here so a value from an earlier showing is not returned; base.ShowDialog
            // then blocks until Close is called.
            this._bChangeCurrentSd = false;

            // 画面オープン
            base.ShowDialog(owner);

            // メインフォームへ返す値の格納
            return this._bChangeCurrentSd;
        }

        #endregion

        #region オブジェクトイベント

        /// <summary>
        /// 画面のロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RegSdLstForm_Load(object sender, EventArgs e)
        {
            // フォームの初期化
            this.UpdateForm();

            // 現在のSDをリスト上で選択項目にする
            this.Lvw_SdList_SelectCurrentSd();
        }

        /// <summary>
        /// 更新ボタン押下
        /// 登録しているSDカードをスキャンし、挿入されていたらリスト表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_UpdateSd_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UIOPE, "[画面:登録SDカード一覧][ボタン押下:{0}]", ((Button)sender).Text);

            // SDカードの未挿入状態に対応して挿入状態を確認するためポーリングを始める
            NmuiCtlAcesr.DetectSd(this, false);

            // The list and buttons are rebuilt only after DetectSd is called, so the refreshed
            // rows follow that detection request.
            this.UpdateForm();

            // 現在のSDをリスト上で選択項目にする
            this.Lvw_SdList_SelectCurrentSd();

            // Set on every press, even if nothing changed, so the owner always reloads after an
            // update.
            this._bChangeCurrentSd = true;
        }

        /// <summary>
        /// 現在のSDカード取外しボタン押下
        /// リムーバブル関連操作で取り外しを行う。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_DetachSd_Click(object sender, EventArgs e)
        {
            // UpdateForm runs only after SdDetachForm closes; the return flag is not set by this
            // handler.
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UIOPE, "[画面:登録SDカード一覧][ボタン押下:{0}]", ((Button)sender).Text);

            // 取外しボタン
            new SdDetachForm().ShowDialog(this);

            // 情報をリストへセット
            // メニューの表示をなくす
            this.UpdateForm();

            // 現在のSDをリスト上で選択項目にする
            this.Lvw_SdList_SelectCurrentSd();
        }

        /// <summary>
        /// 切替ボタン押下
        /// リスト選択項目を現在のSDに指定する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_SdSelect_Click(object sender, EventArgs e)
        {
            // Because this is the form's AcceptButton, pressing Enter also runs this handler.
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UIOPE, "[画面:登録SDカード一覧][ボタン押下:{0}]", ((Button)sender).Text);

            // 現在のSDを選択したSDにする
            if (this.Lvw_SdLst.SelectedItems.Count > 0)
                NmuiCtlAcesr.SetCurrentSd((string)this.Lvw_SdLst.SelectedItems[0].Tag);

            // Set even when no row is selected; Close then ends base.ShowDialog, so ShowDialog
            // returns true.
            this._bChangeCurrentSd = true;

            // 画面を閉じる
            this.Close();
        }

        /// <summary>
        /// ニックネーム変更ボタン押下
        /// 選択項目のニックネームを変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_ChgNickname_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UIOPE, "[画面:登録SDカード一覧][ボタン押下:{0}]", ((Button)sender).Text);

            // ニックネーム変更する選択項目が無い場合は何もしない
            if (this.Lvw_SdLst.SelectedItems.Count <= 0
            ||  this.Lvw_SdLst.SelectedItems[0].SubItems.Count <= 0)
                return;

            // The Pid is saved before the rename dialog because UpdateForm clears and rebuilds
            // every row, so SelectedItems[0] no longer refers to the same row afterwards.
            string pid = (string)this.Lvw_SdLst.SelectedItems[0].Tag;

            // ニックネーム変更
            new NicknameChgForm().ShowDialog(this
                                                 , this.Lvw_SdLst.SelectedItems[0].SubItems[0].Text
                                                 , (string)this.Lvw_SdLst.SelectedItems[0].Tag);
            // リスト更新
            this.UpdateForm();

            // ニックネーム変更前の選択項目を選択したままとする
            foreach (ListViewItem item in this.Lvw_SdLst.Items)
            {
                // The row is matched by Pid rather than by position, since the new nickname can
                // move it in the ascending nickname sort.
                if (string.Equals(pid, (string)item.Tag))
                {
                    item.Selected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 削除ボタン押下
        /// 選択項目のSDカードを削除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_DelSd_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UIOPE, "[画面:登録SDカード一覧][ボタン押下:{0}]", ((Button)sender).Text);

            // 削除する選択項目が無い場合は何もしない
            if (this.Lvw_SdLst.SelectedItems.Count <= 0)
                return;

            // 削除確認
            if (DialogResult.OK == NmuiUtil.Question(this,
                string.Format(Resources.MSGQ301, this.Lvw_SdLst.SelectedItems[0].SubItems[0].Text)))
            {
                // Only an NMException of kind DETECT_COLLISION_SVGFOLDER is turned into a warning;
                // any other kind leaves this handler before the list is refreshed.
                try
                {
                    // SDカードの登録情報削除
                    NmuiCtlAcesr.DeleteSdInfo((string)this.Lvw_SdLst.SelectedItems[0].Tag);
                }
                catch (NMException nmex)
                {
                    // バックアップ用フォルダに存在するフォルダなので、削除不可能
                    if (nmex.ErrKind == NMException.ERRKIND.DETECT_COLLISION_SVGFOLDER)
                    {
                        // ErrInfo is passed to GetLblSettingFolder to get the folder label used in
                        // the warning text; the list is still rebuilt afterwards.
                        NmuiUtil.Warning(this, string.Format(Resources.MSGW303, NmuiUtil.GetLblSettingFolder(nmex.ErrInfo)));
                    }
                    else
                    {
                        throw nmex;
                    }
                }

                // フォームの初期化
                this.UpdateForm();

                // SDカードが選択されていないのに、リストが存在する場合は先頭を選択状態とする
                if (!NmuiCtlAcesr.ExistsCurrentSd()
                && this.Lvw_SdLst.Items.Count > 0)
                {
                    // Items[0] is the first row after the ascending nickname sort; for example, if
                    // the current card "A" is deleted from rows "A","B", then "B" becomes current.
                    NmuiCtlAcesr.SetCurrentSd((string)this.Lvw_SdLst.Items[0].Tag);
                }

                // Set after any confirmed delete, including one that ended in the folder-collision
                // warning.
                this._bChangeCurrentSd = true;
            }

            // 現在のSDをリスト上で選択項目にする
            this.Lvw_SdList_SelectCurrentSd();
        }       // Btn_DelSd_Click()

        #endregion

        #region プライベート関数定義

        /// <summary>
        /// リスト項目の初期化を行う
        /// </summary>
        private void InitSdLst()
        {
            // 列追加
            ColumnHeader nickname = new ColumnHeader();
            nickname.Text  = "ニックネーム";
            // This width must match the value forced in Lvw_SdLst_ColumnWidthChanging; together
            // with the drive column it takes 343 of the list's 347 pixels.
            nickname.Width = 283;
            this.Lvw_SdLst.Columns.Add(nickname);
            ColumnHeader driveletter = new ColumnHeader();
            driveletter.Text  = "ドライブ";
            // This width must likewise match the value forced for column 1 in
            // Lvw_SdLst_ColumnWidthChanging.
            driveletter.Width = 60;
            this.Lvw_SdLst.Columns.Add(driveletter);
        }       // InitSdLst()

        /// <summary>
        /// リスト内の項目をクリアして再表示
        /// </summary>
        private void LoadSdLst()
        {
            // リスト項目クリア
            this.Lvw_SdLst.Items.Clear();

            // ニックネームの昇順でソートして表示
            foreach (MapSDListInfo sdinfo in NmuiCtlAcesr.InternalSdLst)
            {
                // リスト項目
                ListViewItem item = this.Lvw_SdLst.Items.Add(new ListViewItem(new string[]{sdinfo.NickName, sdinfo.DriveLetter}, 0));
                // Every handler casts Tag back to string and uses it as the card's Pid.
                item.Tag = sdinfo.Pid;
                NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UI, "[SDリスト表示/PID:{0}, ニックネーム:{1}, {2}]", sdinfo.Pid, sdinfo.NickName, sdinfo.DriveLetter);
            }

            // 登録SDカード一覧 ニックネームの昇順でソート
            if (this.Lvw_SdLst.Items.Count > 0)
                NmuiUtil.AscendingSort(this.Lvw_SdLst, 0, 1);       // ドライブ列のソートは使用しない
        }

        /// <summary>
        /// フォームの情報更新
        /// </summary>
        private void UpdateForm()
        {
            // リスト再表示
            this.LoadSdLst();

            // 挿入されているSDカードの数タグ外す
            // リストの数によらず、画面タグを表示
            if (NmuiCtlAcesr.GetCountOfInsertedSd() == 0)
                this.Btn_DetachSd.Hide();
            else
                this.Btn_DetachSd.Show();

            // リストの項目がクリアされたら、各種ボタンを押せないようにする
            if (this.Lvw_SdLst.Items.Count == 0)
            {
                // 切替不可能な為
                this.Btn_SdSelect.Hide();
                // 未選択な為
                this.Btn_ChgNickname.Hide();
                // 未選択な為
                this.Btn_DelSd.Hide();
            }
            else
            {
                // These buttons are shown whenever rows exist, even if none is selected yet; a
                // later selection change hides them again if nothing is selected.
                this.Btn_SdSelect.Show();
                this.Btn_ChgNickname.Show();
                this.Btn_DelSd.Show();
            }

            // リカバリ中は削除不可
            if (NmuiCtlAcesr.IsRecoveryCheck())
            {
                // Enabled is set apart from visibility, so during recovery the delete button can
                // be visible yet disabled; the selection handler changes only visibility and
                // leaves Enabled as set here.
                this.Btn_DelSd.Enabled = false;
            }
            else
                this.Btn_DelSd.Enabled = true;
        }       // UpdateForm()

        /// <summary>
        /// リスト項目選択時に発生
        /// 選択中の項目に対してのみ出来る操作のボタン表示、非表示切替のProc呼出し
        /// </summary>
        /// <param name="sender">イベント生成オブジェクト</param>
        /// <param name="e">イベント発生時のパラメータ</param>
        private void Lvw_RegSd_ItemSelectedChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // リストの項目が選択されていなかったら、
            // そのリスト項目の変更・削除・動作内容が出来ないようにする
            if (this.Lvw_SdLst.SelectedItems.Count == 0)
            {
                // メニュー切替
                this.Btn_SdSelect.Hide();
                // Only the buttons that need a selected row are toggled here; the detach and
                // update buttons keep the state UpdateForm gave them.
                this.Btn_ChgNickname.Hide();
                this.Btn_DelSd.Hide();
            }
            else
            {
                // 切替可能
                this.Btn_SdSelect.Show();
                // 選択したので、ニックネーム変更可能
                this.Btn_ChgNickname.Show();
                // 選択したので、削除可能
                this.Btn_DelSd.Show();
            }
        }       // Lvw_RegSd_ItemSelectedChanged()

        /// <summary>
        /// キャンセルして画面を閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.UIOPE, "[画面:登録SDカード一覧][ボタン押下:{0}]", ((Button)sender).Text);

            // Close ends the modal loop; the return flag keeps whatever earlier actions in this
            // showing set, so cancelling after an update still returns true.
            this.Close();
        }

        /// <summary>
        /// 現在のSDリストを現在取外し中であったとしても選択シテイする
        /// 再度挿入、UpdateFormで最新化
        /// </summary>
        private void Lvw_SdList_SelectCurrentSd()
        {
            // 現在のSDがリストにあったら、選択項目にする
            foreach (ListViewItem item in Lvw_SdLst.Items)
            {
                // If CurrentPid matches no row, nothing is selected, because LoadSdLst has already
                // cleared the old rows.
                if (NmuiCtlAcesr.CurrentPid.CompareTo((string)item.Tag) == 0)
                {
                    // With MultiSelect off, selecting this row replaces any other selection, and
                    // the loop stops at the first match.
                    item.Selected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// [カラム幅変更]幅の変更を抑止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lvw_SdLst_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // リスト表示のカラムのスタイル変更は固定
            if (e.ColumnIndex == 0)
                e.NewWidth = 283;
            else if (e.ColumnIndex == 1)
                e.NewWidth = 60;
            // The resize is cancelled, and NewWidth is also set to the widths from InitSdLst, so
            // columns 0 and 1 stay at 283 and 60.
            e.Cancel = true;
        }

        #endregion
    }
}
