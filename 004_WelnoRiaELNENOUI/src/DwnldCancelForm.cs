/*
 * Shows a modal question box asking the user to confirm cancelling a download, with the caption
 * from the MSGQ401 resource and the system question icon. The caller reads the outcome from
 * ShowDialog. OK comes from the OK button's designer-set DialogResult. The Cancel button, Escape
 * key or close box close the form without setting one, which WinForms reports as Cancel. Both
 * button handlers log the press.
 */
using System;
using System.Windows.Forms;
using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.UI.Properties;

namespace WelnoRia.ELNENO.UI
{
	/// <summary>
	/// ダウンロードキャンセル画面
	/// </summary>
	public class DwnldCancelForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button Btn_OK;
		private System.Windows.Forms.Button Btn_Cancel;
		private System.Windows.Forms.Label Lbl_Caption;
		private System.Windows.Forms.PictureBox Pct_Question;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DwnldCancelForm()
		{
			// Logged before InitializeComponent, so the start entry is written even if building
			// the controls throws.
			NMLOG.WriteLog(NMLOG.LOGTYPE.FE, NMLOG.FUNCTYPE.START, "[画面表示:ダウンロードキャンセル]");
			InitializeComponent();
			this.Text = Resources.Application_Name;
			
			// ラベルの文言を設定.
			this.Lbl_Caption.Text = Resources.MSGQ401;
			
			// 問合せイメージを設定.
			this.Pct_Question.Image = System.Drawing.SystemIcons.Question.ToBitmap();
		}

		/// <summary>
		/// OKボタンクリック
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントデータ</param>
		private void Btn_OK_Click(object sender, System.EventArgs e)
		{
			// Nothing closes the form here; the button's DialogResult of OK ends the modal loop
			// after this handler runs.
			NMLOG.WriteLog(NMLOG.LOGTYPE.FE, NMLOG.FUNCTYPE.STOP, "[画面:ダウンロードキャンセル][ボタン押下:{0}]", ((Button)sender).Text);
		}
		/// <summary>
		/// キャンセルボタンクリック
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントデータ</param>
		private void Btn_Cancel_Click(object sender, System.EventArgs e)
		{
			NMLOG.WriteLog(NMLOG.LOGTYPE.FE, NMLOG.FUNCTYPE.STOP, "[画面:ダウンロードキャンセル][ボタン押下:{0}]", ((Button)sender).Text);
			Close();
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
			this.Btn_OK = new System.Windows.Forms.Button();
			this.Btn_Cancel = new System.Windows.Forms.Button();
			this.Lbl_Caption = new System.Windows.Forms.Label();
			this.Pct_Question = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.Pct_Question)).BeginInit();
			this.SuspendLayout();
			// 
			// Btn_OK
			// 
			this.Btn_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Btn_OK.Location = new System.Drawing.Point(70, 54);
			this.Btn_OK.Name = "Btn_OK";
			this.Btn_OK.Size = new System.Drawing.Size(73, 21);
			this.Btn_OK.TabIndex = 1;
			this.Btn_OK.Text = "OK";
			this.Btn_OK.UseVisualStyleBackColor = true;
			this.Btn_OK.Click += new EventHandler(Btn_OK_Click);
			// 
			// Btn_Cancel
			// 
			this.Btn_Cancel.Location = new System.Drawing.Point(156, 54);
			this.Btn_Cancel.Name = "Btn_Cancel";
			this.Btn_Cancel.Size = new System.Drawing.Size(73, 21);
			this.Btn_Cancel.TabIndex = 0;
			this.Btn_Cancel.Text = "キャンセル";
			this.Btn_Cancel.UseVisualStyleBackColor = true;
			this.Btn_Cancel.Click += new EventHandler(Btn_Cancel_Click);
			// 
			// Lbl_Caption
			// 
			this.Lbl_Caption.AutoSize = true;
			this.Lbl_Caption.Location = new System.Drawing.Point(64, 21);
			this.Lbl_Caption.Name = "Lbl_Caption";
			this.Lbl_Caption.Size = new System.Drawing.Size(0, 12);
			this.Lbl_Caption.TabIndex = 2;
			// 
			// Pct_Question
			// 
			this.Pct_Question.Location = new System.Drawing.Point(12, 12);
			this.Pct_Question.Name = "Pct_Question";
			this.Pct_Question.Size = new System.Drawing.Size(32, 32);
			this.Pct_Question.TabIndex = 3;
			this.Pct_Question.TabStop = false;
			// 
			// DwnldCancelForm
			// 
			this.AcceptButton = this.Btn_OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Btn_Cancel;
			this.ClientSize = new System.Drawing.Size(292, 89);
			this.Controls.Add(this.Pct_Question);
			this.Controls.Add(this.Lbl_Caption);
			this.Controls.Add(this.Btn_Cancel);
			this.Controls.Add(this.Btn_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DwnldCancelForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.Pct_Question)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
