/*
 * Registers an attached CornerRadius property that any DependencyObject can carry, with static Set
 * and Get accessors that wrap SetValue and GetValue. Its default is a zero radius, and
 * AffectsRender makes a change render the element again.
 */
using System.Windows;

namespace System.Windows.Resources.Libraries
{
    /// <summary>
    /// 公共属性
    /// </summary>
    public class CommonProperties
    {
        #region 圆角阴
        /// <summary>
        /// 圆角阴度依赖属性
        /// </summary>
        public static readonly DependencyProperty BorderCornerRadiusProperty = DependencyProperty.RegisterAttached(
            "BorderCornerRadius",
            typeof(CornerRadius),
            typeof(CommonProperties),
            new FrameworkPropertyMetadata(new CornerRadius(0d), FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// 设置圆角
        /// </summary>
        /// <param name="obj">目标对象</param>
        /// <param name="value">值</param>
        public static void SetBorderCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(BorderCornerRadiusProperty, value);
        }
        /// <summary>
        /// 获取圆角
        /// </summary>
        /// <param name="obj">目标对象</param>
        public static CornerRadius GetBorderCornerRadius(DependencyObject obj)
        {
            // The cast holds because the property is registered with type CornerRadius.
            return (CornerRadius)obj.GetValue(BorderCornerRadiusProperty);
        }
        #endregion
    }
}
