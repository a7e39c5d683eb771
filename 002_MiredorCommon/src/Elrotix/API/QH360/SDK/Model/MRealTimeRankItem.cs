namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 一侧的排名
    /// </summary>
    public class MRealTimeRankItem
    {
        /// <summary>
        /// 名次，从1开始；0表示不在这一侧
        /// </summary>
        public int ranking { get; set; }
    }
}
