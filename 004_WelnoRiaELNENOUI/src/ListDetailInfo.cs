/*
 * Builds the detail text shown for a download item (program, map, or both) in a RichTextBox, and
 * makes the link phrases at the end of that text behave like links. The Get*Detail methods put
 * together name, size and update-description sections from the item. Map descriptions and the URL
 * come from the web-link entry that matches the current target id. The overloads with linkE also
 * add a purchase phrase and licence link when IsNeedBuyItem holds. The Txtbox_* handlers find
 * those phrases by text search. Mouse-up colours them blue, mouse-move shows a hand cursor, and a
 * click colours the hit phrase red and opens its URL. The phrase under the mouse is kept in the
 * static _selectLink, so Txtbox_IsMouseOnLinkStr must run before Txtbox_ClickLinkStr or the switch
 * on _selectLink.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using WelnoRia.ELNENO.Util;
using WelnoRia.ELNENO.Ctl;
using WelnoRia.ELNENO.UI.Properties;

namespace WelnoRia.ELNENO.UI
{
    internal static class ListDetailInfo
    {
        // Detail Info
        private const string DwnldLstPrgVer = "プログラム更新データ(Ver.";
        /// <summary>
        /// Label prefixes for full versus differential map data; every label prefix is closed by
        /// DwnldLstStrEnd.
        /// </summary>
        private const string DwnldLstAllMapVer = "全国地図全更新データ(Ver.";
        private const string DwnldLstDifMapVer = "全国地図差分更新データ(Ver.";
        // Add for holiday-spot Mitarix map
        private const string DwnldLstMapVer_N = "ホリデイ・スポット地図更新データ(Ver.";
        private const string DwnldLstStrEnd = ")";

        private const string DetailName = "名称：\r\n";
        private const string DetailSize = "サイズ：\r\n";
        private const string DetailPrgUpdate = "プログラム更新内容：\r\n";
        private const string DetailMapUpdate = "地図更新内容：\r\n";

        /// <summary>
        /// prog version
        /// </summary>
        public static string PrgVersionName(DownloadItem item)
        {
            if (item == null)
            {
                return string.Empty;
            }

            // Joint goes between the prefix and ProgVersion, giving prefix + Joint + ProgVersion +
            // ")".
            return DwnldLstPrgVer + item.Joint + item.ProgVersion + DwnldLstStrEnd;
        }

        /// <summary>
        /// map version
        /// </summary>
        public static string MapVersionName(DownloadItem item)
        {
            string ver;
            if (item == null || item.MapVersion == null)
            {
                return string.Empty;
            }
            
            // Only the first MapVersion entry is used. Substring(2, 8) takes eight characters from
            // index 2, so "ab12345678xy" gives "12345678". A string shorter than ten characters
            // makes Substring throw ArgumentOutOfRangeException.
            ver = item.MapVersion[0].Substring(2, 8);

            string result = string.Empty;
            // add for holiday-spot Mitarix map
            if (NmuiCtlAcesr.GetCurrentModelMaker() == NmUtil.MODELMAKER.MITARIX)
            {
                result = DwnldLstMapVer_N + ver + DwnldLstStrEnd;
            }
            else
            {
                // Each MAP package overwrites result, so the last MAP package in PkgCollection
                // decides between the full and differential label. With no MAP package the result
                // stays empty.
                foreach (DownloadPackage pkg in item.PkgCollection)
                {
                    if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                    {
                        if (pkg.MapType == DownloadPackage.Map_type.ALL)
                        {
                            result = DwnldLstAllMapVer + ver + DwnldLstStrEnd;
                        }
                        else
                        {
                            result = DwnldLstDifMapVer + ver + DwnldLstStrEnd;
                        }
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// prog, map version
        /// </summary>
        public static string PrgMapVersionName(DownloadItem item)
        {
            if (item == null)
            {
                return string.Empty;
            }
            
            // The two labels are joined by CRLF; if the map label is empty, the text ends with a
            // bare line break.
            return PrgVersionName(item) + "\r\n" + MapVersionName(item);
        }

        /// <summary>
        /// prog detail
        /// </summary>
        public static string GetPrgDetail(DownloadItem item)
        {
            if (item == null)
            {
                return string.Empty;
            }

            // Sections are separated by a blank line. DownloadSize must parse as UInt64, otherwise
            // UInt64.Parse throws (FormatException for non-digits, OverflowException for negative
            // or too large values).
            return
                DetailName + PrgVersionName(item) + "\r\n" +
                "\r\n" +
                DetailSize + NmuiUtil.GetFormatSizeString(UInt64.Parse(item.DownloadSize)) + "\r\n" +
                "\r\n" +
                DetailPrgUpdate + GetPrgDesp(item);
        }

        /// <summary>
        /// map detail
        /// </summary>
        public static string GetMapDetail(DownloadItem item, out string link)
        {
            // The out parameter is set before the null check because C# requires it on every
            // return path.
            link = string.Empty;

            if (item == null)
            {
                return string.Empty;
            }

            // LinkStr is always appended, even when no URL was found, because the click handlers
            // locate the link by searching for this exact phrase.
            return
                DetailName + MapVersionName(item) + "\r\n" +
                "\r\n" +
                DetailSize + NmuiUtil.GetFormatSizeString(UInt64.Parse(item.DownloadSize)) + "\r\n" +
                "\r\n" +
                DetailMapUpdate + GetMapDespAndLink(item, out link) +
                "\r\n" +
                "\r\n" + LinkStr + "\r\n";
        }

        /// <summary>
        /// prog, map detail
        /// </summary>
        public static string GetPrgMapDetail(DownloadItem item, out string link)
        {
            link = string.Empty;

            if (item == null)
            {
                return string.Empty;
            }

            // The program section ends with a single CRLF, so the map-update heading follows
            // directly without a blank line.
            return
                DetailName + PrgMapVersionName(item) + "\r\n" +
                "\r\n" +
                DetailSize + NmuiUtil.GetFormatSizeString(UInt64.Parse(item.DownloadSize)) + "\r\n" +
                "\r\n" +
                DetailPrgUpdate + GetPrgDesp(item) + "\r\n" +
                DetailMapUpdate + GetMapDespAndLink(item, out link) +
                "\r\n" +
                "\r\n" + LinkStr + "\r\n";
        }

        /// <summary>
        /// prog desp
        /// </summary>
        private static string GetPrgDesp(DownloadItem item)
        {
            string result;
            if (item == null)
            {
                return string.Empty;
            }
            
            // The summary is indented by one space and each detail line by two.
            result = " " + item.Summary + "\r\n";

            foreach (string desc in item.DetailList)
            {
                result += "  " + desc + "\r\n";
            }
            return result;
        }

        /// <summary>
        /// map desp and link
        /// </summary>
        private static string GetMapDespAndLink(DownloadItem item, out string link)
        {
            link = string.Empty;
            
            if (item == null)
            {
                return string.Empty;
            }

            string result;
            // The first MAP package with a web-link entry for the current target id wins. That
            // entry's first link supplies both the URL and the description. Entries for other
            // target ids, or with empty lists, are skipped. If nothing matches, both the returned
            // text and link stay empty.
            foreach (DownloadPackage pkg in item.PkgCollection)
            {
                if (pkg.PackageType == DownloadPackage.Package_type.MAP)
                {
                    List<WebLinkListInfo> lst;
                    if (pkg.MapType == DownloadPackage.Map_type.ALL)
                    {
                        lst = NmuiCtlAcesr.MapAllLst;
                    }
                    else
                    {
                        lst = NmuiCtlAcesr.MapDiffLst;
                    }

                    foreach (WebLinkListInfo infolst in lst)
                    {
                        if (infolst.TargetID == NmuiCtlAcesr.GetCurrentTargetId() &&
                            infolst.WebLinkInfoList.Count != 0 &&
                            infolst.WebLinkInfoList[0].LinkInfoList.Count != 0)
                        {
                            link = infolst.WebLinkInfoList[0].LinkInfoList[0].Url;

                            result = infolst.WebLinkInfoList[0].LinkInfoList[0].Description;

                            return result;
                        }
                    }

                }
            }

            return string.Empty;
        }

        #region item link upd
        /// <summary>
        /// These phrases serve as search keys in the text and as case labels in the switch, so both
        /// uses depend on the exact same strings.
        /// </summary>
        const string LinkStr = "＞＞詳細はこちら";  
        const string LinkStrLicence = "＞＞購入はこちら";  
        /// <summary>
        /// Single-link click handler: either phrase, the purchase one included, opens the same
        /// link. e is cast to MouseEventArgs, so a non-mouse EventArgs throws InvalidCastException.
        /// </summary>
        public static void TxtboxLink_Click(IWin32Window owner, RichTextBox txtbox, string link, object sender, EventArgs e)
        {
            // 点击最后的关键字
            if (Txtbox_IsMouseOnLinkStr(txtbox, ((MouseEventArgs)e).Location))
            {
                Txtbox_ClickLinkStr(txtbox);
                try
                {
                    // Starting a URL opens it in the shell's default handler. Any failure is shown
                    // to the user as a warning and logged instead of propagating.
                    System.Diagnostics.Process.Start(link);
                }
                catch (Exception ex)
                {
                    NmuiUtil.Warning(owner, Resources.MSGW601);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CHANGE_UP, "[例外]", ex);
                }
            } 
        }

        public static void Txtbox_MouseMove(RichTextBox txtbox, object sender, MouseEventArgs e)
        {
            // 鼠标在最后的关键字上，则变成手指图标
            if (Txtbox_IsMouseOnLinkStr(txtbox, e.Location))
            {
                // The cursor is only set over a phrase; elsewhere it is left as the control sets
                // it.
                Cursor.Current = Cursors.Hand;
            }
        }

        public static void Txtbox_MouseUp(RichTextBox txtbox, object sender, MouseEventArgs e)
        {
            // Recolouring on mouse-up also clears _selectLink, so the next click needs a fresh hit
            // test.
            Txtbox_SetLinkStr(txtbox);
        }

        /// <summary>
        /// Adds the purchase phrase after the details phrase, each on its own line. linkE stays
        /// empty unless the item needs buying.
        /// </summary>
        public static string GetMapDetail(DownloadItem item, out string link, out string linkE)
        {
            linkE = string.Empty;
            string result = GetMapDetail(item, out link);

            if (IsNeedBuyItem(item))
            {
                result += LinkStrLicence + "\r\n";
                linkE = NmuiCtlAcesr.GetLicenceLink();
            }
            return result;
        }

        public static string GetPrgMapDetail(DownloadItem item, out string link, out string linkE)
        {
            linkE = string.Empty;
            string result = GetPrgMapDetail(item, out link);

            if (IsNeedBuyItem(item))
            {
                result += LinkStrLicence + "\r\n";
                linkE = NmuiCtlAcesr.GetLicenceLink();
            }
            return result;
        }

        public static bool IsNeedBuyItem(DownloadItem item)
        {
            // An item needs buying only when it is not SD-finished, not downloading (DL_NONE), not
            // reserved-finished, and has no licence. A null item returns false.
            if (item != null &&
                item.GetUpdateStatus() != DownloadPackage.Update_Status.SD_FINISH &&
                item.GetDownloadStatus() == DownloadPackage.Download_Status.DL_NONE &&
                item.GetReservedStatus() != DownloadPackage.Reserved_Status.RES_FINISH &&
                !item.Licence)
            {
                return true;
            }
            return false;
        }

        private static bool Txtbox_IsMouseOnLinkStr(RichTextBox txtbox, Point mouse)
        {
            List<string> lstLinkStr = new List<string>();
            lstLinkStr.Add(LinkStr);
            lstLinkStr.Add(LinkStrLicence);

            foreach (string link in lstLinkStr)
            {
                // IndexOf finds only the first occurrence of each phrase, and the details phrase
                // is checked first.
                int i = txtbox.Text.IndexOf(link);
                if (i > -1)
                {
                    int k = txtbox.GetCharIndexFromPosition(mouse);
                    // Both bounds are strict, so a phrase at i = 100 with length 8 counts as hit
                    // only for k in 101..107; its first character does not register.
                    // GetCharIndexFromPosition returns the nearest character, so points past the
                    // text can map onto the last character.
                    if (i < k && k < i + link.Length)
                    {
                        // The hit phrase is remembered so Txtbox_ClickLinkStr and the switch in
                        // the params overload know which link was hit.
                        _selectLink = link;
                        return true;
                    }
                }
            }
            _selectLink = string.Empty;
            return false;
        }

        public static void Txtbox_SetLinkStr(RichTextBox txtbox)
        {
            List<string> lstLinkStr = new List<string>();
            lstLinkStr.Add(LinkStr);
            lstLinkStr.Add(LinkStrLicence);

            foreach (string link in lstLinkStr)
            {
                int i = txtbox.Text.IndexOf(link);
                if (i > -1)
                {
                    // SelectionColor only affects the current selection, so the phrase is
                    // selected, coloured, then deselected to leave no visible highlight.
                    txtbox.Select(i, link.Length);
                    txtbox.SelectionColor = Color.Blue;
                    txtbox.DeselectAll();
                }
            }
            _selectLink = string.Empty;
        }

        // 跳转相关代码
        private static string _selectLink = string.Empty; 
        /// <summary>
        /// Colours the last hit phrase red to mark it as visited; it does nothing when no phrase
        /// was hit.
        /// </summary>
        private static void Txtbox_ClickLinkStr(RichTextBox txtbox)
        {
            if (_selectLink == string.Empty)
            {
                return;
            }
                        
            int i = txtbox.Text.IndexOf(_selectLink);
            if (i > -1)
            {
                txtbox.Select(i, _selectLink.Length);
                txtbox.SelectionColor = Color.Red;
                txtbox.DeselectAll();
            }
        }

        /// <summary>
        /// linkList[0] is the details URL and linkList[1] the purchase URL, matching the order in
        /// which the detail text adds the phrases. If fewer entries are passed, clicking the
        /// matching phrase throws IndexOutOfRangeException.
        /// </summary>
        public static void TxtboxLink_Click(IWin32Window owner, RichTextBox txtbox, object sender,
                                            EventArgs e, params string[] linkList)
        {
            string url = string.Empty;
            // 点击最后的关键字
            if (Txtbox_IsMouseOnLinkStr(txtbox, ((MouseEventArgs)e).Location))
            {
                Txtbox_ClickLinkStr(txtbox);

                switch (_selectLink)
                {
                    case LinkStr:
                        url = linkList[0];
                        break;
                    case LinkStrLicence:
                        url = linkList[1];
                        break;
                }
                try
                {
                    System.Diagnostics.Process.Start(url);
                }
                catch (Exception ex)
                {
                    NmuiUtil.Warning(owner, Resources.MSGW601);
                    NMLOG.WriteLog(NMLOG.LOGTYPE.ERROR, NMLOG.FUNCTYPE.CHANGE_UP, "[例外]", ex);
                }
            }
        }
        #endregion
    }
}
