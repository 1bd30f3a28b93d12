/*
 * Orders ListView items so that rows with text in the drive column come before rows without it,
 * and sorts rows inside each group by their nickname text with culture-sensitive string.Compare.
 * Both column indexes are fixed when the comparer is built.
 */
using System.Collections;
using System.Windows.Forms;

namespace WelnoRia.ELNENO.UI
{
    public class SdListViewItemComparer : IComparer
    {
	    private int _nicknameColumn;
	    private int _driveColumn;

	    public SdListViewItemComparer(int nicknameColumn, int driveColumn)
	    {
		    _nicknameColumn = nicknameColumn;
		    _driveColumn = driveColumn;
	    }

	    public int Compare(object x, object y)
	    {
		    var itemX = (ListViewItem)x;
		    var itemY = (ListViewItem)y;

            if (string.IsNullOrEmpty(itemX.SubItems[_driveColumn].Text))
            {
                if (string.IsNullOrEmpty(itemY.SubItems[_driveColumn].Text))
                {
                    return (string.Compare(itemX.SubItems[_nicknameColumn].Text, itemY.SubItems[_nicknameColumn].Text));
                }
                // X has no drive text but Y does, so X sorts after Y.
                return 1;
            }

            if (string.IsNullOrEmpty(itemY.SubItems[_driveColumn].Text))
            {
                return -1;
            }

		    // Both have drive text; the drive values themselves are not compared, only the
		    // nicknames.
		    return (string.Compare(itemX.SubItems[_nicknameColumn].Text, itemY.SubItems[_nicknameColumn].Text));
	    }
    }
}
