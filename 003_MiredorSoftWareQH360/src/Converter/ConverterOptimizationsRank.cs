/*
 * Shows a ranking value as its own text, blanking null, unparseable text, 0 and 999.
 */
using System;
using System.Windows.Data;

namespace Miredor.SoftWare.QH360.Converter
{
    public class ConverterOptimizationsRank : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            int target = 0;
            // TryParse leaves target at 0 when the text is not an integer, such as "abc" or "3.5",
            // so that input is blanked like 0; a parsed 7 is shown as the original text "7".
            int.TryParse(value.ToString(), out target);
            if (target == 0 || target == 999)
            {
                return string.Empty;
            }
            return value.ToString();
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
