namespace WelnoRia.ELNENO.UI
{
    partial class SdMngCtl
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.Lbl_SdPrgVerTitle = new System.Windows.Forms.Label();
            this.Lbl_SdDiffMapVerTitle = new System.Windows.Forms.Label();
            this.Pct_Sd = new System.Windows.Forms.PictureBox();
            this.Btn_SdLst = new System.Windows.Forms.Button();
            this.Lbl_SdPrgVer = new System.Windows.Forms.Label();
            this.Lbl_SdDiffMapVer = new System.Windows.Forms.Label();
            this.Btn_UpdateSd = new System.Windows.Forms.Button();
            this.Btn_DetachSd = new System.Windows.Forms.Button();
            this.Lbl_SdNickname = new System.Windows.Forms.Label();
            this.Lbl_SdStatus = new System.Windows.Forms.Label();
            this.Lbl_SdMapVerTitle = new System.Windows.Forms.Label();
            this.Lbl_SdMapVer = new System.Windows.Forms.Label();
            this.Lbl_SoftwareName = new System.Windows.Forms.Label();
            this.Lbl_SdDateMapVer = new System.Windows.Forms.Label();
            this.Lbl_SdDateMapVerTitle = new System.Windows.Forms.Label();
            this.Pct_LicenceBuyBtn = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_Sd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_LicenceBuyBtn)).BeginInit();
            this.SuspendLayout();
            // 
            // Lbl_SdPrgVerTitle
            // 
            this.Lbl_SdPrgVerTitle.AutoEllipsis = true;
            this.Lbl_SdPrgVerTitle.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdPrgVerTitle.ForeColor = System.Drawing.Color.Black;
            this.Lbl_SdPrgVerTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SdPrgVerTitle.Location = new System.Drawing.Point(17, 248);
            this.Lbl_SdPrgVerTitle.Name = "Lbl_SdPrgVerTitle";
            this.Lbl_SdPrgVerTitle.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SdPrgVerTitle.TabIndex = 0;
            this.Lbl_SdPrgVerTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Lbl_SdDiffMapVerTitle
            // 
            this.Lbl_SdDiffMapVerTitle.AutoEllipsis = true;
            this.Lbl_SdDiffMapVerTitle.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdDiffMapVerTitle.ForeColor = System.Drawing.Color.Black;
            this.Lbl_SdDiffMapVerTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SdDiffMapVerTitle.Location = new System.Drawing.Point(17, 283);
            this.Lbl_SdDiffMapVerTitle.Name = "Lbl_SdDiffMapVerTitle";
            this.Lbl_SdDiffMapVerTitle.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SdDiffMapVerTitle.TabIndex = 0;
            this.Lbl_SdDiffMapVerTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Pct_Sd
            // 
            this.Pct_Sd.BackColor = System.Drawing.Color.Transparent;
            this.Pct_Sd.Location = new System.Drawing.Point(52, 38);
            this.Pct_Sd.Name = "Pct_Sd";
            this.Pct_Sd.Size = new System.Drawing.Size(96, 96);
            this.Pct_Sd.TabIndex = 14;
            this.Pct_Sd.TabStop = false;
            // 
            // Btn_SdLst
            // 
            this.Btn_SdLst.Font = new System.Drawing.Font("MS UI Gothic", 9F);
            this.Btn_SdLst.ForeColor = System.Drawing.Color.Black;
            this.Btn_SdLst.Location = new System.Drawing.Point(22, 189);
            this.Btn_SdLst.Name = "Btn_SdLst";
            this.Btn_SdLst.Size = new System.Drawing.Size(156, 21);
            this.Btn_SdLst.TabIndex = 2;
            this.Btn_SdLst.Text = "登録SDカード一覧";
            this.Btn_SdLst.UseVisualStyleBackColor = true;
            this.Btn_SdLst.Visible = false;
            this.Btn_SdLst.Click += new System.EventHandler(this.Btn_SdLst_Click);
            // 
            // Lbl_SdPrgVer
            // 
            this.Lbl_SdPrgVer.AutoEllipsis = true;
            this.Lbl_SdPrgVer.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdPrgVer.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Lbl_SdPrgVer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(123)))), ((int)(((byte)(186)))));
            this.Lbl_SdPrgVer.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SdPrgVer.Location = new System.Drawing.Point(17, 264);
            this.Lbl_SdPrgVer.Name = "Lbl_SdPrgVer";
            this.Lbl_SdPrgVer.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SdPrgVer.TabIndex = 0;
            this.Lbl_SdPrgVer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Lbl_SdDiffMapVer
            // 
            this.Lbl_SdDiffMapVer.AutoEllipsis = true;
            this.Lbl_SdDiffMapVer.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdDiffMapVer.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Lbl_SdDiffMapVer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(123)))), ((int)(((byte)(186)))));
            this.Lbl_SdDiffMapVer.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SdDiffMapVer.Location = new System.Drawing.Point(17, 299);
            this.Lbl_SdDiffMapVer.Name = "Lbl_SdDiffMapVer";
            this.Lbl_SdDiffMapVer.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SdDiffMapVer.TabIndex = 0;
            this.Lbl_SdDiffMapVer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Btn_UpdateSd
            // 
            this.Btn_UpdateSd.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Btn_UpdateSd.ForeColor = System.Drawing.Color.Black;
            this.Btn_UpdateSd.Location = new System.Drawing.Point(105, 163);
            this.Btn_UpdateSd.Name = "Btn_UpdateSd";
            this.Btn_UpdateSd.Size = new System.Drawing.Size(73, 21);
            this.Btn_UpdateSd.TabIndex = 1;
            this.Btn_UpdateSd.Text = "更新";
            this.Btn_UpdateSd.UseVisualStyleBackColor = true;
            this.Btn_UpdateSd.Click += new System.EventHandler(this.Btn_UpdateSd_Click);
            // 
            // Btn_DetachSd
            // 
            this.Btn_DetachSd.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Btn_DetachSd.ForeColor = System.Drawing.Color.Black;
            this.Btn_DetachSd.Location = new System.Drawing.Point(22, 163);
            this.Btn_DetachSd.Name = "Btn_DetachSd";
            this.Btn_DetachSd.Size = new System.Drawing.Size(73, 21);
            this.Btn_DetachSd.TabIndex = 0;
            this.Btn_DetachSd.Text = "取外し";
            this.Btn_DetachSd.UseVisualStyleBackColor = true;
            this.Btn_DetachSd.Visible = false;
            this.Btn_DetachSd.Click += new System.EventHandler(this.Btn_DetachSd_Click);
            // 
            // Lbl_SdNickname
            // 
            this.Lbl_SdNickname.AutoEllipsis = true;
            this.Lbl_SdNickname.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdNickname.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Lbl_SdNickname.ForeColor = System.Drawing.Color.White;
            this.Lbl_SdNickname.Location = new System.Drawing.Point(29, 14);
            this.Lbl_SdNickname.Name = "Lbl_SdNickname";
            this.Lbl_SdNickname.Size = new System.Drawing.Size(155, 21);
            this.Lbl_SdNickname.TabIndex = 0;
            // 
            // Lbl_SdStatus
            // 
            this.Lbl_SdStatus.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdStatus.Location = new System.Drawing.Point(17, 129);
            this.Lbl_SdStatus.Name = "Lbl_SdStatus";
            this.Lbl_SdStatus.Size = new System.Drawing.Size(166, 28);
            this.Lbl_SdStatus.TabIndex = 0;
            this.Lbl_SdStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Lbl_SdMapVerTitle
            // 
            this.Lbl_SdMapVerTitle.AutoEllipsis = true;
            this.Lbl_SdMapVerTitle.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdMapVerTitle.ForeColor = System.Drawing.Color.Black;
            this.Lbl_SdMapVerTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SdMapVerTitle.Location = new System.Drawing.Point(17, 318);
            this.Lbl_SdMapVerTitle.Name = "Lbl_SdMapVerTitle";
            this.Lbl_SdMapVerTitle.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SdMapVerTitle.TabIndex = 0;
            this.Lbl_SdMapVerTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Lbl_SdMapVer
            // 
            this.Lbl_SdMapVer.AutoEllipsis = true;
            this.Lbl_SdMapVer.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdMapVer.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Lbl_SdMapVer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(123)))), ((int)(((byte)(186)))));
            this.Lbl_SdMapVer.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SdMapVer.Location = new System.Drawing.Point(17, 334);
            this.Lbl_SdMapVer.Name = "Lbl_SdMapVer";
            this.Lbl_SdMapVer.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SdMapVer.TabIndex = 0;
            this.Lbl_SdMapVer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Lbl_SoftwareName
            // 
            this.Lbl_SoftwareName.AutoEllipsis = true;
            this.Lbl_SoftwareName.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SoftwareName.ForeColor = System.Drawing.Color.Black;
            this.Lbl_SoftwareName.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SoftwareName.Location = new System.Drawing.Point(17, 226);
            this.Lbl_SoftwareName.Name = "Lbl_SoftwareName";
            this.Lbl_SoftwareName.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SoftwareName.TabIndex = 0;
            this.Lbl_SoftwareName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Lbl_SdDateMapVer
            // 
            this.Lbl_SdDateMapVer.AutoEllipsis = true;
            this.Lbl_SdDateMapVer.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdDateMapVer.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Lbl_SdDateMapVer.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(123)))), ((int)(((byte)(186)))));
            this.Lbl_SdDateMapVer.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SdDateMapVer.Location = new System.Drawing.Point(17, 369);
            this.Lbl_SdDateMapVer.Name = "Lbl_SdDateMapVer";
            this.Lbl_SdDateMapVer.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SdDateMapVer.TabIndex = 16;
            this.Lbl_SdDateMapVer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Lbl_SdDateMapVerTitle
            // 
            this.Lbl_SdDateMapVerTitle.AutoEllipsis = true;
            this.Lbl_SdDateMapVerTitle.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_SdDateMapVerTitle.ForeColor = System.Drawing.Color.Black;
            this.Lbl_SdDateMapVerTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Lbl_SdDateMapVerTitle.Location = new System.Drawing.Point(17, 353);
            this.Lbl_SdDateMapVerTitle.Name = "Lbl_SdDateMapVerTitle";
            this.Lbl_SdDateMapVerTitle.Size = new System.Drawing.Size(166, 13);
            this.Lbl_SdDateMapVerTitle.TabIndex = 15;
            this.Lbl_SdDateMapVerTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Pct_LicenceBuyBtn
            // 
            this.Pct_LicenceBuyBtn.BackColor = System.Drawing.Color.Transparent;
            this.Pct_LicenceBuyBtn.Location = new System.Drawing.Point(109, 386);
            this.Pct_LicenceBuyBtn.Name = "Pct_LicenceBuyBtn";
            this.Pct_LicenceBuyBtn.Size = new System.Drawing.Size(75, 24);
            this.Pct_LicenceBuyBtn.TabIndex = 17;
            this.Pct_LicenceBuyBtn.TabStop = false;
            this.Pct_LicenceBuyBtn.MouseLeave += new System.EventHandler(this.Pct_LicenceBuyBtn_MouseLeave);
            this.Pct_LicenceBuyBtn.Click += new System.EventHandler(this.Pct_LicenceBuyBtn_Click);
            this.Pct_LicenceBuyBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_LicenceBuyBtn_MouseDown);
            this.Pct_LicenceBuyBtn.MouseEnter += new System.EventHandler(this.Pct_LicenceBuyBtn_MouseEnter);
            // 
            // SdMngCtl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B000a;
            this.Controls.Add(this.Lbl_SdStatus);
            this.Controls.Add(this.Pct_LicenceBuyBtn);
            this.Controls.Add(this.Lbl_SdDateMapVer);
            this.Controls.Add(this.Lbl_SdDateMapVerTitle);
            this.Controls.Add(this.Lbl_SoftwareName);
            this.Controls.Add(this.Lbl_SdMapVer);
            this.Controls.Add(this.Lbl_SdMapVerTitle);
            this.Controls.Add(this.Lbl_SdNickname);
            this.Controls.Add(this.Btn_DetachSd);
            this.Controls.Add(this.Btn_UpdateSd);
            this.Controls.Add(this.Btn_SdLst);
            this.Controls.Add(this.Lbl_SdDiffMapVer);
            this.Controls.Add(this.Lbl_SdPrgVer);
            this.Controls.Add(this.Lbl_SdDiffMapVerTitle);
            this.Controls.Add(this.Lbl_SdPrgVerTitle);
            this.Controls.Add(this.Pct_Sd);
            this.Name = "SdMngCtl";
            this.Size = new System.Drawing.Size(195, 418);
            this.Load += new System.EventHandler(this.SdMngCtl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_Sd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_LicenceBuyBtn)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label Lbl_SdPrgVerTitle;
        private System.Windows.Forms.Label Lbl_SdDiffMapVerTitle;
        private System.Windows.Forms.PictureBox Pct_Sd;
        private System.Windows.Forms.Button Btn_SdLst;
        private System.Windows.Forms.Label Lbl_SdPrgVer;
        private System.Windows.Forms.Label Lbl_SdDiffMapVer;
        private System.Windows.Forms.Button Btn_UpdateSd;
        private System.Windows.Forms.Button Btn_DetachSd;
        private System.Windows.Forms.Label Lbl_SdNickname;
        private System.Windows.Forms.Label Lbl_SdStatus;
        private System.Windows.Forms.Label Lbl_SdMapVerTitle;
        private System.Windows.Forms.Label Lbl_SdMapVer;
        private System.Windows.Forms.Label Lbl_SoftwareName;
        private System.Windows.Forms.Label Lbl_SdDateMapVer;
        private System.Windows.Forms.Label Lbl_SdDateMapVerTitle;
        private System.Windows.Forms.PictureBox Pct_LicenceBuyBtn;
    }
}
