using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelnoRia.ELNENO.UI.Properties;

namespace WelnoRia.ELNENO.UI
{
    partial class DwnldRsvCtrl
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

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.Pct_MCalenderHeader = new System.Windows.Forms.PictureBox();
            this.Lbl_DCHeader = new System.Windows.Forms.Label();
            this.Pct_BtnNextMth = new System.Windows.Forms.PictureBox();
            this.Pct_BtnPrvMth = new System.Windows.Forms.PictureBox();
            this.Pnl_Month = new System.Windows.Forms.Panel();
            this.Btn_BackFrmMRsv = new System.Windows.Forms.Button();
            this.Btn_UpdateMonth = new System.Windows.Forms.Button();
            this.Btn_RsvCancel = new System.Windows.Forms.Button();
            this.Pct_MonthIcons = new System.Windows.Forms.PictureBox();
            this.Pct_MCalender = new System.Windows.Forms.PictureBox();
            this.Pnl_Day = new System.Windows.Forms.Panel();
            this.Pct_DPCalender = new System.Windows.Forms.PictureBox();
            this.Pct_DACalender = new System.Windows.Forms.PictureBox();
            this.Pct_PM = new System.Windows.Forms.PictureBox();
            this.Pct_AM = new System.Windows.Forms.PictureBox();
            this.Lbl_DayCaption = new System.Windows.Forms.Label();
            this.Btn_BackFrmDRsv = new System.Windows.Forms.Button();
            this.Btn_UpdateDay = new System.Windows.Forms.Button();
            this.Pct_DayIcons = new System.Windows.Forms.PictureBox();
            this.Pct_DCalenderHeader = new System.Windows.Forms.PictureBox();
            this.Lbl_MCHeader = new System.Windows.Forms.Label();
            this.Pct_BtnNextDay = new System.Windows.Forms.PictureBox();
            this.Pct_BtnPrvDay = new System.Windows.Forms.PictureBox();

