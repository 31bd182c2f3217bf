namespace Galrador
{
    public static class StringParser
    {
        /// <summary>
        /// Returns the part of source before the first delimiter, or all of source when the
        /// delimiter is absent.
        /// </summary>
        public static string ExtractLeft(string delimiter, string source)
        {
            int index = source.IndexOf(delimiter);
            return index < 0 ? source : source.Substring(0, index);
        }
    }
}
