/*
 * A Button whose ContentTemplate is set at construction to a template looked up in application
 * resources. It also exposes a TextAutoCollapse dependency property that defaults to false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Resources.Libraries;

namespace System.Windows.Controls.Specific
{
    /// <summary>
    /// 有图片的按钮
    /// </summary>
    public class ImageButton : Button
    {
		Image _img;

        TextBlock _txtBlock;

		System.Windows.DataTemplate _content;

        public bool TextAutoCollapse
        {
            get { return (bool)GetValue(TextAutoCollapseProperty); }
            set { SetValue(TextAutoCollapseProperty, value); }
        }
        /// <summary>
        /// The metadata gives a default of false, no change or coerce callbacks, and prohibits
        /// animating the property.
        /// </summary>
        public static readonly DependencyProperty TextAutoCollapseProperty = DependencyProperty.Register("TextAutoCollapse", typeof(bool), typeof(ImageButton), new UIPropertyMetadata(false, null, null, true));





            ContentPresenter _contentPresenter;
        public ImageButton()
        {
            // The template is also kept in _content; FindResource throws if the key is not found
            // in the application's resources.
            _content = this.ContentTemplate = (DataTemplate)Application.Current.FindResource(ContentTemplates.TextedImageKey);

        }

        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }
        private void ImageButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }

}
