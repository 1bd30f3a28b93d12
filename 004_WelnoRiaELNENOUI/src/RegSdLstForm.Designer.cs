namespace WelnoRia.ELNENO.UI
{
    partial class RegSdLstForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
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

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.Lvw_SdLst = new System.Windows.Forms.ListView();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.Btn_SdSelect = new System.Windows.Forms.Button();
            this.Btn_ChgNickname = new System.Windows.Forms.Button();
            this.Btn_DelSd = new System.Windows.Forms.Button();
            this.Btn_UpdateSd = new System.Windows.Forms.Button();
            this.Btn_DetachSd = new System.Windows.Forms.Button();
            this.Lbl_LstCaption = new System.Windows.Forms.Label();
            this.Lbl_EditCaption = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Lvw_SdLst
            // 
            this.Lvw_SdLst.HideSelection = false;
            this.Lvw_SdLst.Location = new System.Drawing.Point(29, 34);
            this.Lvw_SdLst.MultiSelect = false;
            this.Lvw_SdLst.Name = "Lvw_SdLst";
            this.Lvw_SdLst.ShowItemToolTips = true;
            this.Lvw_SdLst.Size = new System.Drawing.Size(347, 129);
            this.Lvw_SdLst.TabIndex = 0;
            this.Lvw_SdLst.TabStop = false;
            this.Lvw_SdLst.UseCompatibleStateImageBehavior = false;
            this.Lvw_SdLst.View = System.Windows.Forms.View.Details;
            this.Lvw_SdLst.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.Lvw_RegSd_ItemSelectedChanged);
            this.Lvw_SdLst.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.Lvw_SdLst_ColumnWidthChanging);
            // 
            // Btn_Cancel
            // 
            this.Btn_Cancel.Location = new System.Drawing.Point(303, 291);
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.Size = new System.Drawing.Size(73, 21);
            this.Btn_Cancel.TabIndex = 0;
            this.Btn_Cancel.Text = "キャンセル";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            this.Btn_Cancel.Click += new System.EventHandler(this.Btn_Cancel_Click);
            // 
            // Btn_SdSelect
            // 
            this.Btn_SdSelect.Location = new System.Drawing.Point(137, 173);
            this.Btn_SdSelect.Name = "Btn_SdSelect";
            this.Btn_SdSelect.Size = new System.Drawing.Size(73, 21);
            this.Btn_SdSelect.TabIndex = 1;
            this.Btn_SdSelect.Text = "切替";
            this.Btn_SdSelect.UseVisualStyleBackColor = true;
            this.Btn_SdSelect.Click += new System.EventHandler(this.Btn_SdSelect_Click);
            // 
            // Btn_ChgNickname
            // 
            this.Btn_ChgNickname.Location = new System.Drawing.Point(188, 250);
            this.Btn_ChgNickname.Name = "Btn_ChgNickname";
            this.Btn_ChgNickname.Size = new System.Drawing.Size(95, 21);
            this.Btn_ChgNickname.TabIndex = 4;
            this.Btn_ChgNickname.Text = "ニックネーム変更";
            this.Btn_ChgNickname.UseVisualStyleBackColor = true;
            this.Btn_ChgNickname.Click += new System.EventHandler(this.Btn_ChgNickname_Click);
            // 
            // Btn_DelSd
            // 
            this.Btn_DelSd.Location = new System.Drawing.Point(293, 250);
            this.Btn_DelSd.Name = "Btn_DelSd";
            this.Btn_DelSd.Size = new System.Drawing.Size(73, 21);
            this.Btn_DelSd.TabIndex = 5;
            this.Btn_DelSd.Text = "削除";
            this.Btn_DelSd.UseVisualStyleBackColor = true;
            this.Btn_DelSd.Click += new System.EventHandler(this.Btn_DelSd_Click);
            // 
            // Btn_UpdateSd
            // 
            this.Btn_UpdateSd.Location = new System.Drawing.Point(303, 173);
            this.Btn_UpdateSd.Name = "Btn_UpdateSd";
            this.Btn_UpdateSd.Size = new System.Drawing.Size(73, 21);
            this.Btn_UpdateSd.TabIndex = 3;
            this.Btn_UpdateSd.Text = "更新";
            this.Btn_UpdateSd.UseVisualStyleBackColor = true;
            this.Btn_UpdateSd.Click += new System.EventHandler(this.Btn_UpdateSd_Click);
            // 
            // Btn_DetachSd
            // 
            this.Btn_DetachSd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Btn_DetachSd.Location = new System.Drawing.Point(220, 173);
            this.Btn_DetachSd.Name = "Btn_DetachSd";
            this.Btn_DetachSd.Size = new System.Drawing.Size(73, 21);
            this.Btn_DetachSd.TabIndex = 2;
            this.Btn_DetachSd.Text = "取外し";
            this.Btn_DetachSd.UseVisualStyleBackColor = true;
            this.Btn_DetachSd.Click += new System.EventHandler(this.Btn_DetachSd_Click);
            // 
            // Lbl_LstCaption
            // 
            this.Lbl_LstCaption.AutoEllipsis = true;
            this.Lbl_LstCaption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_LstCaption.Location = new System.Drawing.Point(37, 14);
            this.Lbl_LstCaption.Name = "Lbl_LstCaption";
            this.Lbl_LstCaption.Size = new System.Drawing.Size(339, 13);
            this.Lbl_LstCaption.TabIndex = 0;
            // 
            // Lbl_EditCaption
            // 
            this.Lbl_EditCaption.AutoEllipsis = true;
            this.Lbl_EditCaption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_EditCaption.Location = new System.Drawing.Point(49, 228);
            this.Lbl_EditCaption.Name = "Lbl_EditCaption";
            this.Lbl_EditCaption.Size = new System.Drawing.Size(307, 13);
            this.Lbl_EditCaption.TabIndex = 0;
            // 
            // RegSdLstForm
            // 
            this.AcceptButton = this.Btn_SdSelect;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B018a;
            this.CancelButton = this.Btn_Cancel;
            this.ClientSize = new System.Drawing.Size(405, 333);
            this.Controls.Add(this.Lbl_EditCaption);
            this.Controls.Add(this.Lbl_LstCaption);
            this.Controls.Add(this.Btn_ChgNickname);
            this.Controls.Add(this.Btn_DetachSd);
            this.Controls.Add(this.Btn_DelSd);
            this.Controls.Add(this.Btn_UpdateSd);
            this.Controls.Add(this.Btn_SdSelect);
            this.Controls.Add(this.Btn_Cancel);
            this.Controls.Add(this.Lvw_SdLst);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = global::WelnoRia.ELNENO.UI.Properties.Resources.apl_ico;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegSdLstForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "登録SDカード一覧";
            this.Load += new System.EventHandler(this.RegSdLstForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView Lvw_SdLst;
        private System.Windows.Forms.Button Btn_Cancel;
        private System.Windows.Forms.Button Btn_SdSelect;
        private System.Windows.Forms.Button Btn_ChgNickname;
        private System.Windows.Forms.Button Btn_DelSd;
        private System.Windows.Forms.Button Btn_UpdateSd;
        private System.Windows.Forms.Button Btn_DetachSd;
        private System.Windows.Forms.Label Lbl_LstCaption;
        private System.Windows.Forms.Label Lbl_EditCaption;
    }
}
