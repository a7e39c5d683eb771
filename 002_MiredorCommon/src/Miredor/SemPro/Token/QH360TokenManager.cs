/*
 * Sends an account's tokens and app credentials to the service's token/set method in the
 * background. The values are gathered into an anonymous body at call time, before the work is
 * queued. The work item logs failures and catches every exception, so the caller gets neither a
 * result nor an error.
 */
using System;
using System.Threading;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Log;
using Miredor.Model;

namespace Miredor.SemPro.Token
{
    /// <summary>
    /// 把账户的令牌交给服务端保存
    /// </summary>
    public static class QH360TokenManager
    {
        /// <summary>
        /// 在线程池上把账户的令牌和应用密钥发给服务端；失败只写日志，不抛出
        /// </summary>
        /// <param name="user">账户</param>
        /// <param name="appKey">应用Key</param>
        /// <param name="appSecretID">应用密钥</param>
        public static void AsyncSetProSeverAccessToken(ModelUser user, string appKey, string appSecretID)
        {
            if (user == null)
            {
                return;
            }
            var body = new
            {
                accountId = user.AccountID,
                userName = user.UserName,
                accessToken = user.AccessToken,
                sessionToken = user.SessionToken,
                appKey,
                appSecretID
            };
            // Runs on a pool thread: the method returns at once, with no ordering against other
            // queued sends.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    object reply;
                    // The reply data is discarded; only the failures list is checked.
                    Result result = MyProServer.Post("token/set", body, out reply);
                    if (result.Failures != null)
                    {
                        MyLog.Bll.Print.Error("账户" + body.userName + "的令牌未保存到服务端：" + result.Failures[0]);
                    }
                }
                catch (Exception e)
                {
                    MyLog.Bll.Print.Error("账户" + body.userName + "的令牌发送失败", e);
                }
            });
        }
    }
}
