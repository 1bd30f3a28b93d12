/*
 * A Windows Forms settings menu bar offering help, version, settings and close buttons plus a
 * caption label. Each click is logged with the button text. Help opens a file in the application
 * folder and version shows a modal dialog. Close and settings raise events for the hosting form to
 * handle. Settings raises its event only after its dialog closes and the current item accessed
 * through NmuiCtlAcesr reports recovery.
 */
namespace WelnoRia.ELNENO.UI
{
    using WelnoRia.ELNENO.UI.Properties;
    using WelnoRia.ELNENO.Util;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    public class SettingMenuCtrl : UserControl
    {
        // events
        public event EventHandler _NotifyCloseBtnClick;
        public event EventHandler _NotifySettingClick;

        // instance fields
        private IContainer components;
        private Button Btn_Help;
        private Button Btn_Version;
        private Button Btn_Setting;
        private Button Btn_Close;
        private Label Lbl_SettingCaption;

        public SettingMenuCtrl()
        {
            this.InitializeComponent();
            // The label exists only after InitializeComponent, so the caption is set here;
            // UpdateSettingCaptionLbl can replace it later.
            this.Lbl_SettingCaption.Text = Resources.LBL200;
        }

        private void Btn_Close_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.EVENT, "[画面:設定メニュー][ボタン押下:{0}]", ((Button)sender).Text);
            // Closing is left to the host; this control only forwards the click.
            this._NotifyCloseBtnClick(this, EventArgs.Empty);
        }

        private void Btn_Help_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.EVENT, "[画面:設定メニュー][ボタン押下:{0}]", ((Button)sender).Text);
            try
            {
                // Any failure to start the help file, such as a missing file, shows a warning and
                // is logged rather than thrown.
                Process.Start(Application.StartupPath + @"\" + Resources.FileName_Help);
            }
            catch (Exception exception)
            {
                NmuiUtil.Warning(this, Resources.MSGW200);
                NMLOG.WriteLog(NMLOG.LOGTYPE.WARNING, NMLOG.FUNCTYPE.OPERATION, "[例外]", exception);
            }
        }

        private void Btn_Setting_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.EVENT, "[画面:設定メニュー][ボタン押下:{0}]", ((Button)sender).Text);
            new SettingForm().ShowDialog(this);
            // Runs after the modal dialog returns, so changes made there are seen; with no current
            // item, nothing is raised.
            if (NmuiCtlAcesr.CurrentSd != null)
            {
                // Recomputes the flag before IsRecovery is read.
                NmuiCtlAcesr.CurrentSd.MngInstance.SetRecoveryFlg();
                if (NmuiCtlAcesr.CurrentSd.IsRecovery)
                {
                    this._NotifySettingClick(this, EventArgs.Empty);
                }
            }
        }

        private void Btn_Version_Click(object sender, EventArgs e)
        {
            NMLOG.WriteLog(NMLOG.LOGTYPE.DEBUG, NMLOG.FUNCTYPE.EVENT, "[画面:設定メニュー][ボタン押下:{0}]", ((Button)sender).Text);
            new VersionForm().ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Btn_Help = new Button();
            this.Btn_Version = new Button();
            this.Btn_Setting = new Button();
            this.Btn_Close = new Button();
            this.Lbl_SettingCaption = new Label();
            base.SuspendLayout();
            this.Btn_Help.Location = new Point(0x11, 0x18);
            this.Btn_Help.Name = "Btn_Help";
            this.Btn_Help.Size = new Size(0x54, 0x15);
            this.Btn_Help.TabIndex = 0;
            this.Btn_Help.Text = "ヘルプ(&H)";
            this.Btn_Help.UseVisualStyleBackColor = true;
            this.Btn_Help.Click += new EventHandler(this.Btn_Help_Click);
            this.Btn_Version.Location = new Point(0x6f, 0x18);
            this.Btn_Version.Name = "Btn_Version";
            this.Btn_Version.Size = new Size(0x54, 0x15);
            this.Btn_Version.TabIndex = 1;
            this.Btn_Version.Text = "バージョン情報";
            this.Btn_Version.UseVisualStyleBackColor = true;
            this.Btn_Version.Click += new EventHandler(this.Btn_Version_Click);
            this.Btn_Setting.Location = new Point(610, 24);
            this.Btn_Setting.Name = "Btn_Setting";
            this.Btn_Setting.Size = new Size(0x54, 0x15);
            this.Btn_Setting.TabIndex = 2;
            this.Btn_Setting.Text = "設定";
            this.Btn_Setting.UseVisualStyleBackColor = true;
            this.Btn_Setting.Click += new EventHandler(this.Btn_Setting_Click);
            this.Btn_Close.Location = new Point(0x2c5, 0x18);
            this.Btn_Close.Name = "Btn_Close";
            this.Btn_Close.Size = new Size(0x54, 0x15);
            this.Btn_Close.TabIndex = 3;
            this.Btn_Close.Text = "終了";
            this.Btn_Close.UseVisualStyleBackColor = true;
            this.Btn_Close.Click += new EventHandler(this.Btn_Close_Click);
            this.Lbl_SettingCaption.AutoEllipsis = true;
            this.Lbl_SettingCaption.BackColor = Color.Transparent;
            this.Lbl_SettingCaption.ForeColor = Color.Black;
            this.Lbl_SettingCaption.Location = new Point(0xcd, 0x1c);
            this.Lbl_SettingCaption.Name = "Lbl_SettingCaption";
            this.Lbl_SettingCaption.Size = new Size(0x18b, 13);
            this.Lbl_SettingCaption.TabIndex = 0;
            this.Lbl_SettingCaption.TextAlign = ContentAlignment.MiddleRight;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = Resources.B025a;
            base.Controls.Add(this.Lbl_SettingCaption);
            base.Controls.Add(this.Btn_Close);
            base.Controls.Add(this.Btn_Setting);
            base.Controls.Add(this.Btn_Version);
            base.Controls.Add(this.Btn_Help);
            base.Name = "SettingMenuCtrl";
            base.Size = new Size(810, 0x3e);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// The help button is left alone here and in HideBtn.
        /// </summary>
        public void ShowBtn()
        {
            this.Btn_Version.Show();
            this.Btn_Setting.Show();
            this.Btn_Close.Show();
        }

        public void HideBtn()
        {
            this.Btn_Version.Hide();
            this.Btn_Setting.Hide();
            this.Btn_Close.Hide();
        }

        /// <summary>
        /// The label uses AutoEllipsis, so long text is cut off.
        /// </summary>
        public void UpdateSettingCaptionLbl(string lblText)
        {
            this.Lbl_SettingCaption.Text = lblText;
        }
    }
}
