/*
 * Publishes ComponentResourceKey values that XAML and code use to look up shared resources by a
 * type and a string id. Each property builds a new key on every read. Keys with the same type and
 * id compare equal, so every read still finds the same resource.
 */
using System.Windows;
using System.Windows.Controls;

namespace System.Windows.Resources.Libraries
{
    public class ColorLibrary
    {
        /// <summary>
        /// A lookup succeeds only where a resource dictionary defines an entry under ColorLibrary
        /// and this exact id string.
        /// </summary>
        public static ComponentResourceKey GrayVMsoArrowKey
        {
            get
            {
                // The type argument ties the key to this class's assembly, and the id must match
                // character for character.
                return new ComponentResourceKey(typeof(ColorLibrary), "GrayVMsoArrow");
            }
        }


        public static ComponentResourceKey GrayIIIMsoRibbonKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ColorLibrary), "GrayIIIMsoRibbon");
            }
        }

        public static ComponentResourceKey GrayIMsoRibbonKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ColorLibrary), "GrayIMsoRibbon");
            }
        }

        public static ComponentResourceKey GoldIMsoButtonKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ColorLibrary), "GoldIMsoButton");
            }
        }

        public static ComponentResourceKey GoldIIMsoButtonKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ColorLibrary), "GoldIIMsoButton");
            }
        }

        public static ComponentResourceKey BlackMsoBackgroundKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ColorLibrary), "BlackMsoBackground");
            }
        }

        public static ComponentResourceKey GrayIIMsoTabKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ColorLibrary), "GrayIIMsoTab");
            }
        }

        public static ComponentResourceKey GrayIVMsoLabelKey
        {
            get
            {
                return new ComponentResourceKey(typeof(ColorLibrary), "GrayIVMsoLabel");
            }
        }
    }
}
