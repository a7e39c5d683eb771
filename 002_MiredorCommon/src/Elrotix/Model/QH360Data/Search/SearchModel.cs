/*
 * A saved view is a name plus a list of SearchModel conditions, each made of a column, a
 * SearchSign and a string value; unlike SqlWhere, it has no connector or nesting.
 */
using System.Collections.Generic;

namespace Elrotix.Model.QH360Data.Search
{
    /// <summary>
    /// 高级查询的一个条件
    /// </summary>
    public class SearchModel
    {
        public string ColumnName { get; set; }

        public SearchSign Search { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// 保存的查询视图
    /// </summary>
    public class ViewList
    {
        public ViewList()
        {
            View = new List<SearchModel>();
        }

        public string ViewName { get; set; }

        public List<SearchModel> View { get; set; }
    }
}
