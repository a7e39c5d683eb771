using System.Collections.Generic;

namespace Elrotix.Model
{
    /// <summary>
    /// 条件符号
    /// </summary>
    public enum SearchSign
    {
        /// <summary>
        /// 等于
        /// </summary>
        EqualTo,
        Equal = EqualTo,
        /// <summary>
        /// 括号：Wheres 里的条件成组
        /// </summary>
        Brackets,
        /// <summary>
        /// 在列表中，Value 为数组
        /// </summary>
        SearchIn,
        /// <summary>
        /// 模糊匹配，% 为任意字符
        /// </summary>
        SearchLikeString
    }

    /// <summary>
    /// 条件连接符
    /// </summary>
    public enum ConnectionSign
    {
        And,
        Or
    }

    /// <summary>
    /// 排序方向
    /// </summary>
    public enum Order
    {
        ASC,
        DESC
    }

    /// <summary>
    /// 查询条件，在内存中按行求值
    /// </summary>
    public class SqlWhere
    {
        public string ColumnName { get; set; }

        public SearchSign Search { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// 与前一个条件的连接方式
        /// </summary>
        public ConnectionSign Connection { get; set; }

        /// <summary>
        /// Search 为 Brackets 时的组内条件
        /// </summary>
        public List<SqlWhere> Wheres { get; set; }
    }

    /// <summary>
    /// 排序条件
    /// </summary>
    public class SqlSort
    {
        public string ColumnName { get; set; }

        public Order Order { get; set; }
    }
}
