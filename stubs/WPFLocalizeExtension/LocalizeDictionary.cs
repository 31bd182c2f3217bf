// Stand-in for WPFLocalizeExtension.Engine.LocalizeDictionary of the WPFLocalizeExtension library
// (not served by NuGet): holds the culture that LocTextExtension looks its keys up in.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        private static readonly LocalizeDictionary _instance = new LocalizeDictionary();

        public static LocalizeDictionary Instance
        {
            get { return _instance; }
        }

        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        /// <summary>
        /// The culture every lookup uses; null falls back to the invariant resources.
        /// </summary>
        public CultureInfo Culture
        {
            get { return _culture; }
            set { _culture = value ?? CultureInfo.InvariantCulture; }
        }
    }
}
