namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 关键词
    /// </summary>
    public class QH360MKeyword
    {
        /// <summary>
        /// 关键词ID
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 所属广告组ID
        /// </summary>
        public long groupId { get; set; }

        /// <summary>
        /// 关键词
        /// </summary>
        public string word { get; set; }

        /// <summary>
        /// 出价
        /// </summary>
        public double price { get; set; }

        /// <summary>
        /// 访问地址
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 匹配方式：exact 精确、phrase 短语、broad 广泛
        /// </summary>
        public string matchType { get; set; }

        /// <summary>
        /// 质量度
        /// </summary>
        public int qualityScore { get; set; }

        /// <summary>
        /// 状态（ModelStatus 成员名）
        /// </summary>
        public string status { get; set; }
    }
}
