/*
 * Orders the rows of the download package list for a DataGridView custom sort: rows rank by
 * download type, and two map rows rank further by map type. Compare reads cells at the two column
 * indexes given to the constructor and returns the difference of the ranks, so lower ranks sort
 * first.
 */
using System.Collections;
using System.Windows.Forms;
using WelnoRia.ELNENO.Ctl;

namespace WelnoRia.ELNENO.UI
{
    /// <summary>
    /// ダウンロードパッケージリストの行を比較するクラス。
    /// </summary>
    public class DwnldLst : IComparer
    {
        private int _dlTypeColumn; // ダウンロード種別列番号
        private int _mapTypeColumn; // マップ種別列番号

        /// <summary>
        /// 比較に使う列番号を指定するコンストラクタ。
        /// </summary>
        public DwnldLst(int dlTypeColumn, int mapTypeColumn)
        {
            _dlTypeColumn = dlTypeColumn;
            _mapTypeColumn = mapTypeColumn;
        }

        /// <summary>
        /// ダウンロード種別でソートする。
        /// ともにマップファイルならマップ種別でソートする。
        /// </summary>
        public int Compare(object x, object y)
        {
            // Every object passed in must be a DataGridViewRow, or the cast throws.
            DataGridViewRow rowX = (DataGridViewRow)x;
            DataGridViewRow rowY = (DataGridViewRow)y;
            // ともにマップファイルなら
            if ((DownloadItem.DL_type)rowX.Cells[_dlTypeColumn].Value == DownloadItem.DL_type.MAP
            && (DownloadItem.DL_type)rowX.Cells[_dlTypeColumn].Value == (DownloadItem.DL_type)rowY.Cells[_dlTypeColumn].Value)
            {
                // Both rows are maps: DIF (0) against ALL (1) gives -1, so the DIF map sorts
                // first.
                return GetPriority((DownloadPackage.Map_type)rowX.Cells[_mapTypeColumn].Value) - GetPriority((DownloadPackage.Map_type)rowY.Cells[_mapTypeColumn].Value);
            }

            // PROGRAM (1) against MAP (2) gives -1, so the program row sorts first; equal types
            // give 0.
            return GetPriority((DownloadItem.DL_type)rowX.Cells[_dlTypeColumn].Value) - GetPriority((DownloadItem.DL_type)rowY.Cells[_dlTypeColumn].Value);
        }

        private int GetPriority(DownloadItem.DL_type dlType)
        {
            switch (dlType)
            {
                case DownloadItem.DL_type.PROGMAP:
                    return 0;
                case DownloadItem.DL_type.PROGRAM:
                    return 1;
                case DownloadItem.DL_type.MAP:
                    return 2;
            }

            // Any other download type ranks last.
            return 3;
        }

        private int GetPriority(DownloadPackage.Map_type mapType)
        {
            switch (mapType)
            {
                case DownloadPackage.Map_type.DIF:
                    return 0;
                case DownloadPackage.Map_type.ALL:
                    return 1;
            }

            return 2;
        }

    }
}
