/*
 * Lets the user replace the nickname tied to a PID through a modal dialog. Callers use the
 * three-argument ShowDialog, which stores the current nickname and PID in fields before the form
 * loads; the Load handler then shows the old nickname, and the OK handler uses the PID. A
 * NicknameTextBox built in code, not by the designer, takes the new name and drops certain
 * characters as they are typed. OK rejects an empty or already existing nickname with a warning
 * and keeps the dialog open; otherwise it saves the change through NmuiCtlAcesr and closes with
 * OK, while Cancel closes with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.UI.Properties;

namespace WelnoRia.ELNENO.UI
{
	/// <summary>
	/// ニックネーム変更画面
	/// </summary>
	public class NicknameChgForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Both fields stay null if the form is shown through the inherited ShowDialog instead of
		/// the overload.
		/// </summary>
		private string _strNickname;
		private string _strPid;
		
		private NicknameTextBox    Txt_NewNickname;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label Lbl_CurrentTitle;
		private System.Windows.Forms.Label Lbl_NewTitle;
		private System.Windows.Forms.Button Btn_Cancel;
		private System.Windows.Forms.Button Btn_OK;
		private System.Windows.Forms.Label Lbl_CurrentNickname;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NicknameChgForm()
		{
			InitializeComponent();
			InitializeNicknameTextBox();
		}

		/// <summary>
		/// ニックネームテキストボックス初期化
		/// </summary>
		private void InitializeNicknameTextBox()
		{
			Txt_NewNickname = new NicknameTextBox();
			Txt_NewNickname.Location = new System.Drawing.Point(39, 64);
			// At most 30 characters; the OK handler adds no further length check.
			Txt_NewNickname.MaxLength = 30;
			Txt_NewNickname.Name = "Txt_NewNickname";
			Txt_NewNickname.Size = new System.Drawing.Size(327, 19);
			Txt_NewNickname.TabIndex = 1;
			Txt_NewNickname.KeyPress += new System.Windows.Forms.KeyPressEventHandler(Txt_NewNickname_KeyPress);
			
			// Must be added by hand because InitializeComponent does not create this control.
			this.Controls.Add(Txt_NewNickname);
		}
		
		/// <summary>
		/// 表示します。オーナーを指定
		/// </summary>
		/// <param name="owner">オーナーウィンドウ</param>
		/// <param name="nickname">ニックネーム</param>
		/// <param name="pid">PID</param>
		/// <returns>ダイアログ戻り値</returns>
		public DialogResult ShowDialog(IWin32Window owner, string nickname, string pid)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.FE, NMLOG.FUNCTYPE.START, "[画面表示:ニックネーム変更][PID:{0}, ニックネーム：{1}]", pid, nickname);
			
			_strNickname = nickname;
			_strPid = pid;
			// Load fires inside this call, so the fields have to be assigned first.
			return ShowDialog(owner);
		}

		/// <summary>
		/// ロード時
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントデータ</param>
		private void NicknameChgForm_Load(object sender, System.EventArgs e)
		{
			Lbl_CurrentNickname.Text = _strNickname;
		}
		
		/// <summary>
		/// OKボタンクリック
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントデータ</param>
		private void Btn_OK_Click(object sender, System.EventArgs e)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.FE, NMLOG.FUNCTYPE.STOP, "[画面:ニックネーム変更][ボタン押下:{0}][変更後:{1}]", ((Button)sender).Text, Txt_NewNickname.Text);

			if ( Txt_NewNickname.TextLength < 1 )
			{
				NmuiUtil.Warning(this, Resources.MSGW301);
				return;
			}
			
			// On a duplicate the dialog stays open with the text unchanged so the user can try
			// another name.
			if ( NmuiCtlAcesr.ExistsNickname(_strPid, Txt_NewNickname.Text) )
			{
				NmuiUtil.Warning(this, Resources.MSGW302);
				return;
			}

			NmuiCtlAcesr.ChangeSdNickname(_strPid, Txt_NewNickname.Text);
			
			// DialogResult is set to OK on this path, so ShowDialog returns OK.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// テキストボックス－KeyPress
		/// \ / : * ? " < > | ] を入力不可
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントデータ</param>
		private void Txt_NewNickname_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) 
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.FE, NMLOG.FUNCTYPE.STOP, "[画面:ニックネーム変更][入力:{0}]", e.KeyChar.ToString());
			// The class matches a space, backslash, slash, colon, asterisk, question mark, double
			// quote, less-than, greater-than or vertical bar; setting Handled keeps a matching key
			// out of the box, so typing 'a/b' leaves 'ab'.
			System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"[ \\ / : * ? "" < > | ]");
			if (rex.IsMatch(e.KeyChar.ToString()))
			{
				NMLOG.WriteLog(NMLOG.LOGTYPE.FE, NMLOG.FUNCTYPE.STOP, "!!!入力禁止!!!");
				e.Handled = true;
			}
		}
		/// <summary>
		/// キャンセルボタンクリック
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントデータ</param>
		private void Btn_Cancel_Click(object sender, System.EventArgs e)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.FE, NMLOG.FUNCTYPE.STOP, "[画面:ニックネーム変更][ボタン押下:{0}]", ((Button)sender).Text);
			
			// Closing without setting DialogResult makes the modal call return Cancel, and no
			// change is saved.
			this.Close();
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.Lbl_CurrentTitle = new System.Windows.Forms.Label();
			this.Lbl_NewTitle = new System.Windows.Forms.Label();
			this.Btn_Cancel = new System.Windows.Forms.Button();
			this.Btn_OK = new System.Windows.Forms.Button();
			this.Lbl_CurrentNickname = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// Lbl_CurrentTitle
			// 
			this.Lbl_CurrentTitle.BackColor = System.Drawing.Color.Transparent;
			this.Lbl_CurrentTitle.Location = new System.Drawing.Point(36, 14);
			this.Lbl_CurrentTitle.Name = "Lbl_CurrentTitle";
			this.Lbl_CurrentTitle.Size = new System.Drawing.Size(105, 13);
			this.Lbl_CurrentTitle.TabIndex = 0;
			this.Lbl_CurrentTitle.Text = "・現在のニックネーム :";
			// 
			// Lbl_NewTitle
			// 
			this.Lbl_NewTitle.BackColor = System.Drawing.Color.Transparent;
			this.Lbl_NewTitle.Location = new System.Drawing.Point(36, 45);
			this.Lbl_NewTitle.Name = "Lbl_NewTitle";
			this.Lbl_NewTitle.Size = new System.Drawing.Size(105, 13);
			this.Lbl_NewTitle.TabIndex = 0;
			this.Lbl_NewTitle.Text = "・新しいニックネーム :";
			// 
			// Btn_Cancel
			// 
			this.Btn_Cancel.Location = new System.Drawing.Point(303, 173);
			this.Btn_Cancel.Name = "Btn_Cancel";
			this.Btn_Cancel.Size = new System.Drawing.Size(73, 21);
			this.Btn_Cancel.TabIndex = 0;
			this.Btn_Cancel.Text = "キャンセル";
			this.Btn_Cancel.UseVisualStyleBackColor = true;
			this.Btn_Cancel.Click += new System.EventHandler(Btn_Cancel_Click);
			// 
			// Btn_OK
			// 
			this.Btn_OK.Location = new System.Drawing.Point(220, 173);
			this.Btn_OK.Name = "Btn_OK";
			this.Btn_OK.Size = new System.Drawing.Size(73, 21);
			this.Btn_OK.TabIndex = 1;
			this.Btn_OK.Text = "OK";
			this.Btn_OK.UseVisualStyleBackColor = true;
			this.Btn_OK.Click += new System.EventHandler(Btn_OK_Click);
			// 
			// Lbl_CurrentNickname
			// 
			this.Lbl_CurrentNickname.AutoEllipsis = true;
			this.Lbl_CurrentNickname.BackColor = System.Drawing.Color.Transparent;
			this.Lbl_CurrentNickname.Location = new System.Drawing.Point(145, 14);
			this.Lbl_CurrentNickname.Name = "Lbl_CurrentNickname";
			this.Lbl_CurrentNickname.Size = new System.Drawing.Size(224, 13);
			this.Lbl_CurrentNickname.TabIndex = 0;
			// 
			// NicknameChgForm
			// 
			this.AcceptButton = this.Btn_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B012a;
			this.CancelButton = this.Btn_Cancel;
			this.ClientSize = new System.Drawing.Size(405, 210);
			this.Controls.Add(this.Lbl_CurrentNickname);
			this.Controls.Add(this.Btn_Cancel);
			this.Controls.Add(this.Btn_OK);
			this.Controls.Add(this.Lbl_NewTitle);
			this.Controls.Add(this.Lbl_CurrentTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = global::WelnoRia.ELNENO.UI.Properties.Resources.apl_ico;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NicknameChgForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ニックネーム変更";
			this.Load += new System.EventHandler(this.NicknameChgForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
