/*
 * Starts the WPF application by copying values from the settings file into SEMConfig and setting
 * the bidding library's shared hooks, all before the base startup runs. The order matters: data
 * path and service URLs are in place before any later code builds table paths or requests from
 * them.
 */
using System;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows;
using Elrotix.BiddingAd;
using Miredor.SemPro;
using Miredor.SoftWare.QH360.BiddingManager;
using Miredor.SoftWare.QH360.MyControl.Option;
using Settings = Miredor.SoftWare.QH360.Properties.Settings;

namespace Miredor.SoftWare.QH360
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 程序资源，键 5001 为360地域列表（JSON）
        /// </summary>
        public static ResourceManager rm = Miredor.SoftWare.QH360.Properties.Resources.ResourceManager;

        /// <summary>
        /// 当前界面语言
        /// </summary>
        public static string CurrentLanguageName
        {
            get { return SettingOption.ConfigInfo.Language.ToString(); }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // 配置文件的设置写入核心库；数据目录可写相对于程序目录的路径
            SEMConfig.ApiBaseUrl = Settings.Default.ApiBaseUrl;
            SEMConfig.ServiceBaseUrl = Settings.Default.ServiceBaseUrl;
            // Path.Combine returns the second argument unchanged when it is rooted, so the setting
            // may be an absolute path or one relative to the program folder.
            SEMConfig.DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Settings.Default.DataPath);
            SEMConfig.LogLevel = Settings.Default.LogLevel;
            SEMConfig.ProVersion = Settings.Default.ProVersion;
            // 导入导出的 CSV 用 GB2312
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // 一次性调价用程序的360出价类，地域名称按360地域列表转为代码
            BaseSetManager.Bidding = new BiddingQH360Instance();
            // Region names are turned into codes through the region list from resource 5001.
            BaseSetManager.RegionCode = BiddingManager.BiddingAdRegions.GetRegionCode;
            // The same ChangeInterval setting serves as both the local and the service sleep.
            BaseSetManager.Sleep = new MBidSleep { LocalSleep = Settings.Default.ChangeInterval, ServiceSleep = Settings.Default.ChangeInterval };
            // base.OnStartup raises the Startup event, so handlers registered there already see
            // the configured values.
            base.OnStartup(e);
        }
    }
}
