/*
 * Adds click-to-sort to a Windows Forms ListView: clicking a column header sorts the rows by that
 * column's text, and clicking it again reverses the order. The extension installs a
 * ListViewColumnSorter and a ColumnClick handler. The handler updates the sorter's column and
 * order, then calls Sort, which compares rows through the sorter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace System.Windows.Forms
{
    public static class MakeSortable
    {
        /// <summary>
        /// Replaces any ListViewItemSorter already set on the list.
        /// </summary>
        public static void MakeSortableByText(this ListView listView)
        {
            listView.ListViewItemSorter = new ListViewColumnSorter();

            listView.ColumnClick += new ColumnClickEventHandler(_listviewSort);
        }

        private static void _listviewSort(object sender, ColumnClickEventArgs e)
        {
            ListView lv = sender as ListView;

            if (lv == null)
            {
                return;
            }

            ListViewColumnSorter sorter = lv.ListViewItemSorter as ListViewColumnSorter;

            // The first click on column 0 lands here, because the sorter starts at column 0 with
            // order None, and None falls to the else branch, which sets Ascending.
            if (e.Column == sorter.SortColumn)
            {
                if (sorter.Order == SortOrder.Ascending)
                {
                    sorter.Order = SortOrder.Descending;
                }
                else
                {
                    sorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Switching to another column always restarts at Ascending, whatever the previous
                // order was.
                sorter.SortColumn = e.Column;

                sorter.Order = SortOrder.Ascending;
            }

            lv.Sort();
        }
    }

    /// <summary>
    /// Compares ListViewItems case-insensitively by the text of one column; numbers compare as
    /// text, so "10" sorts before "9".
    /// </summary>
    class ListViewColumnSorter : IComparer
    {
        private int ColumnToSort;

        private SortOrder OrderOfSort;

        private CaseInsensitiveComparer ObjectCompare;

        public ListViewColumnSorter()
        {
            // Initialize the column to '0'.
            ColumnToSort = 0;

            // Initialize the sort order to 'none'.
            OrderOfSort = SortOrder.None;

            // Initialize the CaseInsensitiveComparer object.
            ObjectCompare = new CaseInsensitiveComparer();
        }

        /// <summary>
        /// Both arguments are cast to ListViewItem, so the sorter works only for sorting ListView
        /// items.
        /// </summary>
        public int Compare(object x, object y)
        {
            int compareResult;

            ListViewItem listviewX = (ListViewItem)x;
            ListViewItem listviewY = (ListViewItem)y;

            // Compare the two items. A row without that column sorts as empty text.
            compareResult = ObjectCompare.Compare(listviewX.SubItems.Count > ColumnToSort ? listviewX.SubItems[ColumnToSort].Text : string.Empty,
                listviewY.SubItems.Count > ColumnToSort ? listviewY.SubItems[ColumnToSort].Text : string.Empty);

            // Calculate correct return value based on object comparison.
            if (OrderOfSort == SortOrder.Ascending)
            {
                // Ascending sort is selected, return normal result of compare operation.
                return compareResult;
            }
            else if (OrderOfSort == SortOrder.Descending)
            {
                // Descending sort is selected, return negative result of compare operation.
                return (-compareResult);
            }
            else
            {
                // Return '0' to indicate they are equal.
                return 0;
            }
        }

        /// <summary>
        /// Set by the click handler; any index is accepted, and rows that lack that column compare
        /// as empty text.
        /// </summary>
        public int SortColumn
        {
            get
            {
                return ColumnToSort;
            }

            set
            {
                ColumnToSort = value;
            }
        }

        public SortOrder Order
        {
            get
            {
                return OrderOfSort;
            }
            set
            {
                OrderOfSort = value;
            }
        }
    }
}
