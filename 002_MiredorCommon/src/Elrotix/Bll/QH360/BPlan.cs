/*
 * Reads plans from the local plan table and builds the account tree of plans and their groups.
 * Each query runs LocalDB.Query on the plan table for all rows, one account's rows, or rows whose
 * PlanId is in a list. GetAccountTree then asks BGroup for each plan's groups and drops those
 * flagged by the computed isdelete column.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elrotix.Model;
using Elrotix.Model.ImportExport;
using Elrotix.Model.LocalData;
using Elrotix.Model.QH360Data;
using Miredor.Common;

namespace Elrotix.Bll.QH360
{
    /// <summary>
    /// 推广计划。计划的标识（uuid）为它的计划ID。
    /// </summary>
    public static class BPlan
    {
        public static MyDataTable Table(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(EPlan), typeof(MPlan));
        }

        /// <summary>
        /// 全部计划，按 column 排序
        /// </summary>
        public static List<MPlan> GetListAll(DBKey key, EPlan column)
        {
            List<SqlSort> sorts = new List<SqlSort> { new SqlSort { ColumnName = column.ToString(), Order = Order.ASC } };
            // A null wheres list keeps every plan, and each row is mapped to MPlan by matching
            // property names.
            return LocalDB.Query(Table(key), null, sorts).Select(LocalDB.ToModel<MPlan>).ToList();
        }

        /// <summary>
        /// 账户的计划表
        /// </summary>
        public static DataTable GetPlansTable(DBKey key, long accountId, List<SqlSort> sorts)
        {
            MyDataTable table = Table(key);
            // Returns a copy built by ToTable, so edits to the result do not touch the stored
            // table.
            return LocalDB.ToTable(table, LocalDB.Query(table, LocalDB.Where(EPlan.AccountId, accountId), sorts));
        }

        /// <summary>
        /// 按计划ID取计划
        /// </summary>
        public static List<MPlan> GetListRegionByIndex(DBKey key, string[] planUuids)
        {
            // SearchIn with the array matches a plan whose PlanId text equals any element. A null
            // array is not enumerable, so it only matches rows with an empty PlanId.
            List<SqlWhere> wheres = new List<SqlWhere>
            {
                new SqlWhere { ColumnName = EPlan.PlanId.ToString(), Search = SearchSign.SearchIn, Value = planUuids }
            };
            return LocalDB.Query(Table(key), wheres, null).Select(LocalDB.ToModel<MPlan>).ToList();
        }

        /// <summary>
        /// 账户的计划、推广组树（导出窗口与报表导出共用）：计划按名称排序，推广组按名称排序且不含标记删除的
        /// </summary>
        public static AccountModel GetAccountTree(DBKey key, MUser user)
        {
            // The account node takes the user's name and Useruuid. Plan nodes use the PlanId text
            // as UUID, and group nodes use the GroupId text.
            AccountModel account = new AccountModel { DisplayName = user.Name, UUID = user.Useruuid };
            List<SqlSort> planSorts = new List<SqlSort> { new SqlSort { ColumnName = EPlan.PlanName_EN.ToString(), Order = Order.ASC } };
            List<SqlSort> groupSorts = new List<SqlSort> { new SqlSort { ColumnName = EGroup.GroupName_CN.ToString(), Order = Order.ASC } };
            foreach (DataRow row in GetPlansTable(key, user.AccountID, planSorts).Rows)
            {
                PlanModel plan = new PlanModel { UUID = row[EPlan.PlanId.ToString()].ToString(), DisplayName = row[EPlan.PlanName_EN.ToString()].ToString(), Parent = account };
                // isdelete is the computed column from LocalDB.CreateTable; it is 0 for every
                // state other than OnlineType.删除.
                foreach (DataRow group in BGroup.GetGroupsTable(key, plan.UUID, groupSorts).Select().Where(g => (int)g[EGroup.isdelete.ToString()] == 0))
                {
                    plan.Children.Add(new GroupModel { UUID = group[EGroup.GroupId.ToString()].ToString(), DisplayName = group[EGroup.GroupName_CN.ToString()].ToString(), Parent = plan });
                }
                account.Children.Add(plan);
            }
            return account;
        }
    }
}
