/*
 * Turns bidding enum values from WPF bindings into display text or shape styles. Four of the five
 * converters handle null and empty text separately, parse the value's text into the enum with
 * Enum.Parse ignoring case, and then map the member to text through GetAttachBinderData or to a
 * Style found by key from the main window. Failures in those four are caught and logged through
 * MyLog, and the result falls back to blank or null, except in the pause converter.
 * ConverterBiddingWays maps only a boxed EBiddingWays. All conversions are one-way.
 */
using Elrotix.Model.Bidding;
using Elrotix.Common.Extensions;
using Elrotix.Log;
using System;
using System.Windows.Data;

namespace Miredor.SoftWare.QH360.Converter
{
    /// <summary>
    /// 把竞价状态转为汉字
    /// </summary>
    [ValueConversion(typeof(EBiddingStatus), typeof(string))]
    public class ConverterBiddingStatus : IValueConverter
    {
        /// <summary>
        /// Null and empty text give an empty string, and the exact text AuditFail gets fixed text
        /// without parsing. Anything else is parsed by name ignoring case, so "online" and "Online"
        /// both become Online before GetAttachBinderData supplies the text. targetType, parameter
        /// and culture are never read.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(value.ToString()))
                {
                    return string.Empty;
                }
                // This match is case-sensitive and runs before parsing, so "AuditFail" never
                // reaches Enum.Parse while "auditfail" does.
                if (value.ToString().Equals("AuditFail"))
                {
                    return "审核失败";
                }
                else
                {
                    // An unknown name makes Enum.Parse throw into the catch below, while a numeric
                    // string such as "2" is accepted and cast to the value 2.
                    EBiddingStatus status = (EBiddingStatus)Enum.Parse(typeof(EBiddingStatus), value.ToString(), true);
                    return status.GetAttachBinderData();
                }
            }
            catch (Exception ex)
            {
                // A failed conversion is logged and then shown blank, not as a status it is not.
                MyLog.Windows.Print.Error(ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Gives code-behind the same text without a binding. It passes nulls for the arguments the
        /// binding overload ignores and turns a null result into an empty string.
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

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// 把竞价状态转为样式
    /// </summary>
    public class ConverterBiddingStatusStyleActive : IValueConverter
    {
        /// <summary>
        /// Styles only the online state: Online gets ShapeGreen, while AuditFail, every other
        /// status and any failure give null. Null or empty input returns an empty string, not null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(value.ToString()))
                {
                    return string.Empty;
                }
                if (value.ToString().Equals("AuditFail"))
                {
                    return null;//"审核失败"颜色
                }
                else
                {
                    EBiddingStatus status = (EBiddingStatus)Enum.Parse(typeof(EBiddingStatus), value.ToString(), true);
                    //在线
                    if (status == EBiddingStatus.Online)
                    {
                        // FindResource searches from the main window up through the application
                        // resources, so the key must be defined on that path. A missing key throws
                        // into the catch, and a resource that is not a Style becomes null through
                        // the as-cast.
                        return System.Windows.Application.Current.MainWindow.FindResource("ShapeGreen") as System.Windows.Style;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Windows.Print.Error(ex);
                // A failure gives no style, as an unstyled status does.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// 把竞价状态转为样式
    /// </summary>
    public class ConverterBiddingStatusStyle : IValueConverter
    {
        /// <summary>
        /// Unlike the Active converter, this gives six statuses their own style key and all others
        /// null. The text "lowprice", for example, parses to LowPrice and returns the ShapeYellow
        /// style.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(value.ToString()))
                {
                    return string.Empty;
                }
                if (value.ToString().Equals("AuditFail"))
                {
                    return null;//"审核失败"颜色
                }
                else
                {
                    EBiddingStatus status = (EBiddingStatus)Enum.Parse(typeof(EBiddingStatus), value.ToString(), true);
                    // Keys are looked up again on every conversion; a missing one is caught below
                    // and yields null, the same as an unlisted status.
                    switch (status)
                    {
                        case EBiddingStatus.Offline:
                            return System.Windows.Application.Current.MainWindow.FindResource("ShapeGray") as System.Windows.Style;
                        case EBiddingStatus.Online://在线
                            return System.Windows.Application.Current.MainWindow.FindResource("ShapeGreen") as System.Windows.Style;
                        case EBiddingStatus.LowPrice://低价
                            return System.Windows.Application.Current.MainWindow.FindResource("ShapeYellow") as System.Windows.Style;
                        case EBiddingStatus.HighPrice://超预算
                            return System.Windows.Application.Current.MainWindow.FindResource("ShapeRed") as System.Windows.Style;
                        case EBiddingStatus.PayTerm://余额不足
                            return System.Windows.Application.Current.MainWindow.FindResource("ShapeLightRed") as System.Windows.Style;
                        case EBiddingStatus.LocalPause://本地暂停
                            return System.Windows.Application.Current.MainWindow.FindResource("ShapeBlue") as System.Windows.Style;
                        default:
                            return null;
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Windows.Print.Error(ex);
                // As in the other style converter, a failure gives no style.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// 把竞价模式转为汉字
    /// </summary>
    [ValueConversion(typeof(EBiddingWays), typeof(string))]
    public class ConverterBiddingWays : IValueConverter
    {
        /// <summary>
        /// This converter neither parses text nor catches exceptions: only a boxed EBiddingWays is
        /// mapped, so null or the member's name as a string gives an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is EBiddingWays ? ((EBiddingWays)value).GetAttachBinderData() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// 把竞价暂停转为汉字
    /// </summary>
    [ValueConversion(typeof(EBiddingPause), typeof(string))]
    public class ConverterBiddingPause : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(value.ToString()))
                {
                    return string.Empty;
                }
                // The text NULL, matched case-sensitively, is shown blank like null and empty
                // input; "null" in lower case goes on to Enum.Parse.
                if (value.ToString().Equals("NULL"))
                {
                    return string.Empty;
                }
                else
                {
                    EBiddingPause status = (EBiddingPause)Enum.Parse(typeof(EBiddingPause), value.ToString(), true);
                    return status.GetAttachBinderData();
                }
            }
            catch (Exception ex)
            {
                MyLog.Windows.Print.Error(ex);
                // Unlike the status converters, a value that fails to parse is logged and then
                // shown as the Pause text rather than blank.
                return EBiddingPause.Pause.GetAttachBinderData();
            }
        }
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

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
