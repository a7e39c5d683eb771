/*
 * Keeps user settings in memory and in Config/SettingOption.json under SEMConfig.DataPath.
 * ConfigInfo loads the file on first use and caches the result, and WriteConfig swaps the cache
 * and rewrites the file. IsShow lives only in memory.
 */
using System;
using System.IO;
using Elrotix.Common;
using Elrotix.Log;
using Elrotix.Model.Enum.Base;
using Miredor.SemPro;

namespace Miredor.SoftWare.QH360.MyControl.Option
{
    /// <summary>
    /// 系统设置，保存在数据目录 Config 下的 SettingOption.json
    /// </summary>
    public static class SettingOption
    {
        private static SettingConfigInfo configInfo;

        private static string ConfigFile
        {
            get { return Path.Combine(SEMConfig.DataPath, "Config", "SettingOption.json"); }
        }

        /// <summary>
        /// 当前设置，第一次读取时从文件载入；没有文件或文件损坏时为默认设置
        /// </summary>
        public static SettingConfigInfo ConfigInfo
        {
            get
            {
                if (configInfo == null)
                {
                    try
                    {
                        // A missing file, a null result from deserialising, or a logged read error
                        // all fall through to the default settings on the next line. The result is
                        // cached, so the file is read only once.
                        configInfo = File.Exists(ConfigFile) ? MyJson.Deserialize<SettingConfigInfo>(File.ReadAllText(ConfigFile)) : null;
                    }
                    catch (Exception ex)
                    {
                        MyLog.Windows.Print.Error("读取系统设置失败", ex);
                    }
                    configInfo = configInfo ?? new SettingConfigInfo();
                }
                return configInfo;
            }
        }

        /// <summary>
        /// 下次关闭主窗体时显示退出提示（托盘菜单、退出按钮设置）
        /// </summary>
        public static bool IsShow { get; set; }

        /// <summary>
        /// 保存设置
        /// </summary>
        public static void WriteConfig(SettingConfigInfo config)
        {
            // The cache is replaced before the disk write, so if the write throws, the new
            // settings still apply for this run.
            configInfo = config;
            // Creates the Config folder when it is absent and leaves an existing one alone.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            File.WriteAllText(ConfigFile, MyJson.Serialize(config));
        }
    }

    /// <summary>
    /// 系统设置项
    /// </summary>
    public class SettingConfigInfo
    {
        public SettingConfigInfo()
        {
            // Defaults: minimise to the tray on close, both warnings on, Simplified Chinese.
            ExitType = BaseEnum.ExitType.Minisize;
            ExitWarning = true;
            FontWarning = true;
            Language = BaseEnum.Language.简体中文;
        }

        /// <summary>
        /// 关闭主面板时：退出或最小化到托盘
        /// </summary>
        public BaseEnum.ExitType ExitType { get; set; }

        /// <summary>
        /// 关闭时提示
        /// </summary>
        public bool ExitWarning { get; set; }

        /// <summary>
        /// 字体提醒
        /// </summary>
        public bool FontWarning { get; set; }

        /// <summary>
        /// 界面语言
        /// </summary>
        public BaseEnum.Language Language { get; set; }
    }
}
