using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PrideZa.Converters
{
    /// <summary>
    /// Splits a string into a list on the separator given as the parameter, and joins it back.
    /// </summary>
    public class StringToListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value).Split(new[] { System.Convert.ToString(parameter) }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = value as IEnumerable<string> ?? Enumerable.Empty<string>();
            return string.Join(System.Convert.ToString(parameter), items);
        }
    }
}
