/*
 * Loads localized strings and objects from the "System.Windows.Forms" resources embedded in this
 * assembly through one lazily created ResourceManager. Every static accessor goes through
 * GetLoader, so the manager is created on first use.
 */
using System.Resources;
using System.Globalization;
using System.Threading;

namespace System.Windows.Forms
{
    internal sealed partial class SR
    {
        static SR loader;
        ResourceManager resources;

        internal SR()
        {
            resources = new System.Resources.ResourceManager("System.Windows.Forms", this.GetType().Assembly);
        }

        private static SR GetLoader()
        {
            if (loader == null)
            {
                SR sr = new SR();
                // If two threads race, both may build an SR, but CompareExchange stores only the
                // first, and every later read returns that stored instance.
                Interlocked.CompareExchange(ref loader, sr, null);
            }
            return loader;
        }


        public static object GetObject(string name)
        {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            return sys.resources.GetObject(name, Culture);

        }

        public static string GetString(string name)
        {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            return sys.resources.GetString(name, Culture);

        }

        public static string GetString(string name, out bool usedFallback)
        {
            // Fallback use is not tracked, so usedFallback is always false.
            usedFallback = false;
            return GetString(name);
        }

        public static string GetString(string name, params object[] args)
        {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            string res = sys.resources.GetString(name, Culture);

            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string value = args[i] as string;
                    // A string argument longer than 1024 characters is cut to its first 1021
                    // characters plus "...", so a 2000-character string becomes exactly 1024; the
                    // caller's args array is changed in place.
                    if (value != null && value.Length > 1024)
                    {
                        args[i] = value.Substring(0, 1021) + "...";
                    }
                }
                return String.Format(CultureInfo.CurrentCulture, res, args);
            }
            else
            {
                return res;
            }
        }

        static System.Globalization.CultureInfo Culture
        {
            get
            {
                // A null culture makes ResourceManager look resources up by the current UI
                // culture, while the formatting above uses CurrentCulture.
                return null;
            }
        }

        public static ResourceManager Resources
        {
            get
            {
                return GetLoader().resources;
            }
        }
    }
}
