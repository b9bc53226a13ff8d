// Stand-in for ObjectListView (BrightIdeasSoftware, not served for this build): a ListView with only the members QuadeRio calls.
using System;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject)
        {
            RowObject = rowObject;
            Text = rowObject == null ? string.Empty : rowObject.ToString();
        }

        public object RowObject { get; set; }
    }

    public class CellClickEventArgs : EventArgs
    {
    }

    public class ObjectListView : ListView
    {
        // Read from the items themselves, since a ListView that has no window yet reports no
        // selected indices.
        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Items.Count; i++)
                    if (Items[i].Selected)
                        return i;
                return -1;
            }
            set
            {
                for (int i = 0; i < Items.Count; i++)
                    Items[i].Selected = i == value;
            }
        }

        public OLVListItem GetItem(int index)
        {
            return (OLVListItem)Items[index];
        }

        // A list that holds the mouse capture gets the clicks on its rows itself under Mono, not
        // through its inner row control: pick the row and raise Click, as the native list does.
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ListViewItem item = Capture ? GetItemAt(e.X, e.Y) : null;
            if (item == null)
                return;
            SelectedIndex = item.Index;
            OnClick(EventArgs.Empty);
        }
    }
}
