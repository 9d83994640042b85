namespace System.Windows.Forms
{
    /// <summary>
    /// A progress bar that takes an equal share of the width left over on a horizontal strip.
    /// </summary>
    public class ToolStripAutoStretchProgressBar : ToolStripProgressBar
    {
        System.ComponentModel.IContainer components;
        protected	override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// We override this method so that we can automatically stretch the
        /// proggresbar control whenever possible
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size constrainingSize)
        {

            // The width split only applies to a horizontal strip. Overflowed items and vertical
            // strips keep DefaultSize.
            if (IsOnOverflow || Owner.Orientation ==
                Orientation.Vertical)
            {
                return DefaultSize;
            }

            int width = Owner.DisplayRectangle.Width;

            if (Owner.OverflowButton.Visible)
            {
                width = width - Owner.OverflowButton.Width -
                    Owner.OverflowButton.Margin.Horizontal;
            }

            int stretchControls = 0;
            foreach (ToolStripItem item in Owner.Items)
            {
                if (!item.IsOnOverflow)
                {
                    // Both stretch types are counted, so a combo box and this bar share the space.
                    // Only their margins are deducted, while other items also deduct their width.
                    if (item is ToolStripAutoStretchCombobox || item is ToolStripAutoStretchProgressBar)
                    {
                        stretchControls++;
                        width -= item.Margin.Horizontal;
                    }
                    else width = width - item.Width - item.Margin.Horizontal;
                }
            }

            if (stretchControls > 1)
            {
                // Example: 600 px left with two stretch items gives each 300 px.
                width /= stretchControls;
            }

            // Never narrower than DefaultSize, even when that exceeds the strip.
            if (width < DefaultSize.Width)
            {
                width = DefaultSize.Width;
            }

            // Height comes from the base; only the width is replaced.
            System.Drawing.Size preferredSize = base.GetPreferredSize(constrainingSize);
            preferredSize.Width = width;
            return preferredSize;
        }

        public ToolStripAutoStretchProgressBar()
            : base()
        { InitializeComponent(); }
    }
}
