/*
 * Refreshes 360 account tokens through BPromotion.RefreshToken. FreshTokenSet handles one user,
 * turns failures and exceptions into a message, and optionally shows it. FreshAgentTokenSet runs
 * FreshTokenSet silently for every sub-account of an agent, then shows a single summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Bll.QH360;
using Elrotix.Log;
using Miredor.BLL;
using Miredor.Model;

namespace Miredor.SoftWare.WPF.Control.QH360
{
    /// <summary>
    /// 账户令牌的刷新：用本地保存的会话令牌换新的令牌（本地不保存代理子账户的密码）
    /// </summary>
    public static class ManagerTokenFresh
    {
        /// <summary>
        /// 刷新账户的令牌并保存；失败时返回 false，showDialog 为 true 时提示用户重新登录
        /// </summary>
        public static bool FreshTokenSet(ModelUser user, bool showDialog)
        {
            string message;
            try
            {
                Result result = BPromotion.RefreshToken(user);
                // A null Failures means success. Otherwise only the first failure's text goes into
                // the message.
                if (result.Failures == null)
                {
                    return true;
                }
                message = result.Failures[0].ToString();
            }
            catch (Exception ex)
            {
                MyLog.WindowQH360.Print.Error("刷新令牌：" + user.UserName, ex);
                // An exception is logged and treated like a failed result; it does not propagate.
                message = ex.Message;
            }
            if (showDialog)
            {
                MessageDialog.Show(Manager.MainWindow, "账户“" + user.UserName + "”的授权刷新失败（" + message + "），请在账户管理中重新登录。");
            }
            return false;
        }

        /// <summary>
        /// 刷新代理下每个子账户的令牌，完成后提示结果
        /// </summary>
        public static void FreshAgentTokenSet(string agentUuid)
        {
            // Picks the users whose config names this agent. If none match, the summary reports 0
            // refreshed sub-accounts.
            List<ModelUser> users = AppGlobal.CurrentUserList.Where(u => u.ConfigUser.AgentUuid == agentUuid).ToList();
            // Dialogs are off per user, so the only message shown is the summary below.
            List<string> failed = users.Where(u => !FreshTokenSet(u, false)).Select(u => u.UserName).ToList();
            MessageDialog.Show(Manager.MainWindow, failed.Count == 0
                ? "已刷新 " + users.Count + " 个子账户的授权。"
                : "以下子账户的授权刷新失败，请重新登录代理账户：\n" + string.Join("\n", failed));
        }
    }
}
