namespace WelnoRia.ELNENO.UI
{
    partial class WebLinkCtrl
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true、破棄しない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.Pnl_WebLink = new System.Windows.Forms.Panel();
            this.Dgv_WebLinkLst = new System.Windows.Forms.DataGridView();
            this.Lbl_Caption = new System.Windows.Forms.Label();
            this.Pnl_WebLink.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Dgv_WebLinkLst)).BeginInit();
            this.SuspendLayout();
            // 
            // Pnl_WebLink
            // 
            this.Pnl_WebLink.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B019a;
            this.Pnl_WebLink.Controls.Add(this.Dgv_WebLinkLst);
            this.Pnl_WebLink.Controls.Add(this.Lbl_Caption);
            this.Pnl_WebLink.Location = new System.Drawing.Point(0, 0);
            this.Pnl_WebLink.Name = "Pnl_WebLink";
            this.Pnl_WebLink.Size = new System.Drawing.Size(615, 418);
            this.Pnl_WebLink.TabIndex = 0;
            // 
            // Dgv_WebLinkLst
            // 
            this.Dgv_WebLinkLst.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Dgv_WebLinkLst.Location = new System.Drawing.Point(15, 64);
            this.Dgv_WebLinkLst.Name = "Dgv_WebLinkLst";
            this.Dgv_WebLinkLst.RowTemplate.Height = 21;
            this.Dgv_WebLinkLst.Size = new System.Drawing.Size(583, 335);
            this.Dgv_WebLinkLst.TabIndex = 0;
            this.Dgv_WebLinkLst.TabStop = false;
            this.Dgv_WebLinkLst.CurrentCellChanged += new System.EventHandler(this.Dgv_WebLinkLst_CurrentCellChanged);
            this.Dgv_WebLinkLst.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Dgv_WebLinkLst_CellContentClick);
            // 
            // Lbl_Caption
            // 
            this.Lbl_Caption.AutoSize = true;
            this.Lbl_Caption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_Caption.Location = new System.Drawing.Point(25, 47);
            this.Lbl_Caption.Name = "Lbl_Caption";
            this.Lbl_Caption.Size = new System.Drawing.Size(0, 12);
            this.Lbl_Caption.TabIndex = 0;
            // 
            // WebLinkCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Pnl_WebLink);
            this.Name = "WebLinkCtrl";
            this.Size = new System.Drawing.Size(615, 418);
            this.Pnl_WebLink.ResumeLayout(false);
            this.Pnl_WebLink.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Dgv_WebLinkLst)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel Pnl_WebLink;
        private System.Windows.Forms.Label Lbl_Caption;
        private System.Windows.Forms.DataGridView Dgv_WebLinkLst;
    }
}
