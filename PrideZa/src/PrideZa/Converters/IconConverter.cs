using System;
using System.Globalization;
using System.Windows.Data;

namespace PrideZa.Converters
{
    /// <summary>
    /// Turns an icon name into its image at the size given as the parameter (e.g. 64).
    /// </summary>
    public class IconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PrideZaWPFBLL.GetSizedImage(System.Convert.ToString(value), System.Convert.ToString(parameter));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
