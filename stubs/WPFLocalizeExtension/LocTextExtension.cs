// Stand-in for WPFLocalizeExtension.Extensions.LocTextExtension of the WPFLocalizeExtension library
// (not served by NuGet): looks Key up in the "{Assembly}.Properties.{Dict}" resources of the named
// assembly for LocalizeDictionary.Instance.Culture and fills in the format segments.
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    public class LocTextExtension
    {
        public string Assembly { get; set; }
        public string Dict { get; set; }
        public string Key { get; set; }

        public string FormatSegment1 { get; set; }
        public string FormatSegment2 { get; set; }
        public string FormatSegment3 { get; set; }
        public string FormatSegment4 { get; set; }
        public string FormatSegment5 { get; set; }

        /// <summary>
        /// Gives the localized text, formatted with the segments when any is set; an empty string
        /// when the assembly, the dictionary or the key cannot be found.
        /// </summary>
        public bool ResolveLocalizedValue(out string resolvedValue)
        {
            resolvedValue = string.Empty;
            string value;
            try
            {
                Assembly asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == Assembly)
                    ?? System.Reflection.Assembly.Load(Assembly);
                var manager = new ResourceManager(string.Format("{0}.Properties.{1}", Assembly, Dict), asm);
                value = manager.GetString(Key, LocalizeDictionary.Instance.Culture);
            }
            catch (Exception)
            {
                return false;
            }
            if (value == null)
            {
                return false;
            }

            var segments = new[] { FormatSegment1, FormatSegment2, FormatSegment3, FormatSegment4, FormatSegment5 };
            resolvedValue = segments.Any(s => s != null) ? string.Format(value, segments) : value;
            return true;
        }
    }
}
