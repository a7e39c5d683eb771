namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 创意
    /// </summary>
    public class QH360MCreative
    {
        /// <summary>
        /// 创意ID
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 所属广告组ID
        /// </summary>
        public long groupId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 访问地址
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 状态（ModelStatus 成员名）
        /// </summary>
        public string status { get; set; }
    }
}
