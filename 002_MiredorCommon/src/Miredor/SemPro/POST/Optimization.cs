/*
 * Parameter types for changing bidding entries: the target status, the identifiers of an edited
 * bid, and a status change that applies one new status to a list of IDs. OptimizationTargets in
 * the Create namespace has no members.
 */
namespace Miredor.SemPro.POST.Optimization.Change
{
    /// <summary>
    /// 竞价状态的修改
    /// </summary>
    public enum OptimizationStatusType
    {
        Pause,
        Run,
        Delete
    }

    /// <summary>
    /// 竞价修改的参数
    /// </summary>
    public static class OptCommon
    {
        /// <summary>
        /// 被修改的竞价
        /// </summary>
        public class EditorItemInf
        {
            public string Serveruuid { get; set; }

            public string Bidinguuid { get; set; }

            public string CampaignId { get; set; }

            public string KeywordId { get; set; }
        }

        /// <summary>
        /// 状态修改：竞价的 ID 与新状态
        /// </summary>
        public class UpdateStatusModel
        {
            public string[] Ids { get; set; }

            public OptimizationStatusType StautsType { get; set; }
        }
    }
}

namespace Miredor.SemPro.POST.Optimization.Create
{
    /// <summary>
    /// 要优化的关键词
    /// </summary>
    public class OptimizationTargets
    {
    }
}
