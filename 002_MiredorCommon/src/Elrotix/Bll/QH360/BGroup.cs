/*
 * Reads ad group rows from a library's local group table. GetGroupsTable returns a copy of a
 * plan's groups in any state. GetPriceGroupTree runs the same plan query, sorts by name and leaves
 * out groups in the OnlineType.删除 state.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Elrotix.Model.Enum;
using Elrotix.Model.QH360Data;
using Miredor.Common;

namespace Elrotix.Bll.QH360
{
    /// <summary>
    /// 推广组。推广组的标识（uuid）为它的推广组ID。
    /// </summary>
    public static class BGroup
    {
        public static MyDataTable Table(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(EGroup), typeof(MGroup));
        }

        /// <summary>
        /// 计划下的推广组表（含标记删除的）
        /// </summary>
        public static DataTable GetGroupsTable(DBKey key, string planUuid, List<SqlSort> sorts)
        {
            MyDataTable table = Table(key);
            // planUuid is compared as text with the PlanId cell, so a numeric plan ID passed as a
            // string still matches.
            return LocalDB.ToTable(table, LocalDB.Query(table, LocalDB.Where(EGroup.PlanId, planUuid), sorts));
        }

        /// <summary>
        /// 计划下未删除的推广组，作竞价树的节点
        /// </summary>
        public static List<PriceGroupModel> GetPriceGroupTree(DBKey key, PricePlanModel plan)
        {
            List<SqlSort> sorts = new List<SqlSort> { new SqlSort { ColumnName = EGroup.GroupName_CN.ToString(), Order = Order.ASC } };
            // Rows are sorted by GroupName_CN before the deleted ones are dropped, so the nodes
            // come out in name order.
            return LocalDB.Query(Table(key), LocalDB.Where(EGroup.PlanId, plan.Uuid), sorts)
                .Where(row => (int)row[EGroup.OnlineType.ToString()] != (int)QH360Enum.OnlineType.删除)
                .Select(row => new PriceGroupModel { GroupName = row[EGroup.GroupName_CN.ToString()].ToString(), Uuid = row[EGroup.GroupId.ToString()].ToString() })
                .ToList();
        }
    }
}
