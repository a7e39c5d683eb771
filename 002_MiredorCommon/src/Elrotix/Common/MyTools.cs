/*
 * Small helpers shared across the program: GUID text, lenient conversions that return a fallback
 * instead of throwing, a memory trim, and a key/value pair for list controls. MyTools.MyToInt32
 * and ObjectExtensions.ToInt both route to MyConvert.ToInt, so all three give identical results.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Elrotix.Common
{
    /// <summary>
    /// 无返回值无参数的委托
    /// </summary>
    public delegate void MyDelegate();

    /// <summary>
    /// 常用工具
    /// </summary>
    public static class MyTools
    {
        /// <summary>
        /// 新的唯一标识
        /// </summary>
        public static string NewGuid()
        {
            // Hyphenated 36-character form; AddAgentUser uses it for new agent uuids.
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 转为整数，不能转换时为0
        /// </summary>
        public static int MyToInt32(object value)
        {
            return MyConvert.ToInt(value);
        }

        /// <summary>
        /// 回收内存并清空工作集
        /// </summary>
        public static void FlushMemory()
        {
            GC.Collect();
            // Finalizers are allowed to run before the working set is trimmed.
            GC.WaitForPendingFinalizers();
            // The trim is a kernel32 call, so it runs only on Windows; elsewhere only the
            // collection happens.
            if (OperatingSystem.IsWindows())
            {
                // Passing -1 for both sizes asks Windows to remove as many pages as possible from
                // the process working set.
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, nint minimumSize, nint maximumSize);
    }

    /// <summary>
    /// 类型转换，不能转换时取默认值
    /// </summary>
    public static class MyConvert
    {
        public static int ToInt(object value)
        {
            int result;
            // Parses value.ToString() in the current culture: " 42 " gives 42, while "12.5", an
            // out-of-range number and DBNull.Value (empty text) all give 0.
            if (value != null && int.TryParse(value.ToString(), out result))
            {
                return result;
            }
            return 0;
        }

        public static double ToDouble(object value)
        {
            double result;
            // Separators follow the current culture, so the same text can yield different numbers
            // on machines with different settings.
            if (value != null && double.TryParse(value.ToString(), out result))
            {
                return result;
            }
            return 0;
        }

        public static DateTime ToDateTime(object value)
        {
            // A boxed DateTime is returned as is, without a string round trip; null or unparsable
            // input yields DateTime.MinValue.
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            DateTime result;
            if (value != null && DateTime.TryParse(value.ToString(), out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// 下拉框的键值
    /// </summary>
    public class KeyValue
    {
        public object Key { get; set; }

        public string Value { get; set; }
    }
}
