/*
 * WPF one-way converter that turns an EBiddingRulesType value, or its name as text, into display
 * text; ConvertBack is unsupported.
 */
namespace Miredor.SoftWare.QH360.Converter
{
    using Elrotix.Model.Bidding;
    using Elrotix.Log;
    using System;
    using System.Globalization;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;

    [ValueConversion(typeof(Elrotix.Model.Bidding.EBiddingRulesType), typeof(string))]
    public class ConverterOptimizationType : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null and an empty string both show as empty text.
                if ((value == null))
                {
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(value.ToString()))
                {
                    return string.Empty;
                }
                // Default is matched by exact name before parsing and shows a fixed label, so it
                // bypasses GetAttachBinderData.
                if ((value.ToString() == EBiddingRulesType.Default.ToString()))
                {
                    return "默认优化";
                }
                // Parsing ignores case, so a lowercase "default" misses the check above but still
                // parses; every parsed member gets its text from the binder data attached to it.
                EBiddingRulesType enumType = (EBiddingRulesType) Enum.Parse(typeof(EBiddingRulesType), value.ToString(), true);
                return (object) Elrotix.Common.Extensions.EnumExtensions.GetAttachBinderData((Enum) enumType);
            }
            catch (Exception ext)
            {
                MyLog.Windows.Print.Error(ext);
                // An unknown name makes Enum.Parse throw; the error is logged and
                // default(EBiddingRulesType) is returned instead of text.
                return default(Elrotix.Model.Bidding.EBiddingRulesType);
            }
        }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        public string Convert(object value)
        {
            // Passes nulls for type, parameter and culture, which the four-argument Convert never
            // reads.
            object text = this.Convert(value, null, null, null);
            if ((text != null))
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
