/*
 * Turns an ad position value into Chinese display text for grid cells and offers a string overload
 * for code-behind; the conversion is one-way.
 */
using Elrotix.Model.Bidding;
using System;
using System.Windows.Data;

namespace Miredor.SoftWare.QH360.Converter
{
    public class ConverterOptimizationsPosition : IValueConverter
    {
        /// <summary>
        /// Forwards to the binding Convert with nulls, which that method never reads, and returns
        /// empty text for a null result.
        /// </summary>
        public string Convert(object value)
        {
            var result = Convert(value, null, null, null);
            if (result != null)
            {
                return result.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Null shows the same text as AllPostion. Otherwise the value must be a boxed
        /// EPostionType, or its underlying integer type, for the unboxing cast, and members not
        /// listed below give an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return "全部";
            // A keyword row without a bidding holds DBNull, shown blank.
            if (value is DBNull)
                return string.Empty;
            EPostionType target = (EPostionType)value;
            switch (target)
            {
                case EPostionType.Left:
                    return "左侧";
                case EPostionType.Right:
                    return "右侧";
                case EPostionType.AllPostion:
                    return "全部";
                case EPostionType.PageInOne:
                    return "首页";
                case EPostionType.Off_site:
                    return "站外";
                default:
                    return string.Empty;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
