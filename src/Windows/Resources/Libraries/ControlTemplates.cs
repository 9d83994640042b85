/*
 * Supplies ComponentResourceKeys for four control templates, each keyed by the ControlTemplates
 * type and a string id. XAML or code can use these keys to look the templates up in theme or
 * application resources.
 */
using System.Windows;

namespace System.Windows.Resources.Libraries
{
    public class ControlTemplates
    {
        public static ComponentResourceKey ContentControlFadeInOutWithBorderKey
        {
            get
            {
                // A new key is built on every read. ComponentResourceKey compares keys by type and
                // resource id, so separate instances still find the same resource.
                return new ComponentResourceKey(typeof(ControlTemplates),
                    "ContentControlFadeInOutWithBorder");
            }
        }

        public static ComponentResourceKey ButtonFadeInOutWithBorderKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ControlTemplates),
                    "ButtonFadeInOutWithBorder");
            }
        }

        public static ComponentResourceKey ConentControlPlainKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ControlTemplates),
                    "ContentControlPlain");
            }
        }

        public static ComponentResourceKey TabItemFadeInOutWithBorderKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ControlTemplates),
                    "TabItemFadeInOutWithBorder");
            }
        }
    }

}
