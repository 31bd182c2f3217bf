using System.Net;

namespace Galrador
{
    /// <summary>
    /// HTML entity encoding for the text stored in vault files.
    /// </summary>
    public static class HtmlUtils
    {
        /// <summary>
        /// Encodes the HTML entities of a string; null stays null.
        /// </summary>
        public static string HtmlEncode(string value)
        {
            return WebUtility.HtmlEncode(value);
        }

        /// <summary>
        /// Decodes the HTML entities of a string; null stays null.
        /// </summary>
        public static string HtmlDecode(this string value)
        {
            return WebUtility.HtmlDecode(value);
        }
    }
}