            ((System.ComponentModel.ISupportInitialize)(this.Pct_MCalenderHeader)).BeginInit();
            this.Pct_MCalenderHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_BtnNextMth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_BtnPrvMth)).BeginInit();
            this.Pnl_Month.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_MonthIcons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_MCalender)).BeginInit();
            this.Pnl_Day.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DPCalender)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DACalender)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_PM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_AM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DayIcons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DCalenderHeader)).BeginInit();
            this.Pct_DCalenderHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_BtnNextDay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_BtnPrvDay)).BeginInit();
            this.SuspendLayout();
            // 
            // Pct_MCalenderHeader
            // 
            this.Pct_MCalenderHeader.BackColor = System.Drawing.Color.Transparent;
            this.Pct_MCalenderHeader.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B047a;
            this.Pct_MCalenderHeader.Controls.Add(this.Lbl_DCHeader);
            this.Pct_MCalenderHeader.Controls.Add(this.Pct_BtnNextMth);
            this.Pct_MCalenderHeader.Controls.Add(this.Pct_BtnPrvMth);
            this.Pct_MCalenderHeader.Location = new System.Drawing.Point(12, 47);
            this.Pct_MCalenderHeader.Name = "Pct_MCalenderHeader";
            this.Pct_MCalenderHeader.Size = new System.Drawing.Size(583, 32);
            this.Pct_MCalenderHeader.TabIndex = 2;
            this.Pct_MCalenderHeader.TabStop = false;
            // 
            // Lbl_DCHeader
            // 
            this.Lbl_DCHeader.AutoEllipsis = true;
            this.Lbl_DCHeader.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_DCHeader.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Lbl_DCHeader.ForeColor = System.Drawing.Color.White;
            this.Lbl_DCHeader.Location = new System.Drawing.Point(198, 7);
            this.Lbl_DCHeader.Name = "Lbl_DCHeader";
            this.Lbl_DCHeader.Size = new System.Drawing.Size(187, 18);
            this.Lbl_DCHeader.TabIndex = 0;
            this.Lbl_DCHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Pct_BtnNextMth
            // 
            this.Pct_BtnNextMth.BackColor = System.Drawing.Color.Transparent;
            this.Pct_BtnNextMth.Location = new System.Drawing.Point(395, 5);
            this.Pct_BtnNextMth.Name = "Pct_BtnNextMth";
            this.Pct_BtnNextMth.Size = new System.Drawing.Size(41, 23);
            this.Pct_BtnNextMth.TabIndex = 4;
            this.Pct_BtnNextMth.TabStop = false;
            this.Pct_BtnNextMth.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_BtnNextMth_MouseDown);
            // 
            // Pct_BtnPrvMth
            // 
            this.Pct_BtnPrvMth.BackColor = System.Drawing.Color.Transparent;
            this.Pct_BtnPrvMth.Location = new System.Drawing.Point(147, 5);
            this.Pct_BtnPrvMth.Name = "Pct_BtnPrvMth";
            this.Pct_BtnPrvMth.Size = new System.Drawing.Size(41, 23);
            this.Pct_BtnPrvMth.TabIndex = 3;
            this.Pct_BtnPrvMth.TabStop = false;
            this.Pct_BtnPrvMth.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_BtnPrvMth_MouseDown);
            // 
            // Pnl_Month
            // 
            this.Pnl_Month.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B019a;
            this.Pnl_Month.Controls.Add(this.Btn_BackFrmMRsv);
            this.Pnl_Month.Controls.Add(this.Btn_UpdateMonth);
            this.Pnl_Month.Controls.Add(this.Btn_RsvCancel);
            this.Pnl_Month.Controls.Add(this.Pct_MonthIcons);
            this.Pnl_Month.Controls.Add(this.Pct_MCalender);
            this.Pnl_Month.Controls.Add(this.Pct_MCalenderHeader);
            this.Pnl_Month.Location = new System.Drawing.Point(0, 0);
            this.Pnl_Month.Name = "Pnl_Month";
            this.Pnl_Month.Size = new System.Drawing.Size(615, 418);
            this.Pnl_Month.TabIndex = 0;
            // 
            // Btn_BackFrmMRsv
            // 
            this.Btn_BackFrmMRsv.Location = new System.Drawing.Point(521, 373);
            this.Btn_BackFrmMRsv.Name = "Btn_BackFrmMRsv";
            this.Btn_BackFrmMRsv.Size = new System.Drawing.Size(73, 21);
            this.Btn_BackFrmMRsv.TabIndex = 0;
            this.Btn_BackFrmMRsv.Text = "戻る";
            this.Btn_BackFrmMRsv.UseVisualStyleBackColor = true;
            this.Btn_BackFrmMRsv.Click += new System.EventHandler(this.Btn_BackFrmMRsv_Click);
            // 
            // Btn_UpdateMonth
            // 
            this.Btn_UpdateMonth.Location = new System.Drawing.Point(438, 373);
            this.Btn_UpdateMonth.Name = "Btn_UpdateMonth";
            this.Btn_UpdateMonth.Size = new System.Drawing.Size(73, 21);
            this.Btn_UpdateMonth.TabIndex = 1;
            this.Btn_UpdateMonth.Text = "更新";
            this.Btn_UpdateMonth.UseVisualStyleBackColor = true;
            this.Btn_UpdateMonth.Click += new System.EventHandler(this.Btn_UpdateMonth_Click);
            // 
            // Btn_RsvCancel
            // 
            this.Btn_RsvCancel.Location = new System.Drawing.Point(355, 373);
            this.Btn_RsvCancel.Name = "Btn_RsvCancel";
            this.Btn_RsvCancel.Size = new System.Drawing.Size(73, 21);
            this.Btn_RsvCancel.TabIndex = 2;
            this.Btn_RsvCancel.Text = "予約取消し";
            this.Btn_RsvCancel.UseVisualStyleBackColor = true;
            this.Btn_RsvCancel.Click += new System.EventHandler(this.Btn_RsvCancel_Click);
            // 
            // Pct_MonthIcons
            // 
            this.Pct_MonthIcons.BackColor = System.Drawing.Color.Transparent;
            this.Pct_MonthIcons.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B085a;
            this.Pct_MonthIcons.Location = new System.Drawing.Point(12, 354);
            this.Pct_MonthIcons.Name = "Pct_MonthIcons";
            this.Pct_MonthIcons.Size = new System.Drawing.Size(334, 53);
            this.Pct_MonthIcons.TabIndex = 4;
            this.Pct_MonthIcons.TabStop = false;
            // 
            // Pct_MCalender
            // 
            this.Pct_MCalender.BackColor = System.Drawing.Color.Transparent;
            this.Pct_MCalender.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B084a;
            this.Pct_MCalender.Location = new System.Drawing.Point(12, 78);
            this.Pct_MCalender.Name = "Pct_MCalender";
            this.Pct_MCalender.Size = new System.Drawing.Size(583, 273);
            this.Pct_MCalender.TabIndex = 3;
            this.Pct_MCalender.TabStop = false;
            this.Pct_MCalender.Click += new System.EventHandler(this.Pct_MCalender_Click);
            this.Pct_MCalender.Paint += new System.Windows.Forms.PaintEventHandler(this.Pct_MCalender_Paint);
            // 
            // Pnl_Day
            // 
            this.Pnl_Day.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B019a;
            this.Pnl_Day.Controls.Add(this.Pct_DPCalender);
            this.Pnl_Day.Controls.Add(this.Pct_DACalender);
            this.Pnl_Day.Controls.Add(this.Pct_PM);
            this.Pnl_Day.Controls.Add(this.Pct_AM);
            this.Pnl_Day.Controls.Add(this.Lbl_DayCaption);
            this.Pnl_Day.Controls.Add(this.Btn_BackFrmDRsv);
            this.Pnl_Day.Controls.Add(this.Btn_UpdateDay);
            this.Pnl_Day.Controls.Add(this.Pct_DayIcons);
            this.Pnl_Day.Controls.Add(this.Pct_DCalenderHeader);
            this.Pnl_Day.Location = new System.Drawing.Point(0, 0);
            this.Pnl_Day.Name = "Pnl_Day";
            this.Pnl_Day.Size = new System.Drawing.Size(615, 418);
            this.Pnl_Day.TabIndex = 1;
            // 
            // Pct_DPCalender
            // 
            this.Pct_DPCalender.BackColor = System.Drawing.Color.Transparent;
            this.Pct_DPCalender.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B090a;
            this.Pct_DPCalender.Location = new System.Drawing.Point(101, 231);
            this.Pct_DPCalender.Name = "Pct_DPCalender";
            this.Pct_DPCalender.Size = new System.Drawing.Size(494, 104);
            this.Pct_DPCalender.TabIndex = 12;
            this.Pct_DPCalender.TabStop = false;
            this.Pct_DPCalender.Click += new System.EventHandler(this.Pct_DPCalender_Click);
            this.Pct_DPCalender.Paint += new PaintEventHandler(this.Pct_DPCalender_Paint);
            // 
            // Pct_DACalender
            // 
            this.Pct_DACalender.BackColor = System.Drawing.Color.Transparent;
            this.Pct_DACalender.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B090a;
            this.Pct_DACalender.Location = new System.Drawing.Point(101, 122);
            this.Pct_DACalender.Name = "Pct_DACalender";
            this.Pct_DACalender.Size = new System.Drawing.Size(494, 104);
            this.Pct_DACalender.TabIndex = 11;
            this.Pct_DACalender.TabStop = false;
            this.Pct_DACalender.Click += new System.EventHandler(this.Pct_DACalender_Click);
            this.Pct_DACalender.Paint += new PaintEventHandler(this.Pct_DACalender_Paint);
            // 
            // Pct_PM
            // 
            this.Pct_PM.BackColor = System.Drawing.Color.Transparent;
            this.Pct_PM.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B087a;
            this.Pct_PM.Location = new System.Drawing.Point(12, 231);
            this.Pct_PM.Name = "Pct_PM";
            this.Pct_PM.Size = new System.Drawing.Size(86, 104);
            this.Pct_PM.TabIndex = 10;
            this.Pct_PM.TabStop = false;
            // 
            // Pct_AM
            // 
            this.Pct_AM.BackColor = System.Drawing.Color.Transparent;
            this.Pct_AM.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B086a;
            this.Pct_AM.Location = new System.Drawing.Point(12, 122);
            this.Pct_AM.Name = "Pct_AM";
            this.Pct_AM.Size = new System.Drawing.Size(86, 104);
            this.Pct_AM.TabIndex = 9;
            this.Pct_AM.TabStop = false;
            // 
            // Lbl_DayCaption
            // 
            this.Lbl_DayCaption.AutoSize = true;
            this.Lbl_DayCaption.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_DayCaption.Location = new System.Drawing.Point(12, 94);
            this.Lbl_DayCaption.Name = "Lbl_DayCaption";
            this.Lbl_DayCaption.Size = new System.Drawing.Size(0, 12);
            this.Lbl_DayCaption.TabIndex = 0;
            // 
            // Btn_BackFrmDRsv
            // 
            this.Btn_BackFrmDRsv.Location = new System.Drawing.Point(521, 373);
            this.Btn_BackFrmDRsv.Name = "Btn_BackFrmDRsv";
            this.Btn_BackFrmDRsv.Size = new System.Drawing.Size(73, 21);
            this.Btn_BackFrmDRsv.TabIndex = 0;
            this.Btn_BackFrmDRsv.Text = "戻る";
            this.Btn_BackFrmDRsv.UseVisualStyleBackColor = true;
            this.Btn_BackFrmDRsv.Click += new System.EventHandler(this.Btn_BackFrmDRsv_Click);
           // 
            // Btn_UpdateDay
            // 
            this.Btn_UpdateDay.Location = new System.Drawing.Point(438, 373);
            this.Btn_UpdateDay.Name = "Btn_UpdateDay";
            this.Btn_UpdateDay.Size = new System.Drawing.Size(73, 21);
            this.Btn_UpdateDay.TabIndex = 1;
            this.Btn_UpdateDay.Text = "更新";
            this.Btn_UpdateDay.UseVisualStyleBackColor = true;
            this.Btn_UpdateDay.Click += new System.EventHandler(this.Btn_UpdateDay_Click);
            // 
            // Pct_DayIcons
            // 
            this.Pct_DayIcons.BackColor = System.Drawing.Color.Transparent;
            this.Pct_DayIcons.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B091a;
            this.Pct_DayIcons.Location = new System.Drawing.Point(12, 354);
            this.Pct_DayIcons.Name = "Pct_DayIcons";
            this.Pct_DayIcons.Size = new System.Drawing.Size(334, 53);
            this.Pct_DayIcons.TabIndex = 4;
            this.Pct_DayIcons.TabStop = false;
            // 
            // Pct_DCalenderHeader
            // 
            this.Pct_DCalenderHeader.BackColor = System.Drawing.Color.Transparent;
            this.Pct_DCalenderHeader.BackgroundImage = global::WelnoRia.ELNENO.UI.Properties.Resources.B047a;
            this.Pct_DCalenderHeader.Controls.Add(this.Lbl_MCHeader);
            this.Pct_DCalenderHeader.Controls.Add(this.Pct_BtnNextDay);
            this.Pct_DCalenderHeader.Controls.Add(this.Pct_BtnPrvDay);
            this.Pct_DCalenderHeader.Location = new System.Drawing.Point(12, 47);
            this.Pct_DCalenderHeader.Name = "Pct_DCalenderHeader";
            this.Pct_DCalenderHeader.Size = new System.Drawing.Size(583, 32);
            this.Pct_DCalenderHeader.TabIndex = 2;
            this.Pct_DCalenderHeader.TabStop = false;
            // 
            // Lbl_MCHeader
            // 
            this.Lbl_MCHeader.AutoEllipsis = true;
            this.Lbl_MCHeader.BackColor = System.Drawing.Color.Transparent;
            this.Lbl_MCHeader.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Lbl_MCHeader.ForeColor = System.Drawing.Color.White;
            this.Lbl_MCHeader.Location = new System.Drawing.Point(198, 7);
            this.Lbl_MCHeader.Name = "Lbl_MCHeader";
            this.Lbl_MCHeader.Size = new System.Drawing.Size(187, 18);
            this.Lbl_MCHeader.TabIndex = 0;
            this.Lbl_MCHeader.Text = "2012年　10月12日";
            this.Lbl_MCHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Pct_BtnNextDay
            // 
            this.Pct_BtnNextDay.BackColor = System.Drawing.Color.Transparent;
            this.Pct_BtnNextDay.Location = new System.Drawing.Point(395, 5);
            this.Pct_BtnNextDay.Name = "Pct_BtnNextDay";
            this.Pct_BtnNextDay.Size = new System.Drawing.Size(41, 23);
            this.Pct_BtnNextDay.TabIndex = 4;
            this.Pct_BtnNextDay.TabStop = false;
            this.Pct_BtnNextDay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_BtnNextDay_MouseDown);
            // 
            // Pct_BtnPrvDay
            // 
            this.Pct_BtnPrvDay.BackColor = System.Drawing.Color.Transparent;
            this.Pct_BtnPrvDay.Location = new System.Drawing.Point(147, 5);
            this.Pct_BtnPrvDay.Name = "Pct_BtnPrvDay";
            this.Pct_BtnPrvDay.Size = new System.Drawing.Size(41, 23);
            this.Pct_BtnPrvDay.TabIndex = 3;
            this.Pct_BtnPrvDay.TabStop = false;
            this.Pct_BtnPrvDay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Pct_BtnPrvDay_MouseDown);
            // 
            // DwnldRsvCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.Pnl_Month);
            this.Controls.Add(this.Pnl_Day);
            this.DoubleBuffered = true;
            this.Name = "DwnldRsvCtrl";
            this.Size = new System.Drawing.Size(615, 418);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_MCalenderHeader)).EndInit();
            this.Pct_MCalenderHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_BtnNextMth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_BtnPrvMth)).EndInit();
            this.Pnl_Month.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_MonthIcons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_MCalender)).EndInit();
            this.Pnl_Day.ResumeLayout(false);
            this.Pnl_Day.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DPCalender)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DACalender)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_PM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_AM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DayIcons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_DCalenderHeader)).EndInit();
            this.Pct_DCalenderHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Pct_BtnNextDay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Pct_BtnPrvDay)).EndInit();
            this.ResumeLayout(false);
        }


        // 予約イベントハンドラ
        public event DwnldRsvEventHandler _DwnldRsvEvent;
        #endregion

        private System.Windows.Forms.PictureBox Pct_MCalenderHeader;
        private System.Windows.Forms.Label Lbl_DCHeader;
        private System.Windows.Forms.PictureBox Pct_BtnPrvMth;
        private System.Windows.Forms.Panel Pnl_Month;
        private System.Windows.Forms.PictureBox Pct_BtnNextMth;
        private System.Windows.Forms.PictureBox Pct_MCalender;
        private System.Windows.Forms.PictureBox Pct_MonthIcons;
        private System.Windows.Forms.Button Btn_RsvCancel;
        private System.Windows.Forms.Button Btn_BackFrmMRsv;
        private System.Windows.Forms.Button Btn_UpdateMonth;
        private System.Windows.Forms.Panel Pnl_Day;
        private System.Windows.Forms.Button Btn_BackFrmDRsv;
        private System.Windows.Forms.Button Btn_UpdateDay;
        private System.Windows.Forms.PictureBox Pct_DCalenderHeader;
        private System.Windows.Forms.Label Lbl_MCHeader;
        private System.Windows.Forms.PictureBox Pct_BtnNextDay;
        private System.Windows.Forms.PictureBox Pct_BtnPrvDay;
        private System.Windows.Forms.PictureBox Pct_DayIcons;
        private System.Windows.Forms.Label Lbl_DayCaption;
        private System.Windows.Forms.PictureBox Pct_AM;
        private System.Windows.Forms.PictureBox Pct_PM;
        private System.Windows.Forms.PictureBox Pct_DACalender;
        private System.Windows.Forms.PictureBox Pct_DPCalender;

        // 月単位予約状況画面
        private readonly int _Mcldr_X_cellsize = 83;
        private readonly int _Mcldr_Y_cellsize = 51;
        private readonly int _Mcldr_Y_cellsize_S = 25;
        private readonly int _Mcldr_X_CellInfoNum = 7;
        private readonly int _Mcldr_Y_CellInfoNum = 6;
        private readonly int _Mcldr_X_CellNum = 7;
        private readonly int _Mcldr_Y_CellNum = 5;

        private Cldr_CellInfo[] _Mcldr_cells;
        private DateTime _Mcldr_datetime = new DateTime(0);

        // 日単位予約状況画面
        private readonly int _Dcldr_X_cellsize = 41;
        private readonly int _Dcldr_Y_cellsize = 51;
        private readonly int _Dcldr_X_CellInfoNum = 12;
        private readonly int _Dcldr_Y_CellInfoNum = 2;

        private Cldr_CellInfo[] _DAcldr_cells;
        private Cldr_CellInfo[] _DPcldr_cells;
        private Label[] _DcldrLbls;
        private DateTime _Dcldr_datetime = new DateTime(0);

        // 月単位予約状況画面、日単位予約状況画面 PictureBox
        private readonly Bitmap[] _bmpDayLst =
        {
            Properties.Resources.B048a, Properties.Resources.B049a, Properties.Resources.B050a, Properties.Resources.B051a, Properties.Resources.B052a, Properties.Resources.B053a,
            Properties.Resources.B054a, Properties.Resources.B055a, Properties.Resources.B056a, Properties.Resources.B057a, Properties.Resources.B058a, Properties.Resources.B059a,
            Properties.Resources.B060a, Properties.Resources.B061a, Properties.Resources.B062a, Properties.Resources.B063a, Properties.Resources.B064a, Properties.Resources.B065a,
            Properties.Resources.B066a, Properties.Resources.B067a, Properties.Resources.B068a, Properties.Resources.B069a, Properties.Resources.B070a, Properties.Resources.B071a,
            Properties.Resources.B072a, Properties.Resources.B073a, Properties.Resources.B074a, Properties.Resources.B075a, Properties.Resources.B076a, Properties.Resources.B077a,
            Properties.Resources.B078a
        };

        private readonly Bitmap[] _bmpStsLst =
        {
            Properties.Resources.B079a, Properties.Resources.B080a, Properties.Resources.B081a, Properties.Resources.B096a, Properties.Resources.B097a, Properties.Resources.B098a
        };

        private Dictionary<string, Bitmap> _bmpBtnLst = new Dictionary<string, Bitmap>();
    }
}
