namespace Elrotix.API.QH360.SDK.Enum
{
    /// <summary>
    /// 推广计划、广告组、关键词、创意的状态（接口返回的 status 文本即成员名）
    /// </summary>
    public enum ModelStatus
    {
        /// <summary>
        /// 已投放(有效)
        /// </summary>
        Effective,
        /// <summary>
        /// 暂停投放
        /// </summary>
        PausePut,
        /// <summary>
        /// 推广计划已暂停
        /// </summary>
        CampaignPause,
        /// <summary>
        /// 广告组已暂停
        /// </summary>
        AdGroupPause,
        /// <summary>
        /// 已拒绝
        /// </summary>
        Rejected,
        /// <summary>
        /// 关键词已暂停
        /// </summary>
        KeywordPaues
    }
}
