/*
 * Declares an attached Transform property, RenderTransform, that any DependencyObject can carry.
 * It provides the static Get and Set accessors that XAML uses, and since no metadata is
 * registered, an unset value reads as null.
 */
using System.Windows.Media;

namespace System.Windows.Resources.Libraries {
    public class ArrowProperties {
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.RegisterAttached("RenderTransform", typeof(Transform), typeof(ArrowProperties));
        public static Transform GetRenderTransform(DependencyObject obj) {
            return (Transform)obj.GetValue(RenderTransformProperty);
        }
        public static void SetRenderTransform(DependencyObject obj, Transform value) {
            obj.SetValue(RenderTransformProperty, value);
        }
    }
}
