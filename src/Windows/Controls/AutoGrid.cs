/*
 * Lays out the children of a WPF panel by computing one rectangle per child during measure and
 * placing each child in its rectangle during arrange. In Simple mode, children fill columns along
 * the orientation, and a new column opens when a child no longer fits under the current one. A
 * column can also widen into the space left, stretching the children already in it. Otherwise,
 * free space is kept on a stack of rectangles, and each placed child splits its rectangle into the
 * regions to its right and below it. Arrange reuses the measured rectangles, so it depends on the
 * measure pass having run.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;

namespace System.Windows.Controls
{
    /// <summary>
    /// 为<see cref="AutoGrid"/>容器元素提供了可供自动排序的子元素的支持。
    /// </summary>
    public class AutoGrid : Panel
    {
         //这个面板的实现显然十分复杂。
         /// <summary>
         /// 获取或设置<see cref="AutoGrid"/>的排列方向。
         /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        /// <summary>
        /// 获取或设置<see cref="AutoGrid"/>的排列模式。
        /// </summary>
        public AutoGridMode Mode
        {
            get { return (AutoGridMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// 初始化<see cref="AutoGrid"/>实例。
        /// </summary>
        public AutoGrid()
        {
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            int count = InternalChildren.Count;
            // Rebuilt on each measure; children that are not reached keep an empty Rect and are
            // arranged with no size.
            _rects = new Rect[count];
            Size infSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            int i = 0;
            Orientation orientation = Orientation;

            if (Mode == AutoGridMode.Simple)
            {
                URect leftReservedSpace = new URect(0, 0, availableSize, orientation),
                      columnRect = null;
                leftReservedSpace.DynamicSize = true;

                //modes
                //false-based-high; true-based-long;
                bool? basedState = false; 

                bool growing = true;
                USize actualSize = new USize(0,0,orientation);

                int invalidRectStart = 0;
                for (; i < count; i++)
                {
                    var ele = InternalChildren[i];
                    // Once no width is left, children are measured against the current column's
                    // width so that they wrap to it instead of asking for more.
                    if (basedState==true)
                    {
                        ele.Measure(orientation == Orientation.Horizontal
                            ? new Size(columnRect.Width, double.PositiveInfinity)
                            : new Size(double.PositiveInfinity, columnRect.Width));
                    }
                    else
                    {
                        ele.Measure(infSize);
                    }
                    USize childSize = ele.DesiredSize.ToUSize(orientation);
                    // A new column is needed for the first child and whenever a child is taller
                    // than the current column's height.
                    if (columnRect == null || childSize.Height > columnRect.Height)
                    {
                        // When basedState is already true, no new column can open, so the loop
                        // stops and the remaining children keep empty rectangles.
                        if (basedState == false)
                        {
                            // The column takes the child's width, capped by what remains: a child
                            // 80 wide with 50 left gives a 50-wide column.
                            double basedWidth = Math.Min(leftReservedSpace.Width, childSize.Width);
                            // URect takes screen values, so main and cross are swapped back for
                            // Vertical.
                            columnRect = orientation == Orientation.Horizontal
                                ? new URect(leftReservedSpace.X, 0, basedWidth, leftReservedSpace.Height, orientation)
                                : new URect(0, leftReservedSpace.X, leftReservedSpace.Height, basedWidth, orientation);
                            // Children from this index on belong to this column and are widened if
                            // it grows.
                            invalidRectStart = i;
                            columnRect.DynamicSize = true;
                            
                            //Allocate sapce for the newly measured element.
                            leftReservedSpace.X += basedWidth;
                             actualSize.Width += basedWidth;
                            // Moving X shrinks Width, so no width left means the new column consumed
                            // all remaining width.
                            if (leftReservedSpace.Width == 0)
                            {
                                basedState = true; growing = false;
                            }
                        }
                        else break;
                    }

                    
                    // A child wider than its column either widens the column, while growing is
                    // still true, or keeps its measured width.
                    double widthCrossed = childSize.Width - columnRect.Width;
                    if (widthCrossed>0)
                    {
                        if (growing == true)
                        {
                            // Trace: with a column of 50, a child of 80 and 100 left, widthCrossed
                            // is 30, growSize is 30, and the column becomes 80. With only 10 left,
                            // growSize is 10, the child is compressed to 60, and no space remains.
                            double growSize = Math.Min(leftReservedSpace.Width, widthCrossed);
                            if (growSize == leftReservedSpace.Width)
                            {//No space is left.
                                basedState = true;
                            }
                            // The column takes the space: the reserved space moves on (shrinking
                            // by as much) and the column itself widens.
                            leftReservedSpace.X += growSize;
                            columnRect.Width += growSize;
                            
                            //Rearrange the original sizes and allocation sapces
                            childSize.Width -= widthCrossed - growSize;//compress it..
                            actualSize.Width += growSize;
                            // Earlier children in this column widen too. Rects are in screen
                            // terms, so the column's width is Width for Horizontal and Height for
                            // Vertical.
                            for (int j = invalidRectStart; j < i; j++)
                            {
                                if (orientation == Orientation.Horizontal)
                                    _rects[j].Width += growSize;
                                else
                                    _rects[j].Height += growSize;
                            }
                        }
                    }
                    _rects[i] = new Rect(columnRect.Point, childSize);
                   
                    // The next child in the column goes below this one, and the reported height is
                    // that of the deepest column.
                    columnRect.Y += childSize.Height;
                    actualSize.Height =Math.Max(actualSize.Height ,columnRect.Y);
                }
                return actualSize;
            }
            else
            {//OldStyle
              
                // Holds the free rectangles still waiting to be filled; it is used only during
                // this measure pass.
                _spaceStack = new Stack<Rect>();
                double totalWidth = 0, totalHeight = 0;
                //First has the whole space
                _spaceStack.Push(new Rect(0, 0, availableSize.Width, availableSize.Height));
                while (_spaceStack.Count != 0 && i < InternalChildren.Count)
                {
                    //To check whether stacks have recieved all children
                    var ele = InternalChildren[i] as FrameworkElement;
                    ele.Measure(infSize);
                    var desired = ele.DesiredSize; //all absolute width and height
                    // A rectangle that cannot hold the child is dropped and i is not advanced, so
                    // the same child tries the next free rectangle. When the stack empties, the
                    // rest of the children keep empty rects.
                    var currentRect = _spaceStack.Pop();
                    
                    double spareWidth = currentRect.Width - desired.Width;
                    double spareHeight = currentRect.Height - desired.Height;
                    if (spareWidth >= 0 && spareHeight >= 0)
                    {//To check whether stacks can surround thechild but not only fill it.
                        _rects[i] = new Rect(currentRect.Left, currentRect.Top, desired.Width, desired.Height);
                        totalWidth = Math.Max(totalWidth, _rects[i].Right);
                        totalHeight = Math.Max(totalHeight, _rects[i].Bottom);
                        if (spareWidth > 0 && spareHeight > 0)
                        {   //Both
                            //Dividing lines are surrounding the child.
                            //top first,left etc
                            //mouse-screen coordinate system

                            //Rectangles divided
                            var rightRegion = new Rect(currentRect.Left + desired.Width, currentRect.Top, spareWidth, currentRect.Height);
                            // The right region spans the free rectangle's full height, while the
                            // bottom one spans only the child's width, so the two do not overlap.
                            // Placing a 30 by 20 child in 100 by 100 leaves right (30,0,70,100)
                            // and bottom (0,20,30,80).
                            var bottomRegion = new Rect(currentRect.Left, currentRect.Top + desired.Height, desired.Width, spareHeight);
                            //Both are not empty
                            if (Orientation == Orientation.Horizontal)
                            {
                                // The region pushed last is popped first, so Horizontal tries the
                                // space below the child next, and Vertical tries the space to its
                                // right.
                                _spaceStack.Push(rightRegion);
                                _spaceStack.Push(bottomRegion);
                            }
                            else
                            {
                                _spaceStack.Push(bottomRegion);
                                _spaceStack.Push(rightRegion);
                            }
                        }
                        else if (spareWidth == 0 && spareHeight > 0)
                        {//Not empty.
                            // With no spare width only the bottom region remains; when neither
                            // side has spare space, nothing is pushed.
                            var bottomRegion = new Rect(currentRect.Left, currentRect.Top + desired.Height, desired.Width, spareHeight);
                            _spaceStack.Push(bottomRegion);
                        }
                        else if (spareWidth > 0 && spareHeight == 0)
                        {
                            var rightRegion = new Rect(currentRect.Left + desired.Width, currentRect.Top, spareWidth, currentRect.Height);
                            _spaceStack.Push(rightRegion);
                        }

                       i++;
                    }
                }
                _spaceStack = null;
                return new Size(totalWidth, totalHeight);
            }
        }

        private Stack<Rect> _spaceStack;
        private Rect[] _rects;
        /// <summary>
        /// Arranges the children in the rects of the last measure, which stay for a later arrange.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Index i in _rects matches index i in InternalChildren as of the last measure.
            for (int i=0;i<_rects.Length;i++)
            {
                var ele = InternalChildren[i] as FrameworkElement;
                ele.Arrange(_rects[i]);
            }
            return finalSize;
        }
        /// <summary>
        /// Defaults to Simple; changes trigger both measure and arrange, and the final true forbids
        /// animating it.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(AutoGridMode), typeof(AutoGrid), new FrameworkPropertyMetadata(AutoGridMode.Simple,FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsArrange, null, null, true));
        /// <summary>
        /// Registered with plain PropertyMetadata defaulting to Horizontal, so a change carries no
        /// AffectsMeasure flag.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AutoGrid), new PropertyMetadata(Orientation.Horizontal));
    }
}
