namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 广告组
    /// </summary>
    public class QH360MGroup
    {
        /// <summary>
        /// 广告组ID
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 所属推广计划ID
        /// </summary>
        public long campaignId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 出价
        /// </summary>
        public double price { get; set; }

        /// <summary>
        /// 状态（ModelStatus 成员名）
        /// </summary>
        public string status { get; set; }
    }
}
