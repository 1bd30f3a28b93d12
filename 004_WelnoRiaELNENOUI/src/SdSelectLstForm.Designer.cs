namespace WelnoRia.ELNENO.UI
{
    partial class SdSelectLstForm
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
            this.Lvw_SdLst = new System.Windows.Forms.ListView();
            this.Btn_OK = new System.Windows.Forms.Button();
            this.Lbl_Caption = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Lvw_SdLst
            // 
            this.Lvw_SdLst.HideSelection = false;
            this.Lvw_SdLst.Location = new System.Drawing.Point(29, 27);
            this.Lvw_SdLst.MultiSelect = false;
            this.Lvw_SdLst.Name = "Lvw_SdLst";
            this.Lvw_SdLst.ShowItemToolTips = true;
            this.Lvw_SdLst.Size = new System.Drawing.Size(347, 129);
            this.Lvw_SdLst.TabIndex = 0;
            this.Lvw_SdLst.TabStop = false;
            this.Lvw_SdLst.UseCompatibleStateImageBehavior = false;
            this.Lvw_SdLst.View = System.Windows.Forms.View.Details;
            this.Lvw_SdLst.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.Lvw_SdSelect_ItemSelectionChanged);
            this.Lvw_SdLst.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.Lvw_SdLst_ColumnWidthChanging);
            // 
            // Btn_OK
            // 
            this.Btn_OK.Location = new System.Drawing.Point(303, 173);
            this.Btn_OK.Name = "Btn_OK";
            this.Btn_OK.Size = new System.Drawing.Size(73, 21);
            this.Btn_OK.TabIndex = 0;
            this.Btn_OK.Text = "OK";
            this.Btn_OK.UseVisualStyleBackColor = true;
            this.Btn_OK.Click += new System.EventHandler(this.Btn_OK_Click);
            // 
            // Lbl_Caption
            // 
            this.Lbl_Caption.AutoEllipsis = true;
            this.Lbl_Caption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_Caption.Location = new System.Drawing.Point(37, 10);
            this.Lbl_Caption.Name = "Lbl_Caption";
            this.Lbl_Caption.Size = new System.Drawing.Size(339, 13);
            this.Lbl_Caption.TabIndex = 0;
            // 
            // SdSelectLstForm
            // 
            this.AcceptButton = this.Btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B012a;
            this.CancelButton = this.Btn_OK;
            this.ClientSize = new System.Drawing.Size(405, 210);
            this.Controls.Add(this.Lbl_Caption);
            this.Controls.Add(this.Btn_OK);
            this.Controls.Add(this.Lvw_SdLst);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = global::WelnoRia.ELNENO.UI.Properties.Resources.apl_ico;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SdSelectLstForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SDカード選択";
            this.Load += new System.EventHandler(this.SdSelectLstForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SdSelectLstForm_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView Lvw_SdLst;
        private System.Windows.Forms.Button Btn_OK;
        private System.Windows.Forms.Label Lbl_Caption;
    }
}
