using System;

namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 关键词报表：一个关键词一天一行
    /// </summary>
    public class QH360MKeywordReport
    {
        /// <summary>
        /// 关键词ID
        /// </summary>
        public long keywordId { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime date { get; set; }

        /// <summary>
        /// 展示次数
        /// </summary>
        public long views { get; set; }

        /// <summary>
        /// 点击次数
        /// </summary>
        public long clicks { get; set; }

        /// <summary>
        /// 消费
        /// </summary>
        public double cost { get; set; }
    }
}
