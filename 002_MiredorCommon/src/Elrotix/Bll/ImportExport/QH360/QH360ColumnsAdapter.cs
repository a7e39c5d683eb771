/*
 * Declares the 360 CSV captions for each account-structure column and derives the smaller export
 * sets from them by column name, so those sets keep the 360 captions. The import list is the same
 * full list.
 */
using System.Collections.Generic;
using Elrotix.Model.ImportExport;
using Elrotix.Model.QH360Data;

namespace Elrotix.Bll.ImportExport.QH360
{
    /// <summary>
    /// 360推广 CSV 的导出列
    /// </summary>
    public static class QH360ExportColumnsAdapter
    {
        /// <summary>
        /// 只有计划和推广组
        /// </summary>
        public static List<ColumnItem> ExportFrameworkColumns
        {
            get
            {
                // Plan name, budget, group name and group bid, in that order.
                return ColumnItemsForTable.Framework(ExportAllColumns);
            }
        }

        /// <summary>
        /// 基础数据：计划、推广组与关键词
        /// </summary>
        public static List<ColumnItem> ExportBaseColumns
        {
            get
            {
                // Plan and group names plus keyword text, bid, match type and URL; budget and
                // group bid are left out.
                return ColumnItemsForTable.Base(ExportAllColumns);
            }
        }

        /// <summary>
        /// 全部数据：计划、推广组、关键词与创意
        /// </summary>
        public static List<ColumnItem> ExportAllColumns
        {
            get
            {
                // Import matches these captions exactly; here the keyword bid is just 出价 and the
                // keyword URL is 访问URL. A new list is built on every get.
                return new List<ColumnItem>
                {
                    ColumnItemsForTable.Item("推广计划名称", EPlan.PlanName_EN),
                    ColumnItemsForTable.Item("每日预算", EPlan.Budget),
                    ColumnItemsForTable.Item("计划状态", EPlan.Status),
                    ColumnItemsForTable.Item("推广组名称", EGroup.GroupName_CN),
                    ColumnItemsForTable.Item("推广组出价", EGroup.Price),
                    ColumnItemsForTable.Item("推广组状态", EGroup.Status),
                    ColumnItemsForTable.Item("关键词", EKeyWord.Keyword),
                    ColumnItemsForTable.Item("出价", EKeyWord.Price),
                    ColumnItemsForTable.Item("匹配方式", EKeyWord.MatchType),
                    ColumnItemsForTable.Item("访问URL", EKeyWord.Url),
                    ColumnItemsForTable.Item("关键词状态", EKeyWord.Status),
                    ColumnItemsForTable.Item("质量度", EKeyWord.QualityScore),
                    ColumnItemsForTable.Item("创意标题", ECreative.Title),
                    ColumnItemsForTable.Item("创意描述1", ECreative.Description1),
                    ColumnItemsForTable.Item("创意描述2", ECreative.Description2),
                    ColumnItemsForTable.Item("显示URL", ECreative.DisplayUrl),
                    ColumnItemsForTable.Item("创意访问URL", ECreative.DestinationUrl),
                    ColumnItemsForTable.Item("创意状态", ECreative.Status)
                };
            }
        }
    }

    /// <summary>
    /// 360推广 CSV 的导入列：与全部导出列相同（状态、质量度、创意描述2、显示URL只读，导入时不写）
    /// </summary>
    public static class QH360ImportColumnsAdapter
    {
        public static List<ColumnItem> ImportAllColumns
        {
            // Since import uses the full export list, a file exported with all columns reads back;
            // status, quality score, second description and display URL are not written on import.
            get { return QH360ExportColumnsAdapter.ExportAllColumns; }
        }
    }
}
