using System.Drawing;

namespace PrideZa.Mobile
{
    /// <summary>
    /// Fonts and spacing shared by the forms that lay out an account's fields row by row.
    /// </summary>
    public static class WMConstants
    {
        public static readonly Font FieldNameFont = new Font(FontFamily.GenericSansSerif, 8F, FontStyle.Bold);
        public static readonly Font FieldValueFont = new Font(FontFamily.GenericSansSerif, 8F, FontStyle.Regular);

        /// <summary>
        /// Vertical gap between two field rows, in pixels.
        /// </summary>
        public const int FieldSpacingY = 4;
    }
}
