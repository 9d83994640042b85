/*
 * Holds the data for one ListBoxView row: text, image index, an indent of 3 by default, and a tag.
 * It also keeps rectangles and an incomplete flag that ListBoxView writes while drawing and reads
 * for tooltips.
 */
namespace System.Windows.Forms
{
    public class ListBoxViewItem
    {
        public ListBoxViewItem(string text)
        {
            Text = text;
            Indent = 3;
        }
        /// <summary>
        /// Set by ListBoxView's DrawItem, true when the drawn text was cut and ended with
        /// suspension points.
        /// </summary>
        internal bool m_incomplete;
        /// <summary>
        /// 获取一个值指示当前条目是否绘制不完整
        /// </summary>
        public bool IncompleteDisplay { get { return m_incomplete; } }
        /// <summary>
        /// Image bounds from the last paint, empty until the item is first drawn.
        /// </summary>
        internal System.Drawing.RectangleF m_imgrect;
        private System.Drawing.RectangleF ImageRectangle { get { return m_imgrect; } }
        /// <summary>
        /// Text bounds from the last paint, which MouseMove uses to place the tooltip.
        /// </summary>
        internal System.Drawing.RectangleF m_txtrect;
        private System.Drawing.RectangleF TextRectangle { get { return m_txtrect; } }
        /// <summary>
        /// 获取或设置与该项目关联的图标的索引
        /// </summary>
        public int ImageIndex { get; set; }
        /// <summary>
        /// 获取或设置项目的缩进值
        /// </summary>
        public int Indent { get; set; }
        /// <summary>
        /// 获取或设置列表框中的条目文本
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 获取与该指定项目关联的对象
        /// </summary>
        public object Tag { get; set; }
    }
}
