/*
 * Defines the completion states of a bidding task, each with display text in a Description
 * attribute, and a nested enum for ad position. None is -1, which keeps a waiting task separate
 * from Exec at 0. The task code finds waiting tasks by None and running tasks by Exec.
 */
using System.ComponentModel;

namespace Elrotix.BiddingAd
{
    /// <summary>
    /// 竞价任务的完成状态
    /// </summary>
    public enum ECompleteStatus
    {
        [Description("未执行")]
        None = -1,
        [Description("执行中")]
        Exec = 0,
        [Description("推广计划未投放")]
        NoExec = 1,
        [Description("推广计划已暂停")]
        NoExecPause = 2,
        [Description("关键词已暂停")]
        NoExecPauseQH360 = 3,
        [Description("推广组已暂停")]
        NoExecPauseGroupQH360 = 4,
        [Description("关键词审核未通过")]
        NoExecRejectedQH360 = 5,
        [Description("账户异常")]
        ErrAccountQH360 = 6,
        [Description("账户授权失败")]
        ErrAccountCampaignQH360 = 7,
        [Description("推广组异常")]
        ErrAdGroupQH360 = 8,
        [Description("关键词异常")]
        ErrKeywordQH360 = 9,
        [Description("出价成功")]
        ExecuteIsSuccess = 10,
        [Description("出价时段已结束")]
        TimeIsUp = 11,
        [Description("竞价已结束")]
        BiddingIsEnd = 12
    }

    /// <summary>
    /// 排名位置
    /// </summary>
    public class ADPostion
    {
        /// <summary>
        /// The numbers match the position codes stored with a bidding: 0 means no rank, 1 the
        /// primary position and 2 the side position.
        /// </summary>
        public enum PostionType
        {
            Null = 0,
            PrimaryPosition = 1,
            SidePosition = 2
        }
    }
}
