/*
 * Intercepts paste messages: when the clipboard holds text, it logs the pasted string and rejects
 * the whole paste if the text contains a space or any of \ / : * ? " < > |. Typed characters are
 * not checked by this class, only pastes.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using WelnoRia.ELNENO.Util;

namespace WelnoRia.ELNENO.UI
{
    class NicknameTextBox : TextBox
    {
        private const int WM_PASTE = 0x0302;

        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PASTE)
            {
                var dataObject = Clipboard.GetDataObject();
                if (dataObject != null && dataObject.GetDataPresent(DataFormats.Text))
                {
                    string pasteString = (string)dataObject.GetData(DataFormats.Text);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.Info, NMLOG.FUNCTYPE.Screen, "[画面:ニックネーム変更][ペースト:{0}]", pasteString);

                    //入力禁止文字のチェック    （半角スペース　￥　／　：　＊　？　＂　＜　＞　｜）
                    //貼り付け文字列に入力禁止文字が含まれている場合は、貼り付けを無効にする
                    if (Regex.IsMatch(pasteString, @"[ \\ / : * ? "" < > | ]"))
                    {
                        NMLOG.WriteLog(NMLOG.LOGTYPE.Info, NMLOG.FUNCTYPE.Screen, "!!!入力禁止!!!");
                        // Returning without calling the base handler swallows the message, so
                        // nothing is inserted; pasting "ab c" inserts nothing because of the
                        // space.
                        return;
                    }
                }
            }

            // Other messages, non-text pastes and pastes without a forbidden character reach the
            // normal text box handling.
            base.WndProc(ref m);
        }
    }
}
