/*
 * Keeps one cached set of QH360 request headers per account ID in a static dictionary.
 * GetAuthHeaderQH360 returns the cached entry, or builds it from the account's stored
 * authorization. UpdateAuthHeader refreshes the tokens through a dialog and overwrites the entry,
 * and ReSetAccount drops the entry so the next GetAuthHeaderQH360 rebuilds it. Every read and
 * write of the cache happens under a lock on the dictionary itself, and GetAccountLock hands out
 * one lock object per account.
 */
using System;
using System.Collections.Generic;
using Elrotix.API.QH360.Common;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Bll;
using Miredor.BLL;
using Miredor.Model;
using Miredor.SoftWare.WPF.Control.QH360;

namespace Miredor.SoftWare.QH360.BiddingManager
{

    public static class BiddingToken
    {

        /// <summary>
        /// Cache of built headers by account ID, guarded by locking on this dictionary.
        /// </summary>
        private static Dictionary<long, PostHeaders> MyAccountAuth = new Dictionary<long, PostHeaders>();
        public static Dictionary<long, string> LockAccount = new Dictionary<long, string>();

        /// <summary>
        /// 获取账户token
        /// </summary>
        /// <param name="AccountID"></param>
        /// <returns></returns>
        public static PostHeaders GetAuthHeaderQH360(long AccountID)
        {
            try
            {
                // The lookup and the build share one lock, so when two threads miss the same
                // account the headers are built once and the second thread gets the cached entry.
                lock (MyAccountAuth)
                {
                    if (MyAccountAuth.ContainsKey(AccountID))
                    {
                        return MyAccountAuth[AccountID];
                    }
                    MyAuthHeader myheader = AppGlobal.GetAuthHeaderQH360(AccountID);
                    if (myheader==null)
                    {
                         throw new Exception("对应账户授权数据不存在，账号："+AccountID.ToString());
                    }
                    //增加应用ID号
                    myheader.appId = AppData.TokenConfig.AppId;
                    MyAccountAuth[AccountID] = myheader.ToPostHeaders();
                    // An empty access token is replaced by a new GUID before the entry is
                    // returned, so headers built on this path never carry an empty token.
                    if (string.IsNullOrEmpty(MyAccountAuth[AccountID].accessToken))
                    {
                        MyAccountAuth[AccountID].accessToken = Elrotix.Common.MyTools.NewGuid();
                    }
                    return MyAccountAuth[AccountID];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 弹出对话框新增或修改Token
        /// </summary>
        /// <param name="AccountID"></param>
        /// <returns></returns>
        public static PostHeaders UpdateAuthHeader(long AccountID)
        {
            try
            {
                //直接通过弹窗刷新数据
                ModelUser o_User = null;
                // Takes the first QH360 user in the current list with this account ID; users of
                // other networks with the same ID are skipped.
                foreach (ModelUser item in AppGlobal.CurrentUserList)
                {
                    if (item.NetWork == NetWork.QH360 && item.AccountID == AccountID)
                    {
                        o_User = item;
                        break;
                    }
                }
                if (o_User == null)
                {
                    throw new Exception("未找到对应账号，账号：" + AccountID.ToString());
                }


                if (ManagerTokenFresh.FreshTokenSet(o_User,true) == false)
                {
                    // 不缓存空值：下次 GetAuthHeaderQH360 重新读取账户授权
                    ReSetAccount(AccountID);
                    return null;
                }

                // After the refresh the headers are rebuilt from the user's tokens, with the key
                // and app ID from the token config; unlike GetAuthHeaderQH360, this path does not
                // fill an empty access token.
                MyAuthHeader myheader = new MyAuthHeader();
                myheader.accessToken = o_User.AccessToken;
                myheader.apiKey = AppData.TokenConfig.AppKey;
                myheader.sessionToken = o_User.SessionToken;
                myheader.appId = AppData.TokenConfig.AppId;
                lock (MyAccountAuth)
                {
                    MyAccountAuth[AccountID] = myheader.ToPostHeaders();
                    return MyAccountAuth[AccountID];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 重置账户为NULL，为下次调用GetAuthHeader时候重载
        /// </summary>
        /// <param name="AccountID"></param>
        public static void ReSetAccount(long AccountID)
        {
            lock (MyAccountAuth)
            {
                if (MyAccountAuth.ContainsKey(AccountID))
                {
                    MyAccountAuth.Remove(AccountID);
                }
            }
        }

        /// <summary>
        /// 获取账户锁定对象
        /// </summary>
        /// <param name="AccountID"></param>
        /// <returns></returns>
        public static object GetAccountLock(long AccountID)
        {
            lock (LockAccount)
            {
                if (!LockAccount.ContainsKey(AccountID))
                {
                    // The string is created once per account and stored, so later calls return
                    // that same instance and callers locking on it are serialized per account.
                    LockAccount[AccountID] = "AccountLock" + AccountID;
                }
                return LockAccount[AccountID];
            }
        }
    }

}
