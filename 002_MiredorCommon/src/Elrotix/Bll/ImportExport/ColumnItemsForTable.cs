/*
 * Maps platform CSV headers to account-structure columns named as the entity enum type, a dot, and
 * the member name. CreateTableByCSVColumnName turns a header list into an empty table keyed by
 * these names and records headers it cannot place. ImportColumns chooses a platform's list, and
 * Framework and Base cut a full list down to fixed subsets while keeping that platform's captions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elrotix.Bll.ImportExport.Baidu;
using Elrotix.Bll.ImportExport.QH360;
using Elrotix.Bll.ImportExport.Sogou;
using Elrotix.Model;
using Elrotix.Model.ImportExport;
using Elrotix.Model.QH360Data;

namespace Elrotix.Bll.ImportExport
{
    /// <summary>
    /// 导入导出的列。ColumnItem.ColumnName 为“实体枚举.列”，如 EKeyWord.Price：各平台的 CSV 标题都对应到账户结构的同一列。
    /// </summary>
    public static class ColumnItemsForTable
    {
        /// <summary>
        /// 表的扩展属性：没有对应列的 CSV 标题
        /// </summary>
        public const string UnknownHeaders = "UnknownHeaders";

        /// <summary>
        /// 按 CSV 标题建表：每个有对应 ColumnItem 的标题一列，列名为 ColumnName，Caption 为标题；
        /// 没有对应的标题（空标题除外）记在扩展属性 UnknownHeaders（List&lt;string&gt;）
        /// </summary>
        public static DataTable CreateTableByCSVColumnName(List<string> csvHeaders, List<ColumnItem> columns)
        {
            DataTable table = new DataTable();
            List<string> unknown = new List<string>();
            // Headers are trimmed, and null or blank ones are skipped, so they appear neither as
            // columns nor as unknown headers.
            foreach (string header in csvHeaders.Select(h => (h ?? string.Empty).Trim()))
            {
                if (header.Length == 0)
                {
                    continue;
                }
                // Matching is by exact caption; two headers mapping to one column name yield a
                // single column captioned with the first.
                ColumnItem item = columns.FirstOrDefault(c => c.Caption == header);
                if (item == null)
                {
                    unknown.Add(header);
                }
                else if (!table.Columns.Contains(item.ColumnName))
                {
                    table.Columns.Add(item.ColumnName, typeof(string)).Caption = header;
                }
            }
            // The list is stored even when empty, so callers can read it unconditionally.
            table.ExtendedProperties[UnknownHeaders] = unknown;
            return table;
        }

        /// <summary>
        /// 平台的导入列
        /// </summary>
        public static List<ColumnItem> ImportColumns(DBType netType)
        {
            // BD and SG have their own lists; every other DBType falls back to the 360 list.
            switch (netType)
            {
                case DBType.BD:
                    return BaiduImportColumnsAdapter.ImportAllColumns;
                case DBType.SG:
                    return SogouImportColumnsAdapter.ImportAllColumns;
                default:
                    return QH360ImportColumnsAdapter.ImportAllColumns;
            }
        }

        /// <summary>
        /// 一列：CSV 标题与账户结构的列
        /// </summary>
        /// <summary>
        /// 只导出计划和推广组的列
        /// </summary>
        private static readonly Enum[] FrameworkColumns = { EPlan.PlanName_EN, EPlan.Budget, EGroup.GroupName_CN, EGroup.Price };

        /// <summary>
        /// 基础数据的列：计划、推广组与关键词
        /// </summary>
        private static readonly Enum[] BaseColumns = { EPlan.PlanName_EN, EGroup.GroupName_CN, EKeyWord.Keyword, EKeyWord.Price, EKeyWord.MatchType, EKeyWord.Url };

        /// <summary>
        /// 从一个平台的全部列中取只有计划和推广组的列（标题沿用该平台的）
        /// </summary>
        internal static List<ColumnItem> Framework(List<ColumnItem> all)
        {
            return Pick(all, FrameworkColumns);
        }

        /// <summary>
        /// 从一个平台的全部列中取基础数据的列（标题沿用该平台的）
        /// </summary>
        internal static List<ColumnItem> Base(List<ColumnItem> all)
        {
            return Pick(all, BaseColumns);
        }

        private static List<ColumnItem> Pick(List<ColumnItem> all, Enum[] columns)
        {
            // Output order follows the enum array, not the platform list; each enum must appear in
            // all, or First throws.
            return columns.Select(c => all.First(item => item.ColumnName == Name(c))).ToList();
        }

        internal static ColumnItem Item(string caption, Enum column)
        {
            return new ColumnItem { Caption = caption, ColumnName = Name(column) };
        }

        /// <summary>
        /// 列名：“实体枚举.列”
        /// </summary>
        internal static string Name(Enum column)
        {
            // For example, EKeyWord.Price becomes "EKeyWord.Price"; AccountImport relies on the
            // same prefix to route values to tables.
            return column.GetType().Name + "." + column;
        }
    }
}
