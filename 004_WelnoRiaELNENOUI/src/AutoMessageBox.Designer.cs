namespace WelnoRia.ELNENO.UI
{
    partial class AutoMessageBox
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

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.Lbl_Caption = new System.Windows.Forms.Label();
            this.Pct_Question = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_Question)).BeginInit();
            this.SuspendLayout();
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
            // AutoMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(343, 57);
            this.ControlBox = false;
            this.Controls.Add(this.Pct_Question);
            this.Controls.Add(this.Lbl_Caption);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutoMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = " ";
            ((System.ComponentModel.ISupportInitialize)(this.Pct_Question)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label Lbl_Caption;
        private System.Windows.Forms.PictureBox Pct_Question;
    }
}
