using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.Common
{
    /// <summary>
    /// 账户授权信息，转成接口请求头使用
    /// </summary>
    public class MyAuthHeader
    {
        #region 属性
        /// <summary>
        /// 应用ID
        /// </summary>
        public string appId { get; set; }

        /// <summary>
        /// 应用Key
        /// </summary>
        public string apiKey { get; set; }

        /// <summary>
        /// 访问令牌
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// 会话令牌
        /// </summary>
        public string sessionToken { get; set; }
        #endregion

        #region 方法
        /// <summary>
        /// 转成请求头
        /// </summary>
        /// <returns></returns>
        public PostHeaders ToPostHeaders()
        {
            return new PostHeaders
            {
                appId = appId,
                apiKey = apiKey,
                accessToken = accessToken,
                sessionToken = sessionToken
            };
        }
        #endregion
    }
}
