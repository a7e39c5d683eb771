/*
 * Names the columns of the bidding, rule, task and task-log tables, and the coded values stored in
 * them. Member names of the column enums are used as column names, as DeleteUsers does with
 * EBidding.AccountID and EBidding.Biddinguuid.ToString(). The status enums carry Description texts
 * that GetAttachBinderData returns for display.
 */
using System.ComponentModel;

namespace Elrotix.Model.Bidding
{
    #region 列
    /// <summary>
    /// 竞价表的列
    /// </summary>
    public enum EBidding
    {
        /// <summary>
        /// Renaming a member changes the column name it addresses.
        /// </summary>
        Biddinguuid,
        ServiceId,
        /// <summary>
        /// DeleteUsers filters on this column to find an account's biddings.
        /// </summary>
        AccountID,
        CampaignId,
        GroupId,
        KeywordId,
        Keyword,
        Ways,
        BiddingPause,
        BiddingStatus,
        KeywordStatus,
        CurrentPostion,
        CurrentRank,
        CurrentPrice,
        StartDate,
        EndDate,
        OptHours
    }

    /// <summary>
    /// 竞价规则表的列
    /// </summary>
    public enum EBiddingRules
    {
        /// <summary>
        /// Same column name as in EBidding and ETask.
        /// </summary>
        Biddinguuid,
        Type,
        RivalUrl,
        AdRankBegin,
        AdRankEnd,
        Strategy,
        Step,
        MaxBid,
        MinBid,
        VirtualHeightType,
        VirtualHeight,
        Region,
        ScheduleInterval
    }

    /// <summary>
    /// 任务表的列
    /// </summary>
    public enum ETask
    {
        Taskuuid,
        Biddinguuid,
        Status,
        BeginTime,
        EndTime,
        Count,
        Priority
    }

    /// <summary>
    /// 任务日志表的列，每轮出价一行
    /// </summary>
    public enum ETaskLog
    {
        /// <summary>
        /// Same column name as the first member of ETask.
        /// </summary>
        Taskuuid,
        AddDate,
        Date,
        CurrentPrice,
        GetPrice,
        Post,
        Ranking
    }
    #endregion

    #region 状态
    /// <summary>
    /// 竞价状态
    /// </summary>
    public enum EBiddingStatus
    {
        /// <summary>
        /// Values run without gaps from 0 to 12, so casting a stored integer gives the status: 10
        /// is False, shown as 出价失败.
        /// </summary>
        [Description("正常")]
        Normal = 0,
        [Description("等待开始")]
        WaitStart = 1,
        [Description("今日已结束")]
        DayEnd = 2,
        [Description("竞价已结束")]
        End = 3,
        [Description("在线")]
        Online = 4,
        [Description("离线")]
        Offline = 5,
        [Description("低价")]
        LowPrice = 6,
        [Description("超预算")]
        HighPrice = 7,
        [Description("余额不足")]
        PayTerm = 8,
        [Description("本地暂停")]
        LocalPause = 9,
        [Description("出价失败")]
        False = 10,
        [Description("未开始")]
        Null = 11,
        [Description("当前策略")]
        CurrentStrategy = 12
    }

    /// <summary>
    /// 竞价暂停：0 继续，1 暂停
    /// </summary>
    public enum EBiddingPause
    {
        /// <summary>
        /// GetAttachBinderData shows Start as 开启 and Pause as 暂停.
        /// </summary>
        [Description("开启")]
        Start = 0,
        [Description("暂停")]
        Pause = 1
    }

    /// <summary>
    /// 竞价模式。按日与临时出价运行一次后暂停；常规与手机按调整间隔反复运行。
    /// </summary>
    public enum EBiddingWays
    {
        /// <summary>
        /// Values run from -2 to 1, so an unset field's default 0 reads as Normal.
        /// </summary>
        [Description("手机CPC")]
        Mobile = -2,
        [Description("临时出价")]
        Once = -1,
        [Description("常规CPC")]
        Normal = 0,
        [Description("低价引流")]
        Days = 1
    }

    /// <summary>
    /// 目标类型
    /// </summary>
    public enum EBiddingRulesType
    {
        /// <summary>
        /// default(EBiddingRulesType) is Default, 0.
        /// </summary>
        [Description("目标排名")]
        Default = 0,
        [Description("超越竞争对手")]
        Rival = 1
    }

    /// <summary>
    /// 出价策略
    /// </summary>
    public enum EBiddingRulesStrategy
    {
        /// <summary>
        /// 每轮按步长加价或降价
        /// </summary>
        [Description("稳健出价")]
        Steady = 0,
        /// <summary>
        /// 每轮取当前价与上下限之间的一半
        /// </summary>
        [Description("快速出价")]
        Quick = 1
    }

    /// <summary>
    /// 广告位置
    /// </summary>
    public enum EPostionType
    {
        /// <summary>
        /// An unset EPostionType reads as NoPostion; members without a Description display as their
        /// names.
        /// </summary>
        NoPostion = 0,
        /// <summary>
        /// 左侧（主位置）
        /// </summary>
        Left = 1,
        /// <summary>
        /// 右侧（侧位置）
        /// </summary>
        Right = 2,
        AllPostion = 3,
        PageInOne = 4,
        Off_site = 5
    }

    /// <summary>
    /// 出价结果的记忆方式
    /// </summary>
    public enum EMemoryType
    {
        /// <summary>
        /// Implicit values: Local is 0 and Service is 1.
        /// </summary>
        Local,
        Service
    }
    #endregion
}
