namespace WelnoRia.ELNENO.UI
{
    partial class TabCtrl
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.Pct_UpdateFrmSvrBtn = new System.Windows.Forms.PictureBox();
            this.Lbl_UpdateFromSvrBtn = new System.Windows.Forms.Label();
            this.Pct_WebLinkBtn = new System.Windows.Forms.PictureBox();
            this.Lbl_WebLinkBtn = new System.Windows.Forms.Label();
            this.Pnl_TabCtrl = new System.Windows.Forms.Panel();
            this.Pct_DwnldRsv = new System.Windows.Forms.PictureBox();
            this.Lbl_DwnldRsv = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_UpdateFrmSvrBtn)).BeginInit();
            this.Pct_UpdateFrmSvrBtn.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_WebLinkBtn)).BeginInit();
            this.Pct_WebLinkBtn.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DwnldRsv)).BeginInit();
            this.Pct_DwnldRsv.SuspendLayout();
            this.SuspendLayout();
            // 
            // Pct_UpdateFrmSvrBtn
            // 
            this.Pct_UpdateFrmSvrBtn.BackColor = System.Drawing.Color.Transparent;
            this.Pct_UpdateFrmSvrBtn.Controls.Add(this.Lbl_UpdateFromSvrBtn);
            this.Pct_UpdateFrmSvrBtn.Location = new System.Drawing.Point(3, 5);
            this.Pct_UpdateFrmSvrBtn.Name = "Pct_UpdateFrmSvrBtn";
            this.Pct_UpdateFrmSvrBtn.Size = new System.Drawing.Size(304, 31);
            this.Pct_UpdateFrmSvrBtn.TabIndex = 0;
            this.Pct_UpdateFrmSvrBtn.TabStop = false;
            this.Pct_UpdateFrmSvrBtn.MouseLeave += new System.EventHandler(this.Pct_UpdateFrmSvrBtn_MouseLeave);
            this.Pct_UpdateFrmSvrBtn.Click += new System.EventHandler(this.Pct_UpdateFrmSvrBtn_Click);
            this.Pct_UpdateFrmSvrBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_UpdateFrmSvrBtn_MouseDown);
            this.Pct_UpdateFrmSvrBtn.MouseEnter += new System.EventHandler(this.Pct_UpdateFrmSvrBtn_MouseEnter);
            // 
            // Lbl_UpdateFromSvrBtn
            // 
            this.Lbl_UpdateFromSvrBtn.AutoEllipsis = true;
            this.Lbl_UpdateFromSvrBtn.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_UpdateFromSvrBtn.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.Lbl_UpdateFromSvrBtn.ForeColor = System.Drawing.Color.White;
            this.Lbl_UpdateFromSvrBtn.Location = new System.Drawing.Point(24, 9);
            this.Lbl_UpdateFromSvrBtn.Name = "Lbl_UpdateFromSvrBtn";
            this.Lbl_UpdateFromSvrBtn.Size = new System.Drawing.Size(157, 21);
            this.Lbl_UpdateFromSvrBtn.TabIndex = 0;
            this.Lbl_UpdateFromSvrBtn.Text = "サーバからアップデート";
            this.Lbl_UpdateFromSvrBtn.MouseLeave += new System.EventHandler(this.Pct_UpdateFrmSvrBtn_MouseLeave);
            this.Lbl_UpdateFromSvrBtn.Click += new System.EventHandler(this.Pct_UpdateFrmSvrBtn_Click);
            this.Lbl_UpdateFromSvrBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_UpdateFrmSvrBtn_MouseDown);
            this.Lbl_UpdateFromSvrBtn.MouseEnter += new System.EventHandler(this.Pct_UpdateFrmSvrBtn_MouseEnter);
            // 
            // Pct_WebLinkBtn
            // 
            this.Pct_WebLinkBtn.BackColor = System.Drawing.Color.Transparent;
            this.Pct_WebLinkBtn.Controls.Add(this.Lbl_WebLinkBtn);
            this.Pct_WebLinkBtn.Location = new System.Drawing.Point(306, 5);
            this.Pct_WebLinkBtn.Name = "Pct_WebLinkBtn";
            this.Pct_WebLinkBtn.Size = new System.Drawing.Size(304, 31);
            this.Pct_WebLinkBtn.TabIndex = 0;
            this.Pct_WebLinkBtn.TabStop = false;
            this.Pct_WebLinkBtn.MouseLeave += new System.EventHandler(this.Pct_WebLinkBtn_MouseLeave);
            this.Pct_WebLinkBtn.Click += new System.EventHandler(this.Pct_WebLinkBtn_Click);
            this.Pct_WebLinkBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_WebLinkBtn_MouseDown);
            this.Pct_WebLinkBtn.MouseEnter += new System.EventHandler(this.Pct_WebLinkBtn_MouseEnter);
            // 
            // Lbl_WebLinkBtn
            // 
            this.Lbl_WebLinkBtn.AutoEllipsis = true;
            this.Lbl_WebLinkBtn.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_WebLinkBtn.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.Lbl_WebLinkBtn.ForeColor = System.Drawing.Color.White;
            this.Lbl_WebLinkBtn.Location = new System.Drawing.Point(24, 9);
            this.Lbl_WebLinkBtn.Name = "Lbl_WebLinkBtn";
            this.Lbl_WebLinkBtn.Size = new System.Drawing.Size(157, 21);
            this.Lbl_WebLinkBtn.TabIndex = 0;
            this.Lbl_WebLinkBtn.Text = "WEB リンク";
            this.Lbl_WebLinkBtn.MouseLeave += new System.EventHandler(this.Pct_WebLinkBtn_MouseLeave);
            this.Lbl_WebLinkBtn.Click += new System.EventHandler(this.Pct_WebLinkBtn_Click);
            this.Lbl_WebLinkBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_WebLinkBtn_MouseDown);
            this.Lbl_WebLinkBtn.MouseEnter += new System.EventHandler(this.Pct_WebLinkBtn_MouseEnter);
            // 
            // Pnl_TabCtrl
            // 
            this.Pnl_TabCtrl.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B039a;
            this.Pnl_TabCtrl.Location = new System.Drawing.Point(0, 0);
            this.Pnl_TabCtrl.Name = "Pnl_TabCtrl";
            this.Pnl_TabCtrl.Size = new System.Drawing.Size(615, 36);
            this.Pnl_TabCtrl.TabIndex = 0;
            // 
            // Pct_DwnldRsv
            // 
            this.Pct_DwnldRsv.BackColor = System.Drawing.Color.Transparent;
            this.Pct_DwnldRsv.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B040a;
            this.Pct_DwnldRsv.Controls.Add(this.Lbl_DwnldRsv);
            this.Pct_DwnldRsv.Location = new System.Drawing.Point(0, 0);
            this.Pct_DwnldRsv.Name = "Pct_DwnldRsv";
            this.Pct_DwnldRsv.Size = new System.Drawing.Size(615, 36);
            this.Pct_DwnldRsv.TabIndex = 0;
            this.Pct_DwnldRsv.TabStop = false;
            // 
            // Lbl_DwnldRsv
            // 
            this.Lbl_DwnldRsv.AutoEllipsis = true;
            this.Lbl_DwnldRsv.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_DwnldRsv.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.Lbl_DwnldRsv.ForeColor = System.Drawing.Color.White;
            this.Lbl_DwnldRsv.Location = new System.Drawing.Point(24, 14);
            this.Lbl_DwnldRsv.Name = "Lbl_DwnldRsv";
            this.Lbl_DwnldRsv.Size = new System.Drawing.Size(157, 21);
            this.Lbl_DwnldRsv.TabIndex = 0;
            this.Lbl_DwnldRsv.Text = "ダウンロード予約";
            // 
            // TabCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Pct_UpdateFrmSvrBtn);
            this.Controls.Add(this.Pct_WebLinkBtn);
            this.Controls.Add(this.Pct_DwnldRsv);
            this.Controls.Add(this.Pnl_TabCtrl);
            this.Name = "TabCtrl";
            this.Size = new System.Drawing.Size(615, 36);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_UpdateFrmSvrBtn)).EndInit();
            this.Pct_UpdateFrmSvrBtn.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_WebLinkBtn)).EndInit();
            this.Pct_WebLinkBtn.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DwnldRsv)).EndInit();
            this.Pct_DwnldRsv.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.PictureBox Pct_UpdateFrmSvrBtn;
        private System.Windows.Forms.PictureBox Pct_WebLinkBtn;
        private System.Windows.Forms.Panel Pnl_TabCtrl;
        private System.Windows.Forms.Label Lbl_UpdateFromSvrBtn;
        private System.Windows.Forms.Label Lbl_WebLinkBtn;
        private System.Windows.Forms.PictureBox Pct_DwnldRsv;
        private System.Windows.Forms.Label Lbl_DwnldRsv;
    }
}
