/*
 * Holds process-wide settings as static mutable properties with local defaults; App.OnStartup
 * overwrites them from the settings file before the rest of startup runs. The two link properties
 * are computed at each read from ServiceBaseUrl, so they follow later changes to it.
 */
using System;
using System.IO;

namespace Miredor.SemPro
{
    /// <summary>
    /// 程序设置：360接口地址、服务地址、数据目录和日志级别。
    /// 程序启动时由配置文件写入，测试可直接改写。
    /// </summary>
    public static class SEMConfig
    {
        #region 设置
        /// <summary>
        /// 360推广接口地址，请求发往 {ApiBaseUrl}/{service}/{method}
        /// </summary>
        public static string ApiBaseUrl { get; set; } = "http://127.0.0.1:5360/";

        /// <summary>
        /// 服务端地址（用户授权、令牌、更新、反馈）
        /// </summary>
        public static string ServiceBaseUrl { get; set; } = "http://127.0.0.1:5360/service/";

        /// <summary>
        /// 本地数据目录，每个数据库一个子目录
        /// </summary>
        public static string DataPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// 日志级别：DEBUG、INFO、WARN、ERROR
        /// </summary>
        public static string LogLevel { get; set; } = "WARN";

        /// <summary>
        /// 版本类型
        /// </summary>
        public static string ProVersion { get; set; } = "QH360Pro";
        #endregion

        #region 链接
        /// <summary>
        /// 帮助页面
        /// </summary>
        public static string QH360HelpUrl
        {
            // Plain concatenation: ServiceBaseUrl must end with '/' for "help" to form its own
            // path segment, as the default ending in "service/" does.
            get { return ServiceBaseUrl + "help"; }
        }

        /// <summary>
        /// 官网
        /// </summary>
        public static string Miredor360WebUrl
        {
            get { return ServiceBaseUrl; }
        }
        #endregion
    }
}
