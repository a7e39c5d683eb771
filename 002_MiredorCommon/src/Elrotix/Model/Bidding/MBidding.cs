/*
 * Plain data classes for keyword bidding, with no behavior of their own. MBidding holds a
 * keyword's bid settings and its last observed rank and price, MBiddingRules holds its target rank
 * range and bid limits, MTask holds one bidding job, MTaskLog holds one round of that job, and
 * MADPostion holds one rank lookup. MBidding, MBiddingRules and MTask share a Biddinguuid, and
 * MTask and MTaskLog share a Taskuuid, which is how the records are joined. PricePlanModel and
 * PriceGroupModel only carry a display name and a Uuid for tree nodes.
 */
using System;

namespace Elrotix.Model.Bidding
{
    /// <summary>
    /// 关键词的竞价设置与当前结果
    /// </summary>
    public class MBidding
    {
        /// <summary>
        /// Key that MBiddingRules.Biddinguuid and MTask.Biddinguuid point back to.
        /// </summary>
        public string Biddinguuid { get; set; }

        public string ServiceId { get; set; }

        public long AccountId { get; set; }

        public long CampaignId { get; set; }

        public long GroupId { get; set; }

        /// <summary>
        /// Numeric keyword ID, kept beside the keyword text in Keyword.
        /// </summary>
        public long KeywordId { get; set; }

        public string Keyword { get; set; }

        public EBiddingWays Ways { get; set; }

        public EBiddingPause BiddingPause { get; set; }

        public EBiddingStatus BiddingStatus { get; set; }

        /// <summary>
        /// 关键词状态：0 有效，1 无效
        /// </summary>
        public int KeywordStatus { get; set; }

        /// <summary>
        /// 当前位置：0 无排名，1 主位置，2 侧位置
        /// </summary>
        public int CurrentPostion { get; set; }

        /// <summary>
        /// Rank last observed for the keyword, next to CurrentPostion.
        /// </summary>
        public int CurrentRank { get; set; }

        public double CurrentPrice { get; set; }

        /// <summary>
        /// Inclusive first day. MBiddingTimeRange.GetBeginTime takes a start and an exclusive end
        /// of the same shape, and moves any earlier time up to the start.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 结束日期（不含）
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 出价的星期与时段
        /// </summary>
        public MBiddingTimeRange OptHours { get; set; }
    }

    /// <summary>
    /// 竞价规则
    /// </summary>
    public class MBiddingRules
    {
        /// <summary>
        /// Links these rules to one MBidding record.
        /// </summary>
        public string Biddinguuid { get; set; }

        public EBiddingRulesType Type { get; set; }

        public string RivalUrl { get; set; }

        /// <summary>
        /// 目标排名区间的开始
        /// </summary>
        public int AdRankBegin { get; set; }

        /// <summary>
        /// 目标排名区间的结束（单一目标时即目标排名）
        /// </summary>
        public int AdRankEnd { get; set; }

        public EBiddingRulesStrategy Strategy { get; set; }

        /// <summary>
        /// 稳健出价的每轮步长（元）
        /// </summary>
        public double Step { get; set; }

        /// <summary>
        /// Upper bid limit, paired with MinBid below.
        /// </summary>
        public double MaxBid { get; set; }

        public double MinBid { get; set; }

        public int VirtualHeightType { get; set; }

        public double VirtualHeight { get; set; }

        /// <summary>
        /// 地域代码
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// 调整间隔（分钟）
        /// </summary>
        public int ScheduleInterval { get; set; }
    }

    /// <summary>
    /// 竞价任务
    /// </summary>
    public class MTask
    {
        /// <summary>
        /// Key that each MTaskLog row of this task carries.
        /// </summary>
        public string Taskuuid { get; set; }

        public string Biddinguuid { get; set; }

        /// <summary>
        /// Completion status, typed from the Elrotix.BiddingAd namespace rather than this one.
        /// </summary>
        public Elrotix.BiddingAd.ECompleteStatus Status { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// 已出价轮数
        /// </summary>
        public int Count { get; set; }

        public int Priority { get; set; }
    }

    /// <summary>
    /// 任务日志：一轮出价
    /// </summary>
    public class MTaskLog
    {
        /// <summary>
        /// Joins this round to its MTask.
        /// </summary>
        public string Taskuuid { get; set; }

        /// <summary>
        /// 任务开始时间
        /// </summary>
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 本轮时间
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 本轮出价前的价格
        /// </summary>
        public double CurrentPrice { get; set; }

        /// <summary>
        /// 本轮出价
        /// </summary>
        public double GetPrice { get; set; }

        /// <summary>
        /// 位置，取值同 ADPostion.PostionType
        /// </summary>
        public int Post { get; set; }

        public int Ranking { get; set; }
    }

    /// <summary>
    /// 排名查询结果
    /// </summary>
    public class MADPostion
    {
        public string Keyword { get; set; }

        public EPostionType Postion { get; set; }

        public int Ranking { get; set; }

        /// <summary>
        /// 得到该位置的出价
        /// </summary>
        public double Price { get; set; }
    }

    /// <summary>
    /// 出价结果
    /// </summary>
    public class MResultOpt
    {
    }

    /// <summary>
    /// 竞价树的计划节点
    /// </summary>
    public class PricePlanModel
    {
        public string PlanName { get; set; }

        /// <summary>
        /// Identifier of the plan node; PriceGroupModel.Uuid plays the same part for group nodes.
        /// </summary>
        public string Uuid { get; set; }
    }

    /// <summary>
    /// 竞价树的推广组节点
    /// </summary>
    public class PriceGroupModel
    {
        public string GroupName { get; set; }

        public string Uuid { get; set; }
    }
}
