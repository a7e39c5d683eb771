/*
 * Talks to the service at SEMConfig.ServiceBaseUrl for licence checks, update queries and log
 * feedback, all through Post, which joins the base URL and method name and hands the JSON body to
 * QhApiGlobal.Post. BeginUserLoginCheck starts from the trial level and raises the current user to
 * Pro only on a clean licensed answer. HasNewVersion compares dotted version strings after padding
 * absent parts. SendLog selects log files by the date in their names and sends their full text
 * with the report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Bll;
using Elrotix.Log;
using Elrotix.Model.Enum.Base;
using Elrotix.Model.LocalData;
using static Elrotix.API.QH360.SDK.API.APITool;

namespace Miredor.SemPro
{
    /// <summary>
    /// 服务端（{ServiceBaseUrl}{method}）：用户授权检查、程序更新、问题反馈。
    /// 与360接口一样以JSON正文POST，返回 { failures, data }
    /// </summary>
    public class MyProServer
    {
        #region 用户授权
        /// <summary>
        /// 检查当前账户是否已授权：服务端确认时为正式版（Pro），
        /// 拒绝、出错或无网络时为试用版（ProTry）。在工作线程上调用
        /// </summary>
        public void BeginUserLoginCheck()
        {
            MUser user = AppData.GetCurrentUser();
            if (user == null)
            {
                return;
            }
            // Starts at ProTry so every path that does not reach the licensed branch, including an
            // exception, leaves the user on trial.
            BaseEnum.UseType use = BaseEnum.UseType.ProTry;
            try
            {
                UserCheck answer;
                Result result = Post("user/check", new { accountId = user.AccountID, userName = user.Name }, out answer);
                // Pro needs all three: no failures, a data object present and Licensed true.
                if (result.Failures == null && answer != null && answer.Licensed)
                {
                    use = BaseEnum.UseType.Pro;
                }
                else
                {
                    // With failures, the first failure is logged; otherwise the server's message
                    // is logged, which may be null.
                    MyLog.Bll.Print.Info("账户" + user.Name + "未授权：" + (result.Failures == null ? answer?.Message : result.Failures[0].ToString()));
                }
            }
            catch (Exception e)
            {
                MyLog.Bll.Print.Error("用户授权检查失败，按试用版使用", e);
            }
            // Placed after try/catch so Use is assigned on every path past the null-user check.
            user.Use = use;
        }

        private class UserCheck
        {
            public bool Licensed { get; set; }

            public string Message { get; set; }
        }
        #endregion

        #region 程序更新
        /// <summary>
        /// 读取服务端发布的最新版本和下载地址；网络错误时抛出异常
        /// </summary>
        /// <param name="info">最新版本</param>
        /// <returns></returns>
        public Result CheckUpdate(out ToolCheckUpdate info)
        {
            return Post("update/check", new { product = SEMConfig.ProVersion }, out info);
        }

        /// <summary>
        /// 发布的版本是否比本地版本新（缺少的版本段按0算；无法解析时为否）
        /// </summary>
        /// <param name="lineVersion">发布的版本</param>
        /// <param name="localVersion">本地版本</param>
        /// <returns></returns>
        public static bool HasNewVersion(string lineVersion, string localVersion)
        {
            Version line, local;
            // If either string does not parse, the answer is false, so a malformed published
            // version never reports an update.
            if (!Version.TryParse(lineVersion, out line) || !Version.TryParse(localVersion, out local))
            {
                return false;
            }
            return Full(line) > Full(local);
        }

        private static Version Full(Version v)
        {
            // Math.Max turns the -1 that Version uses for an absent part into 0.
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
        #endregion

        #region 问题反馈
        /// <summary>
        /// 把所选时间段的日志文件连同问题类型和说明发给服务端，返回报告编号；网络错误时抛出异常
        /// </summary>
        /// <param name="period">时间段：1 近一天、2 近三天、3 近一个月、4 近三个月</param>
        /// <param name="kind">问题类型</param>
        /// <param name="text">问题说明</param>
        /// <param name="number">报告编号</param>
        /// <returns></returns>
        public Result SendLog(int period, ThriftReportType kind, string text, out long number)
        {
            DateTime today = DateTime.Today;
            DateTime from;
            // The period picks the earliest log date: on the 10th, period 2 gives the 7th; any
            // other value throws before any file is read.
            switch (period)
            {
                case 1: from = today.AddDays(-1); break;
                case 2: from = today.AddDays(-3); break;
                case 3: from = today.AddMonths(-1); break;
                case 4: from = today.AddMonths(-3); break;
                default: throw new ArgumentOutOfRangeException("period");
            }
            List<object> files = new List<object>();
            if (Directory.Exists(MyLog.LogPath))
            {
                foreach (string path in Directory.GetFiles(MyLog.LogPath, "*.log"))
                {
                    DateTime day;
                    // Only files named yyyy-MM-dd.log are taken; other names fail TryParseExact
                    // and are skipped. The comparison is inclusive, so period 1 sends yesterday's
                    // and today's logs.
                    if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(path), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day) && day >= from)
                    {
                        // 当天的日志可能正在写入，共享读取
                        using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8))
                        {
                            // Each file's whole text is held in memory and sent as a name/content
                            // pair.
                            files.Add(new { name = Path.GetFileName(path), content = reader.ReadToEnd() });
                        }
                    }
                }
            }
            long? reply;
            Result result = Post("feedback/send", new { kind = kind.ToString(), text, files }, out reply);
            // A null reply yields report number 0.
            number = reply ?? 0;
            return result;
        }
        #endregion

        #region 请求
        /// <summary>
        /// 以JSON正文POST到 {ServiceBaseUrl}{method}：failures 写入 Result，data 写入 model。
        /// 网络错误时抛出异常
        /// </summary>
        internal static Result Post<T>(string method, object body, out T model)
        {
            // TrimEnd('/') then "/" gives exactly one slash whether or not the base ends with one,
            // e.g. a base ending in "service/" plus "user/check" gives ".../service/user/check".
            return QhApiGlobal.Post(SEMConfig.ServiceBaseUrl.TrimEnd('/') + "/" + method, null, body, out model);
        }
        #endregion
    }
}
