using System.Collections.Generic;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.API
{
    /// <summary>
    /// 账户接口（service: account）
    /// </summary>
    public class APIAccount
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public PostHeaders AuthHeader { get; set; }

        #region 登录
        /// <summary>
        /// 直客登录
        /// </summary>
        /// <param name="username">账户名</param>
        /// <param name="password">密码</param>
        /// <param name="token">登录令牌</param>
        /// <returns></returns>
        public Result clientLogin(string username, string password, out LoginToken token)
        {
            return QhApiGlobal.Post(AuthHeader, "account", "clientLogin", new { username, password }, out token);
        }

        /// <summary>
        /// 代理登录：返回代理下每个子账户的令牌
        /// </summary>
        /// <param name="username">代理账户名</param>
        /// <param name="password">密码</param>
        /// <param name="tokens">子账户令牌</param>
        /// <returns></returns>
        public Result managerLogin(string username, string password, out List<LoginToken> tokens)
        {
            return QhApiGlobal.Post(AuthHeader, "account", "managerLogin", new { username, password }, out tokens);
        }

        /// <summary>
        /// 用请求头里的会话令牌换新的令牌：访问令牌过期后会话令牌仍可用
        /// </summary>
        /// <param name="token">新令牌</param>
        /// <returns></returns>
        public Result refreshToken(out LoginToken token)
        {
            return QhApiGlobal.Post(AuthHeader, "account", "refreshToken", null, out token);
        }
        #endregion

        #region 账户信息
        /// <summary>
        /// 取当前令牌对应的账户信息
        /// </summary>
        /// <param name="info">账户信息</param>
        /// <returns></returns>
        public Result getInfo(out MAccountInfo info)
        {
            return QhApiGlobal.Post(AuthHeader, "account", "getInfo", null, out info);
        }
        #endregion
    }
}
