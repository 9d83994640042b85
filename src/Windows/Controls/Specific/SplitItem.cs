/*
 * Lays out up to three elements, ChildA, the Separator line and ChildB, in a row or a column set
 * by Orientation. Measure rebuilds the child list from these three properties, sizes each element
 * with unlimited room along the main axis and records the results. Arrange then places the
 * elements end to end from those records, shrinking only the main child when the row is too long.
 * The code works in USize values built with the orientation, using Width for the main-axis extent
 * and Height for the cross axis.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace System.Windows.Controls.Specific
{
    public class SplitItem : Panel
    {
        #region Properties

        /// <summary>
        /// Every child property affects measure, so replacing one starts a new measure, which
        /// rebuilds the child list.
        /// </summary>
        public static readonly DependencyProperty SeparatorProperty = DependencyProperty.Register("Separator", typeof(Line), typeof(SplitItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ChildAProperty = DependencyProperty.Register("ChildA", typeof(UIElement), typeof(SplitItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ChildBProperty = DependencyProperty.Register("ChildB", typeof(UIElement), typeof(SplitItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(SplitItem), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        public Line Separator
        {
            get
            {
                return (Line)this.GetValue(SeparatorProperty);
            }
            set
            {
                this.SetValue(SeparatorProperty, value);
            }
        }

        public UIElement ChildA
        {
            get
            {
                return (UIElement)this.GetValue(ChildAProperty);
            }
            set
            {
                this.SetValue(ChildAProperty, value);
            }
        }

        public UIElement ChildB
        {
            get
            {
                return (UIElement)this.GetValue(ChildBProperty);
            }
            set
            {
                this.SetValue(ChildBProperty, value);
            }
        }

        public Orientation Orientation
        {
            get
            {
                return (Orientation)this.GetValue(OrientationProperty);
            }
            set
            {
                this.SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// This is a plain property, so changing it starts no new layout pass by itself; any value
        /// other than ChildA makes ChildB the main child.
        /// </summary>
        public SplitItemMainChild MainChild { get; set; }
        #endregion

        #region Construction

        public SplitItem()
        {
        }

        #endregion

        /// <summary>
        /// Desired sizes from the last measure, indexed 0 for ChildA, 1 for Separator and 2 for
        /// ChildB, with null for an absent element.
        /// </summary>
        private USize[] _sizes = null;

        private UIElement[] _elements = null;

        protected override Size MeasureOverride(Size availableSize)
        {
            // Children are cleared and re-added from ChildA, Separator and ChildB on each measure,
            // so any element added to Children by other means is dropped.
            this.InternalChildren.Clear();

            Orientation orientation = this.Orientation;

            _sizes = new USize[3];

            _elements = new UIElement[] { this.ChildA, this.Separator, this.ChildB };

            USize availSize = availableSize.ToUSize(orientation);

            // Along the main axis each child is measured with unlimited space, so the desired
            // width here is the sum of their natural widths.
            // USize takes screen values, so the unlimited main axis is the height for Vertical.
            USize measureSize = orientation == Orientation.Horizontal
                ? new USize(double.MaxValue, availSize.Height, orientation)
                : new USize(availSize.Height, double.MaxValue, orientation);

            double w = 0;

            double h = availSize.Height;

            int mainChildIndex;

            int relativeIndex;

            if (this.MainChild == SplitItemMainChild.ChildA)
            {
                mainChildIndex = 0;

                relativeIndex = 2;
            }
            else
            {
                mainChildIndex = 2;

                relativeIndex = 0;
            }

            for (int i = 0; i < 3; i++)
            {
                UIElement element = _elements[i];

                if (element != null)
                {
                    FrameworkElement fe = element as FrameworkElement;

                    if (fe != null)
                    {
                        // The cross-axis size is forced: any explicit Height on a child (Width
                        // when vertical) is discarded so that the child stretches to fill the
                        // panel.
                        if (orientation == Orientation.Horizontal)
                        {
                            fe.VerticalAlignment = VerticalAlignment.Stretch;

                            fe.Height = double.NaN;
                        }
                        else
                        {
                            fe.HorizontalAlignment = HorizontalAlignment.Stretch;

                            fe.Width = double.NaN;
                        }
                    }

                    this.InternalChildren.Add(element);

                    element.Measure(measureSize);

                    _sizes[i] = element.DesiredSize.ToUSize(orientation);

                    w += _sizes[i].Width;
                }
            }

            // With both children present, the other child takes the main child's cross size, and
            // so does the panel: a main child 30 high and another 50 high give 30 for both, while
            // the separator keeps its own size.
            if (_elements[relativeIndex] != null && _elements[mainChildIndex] != null)
            {
                h = _sizes[relativeIndex].Height = _sizes[mainChildIndex].Height;
            }
            else if (double.IsInfinity(h))
            {
                // With unlimited cross-axis space the children present set the height.
                h = 0;
                foreach (USize s in _sizes) if (s != null) h = Math.Max(h, s.Height);
            }

            // The returned width is the sum of the children present, for example 100 + 2 + 150 =
            // 252, however small the available width is.
            availSize.Width = w;

            availSize.Height = h;

            return availSize;
        }

        /// <summary>
        /// Relies on _sizes and _elements from the last measure, which stay for a later arrange.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            int mainChildIndex;

            if (this.MainChild == SplitItemMainChild.ChildA)
            {
                mainChildIndex = 0;
            }
            else
            {
                mainChildIndex = 2;
            }

            Orientation orientation = this.Orientation;

            USize desSize = this.DesiredSize.ToUSize(orientation);

            USize fSize = finalSize.ToUSize(orientation);

            // DesiredSize includes the panel's margin but finalSize does not, so the main-axis
            // margins are subtracted: desired 300, final 250 and margins of 5 + 5 give an overflow
            // of 40.
            double overflow = desSize.Width - fSize.Width - (orientation == Orientation.Horizontal ? this.Margin.Left + this.Margin.Right : this.Margin.Top+this.Margin.Bottom);

            double left = 0;

            double top = 0;

            // Elements are placed end to end from offset 0. Only the main-axis offset advances, so
            // all elements start at the same cross position.
            for (int i = 0; i < 3; i++)
            {
                if (_sizes[i] != null)
                {
                    // With an overflow of 40, a main child 120 wide gets 80 and one 30 wide gets
                    // 0. The other elements keep their measured size, so the row can still
                    // overflow.
                    USize usize = new USize(_sizes[i]);
                    // The main child takes the overflow, down to zero width.
                    if (i == mainChildIndex && overflow > 0) usize.Width = Math.Max(0, usize.Width - overflow);
                    Size size = usize;

                    _elements[i].Arrange(new Rect(left, top, size.Width, size.Height));

                    if (orientation == Orientation.Horizontal)
                    {
                        left += size.Width;
                    }
                    else
                    {
                        top += size.Height;
                    }
                }
            }

            // finalSize is returned as given, whatever space the children used.
            return finalSize;
        }
    }
}
