namespace UpgdWiz
{
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using Galdevia.IPOffice.WhoIs2.Model;

    /// <summary>
    /// List item comparer to provide different sorting order for ListView Columns.
    /// </summary>
    class ListViewItemComparer : IComparer
    {
        private int col;
        private bool descending;
        /// <summary>
        /// column selects the key: 0 is the name, 1 is the address, and any other value is that
        /// sub-item's text. When descending is true, every result, including tie-breaks, is negated.
        /// </summary>
        public ListViewItemComparer(int column, bool descending)
        {
            col = column;
            this.descending = descending;
        }
        public int Compare(object x, object y)
        {
            int returnVal = 0;
            // The type checks are exact. Subclasses, other item types and items without a
            // WISystems tag compare equal (0).
            if (x != null && y != null && x.GetType() == typeof(ListViewItem)  && y.GetType() == typeof(ListViewItem))
            {
                ListViewItem i1 = (ListViewItem)x;
                ListViewItem i2 = (ListViewItem)y;
                if (i1.Tag != null &&  i2.Tag != null && i1.Tag.GetType() == typeof(WISystems) && i2.Tag.GetType() == typeof(WISystems))
                {
                    WISystems w1 = (WISystems)i1.Tag;
                    WISystems w2 = (WISystems)i2.Tag;

                    returnVal = 0;
                    if (col == 0)
                        returnVal = String.Compare(w1.Name, w2.Name);
                    else if (col == 1)
                    {
                        //ip-address of tdm's are sorted according to its parent IP-address.
                        byte[] add1 = w1.EndPoint.Address.GetAddressBytes();
                        byte[] add2 = w2.EndPoint.Address.GetAddressBytes();


                        if (w1.IsTDM)
                            add1 = w1.Parent.EndPoint.Address.GetAddressBytes();
                        if (w2.IsTDM)
                            add2 = w2.Parent.EndPoint.Address.GetAddressBytes();

                        // Byte by byte, so that 198.51.100.9 comes before 198.51.100.10.
                        for (int i = 0; returnVal == 0 && i < add1.Length && i < add2.Length; i++)
                            returnVal = add1[i].CompareTo(add2[i]);
                    }
                    else
                        returnVal = String.Compare(i1.SubItems[col].Text, i2.SubItems[col].Text);


                    // Equal keys are ordered CPU first, then LAN, then by MAC text.
                    if (returnVal == 0)
                    {
                        if (w1.IsCPU && !w2.IsCPU)
                        {
                            returnVal = -1;
                        }
                        else if (w2.IsCPU && !w1.IsCPU)
                        {
                            returnVal = 1;
                        }
                        else if (w1.IsLAN && !w2.IsLAN)
                        {
                            returnVal = -1;
                        }
                        else if (w2.IsLAN && !w1.IsLAN)
                        {
                            returnVal = 1;
                        }
                        else
                        {
                            returnVal = String.Compare(w1.MAC, w2.MAC);
                        }
                    }

                    // Determine whether the sort order is descending.

                    if (descending)
                    {

                        // Invert the value returned by String.Compare.

                        returnVal *= -1;

                    }
                }
            }

            return returnVal;
        }
    }
}
