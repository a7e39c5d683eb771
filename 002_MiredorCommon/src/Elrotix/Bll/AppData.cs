/*
 * Static members hold shared state: a wrapper for the current account, the bidding filter, and
 * saved query views. The current account is read from AppGlobal on each call. GetCurrentKey and
 * the auth header method both dereference GetCurrentUser, so an account must be current before
 * they are called. Saved views load from a JSON file under the data path on first read and are
 * written back only by SaveViewList. DBUpdateManger reloads an account's four structure tables and
 * records a version file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elrotix.API.QH360.Common;
using Elrotix.Common;
using Elrotix.Log;
using Elrotix.Model;
using Elrotix.Model.EventArgs;
using Elrotix.Model.LocalData;
using Elrotix.Model.QH360Data;
using Elrotix.Model.QH360Data.Search;
using Miredor.BLL;
using Miredor.Model;
using Miredor.SemPro;

namespace Elrotix.Bll
{
    /// <summary>
    /// 程序的共享数据：当前账户、筛选条件、保存的查询视图
    /// </summary>
    public static class AppData
    {
        #region 字段
        private static readonly TokenConfig tokenConfig = new TokenConfig();
        private static readonly QH360ClientUserManag userManag = new QH360ClientUserManag();
        /// <summary>
        /// Cached wrapper for AppGlobal.CurrentUser. It is replaced only when the account ID
        /// changes, so anything set on it elsewhere survives repeated calls.
        /// </summary>
        private static MUser currentUser;
        /// <summary>
        /// Null until GetViewList first runs. After that, the same list instance is returned and
        /// callers change it in place.
        /// </summary>
        private static List<ViewList> viewList;
        #endregion

        #region 属性
        /// <summary>
        /// 接口应用的授权
        /// </summary>
        public static TokenConfig TokenConfig
        {
            get { return tokenConfig; }
        }

        /// <summary>
        /// 账户的增删
        /// </summary>
        public static QH360ClientUserManag QH360ClientUserManag
        {
            get { return userManag; }
        }

        /// <summary>
        /// 本地保存的全部账户
        /// </summary>
        public static List<ModelUser> CurrentUserList
        {
            get { return AppGlobal.CurrentUserList; }
        }

        /// <summary>
        /// 竞价界面的筛选条件
        /// </summary>
        public static NavigateEventArgs FilterEventArgs { get; set; } = new NavigateEventArgs();

        /// <summary>
        /// 推广管理当前使用的查询视图条件
        /// </summary>
        public static List<SearchModel> ViewFilterList { get; set; } = new List<SearchModel>();

        private static string ViewListFile
        {
            // The path is rebuilt on each access, so it follows the current SEMConfig.DataPath.
            get { return Path.Combine(SEMConfig.DataPath, "Config", "ViewList.json"); }
        }
        #endregion

        #region 当前账户
        /// <summary>
        /// 当前账户；账户不变时返回同一个实例，它的授权类型由登录检查设置
        /// </summary>
        public static MUser GetCurrentUser()
        {
            ModelUser user = AppGlobal.CurrentUser;
            if (user == null)
            {
                return null;
            }
            MUser current = currentUser;
            // Example: the cache holds account 100 and AppGlobal now reports 200, so a new MUser
            // is built and cached. If AppGlobal still reports 100, the existing object and its
            // auth type are kept.
            if (current == null || current.AccountID != user.AccountID)
            {
                current = new MUser { Name = user.UserName, AccountID = user.AccountID, Useruuid = user.Accountuuid };
                currentUser = current;
            }
            return current;
        }

        /// <summary>
        /// 按账户ID切换当前账户
        /// </summary>
        public static void SetCurrentUser(MUser user)
        {
            // Find returns null when no stored account has that ID, and that null is passed on to
            // AppGlobal.SetCurrentUser.
            AppGlobal.SetCurrentUser(CurrentUserList.Find(u => u.AccountID == user.AccountID));
        }

        /// <summary>
        /// 当前账户的账户结构库
        /// </summary>
        public static DBKey GetCurrentKey()
        {
            // The key is the account ID as text with type API. With no current account,
            // GetCurrentUser returns null and this line throws.
            return new DBKey { Type = DBType.API, Key = GetCurrentUser().AccountID.ToString() };
        }

        /// <summary>
        /// 当前账户的令牌
        /// </summary>
        public static MyAuthHeader GetAuthHeaderQH360()
        {
            MyAuthHeader header = AppGlobal.GetAuthHeaderQH360(GetCurrentUser().AccountID);
            // The header from AppGlobal gets this application's ID set on it before it is
            // returned.
            header.appId = TokenConfig.AppId;
            return header;
        }
        #endregion

        #region 查询视图
        /// <summary>
        /// 保存的查询视图，第一次读取时从文件载入
        /// </summary>
        public static List<ViewList> GetViewList()
        {
            if (viewList == null)
            {
                // A missing file gives an empty list. Whatever the deserializer returns for an
                // existing file is cached as it is.
                viewList = File.Exists(ViewListFile) ? MyJson.Deserialize<List<ViewList>>(File.ReadAllText(ViewListFile)) : new List<ViewList>();
            }
            return viewList;
        }

        /// <summary>
        /// 保存查询视图到文件
        /// </summary>
        public static void SaveViewList()
        {
            // The Config folder is created first so the write does not fail on a fresh data path.
            // GetViewList makes sure a list that was never loaded is read from disk before the
            // file is rewritten.
            Directory.CreateDirectory(Path.GetDirectoryName(ViewListFile));
            File.WriteAllText(ViewListFile, MyJson.Serialize(GetViewList()));
        }
        #endregion
    }

    /// <summary>
    /// 360接口应用的授权
    /// </summary>
    public class TokenConfig
    {
        public string AppKey
        {
            get { return "mrd360app"; }
        }

        public string AppId
        {
            get { return "10360"; }
        }

        public string AppSecretID
        {
            get { return "mrd360secret"; }
        }
    }

    /// <summary>
    /// 账户库的升级
    /// </summary>
    public static class DBUpdateManger
    {
        /// <summary>
        /// 按当前程序的表结构重新保存账户的各表，并记下版本；失败返回 false
        /// </summary>
        public static bool ExecuteDBUpdate(DBKey key, string version, bool save)
        {
            try
            {
                // Each pair is a column enum and its model type, processed in order: plans,
                // groups, keywords, creatives.
                foreach (Type[] table in new[] { new[] { typeof(EPlan), typeof(MPlan) }, new[] { typeof(EGroup), typeof(MGroup) },
                    new[] { typeof(EKeyWord), typeof(MKeyWord) }, new[] { typeof(ECreative), typeof(MCreative) } })
                {
                    // Each table is loaded through LocalDB with the current column enum and model.
                    // Only when save is true is it written back, so with false the method just
                    // reads the tables and records the version.
                    Miredor.Common.MyDataTable data = LocalDB.GetTable(key, table[0], table[1]);
                    if (save)
                    {
                        LocalDB.Save(data);
                    }
                }
                Directory.CreateDirectory(LocalDB.GetFolder(key));
                // version.txt is written only after all four tables have loaded. Any exception
                // skips it, is logged, and the method returns false.
                File.WriteAllText(Path.Combine(LocalDB.GetFolder(key), "version.txt"), version);
                return true;
            }
            catch (Exception ex)
            {
                MyLog.Bll.Print.Error("账户库升级", ex);
                return false;
            }
        }
    }
}
