/*
 * Turns launch at login on or off for the current user by writing or deleting one value, named
 * after the app, under the registry Run key. LinkManager hands out a single shared Link. On
 * systems other than Windows, IsAutoRun returns false and CreateAutoRun does nothing. Registry
 * errors while writing are logged rather than thrown.
 */
using System;
using Elrotix.Log;
using Microsoft.Win32;

namespace Miredor.SoftWare.QH360.MyControl.Option
{
    /// <summary>
    /// 开机自动运行
    /// </summary>
    public static class LinkManager
    {
        private static readonly Link link = new Link();

        public static Link Link
        {
            get { return link; }
        }
    }

    /// <summary>
    /// 当前用户的启动项（注册表 Run）
    /// </summary>
    public class Link
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string Name = "Miredor.SoftWare.QH360";

        /// <summary>
        /// 是否已设为开机自动运行
        /// </summary>
        public bool IsAutoRun()
        {
            if (!OperatingSystem.IsWindows())
            {
                return false;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                // A missing Run key and a missing value both count as not set.
                return key != null && key.GetValue(Name) != null;
            }
        }

        /// <summary>
        /// 设置或取消开机自动运行
        /// </summary>
        public void CreateAutoRun(bool autoRun)
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    if (autoRun)
                    {
                        // The path is quoted so a folder name with spaces still reads as one
                        // command.
                        key.SetValue(Name, "\"" + Environment.ProcessPath + "\"");
                    }
                    else
                    {
                        // Passing false makes deleting an absent value a no-op rather than an
                        // error.
                        key.DeleteValue(Name, false);
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Windows.Print.Error("设置开机自动运行失败", ex);
            }
        }
    }
}
