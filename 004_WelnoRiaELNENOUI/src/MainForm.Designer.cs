namespace WelnoRia.ELNENO.UI
{
    partial class MainForm
    {
        /// <summary>
        /// 必要なデザイナ変数です
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.Tab_Ctrl = new WelnoRia.ELNENO.UI.TabCtrl();
            this.UpdateFrmSvr_Ctrl = new WelnoRia.ELNENO.UI.UpdateFrmSvrCtrl();
            this.WebLink_Ctrl = new WelnoRia.ELNENO.UI.WebLinkCtrl();
            this.DwnldRsv_Ctrl = new WelnoRia.ELNENO.UI.DwnldRsvCtrl();
            this.SdMng_Ctrl = new WelnoRia.ELNENO.UI.SdMngCtl();
            this.SettingMenu_Ctrl = new WelnoRia.ELNENO.UI.SettingMenuCtrl();
            this.SuspendLayout();
            // 
            // Tab_Ctrl（各ペインの前面）
            // 
            this.Tab_Ctrl.Location = new System.Drawing.Point(195, 0);
            this.Tab_Ctrl.Name = "Tab_Ctrl";
            this.Tab_Ctrl.Size = new System.Drawing.Size(615, 36);
            this.Tab_Ctrl.TabIndex = 0;
            // 
            // UpdateFrmSvr_Ctrl
            // 
            this.UpdateFrmSvr_Ctrl.Location = new System.Drawing.Point(195, 0);
            this.UpdateFrmSvr_Ctrl.Name = "UpdateFrmSvr_Ctrl";
            this.UpdateFrmSvr_Ctrl.Size = new System.Drawing.Size(615, 418);
            this.UpdateFrmSvr_Ctrl.TabIndex = 1;
            // 
            // WebLink_Ctrl
            // 
            this.WebLink_Ctrl.Location = new System.Drawing.Point(195, 0);
            this.WebLink_Ctrl.Name = "WebLink_Ctrl";
            this.WebLink_Ctrl.Size = new System.Drawing.Size(615, 418);
            this.WebLink_Ctrl.TabIndex = 2;
            // 
            // DwnldRsv_Ctrl
            // 
            this.DwnldRsv_Ctrl.Location = new System.Drawing.Point(195, 0);
            this.DwnldRsv_Ctrl.Name = "DwnldRsv_Ctrl";
            this.DwnldRsv_Ctrl.Size = new System.Drawing.Size(615, 418);
            this.DwnldRsv_Ctrl.TabIndex = 3;
            // 
            // SdMng_Ctrl
            // 
            this.SdMng_Ctrl.Location = new System.Drawing.Point(0, 0);
            this.SdMng_Ctrl.Name = "SdMng_Ctrl";
            this.SdMng_Ctrl.Size = new System.Drawing.Size(195, 418);
            this.SdMng_Ctrl.TabIndex = 4;
            // 
            // SettingMenu_Ctrl
            // 
            this.SettingMenu_Ctrl.Location = new System.Drawing.Point(0, 418);
            this.SettingMenu_Ctrl.Name = "SettingMenu_Ctrl";
            this.SettingMenu_Ctrl.Size = new System.Drawing.Size(810, 62);
            this.SettingMenu_Ctrl.TabIndex = 5;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B003a;
            this.ClientSize = new System.Drawing.Size(810, 480);
            this.Controls.Add(this.Tab_Ctrl);
            this.Controls.Add(this.UpdateFrmSvr_Ctrl);
            this.Controls.Add(this.WebLink_Ctrl);
            this.Controls.Add(this.DwnldRsv_Ctrl);
            this.Controls.Add(this.SdMng_Ctrl);
            this.Controls.Add(this.SettingMenu_Ctrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = global::WelnoRia.ELNENO.UI.Properties.Resources.apl_ico;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = global::WelnoRia.ELNENO.UI.Properties.Resources.Application_Name;
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private TabCtrl Tab_Ctrl;
        private UpdateFrmSvrCtrl UpdateFrmSvr_Ctrl;
        private WebLinkCtrl WebLink_Ctrl;
        private DwnldRsvCtrl DwnldRsv_Ctrl;
        private SdMngCtl SdMng_Ctrl;
        private SettingMenuCtrl SettingMenu_Ctrl;
    }
}
