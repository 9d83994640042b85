namespace System.Windows.Forms
{
    /// <summary>
    /// A combo box that takes an equal share of the width left over on a horizontal strip.
    /// </summary>
    public	class ToolStripAutoStretchCombobox :	ToolStripComboBox
    {
		System.ComponentModel.IContainer	components;
	
		protected	override	void	Dispose(Boolean	disposing)
		{
            if	(disposing	&&	(components	!=	null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void	InitializeComponent()
        {
            components	=	new	System.ComponentModel.Container();
        }

        // We override this method so that we can automatically stretch the
        // text box control whenever possible
        public	override	System.Drawing.Size	GetPreferredSize(System.Drawing.Size constrainingSize)
        {
            // Overflowed items and vertical strips keep DefaultSize.
            if	(IsOnOverflow	||	Owner.Orientation	==	Orientation.Vertical)
            {
                return	DefaultSize;
            }

            int	width	=	Owner.DisplayRectangle.Width;

            if	(Owner.OverflowButton.Visible)
            {
                width	=	width	-	Owner.OverflowButton.Width	-	Owner.OverflowButton.Margin.Horizontal;
            }

            int	stretchControls	=	0;
            foreach	(ToolStripItem item	in	Owner.Items)
            {
                if	(!item.IsOnOverflow)
                {
                    // Only combo boxes count as stretching here. An auto-stretch progress bar on
                    // the same strip is deducted at its current Width.
                    if	(item	is  ToolStripAutoStretchCombobox)
                    {
                        stretchControls++;
                        width	-=	item.Margin.Horizontal;
                    }
                    else	width		=	width	-	item.Width	-	item.Margin.Horizontal;
                }
            }

            if	(stretchControls	> 1)
            {
                // Example: 500 px left with two combo boxes gives each 250 px.
                width	/=	stretchControls;
            }

            // Never narrower than DefaultSize.
            if	(width	<	DefaultSize.Width)
            {
                width	=	DefaultSize.Width;
            }

            System.Drawing.Size	preferredSize	=	base.GetPreferredSize(constrainingSize);
            preferredSize.Width		=	width;
            return	preferredSize;
        }

        public	 ToolStripAutoStretchCombobox():	base()
        {
            InitializeComponent();
        }
    }
}
