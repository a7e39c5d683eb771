namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 关键词实时排名：左侧或右侧；都为null时不在展示位
    /// </summary>
    public class MRealTimeRank
    {
        /// <summary>
        /// 左侧排名
        /// </summary>
        public MRealTimeRankItem left { get; set; }

        /// <summary>
        /// 右侧排名
        /// </summary>
        public MRealTimeRankItem right { get; set; }
    }
}
