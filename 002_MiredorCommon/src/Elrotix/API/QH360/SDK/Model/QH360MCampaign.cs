using System.Collections.Generic;

namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 推广计划
    /// </summary>
    public class QH360MCampaign
    {
        /// <summary>
        /// 推广计划ID
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 每日预算
        /// </summary>
        public double budget { get; set; }

        /// <summary>
        /// 投放地域（地域代码）
        /// </summary>
        public List<string> region { get; set; }

        /// <summary>
        /// 状态（ModelStatus 成员名）
        /// </summary>
        public string status { get; set; }
    }
}
