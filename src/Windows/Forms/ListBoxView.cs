/*
 * An owner-drawn ListBox paints each ListBoxViewItem as an image from ImageList followed by its
 * text. Text too wide for the row is cut and ended with a repeated suspension character. DrawItem
 * stores each item's image and text rectangles and whether its text was cut. MouseMove uses those
 * to show the full text in a tooltip. A separate dictionary maps string keys to the index an item
 * had when AddItemWithKey added it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
namespace System.Windows.Forms
{
    public class ListBoxView : ListBox
    {
        public ListBoxView()
        {
            InitializeComponent();
            ImagePadding = new Padding(0, 0, 3, 0);
            InternalMargin = new Padding(5);
            m_suspoint = '.';
            m_susrepeat = 3;
            m_suspension = "...";
            m_tooltip = new ToolTip();
            // OwnerDrawFixed gives every row ItemHeight and leaves all painting to
            // ListBoxView_DrawItem.
            DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            DrawItem += ListBoxView_DrawItem;
            FontChanged += ListBoxView_FontChanged;
            Resize += ListBoxView_Resize;
            MouseMove += ListBoxView_MouseMove;
            m_idxdict = new Dictionary<string, int>();
        }
        /// <summary>
        /// Key to item index, recorded at AddItemWithKey. Indices are not updated when Items
        /// changes through other calls, so removals or insertions there shift items away from their
        /// stored index.
        /// </summary>
        private Dictionary<string, int> m_idxdict;

        public void ClearItemKeys()
        {
            m_idxdict.Clear();
        }
        public void RemoveItemKey(string key)
        {
            m_idxdict.Remove(key);
        }
        public void AddItemWithKey(string key, ListBoxViewItem item)
        {
            // Items.Count before the Add is the new item's index. A duplicate key throws from
            // Dictionary.Add before the item is added.
            m_idxdict.Add(key, Items.Count);
            Items.Add(item);
        }
        public ListBoxViewItem GetItemByKey(string key)
        {
            // A missing key gives null here, whereas GetItemIndexByKey throws
            // KeyNotFoundException.
            if (!m_idxdict.ContainsKey(key))
                return null;
            return (ListBoxViewItem)Items[m_idxdict[key]];
        }
        public int GetItemIndexByKey(string key) { return m_idxdict[key]; }
        public enum ShowToolTipFlag
        {
            /// <summary>
            /// 不显示提示
            /// </summary>
            Never = 0,
            /// <summary>
            /// 总显示提示
            /// </summary>
            Always = 1,
            /// <summary>
            /// 只有条目的数据不完整，才显示提示
            /// </summary>
            IncompleteItem=2
        }

        #region Tooltip
        /// <summary>
        /// Index of the item last under the mouse, -1 at first; IndexFromPoint also returns -1
        /// (ListBox.NoMatches) over empty space.
        /// </summary>
        private int m_lhidx = -1;
        private ToolTip m_tooltip;
        public ShowToolTipFlag ShowToolTip { get; set; }
        public void HideToolTip()
        {
            m_tooltip.Hide(this);
        }
        private void ListBoxView_MouseMove(object sender, MouseEventArgs e)
        {
            if (ShowToolTip == ShowToolTipFlag.Never)
                return;

            int i = IndexFromPoint(e.X, e.Y);
            // Staying on the same row does nothing, so the tooltip is not shown again on every
            // mouse move.
            if (i == m_lhidx)
                return;
            else
                m_tooltip.Hide(this);
            m_lhidx = i;
            if (i >= 0 && i < Items.Count)
            {
                ListBoxViewItem item = (ListBoxViewItem)Items[i];
                // m_incomplete is set by DrawItem, so this filter reflects the item's most recent
                // paint.
                if (ShowToolTip == ShowToolTipFlag.IncompleteItem && !item.m_incomplete)
                    return;
                
                // For the last row the tooltip goes one ItemHeight above the text, for other rows
                // one ItemHeight below it, and it shows for 2000 ms.
                if (i == Items.Count - 1)
                    m_tooltip.Show(item.Text, this, (int)item.m_txtrect.X, (int)item.m_txtrect.Y - ItemHeight, 2000);
                else
                    m_tooltip.Show(item.Text, this, (int)item.m_txtrect.X, (int)item.m_txtrect.Y + ItemHeight, 2000);
            }
        }
        #endregion
        #region Owner draw
        private char m_suspoint;
        private int m_susrepeat;
        private string m_suspension;
        /// <summary>
        /// Cached measured width of the suspension string; a width of zero makes the next DrawItem
        /// measure it again.
        /// </summary>
        private SizeF m_susize;
        /// <summary>
        /// 获取或设置指定绘制项目时，项目文本与边界之间的内边距
        /// </summary>
        public Padding InternalMargin { get; set; }
        /// <summary>
        /// 获取或设置绘制项目时，图像周围的边距
        /// </summary>
        public Padding ImagePadding { get; set; }
        private void ListBoxView_Resize(object sender, EventArgs e)
        {
            Refresh();
        }
        private void ListBoxView_FontChanged(object sender, EventArgs e)
        {
            // Resetting to zero makes the next draw remeasure the suspension string with the new
            // font.
            m_susize = new SizeF(0, 0);
        }
        private void ListBoxView_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index == -1)
                return;
            e.DrawBackground();
            ListBoxViewItem item = (ListBoxViewItem)Items[e.Index];
            Graphics g = e.Graphics;

            if (m_susize.Width == 0)
                m_susize = g.MeasureString(m_suspension, Font);
            // Needs ImageList set and the item's ImageIndex valid in it.
            Image img = ImageList.Images[item.ImageIndex];
            float width, height;
            if (ZoomImage)
            {
                // Scales the image to the row height minus vertical padding, keeping its aspect
                // ratio. With ItemHeight 20, no padding and a 16×32 image, r=20/32=0.625, giving
                // 10×20.
                float r = (float)(ItemHeight - ImagePadding.Top - ImagePadding.Bottom) / img.Height;
                width = img.Width * r;
                height = img.Height * r;

            }
            else
            {
                width = img.Width;
                height = img.Height;
            }
            // X starts after the item's indent and both left margins; Y centres the image in the
            // row and then shifts it by the top padding.
            RectangleF dest = new RectangleF(e.Bounds.Left + item.Indent + InternalMargin.Left + ImagePadding.Left, e.Bounds.Top + (ItemHeight - height) / 2 + ImagePadding.Top, width, height);
            item.m_imgrect = dest;
            g.DrawImage(img, dest, new RectangleF(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            SizeF size = g.MeasureString(item.Text, Font);
            // Text starts after the image as drawn, zoomed or not.
            float start = dest.Left + width + ImagePadding.Right/*左边距*/;
            PointF ptstart = new PointF(start, e.Bounds.Top + (ItemHeight - size.Height) / 2);

            float reserve;
            // reserve is how far the text end would pass the right limit; a negative value means
            // it fits. With start 30, text width 200, bounds right 150 and margin 5, reserve =
            // 30+200-145 = 85, so the text is cut.
            if (AllowOverflow || (reserve = start + size.Width - (e.Bounds.Right - InternalMargin.Right)) < 0)
            {

                g.DrawString(item.Text, Font, new SolidBrush(ForeColor), ptstart);
                item.m_incomplete = false;
                item.m_txtrect = new RectangleF(ptstart.X, ptstart.Y, size.Width, size.Height);
            }
            else
            {
                // Guesses the prefix length from the average character width. With 20 characters
                // over 200 px, avg=10. Adding a 15 px suspension makes reserve 100, so 100/10=10
                // and 20-10+1=11 characters are tried first, clamped to 0..length.
                float avg = size.Width / item.Text.Length;
                reserve += m_susize.Width;
                int reserveexc = Math.Max(0, Math.Min(item.Text.Length, item.Text.Length - (int)(reserve / avg) + 1));
                string content = item.Text.Substring(0, reserveexc) + m_suspension;
                size = g.MeasureString(content, Font);
                // reserve now means the width available for the text, not the overflow.
                reserve = e.Bounds.Right - InternalMargin.Right - start;
                if (size.Width < reserve)
                {
                    SizeF previous = size;
                    // Grows one character at a time until the measured text no longer fits, then
                    // draws one character fewer, the last prefix that did fit, with its size kept
                    // in previous.
                    while (size.Width < reserve)
                    {
                        content = item.Text.Substring(0, ++reserveexc) + m_suspension;
                        previous = size;
                        size = g.MeasureString(content, Font);
                    }
                    g.DrawString(item.Text.Substring(0, reserveexc - 1) + m_suspension, Font, new SolidBrush(ForeColor), ptstart);
                    item.m_txtrect = new RectangleF(ptstart.X, ptstart.Y, previous.Width, previous.Height);
                }
                else
                {
                    // Shrinks until it fits; if no prefix fits, only the suspension points are drawn.
                    while (size.Width > reserve && reserveexc > 0)
                    {
                        content = item.Text.Substring(0, --reserveexc) + m_suspension;
                        size = g.MeasureString(content, Font);
                    }
                    g.DrawString(content, Font, new SolidBrush(ForeColor), ptstart);
                    item.m_txtrect = new RectangleF(ptstart.X, ptstart.Y, size.Width, size.Height);
                }
                // Marked incomplete in both cut branches, so IncompleteItem tooltips appear for
                // these rows.
                item.m_incomplete = true;
            }
        }
        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }

        /// <summary>
        /// 获取或设置绘图的图像列表
        /// </summary>
        public ImageList ImageList { get; set; }
        /// <summary>
        /// 获取或设置是否缩放图像
        /// </summary>
        [DefaultValue(false)]
        public bool ZoomImage { get; set; }
        /// <summary>
        /// 获取或设置是否允许溢出
        /// </summary>
        [DefaultValue(false)]
        public bool AllowOverflow { get; set; }

        /// <summary>
        /// 获取或设置省略点的样式
        /// </summary>
        [DefaultValue('.')]
        public char SuspensionPoint
        {
            get { return m_suspoint; }
            set
            {
                m_suspoint = value;
                // Rebuilds the suspension string with the current repeat count, so '*' with 3
                // repeats gives "***".
                m_suspension = new string(value, m_susrepeat);
            }
        }

        [DefaultValue(3)]
        public int SuspensionPointRepeat
        {
            get { return m_susrepeat; }
            set
            {
                // Zero or a negative value throws InvalidOperationException and leaves the old
                // count and string unchanged.
                if (value > 0)
                {
                    m_susrepeat = value;
                    m_suspension = new string(m_suspoint, value);
                }
                else
                    throw new InvalidOperationException();
            }
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        #endregion
    }
}
