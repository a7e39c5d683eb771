namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 登录令牌（直客登录一个，代理登录每个子账户一个）
    /// </summary>
    public class LoginToken
    {
        /// <summary>
        /// 账户ID
        /// </summary>
        public string uid { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 访问令牌
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// 会话令牌
        /// </summary>
        public string sessionToken { get; set; }
    }
}
