/*
 * Defines attached properties that any DependencyObject can carry to describe an image paired with
 * text: layout direction, alignments, sizes, margins, visibility, the image source and the text.
 * They are registered with plain PropertyMetadata, with no change callbacks and no layout flags,
 * so setting one affects display only through whatever reads or binds to it. Each property has the
 * static Get and Set pair that WPF looks for, which lets XAML set it as TextedImageProperties.Name
 * on an element.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace System.Windows.Resources.Libraries
{
    public class TextedImageProperties
    {
        #region Attached Properties

        /// <summary>
        /// Orientation, like every property here, is not inherited down the element tree, because
        /// no Inherits option is given.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.RegisterAttached("Orientation", typeof(Orientation), typeof(TextedImageProperties), new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// The image alignments default to Stretch, while the text alignments below default to
        /// Center.
        /// </summary>
        public static readonly DependencyProperty ImageHorizontalAlignmentProperty = DependencyProperty.RegisterAttached("ImageHorizontalAlignment", typeof(HorizontalAlignment), typeof(TextedImageProperties), new PropertyMetadata(HorizontalAlignment.Stretch));

        public static readonly DependencyProperty ImageVerticalAlignmentProperty = DependencyProperty.RegisterAttached("ImageVerticalAlignment", typeof(VerticalAlignment), typeof(TextedImageProperties), new PropertyMetadata(VerticalAlignment.Stretch));

        public static readonly DependencyProperty TextHorizontalAlignmentProperty = DependencyProperty.RegisterAttached("TextHorizontalAlignment", typeof(HorizontalAlignment), typeof(TextedImageProperties), new PropertyMetadata(HorizontalAlignment.Center));

        public static readonly DependencyProperty TextVerticalAlignmentProperty = DependencyProperty.RegisterAttached("TextVerticalAlignment", typeof(VerticalAlignment), typeof(TextedImageProperties), new PropertyMetadata(VerticalAlignment.Center));

        /// <summary>
        /// Registered without metadata, so its default is null, and an element with no image set
        /// reads back null.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.RegisterAttached("ImageSource", typeof(ImageSource), typeof(TextedImageProperties));

        /// <summary>
        /// The default is the literal word Text, not an empty string, so an element without its own
        /// value reads back "Text".
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(TextedImageProperties), new PropertyMetadata("Text"));
        
        /// <summary>
        /// Both image dimensions default to NaN; when bound to an element's Width or Height, NaN
        /// means automatic sizing in WPF.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.RegisterAttached("ImageWidth", typeof(double), typeof(TextedImageProperties), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.RegisterAttached("ImageHeight", typeof(double), typeof(TextedImageProperties), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Both margins default to 1 on every side; Thickness is a struct, so the shared default
        /// cannot be altered through any one element.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty = DependencyProperty.RegisterAttached("ImageMargin", typeof(Thickness), typeof(TextedImageProperties), new PropertyMetadata(new Thickness(1)));

        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.RegisterAttached("TextMargin", typeof(Thickness), typeof(TextedImageProperties), new PropertyMetadata(new Thickness(1)));

        /// <summary>
        /// Both visibility properties default to Visible.
        /// </summary>
        public static readonly DependencyProperty TextVisibilityProperty = DependencyProperty.RegisterAttached("TextVisibility", typeof(Visibility), typeof(TextedImageProperties), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ImageVisibilityProperty = DependencyProperty.RegisterAttached("ImageVisibility", typeof(Visibility), typeof(TextedImageProperties), new PropertyMetadata(Visibility.Visible));

        #endregion

        #region Accessor
        /// <summary>
        /// Each getter casts the stored value back to its registered type. WPF rejects a value of
        /// another type in SetValue, so the cast holds for set values, and a null obj throws as
        /// soon as GetValue is called.
        /// </summary>
        public static Orientation GetOrientation(DependencyObject obj)
        {
            return (Orientation)obj.GetValue(OrientationProperty);
        }

        /// <summary>
        /// Setting a value equal to the default still stores a local value, which then outranks
        /// styles for that element.
        /// </summary>
        public static void SetOrientation(DependencyObject obj, Orientation value)
        {
            obj.SetValue(OrientationProperty, value);
        }
        
        public static HorizontalAlignment GetImageHorizontalAlignment(DependencyObject obj)
        {
            return (HorizontalAlignment)obj.GetValue(ImageHorizontalAlignmentProperty);
        }

        public static void SetImageHorizontalAlignment(DependencyObject obj, HorizontalAlignment value)
        {
            obj.SetValue(ImageHorizontalAlignmentProperty, value);
        }

        public static VerticalAlignment GetImageVerticalAlignment(DependencyObject obj)
        {
            return (VerticalAlignment)obj.GetValue(ImageVerticalAlignmentProperty);
        }

        public static void SetImageVerticalAlignment(DependencyObject obj, VerticalAlignment value)
        {
            obj.SetValue(ImageVerticalAlignmentProperty, value);
        }

        public static HorizontalAlignment GetTextHorizontalAlignment(DependencyObject obj)
        {
            return (HorizontalAlignment)obj.GetValue(TextHorizontalAlignmentProperty);
        }

        public static void SetTextHorizontalAlignment(DependencyObject obj, HorizontalAlignment value)
        {
            obj.SetValue(TextHorizontalAlignmentProperty, value);
        }

        public static VerticalAlignment GetTextVerticalAlignment(DependencyObject obj)
        {
            return (VerticalAlignment)obj.GetValue(TextVerticalAlignmentProperty);
        }

        public static void SetTextVerticalAlignment(DependencyObject obj, VerticalAlignment value)
        {
            obj.SetValue(TextVerticalAlignmentProperty, value);
        }

        /// <summary>
        /// Returns null when no image source has been set.
        /// </summary>
        public static ImageSource GetImageSource(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageSourceProperty);
        }

        public static void SetImageSource(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Can return null if Text was set to null; the default string applies only while the
        /// property is unset.
        /// </summary>
        public static string GetText(DependencyObject obj)
        {
            return (string)obj.GetValue(TextProperty);
        }

        public static void SetText(DependencyObject obj, string value)
        {
            obj.SetValue(TextProperty, value);
        }

        public static double GetImageWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(ImageWidthProperty);
        }

        public static void SetImageWidth(DependencyObject obj, double value)
        {
            obj.SetValue(ImageWidthProperty, value);
        }

        public static double GetImageHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ImageHeightProperty);
        }

        public static void SetImageHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ImageHeightProperty, value);
        }

        /// <summary>
        /// Returns the struct by value, so changing a field of the result leaves the element's
        /// margin unchanged; pass the changed Thickness to SetImageMargin instead.
        /// </summary>
        public static Thickness GetImageMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(ImageMarginProperty);
        }

        public static void SetImageMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(ImageMarginProperty, value);
        }

        public static Thickness GetTextMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(TextMarginProperty);
        }

        public static void SetTextMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(TextMarginProperty, value);
        }

        /// <summary>
        /// Unlike the other pairs, the visibility setters come before their getters; the order has
        /// no effect on how WPF or XAML finds them.
        /// </summary>
        public static void SetTextVisibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(TextVisibilityProperty, value);
        }

        public static Visibility GetTextVisibility(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(TextVisibilityProperty);
        }

        public static void SetImageVisibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(ImageVisibilityProperty, value);
        }

        public static Visibility GetImageVisibility(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(ImageVisibilityProperty);
        }
        #endregion
    }
}
