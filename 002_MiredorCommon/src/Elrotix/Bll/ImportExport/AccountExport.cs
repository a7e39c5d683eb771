/*
 * Flattens the checked parts of an account tree into a DataTable of strings for export.
 * ExportForTable builds one column per distinct ColumnName, then walks plans and their checked
 * groups, fetching each node's stored row through Find, which skips rows whose OnlineType is 删除.
 * AddRow then fills each output column from whichever of the plan, group or leaf rows matches that
 * column's entity prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Elrotix.Bll.QH360;
using Elrotix.Model;
using Elrotix.Model.Enum;
using Elrotix.Model.ImportExport;
using Elrotix.Model.QH360Data;
using Miredor.Common;

namespace Elrotix.Bll.ImportExport
{
    /// <summary>
    /// 账户结构导出为表
    /// </summary>
    public static class AccountExport
    {
        /// <summary>
        /// 导出树中勾选的推广组（没有推广组的计划按计划本身）：每个关键词一行，有创意列时每个创意也一行，
        /// 没有关键词和创意的推广组一行；只有计划和推广组的列时每个推广组一行。
        /// 表的列名为 ColumnItem.ColumnName，标题（Caption）为 ColumnItem.Caption，值为文本。标记删除的不导出。
        /// </summary>
        public static DataTable ExportForTable(DBKey key, List<ColumnItem> columns, AccountModel account)
        {
            DataTable table = new DataTable();
            foreach (ColumnItem item in columns.Where(c => !string.IsNullOrEmpty(c.ColumnName)))
            {
                if (!table.Columns.Contains(item.ColumnName))
                {
                    table.Columns.Add(item.ColumnName, typeof(string)).Caption = item.Caption;
                }
            }
            // Leaves are fetched only when some column starts with the keyword or creative enum
            // prefix; otherwise each group yields exactly one row.
            bool keywords = columns.Any(c => c.ColumnName.StartsWith(typeof(EKeyWord).Name + "."));
            bool creatives = columns.Any(c => c.ColumnName.StartsWith(typeof(ECreative).Name + "."));

            foreach (PlanModel plan in account.Children)
            {
                // A plan with no undeleted stored row is skipped together with all its groups.
                DataRow planRow = Find(BPlan.Table(key), EPlan.PlanId, plan.UUID).FirstOrDefault();
                if (planRow == null)
                {
                    continue;
                }
                // A checked plan without groups still exports one row carrying only plan values.
                if (plan.Children.Count == 0 && plan.IsChecked)
                {
                    AddRow(table, planRow, null, null);
                }
                foreach (GroupModel group in plan.Children.Where(g => g.IsChecked))
                {
                    DataRow groupRow = Find(BGroup.Table(key), EGroup.GroupId, group.UUID).FirstOrDefault();
                    if (groupRow == null)
                    {
                        continue;
                    }
                    List<DataRow> leaves = new List<DataRow>();
                    // Creative columns also pull in the group's keyword rows; without keyword
                    // columns, those rows carry only plan and group values.
                    if (keywords || creatives)
                    {
                        leaves.AddRange(Find(BKeyWord.Table(key), EKeyWord.GroupID, group.UUID));
                    }
                    if (creatives)
                    {
                        leaves.AddRange(Find(LocalDB.GetTable(key, typeof(ECreative), typeof(MCreative)), ECreative.GroupId, group.UUID));
                    }
                    // Example: a group with two keywords and one creative gives three rows, each
                    // repeating the plan and group cells; a group with no leaves still gets one
                    // row.
                    if (leaves.Count == 0)
                    {
                        AddRow(table, planRow, groupRow, null);
                    }
                    foreach (DataRow leaf in leaves)
                    {
                        AddRow(table, planRow, groupRow, leaf);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// column 等于 value 且未标记删除的行
        /// </summary>
        private static IEnumerable<DataRow> Find(MyDataTable data, System.Enum column, string value)
        {
            return LocalDB.Query(data, LocalDB.Where(column, value), null)
                .Where(r => (int)r["OnlineType"] != (int)QH360Enum.OnlineType.删除);
        }

        /// <summary>
        /// 一行：每列取“实体枚举.列”所指的计划、推广组或关键词/创意的值
        /// </summary>
        private static void AddRow(DataTable table, DataRow plan, DataRow group, DataRow leaf)
        {
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                string[] parts = column.ColumnName.Split('.');
                // The source is the row whose table name equals the prefix before the dot, so a
                // keyword row leaves creative columns empty.
                DataRow source = new[] { plan, group, leaf }.FirstOrDefault(r => r != null && r.Table.TableName == parts[0]);
                // Names without exactly one dot, columns missing from the source table and null
                // cells all leave the cell unset.
                if (source != null && parts.Length == 2 && source.Table.Columns.Contains(parts[1]) && !source.IsNull(parts[1]))
                {
                    // Invariant culture writes a budget of 12.5 with a dot on any machine locale.
                    row[column] = Convert.ToString(source[parts[1]], CultureInfo.InvariantCulture);
                }
            }
            table.Rows.Add(row);
        }
    }
}
