using System.Windows.Forms;
using System.Drawing;

namespace System.Windows.Forms {
    using Size = System.Drawing.Size;

    /// <summary>
    /// Text box that fills the width left on a horizontal tool strip. Several such boxes share that
    /// width equally.
    /// </summary>
    public class ToolStripAutoStretchTextBox : ToolStripTextBox {
        System.ComponentModel.IContainer components;

        public ToolStripAutoStretchTextBox() {
            InitializeComponent();
        }

        public override Size GetPreferredSize(Size constrainingSize) {
            // On the overflow menu or a vertical strip, there is no row width to fill.
            if(IsOnOverflow || Owner.Orientation == Orientation.Vertical) {
                return DefaultSize;
            }
            int width = Owner.DisplayRectangle.Width;
            if(Owner.OverflowButton.Visible) {
                width = width - Owner.OverflowButton.Width - Owner.OverflowButton.Margin.Horizontal;
            }
            int stretchCount = 0;
            // Every other visible item takes its width and margin. Stretch boxes take only their
            // margins, because their widths are being worked out here.
            foreach(ToolStripItem item in Owner.Items) {
                if(!item.IsOnOverflow) {
                    if(item is ToolStripAutoStretchTextBox) {
                        stretchCount++;
                        width -= item.Margin.Horizontal;
                    } else {
                        width = width - item.Width - item.Margin.Horizontal;
                    }
                }
            }
            if(stretchCount > 1) {
                // Example: 300 px left with 2 stretch boxes gives 150 px each.
                width = width / stretchCount;
            }

            // A full strip still leaves the box at its default width.
            if(width < DefaultSize.Width) {
                width = DefaultSize.Width;
            }
            // Only the width is replaced. The height comes from the base size.
            Size proposedSize = base.GetPreferredSize(constrainingSize);
            proposedSize.Width = width;
            return proposedSize;
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }

    }
}
