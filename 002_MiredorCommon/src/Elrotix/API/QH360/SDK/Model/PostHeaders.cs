namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 请求头：每个字段作为同名HTTP请求头发送
    /// </summary>
    public class PostHeaders
    {
        /// <summary>
        /// 应用Key
        /// </summary>
        public string apiKey { get; set; }

        /// <summary>
        /// 应用密钥
        /// </summary>
        public string apiSecretID { get; set; }

        /// <summary>
        /// 应用ID
        /// </summary>
        public string appId { get; set; }

        /// <summary>
        /// 访问令牌（登录后取得）
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// 会话令牌（登录后取得）
        /// </summary>
        public string sessionToken { get; set; }
    }
}
