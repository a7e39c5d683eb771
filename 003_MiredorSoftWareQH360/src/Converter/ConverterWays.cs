/*
 * WPF one-way converter for display text: an EBiddingWays value becomes a limit label, and any
 * other value is shown with the suffix 分.
 */
namespace Miredor.SoftWare.QH360.Converter
{
    using Elrotix.Model.Bidding;
    using System;
    using System.Globalization;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;

    [ValueConversion(typeof(int), typeof(string))]
    public class ConverterWays : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return string.Empty;
            }
            // The runtime type must be exactly EBiddingWays; an int or a string falls through to
            // the suffix branch, e.g. 5 becomes 5分 and "Days" becomes Days分.
            if (typeof(EBiddingWays) == value.GetType())
            {
                EBiddingWays ways = (EBiddingWays) value;
                if (ways == EBiddingWays.Days)
                {
                    return "按日限额";
                }
                // Every way other than Days, including undefined numeric values, is labelled 按月限额.
                return "按月限额";
            }
            return (value.ToString() + "分");
        }

        public string Convert(object value)
        {
            object text = this.Convert(value, null, null, null);
            if (text != null)
            {
                return text.ToString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
