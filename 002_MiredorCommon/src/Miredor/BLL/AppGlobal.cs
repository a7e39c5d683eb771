/*
 * Static holder for the signed-in account and shortcuts to its local tables. currentUser is set
 * only through SetCurrentUser, and CurrentDBKey reads it, so that call must come first. The list
 * and table properties fetch fresh results on every read. GetAuthHeaderQH360 looks up a stored
 * account row by ID and combines its tokens with the app key.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elrotix.API.QH360.Common;
using Elrotix.Bll;
using Elrotix.Model.EventArgs;
using Elrotix.Model.QH360Data;
using Miredor.BLL.ConfigDB;
using Miredor.Common;
using Miredor.Model;

namespace Miredor.BLL
{
    /// <summary>
    /// 当前账户与账户列表
    /// </summary>
    public static class AppGlobal
    {
        private static ModelUser currentUser;

        /// <summary>
        /// 当前账户
        /// </summary>
        public static ModelUser CurrentUser
        {
            get { return currentUser; }
        }

        /// <summary>
        /// 本地保存的全部账户，最近登录的在前
        /// </summary>
        public static List<ModelUser> CurrentUserList
        {
            get
            {
                // An empty filter selects every row; each read converts all rows into a new list.
                return BUser.Table.Select(string.Empty, "LoginDate DESC").Select(BUser.ToModelUser).ToList();
            }
        }

        /// <summary>
        /// 当前账户的平台
        /// </summary>
        public static CurrentDBKey CurrentDBKey
        {
            // Throws NullReferenceException before SetCurrentUser has run; a new object is
            // returned on each read.
            get { return new CurrentDBKey { DBType = currentUser.NetWork }; }
        }

        /// <summary>
        /// 导航的当前状态
        /// </summary>
        public static NavigateEventArgs CurrentNavigate { get; set; } = new NavigateEventArgs();

        /// <summary>
        /// 账户表
        /// </summary>
        public static MyDataTable AccountTable
        {
            get { return BUser.Table; }
        }

        /// <summary>
        /// 当前账户的计划表
        /// </summary>
        public static MyDataTable PlanTable
        {
            // Fetched anew on every read with AppData's current key, not from currentUser.
            get { return LocalDB.GetTable(AppData.GetCurrentKey(), typeof(EPlan), typeof(MPlan)); }
        }

        /// <summary>
        /// 当前账户的推广组表
        /// </summary>
        public static MyDataTable GroupTable
        {
            get { return LocalDB.GetTable(AppData.GetCurrentKey(), typeof(EGroup), typeof(MGroup)); }
        }

        /// <summary>
        /// 设置当前账户
        /// </summary>
        public static void SetCurrentUser(ModelUser user)
        {
            currentUser = user;
        }

        /// <summary>
        /// 账户保存的令牌；没有该账户时返回空
        /// </summary>
        public static MyAuthHeader GetAuthHeaderQH360(long accountId)
        {
            // Linear scan: the first row with a matching ID wins, and the unboxing cast needs the
            // ID column to hold long values.
            DataRow row = BUser.Table.Select().FirstOrDefault(r => (long)r["ID"] == accountId);
            if (row == null)
            {
                return null;
            }
            // The app key is the same for every account; tokens read as null when the column holds
            // DBNull.
            return new MyAuthHeader
            {
                apiKey = AppData.TokenConfig.AppKey,
                accessToken = row["AccessToken"] as string,
                sessionToken = row["SessionToken"] as string
            };
        }
    }

    /// <summary>
    /// 当前账户的平台
    /// </summary>
    public class CurrentDBKey
    {
        public NetWork DBType { get; set; }
    }
}
