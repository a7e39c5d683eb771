namespace Miredor.SoftWare.QH360.BiddingManager
{
    /// <summary>
    /// 360推广地域，来自资源 5001 的地域列表
    /// </summary>
    public class BiddingRegions
    {
        /// <summary>
        /// 地域代码，-1 为全部地域
        /// </summary>
        public string Areacode { get; set; }

        /// <summary>
        /// 地域名称
        /// </summary>
        public string Areaname { get; set; }

        /// <summary>
        /// 级别：0 省，1 市
        /// </summary>
        public string Arealevel { get; set; }

        /// <summary>
        /// 所属省的地域代码
        /// </summary>
        public string Parentareacode { get; set; }
    }
}
