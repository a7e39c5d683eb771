using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elrotix.Model;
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
            return LocalDB.Query(Table(key), null, sorts).Select(LocalDB.ToModel<MPlan>).ToList();
        }

        /// <summary>
        /// 账户的计划表
        /// </summary>
        public static DataTable GetPlansTable(DBKey key, long accountId, List<SqlSort> sorts)
        {
            MyDataTable table = Table(key);
            return LocalDB.ToTable(table, LocalDB.Query(table, LocalDB.Where(EPlan.AccountId, accountId), sorts));
        }

        /// <summary>
        /// 按计划ID取计划
        /// </summary>
        public static List<MPlan> GetListRegionByIndex(DBKey key, string[] planUuids)
        {
            List<SqlWhere> wheres = new List<SqlWhere>
            {
                new SqlWhere { ColumnName = EPlan.PlanId.ToString(), Search = SearchSign.SearchIn, Value = planUuids }
            };
            return LocalDB.Query(Table(key), wheres, null).Select(LocalDB.ToModel<MPlan>).ToList();
        }
    }
}
