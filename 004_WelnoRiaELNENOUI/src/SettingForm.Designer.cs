namespace WelnoRia.ELNENO.UI
{
    partial class SettingForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Txt_DwnldFolder = new System.Windows.Forms.TextBox();
            this.Btn_RefDwnldFolder = new System.Windows.Forms.Button();
            this.Btn_OK = new System.Windows.Forms.Button();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.Bgw_Setting = new System.ComponentModel.BackgroundWorker();
            this.Txt_TmpFolder = new System.Windows.Forms.TextBox();
            this.Btn_RefTmpFolder = new System.Windows.Forms.Button();
            this.Btn_SetDwnldDefaultPath = new System.Windows.Forms.Button();
            this.Btn_SetTempDefaultPath = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Txt_DwnldFolder
            // 
            this.Txt_DwnldFolder.Location = new System.Drawing.Point(25, 32);
            this.Txt_DwnldFolder.Name = "Txt_DwnldFolder";
            this.Txt_DwnldFolder.ReadOnly = true;
            this.Txt_DwnldFolder.Size = new System.Drawing.Size(355, 19);
            this.Txt_DwnldFolder.TabIndex = 0;
            this.Txt_DwnldFolder.TabStop = false;
            // 
            // Btn_RefDwnldFolder
            // 
            this.Btn_RefDwnldFolder.Location = new System.Drawing.Point(307, 56);
            this.Btn_RefDwnldFolder.Name = "Btn_RefDwnldFolder";
            this.Btn_RefDwnldFolder.Size = new System.Drawing.Size(73, 21);
            this.Btn_RefDwnldFolder.TabIndex = 1;
            this.Btn_RefDwnldFolder.Text = "参照";
            this.Btn_RefDwnldFolder.UseVisualStyleBackColor = true;
            this.Btn_RefDwnldFolder.Click += new System.EventHandler(this.Btn_RefDwnldFolder_Click);
            // 
            // Btn_OK
            // 
            this.Btn_OK.Location = new System.Drawing.Point(224, 175);
            this.Btn_OK.Name = "Btn_OK";
            this.Btn_OK.Size = new System.Drawing.Size(73, 21);
            this.Btn_OK.TabIndex = 5;
            this.Btn_OK.Text = "OK";
            this.Btn_OK.UseVisualStyleBackColor = true;
            this.Btn_OK.Click += new System.EventHandler(this.Btn_OK_Click);
            // 
            // Btn_Cancel
            // 
            this.Btn_Cancel.Location = new System.Drawing.Point(303, 175);
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.Size = new System.Drawing.Size(73, 21);
            this.Btn_Cancel.TabIndex = 0;
            this.Btn_Cancel.Text = "キャンセル";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            this.Btn_Cancel.Click += new System.EventHandler(this.Btn_Cancel_Click);
            // 
            // Bgw_Setting
            // 
            this.Bgw_Setting.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Bgw_Setting_DoWork);
            this.Bgw_Setting.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Bgw_Setting_RunWorkerCompleted);
            // 
            // Txt_TmpFolder
            // 
            this.Txt_TmpFolder.Location = new System.Drawing.Point(25, 114);
            this.Txt_TmpFolder.Name = "Txt_TmpFolder";
            this.Txt_TmpFolder.ReadOnly = true;
            this.Txt_TmpFolder.Size = new System.Drawing.Size(355, 19);
            this.Txt_TmpFolder.TabIndex = 0;
            this.Txt_TmpFolder.TabStop = false;
            // 
            // Btn_RefTmpFolder
            // 
            this.Btn_RefTmpFolder.Location = new System.Drawing.Point(307, 138);
            this.Btn_RefTmpFolder.Name = "Btn_RefTmpFolder";
            this.Btn_RefTmpFolder.Size = new System.Drawing.Size(73, 21);
            this.Btn_RefTmpFolder.TabIndex = 3;
            this.Btn_RefTmpFolder.Text = "参照";
            this.Btn_RefTmpFolder.UseVisualStyleBackColor = true;
            this.Btn_RefTmpFolder.Click += new System.EventHandler(this.Btn_RefTmpFolder_Click);
            // 
            // Btn_SetDwnldDefaultPath
            // 
            this.Btn_SetDwnldDefaultPath.Location = new System.Drawing.Point(197, 56);
            this.Btn_SetDwnldDefaultPath.Name = "Btn_SetDwnldDefaultPath";
            this.Btn_SetDwnldDefaultPath.Size = new System.Drawing.Size(102, 21);
            this.Btn_SetDwnldDefaultPath.TabIndex = 2;
            this.Btn_SetDwnldDefaultPath.Text = "既定の場所に戻す";
            this.Btn_SetDwnldDefaultPath.UseVisualStyleBackColor = true;
            this.Btn_SetDwnldDefaultPath.Click += new System.EventHandler(this.Btn_SetDwnldDefaultPath_Click);
            // 
            // Btn_SetTempDefaultPath
            // 
            this.Btn_SetTempDefaultPath.Location = new System.Drawing.Point(197, 138);
            this.Btn_SetTempDefaultPath.Name = "Btn_SetTempDefaultPath";
            this.Btn_SetTempDefaultPath.Size = new System.Drawing.Size(102, 21);
            this.Btn_SetTempDefaultPath.TabIndex = 4;
            this.Btn_SetTempDefaultPath.Text = "既定の場所に戻す";
            this.Btn_SetTempDefaultPath.UseVisualStyleBackColor = true;
            this.Btn_SetTempDefaultPath.Click += new System.EventHandler(this.Btn_SetTempDefaultPath_Click);
            // 
            // SettingForm
            // 
            this.AcceptButton = this.Btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B026a;
            this.CancelButton = this.Btn_Cancel;
            this.ClientSize = new System.Drawing.Size(405, 210);
            this.Controls.Add(this.Btn_SetTempDefaultPath);
            this.Controls.Add(this.Btn_SetDwnldDefaultPath);
            this.Controls.Add(this.Btn_RefDwnldFolder);
            this.Controls.Add(this.Btn_RefTmpFolder);
            this.Controls.Add(this.Txt_DwnldFolder);
            this.Controls.Add(this.Btn_Cancel);
            this.Controls.Add(this.Txt_TmpFolder);
            this.Controls.Add(this.Btn_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = global::WelnoRia.ELNENO.UI.Properties.Resources.apl_ico;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "設定";
            this.Load += new System.EventHandler(this.SettingForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SettingForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox Txt_DwnldFolder;
        private System.Windows.Forms.Button Btn_RefDwnldFolder;
        private System.Windows.Forms.Button Btn_OK;
        private System.Windows.Forms.Button Btn_Cancel;
        private System.ComponentModel.BackgroundWorker Bgw_Setting;
        private System.Windows.Forms.TextBox Txt_TmpFolder;
        private System.Windows.Forms.Button Btn_RefTmpFolder;
        private System.Windows.Forms.Button Btn_SetDwnldDefaultPath;
        private System.Windows.Forms.Button Btn_SetTempDefaultPath;
    }
}
