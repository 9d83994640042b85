using System.Windows.Controls;

namespace System.Windows.Resources.Libraries
{
    /// <summary>
    /// Attached properties for a split button template. Both are registered without metadata, so
    /// unset values read as null and changes trigger no callbacks.
    /// </summary>
    public class SplitButtonProperties
    {
        //SplitButton Item Controller
        public static readonly DependencyProperty MainButtonTemplateProperty =
            DependencyProperty.RegisterAttached("MainButtonTemplate",
                                                typeof(ControlTemplate),
                                                typeof(SplitButtonProperties));

        public static void SetMainButtonTemplate( DependencyObject obj, ControlTemplate value )
        {
            obj.SetValue( MainButtonTemplateProperty, value );
        }

        public static ControlTemplate GetMainButtonTemplate( DependencyObject obj )
        {
            return (ControlTemplate)obj.GetValue( MainButtonTemplateProperty );
        }
        //End->

        //SplitButton Main Button Content
        public static readonly DependencyProperty MainButtonContentProperty =
             DependencyProperty.RegisterAttached("MainButtonContent",
                                                 typeof(object),
                                                 typeof(SplitButtonProperties));

        /// <summary>
        /// XAML derives an attached property's name from its Get/Set pair, so these accessors
        /// expose MainButtonContentProperty under the name "ButtonB".
        /// </summary>
        public static void SetButtonB(DependencyObject obj, Button value)
        {
            obj.SetValue(MainButtonContentProperty, value);
        }

        public static object GetButtonB(DependencyObject obj)
        {
            return (object)obj.GetValue(MainButtonContentProperty);
        }
        //End->
    }
}
