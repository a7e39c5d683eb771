using System;
using System.Collections.Generic;
using System.Globalization;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.API
{
    /// <summary>
    /// 报表接口（service: report）
    /// </summary>
    public class APIReport
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public PostHeaders AuthHeader { get; set; }

        /// <summary>
        /// 关键词报表：起止日期（含）内每个关键词每天一行，没有展示的不返回
        /// </summary>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="models">报表行</param>
        /// <returns></returns>
        public Result getKeywordReport(DateTime startDate, DateTime endDate, out List<QH360MKeywordReport> models)
        {
            return QhApiGlobal.Post(AuthHeader, "report", "keyword", new { startDate = startDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), endDate = endDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) }, out models);
        }
    }
}
