namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 账户信息
    /// </summary>
    public class MAccountInfo
    {
        /// <summary>
        /// 账户ID
        /// </summary>
        public long uid { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        public double balance { get; set; }

        /// <summary>
        /// 每日预算
        /// </summary>
        public double budget { get; set; }
    }
}
