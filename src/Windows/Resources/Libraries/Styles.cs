/*
 * Exposes the resource key of the FadeInOutWithBorder style, built anew on each get from this type
 * and that name.
 */
using System.Windows;

namespace System.Windows.Resources.Libraries {
    public class Styles {
        public static ComponentResourceKey FadeInOutWithBorderKey
        {
            get { return new ComponentResourceKey(typeof(Styles), "FadeInOutWithBorder"); }
        }
    }
}
