using System;
using System.Text.Json.Serialization;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.API
{
    /// <summary>
    /// 工具接口（service: tool）
    /// </summary>
    public class APITool
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public PostHeaders AuthHeader { get; set; }

        /// <summary>
        /// 关键词实时排名
        /// </summary>
        /// <param name="region">地域名称</param>
        /// <param name="keyword">关键词</param>
        /// <param name="model">排名</param>
        /// <returns></returns>
        public Result realTimeQueryResult(string region, string keyword, out MRealTimeRank model)
        {
            return QhApiGlobal.Post(AuthHeader, "tool", "realTimeQueryResult", new { region, keyword }, out model);
        }

        /// <summary>
        /// 使用激活码，成功时返回到期时间
        /// </summary>
        /// <param name="code">激活码</param>
        /// <param name="expireTime">到期时间</param>
        /// <returns></returns>
        public Result activationCode(string code, out DateTime expireTime)
        {
            DateTime? time;
            Result result = QhApiGlobal.Post(AuthHeader, "tool", "activationCode", new { code }, out time);
            expireTime = time ?? DateTime.MinValue;
            return result;
        }

        #region 程序更新
        /// <summary>
        /// 服务端发布的最新版本（MyProServer.CheckUpdate 读取）
        /// </summary>
        public class ToolCheckUpdate
        {
            /// <summary>
            /// 最新版本号
            /// </summary>
            [JsonPropertyName("version")]
            public string UpateVesion { get; set; }

            /// <summary>
            /// 是否强制更新
            /// </summary>
            [JsonPropertyName("force")]
            public bool IsForceUpdate { get; set; }

            /// <summary>
            /// 更新包下载地址
            /// </summary>
            [JsonPropertyName("downloadUrl")]
            public string DownLoadUrl { get; set; }
        }
        #endregion
    }
}
