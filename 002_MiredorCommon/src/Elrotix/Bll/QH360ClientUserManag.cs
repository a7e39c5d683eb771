/*
 * Keeps the locally stored account and agent tables in step with additions and removals. Rows live
 * in the shared BUser.Table and BAgent.Table, each edit of a table's rows happens under a lock on
 * its inner DataTable, and LocalDB.Save writes the table out after that lock is released. Accounts
 * are matched by AccountID when saved and by Name when deleted, while agents are matched by
 * AgentName. Deleting an agent first removes every account whose Agent_uuid equals the agent's,
 * through the same DeleteUsers path that single-account deletion uses. That path can also drop the
 * account's stored API data and its biddings, and it moves AppGlobal's current user off a removed
 * account.
 */
using System;
using System.Data;
using System.Linq;
using Elrotix.Bll.Bidding;
using Elrotix.Common;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Miredor.BLL;
using Miredor.BLL.ConfigDB;
using Miredor.Common;
using Miredor.Model;
using Miredor.Model.ConfigDB;

namespace Elrotix.Bll
{
    /// <summary>
    /// 本地账户与代理的增删
    /// </summary>
    public class QH360ClientUserManag
    {
        #region 账户
        /// <summary>
        /// 保存账户：同一账户ID已有时更新
        /// </summary>
        public void AddUser(ModelUser user)
        {
            MyDataTable table = BUser.Table;
            lock (table.Table)
            {
                // Upsert by AccountID: a row with the same ID is overwritten in place, otherwise a
                // fresh row is added before BUser.SetRow fills it, so repeated calls for one
                // account never add a second row.
                DataRow row = table.Table.Rows.Cast<DataRow>().FirstOrDefault(r => (long)r["ID"] == user.AccountID);
                if (row == null)
                {
                    row = table.Table.NewRow();
                    table.Table.Rows.Add(row);
                }
                BUser.SetRow(row, user);
            }
            // Save runs after the lock is released, so the table is written only once the row edit
            // has finished.
            LocalDB.Save(table);
        }

        /// <summary>
        /// 删除账户；deleteData 为 true 时同时删除账户的本地数据
        /// </summary>
        public void DeleteUser(string name, bool deleteData)
        {
            // Every row with a matching Name is deleted, not just the first; a name with no match
            // deletes nothing, but the user table is still saved.
            DeleteUsers(BUser.Table.Select().Where(r => r["Name"].ToString() == name).ToArray(), deleteData);
        }

        /// <summary>
        /// 把账户设为最近登录，排到账户列表的第一位（程序启动时它成为当前账户）
        /// </summary>
        public void setFirst(ModelUser user)
        {
            MyDataTable table = BUser.Table;
            DataRow row = table.Select().FirstOrDefault(r => (long)r["ID"] == user.AccountID);
            // An unknown account returns without touching or saving the table.
            if (row == null)
            {
                return;
            }
            lock (table.Table)
            {
                // Only LoginDate and LoginNumber change, so a count of 3 becomes 4; the row keeps
                // its place in the table here.
                row["LoginDate"] = DateTime.Now;
                row["LoginNumber"] = (int)row["LoginNumber"] + 1;
            }
            LocalDB.Save(table);
        }
        #endregion

        #region 代理
        /// <summary>
        /// 保存代理：同名代理已有时沿用它的标识，新代理分配标识
        /// </summary>
        public void AddAgentUser(ref Agent agent)
        {
            MyDataTable table = BAgent.Table;
            string name = agent.AgentName;
            lock (table.Table)
            {
                // A new name gets a fresh GUID as Agent_uuid and the given CreateTime, while an
                // existing agent keeps both its uuid and its original CreateTime.
                DataRow row = table.Table.Rows.Cast<DataRow>().FirstOrDefault(r => r["AgentName"].ToString() == name);
                if (row == null)
                {
                    row = table.Table.NewRow();
                    row["Agent_uuid"] = MyTools.NewGuid();
                    row["AgentName"] = name;
                    row["CreateTime"] = agent.CreateTime;
                    table.Table.Rows.Add(row);
                }
                // Login count and time are overwritten on every call, for new and existing agents
                // alike.
                row["LoginNumber"] = agent.LoginNumber;
                row["LoginDate"] = agent.LoginTime;
                // The stored uuid is written back through ref, so the caller's agent carries the
                // identifier that child accounts are linked by, which DeleteAgentUser relies on.
                agent.AgentUuid = row["Agent_uuid"].ToString();
            }
            LocalDB.Save(table);
        }

        /// <summary>
        /// 删除代理和它的子账户；deleteData 为 true 时同时删除子账户的本地数据
        /// </summary>
        public void DeleteAgentUser(string name, bool deleteData)
        {
            MyDataTable table = BAgent.Table;
            // Each agent row with the name is handled in turn: first its accounts, found by
            // Agent_uuid, then the agent row itself.
            foreach (DataRow agent in table.Select().Where(r => r["AgentName"].ToString() == name))
            {
                string uuid = agent["Agent_uuid"].ToString();
                DeleteUsers(BUser.Table.Select().Where(r => r["Agent_uuid"].ToString() == uuid).ToArray(), deleteData);
                lock (table.Table)
                {
                    table.Table.Rows.Remove(agent);
                }
            }
            // DeleteUsers saves the user table itself; this call saves the agent table once, after
            // all matches are removed.
            LocalDB.Save(table);
        }
        #endregion

        /// <summary>
        /// Shared deletion path for account rows. The rows must belong to BUser.Table, because they
        /// are removed from it.
        /// </summary>
        private static void DeleteUsers(DataRow[] rows, bool deleteData)
        {
            MyDataTable table = BUser.Table;
            foreach (DataRow row in rows)
            {
                // The ID is read first because the data deletion and the current-user check both
                // need it.
                long id = (long)row["ID"];
                if (deleteData)
                {
                    // With deleteData, the account's API-type entry keyed by its ID text is
                    // deleted. Then every bidding row whose AccountID equals the ID is looked up
                    // and deleted by its Biddinguuid.
                    LocalDB.Delete(new DBKey { Type = DBType.API, Key = id.ToString() });
                    // 账户的竞价在共用的竞价库中
                    string[] biddings = LocalDB.Query(BBidding.Table(BBidding.BiddingKey), LocalDB.Where(EBidding.AccountID, id), null)
                        .Select(r => r[EBidding.Biddinguuid.ToString()].ToString()).ToArray();
                    BBidding.DelectByBiddinguuid(BBidding.BiddingKey, biddings, null);
                }
                lock (table.Table)
                {
                    table.Table.Rows.Remove(row);
                }
                // If the removed account was the current one, the first entry of CurrentUserList
                // becomes current; when that list is empty, FirstOrDefault yields its default.
                if (AppGlobal.CurrentUser != null && AppGlobal.CurrentUser.AccountID == id)
                {
                    AppGlobal.SetCurrentUser(AppGlobal.CurrentUserList.FirstOrDefault());
                }
            }
            // One save after the loop covers all removals, and an empty array still triggers a
            // save.
            LocalDB.Save(table);
        }
    }
}
