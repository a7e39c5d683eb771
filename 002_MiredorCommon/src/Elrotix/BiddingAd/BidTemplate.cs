/*
 * Bid engine for single keywords. GetRunBidTask picks the earliest task that is due and marks it
 * as running. RunBidTask verifies the campaign, group and keyword through InterfaceBidding, then
 * loops over rounds. Each round queries the rank in the rule's region, saves the current position,
 * rank and price to the bidding table, and either stops or moves the price by the rule's strategy
 * and sends it. Each round that changes the price, and the final round, writes a task log.
 * Afterwards, callers compare TheLastADPostion.Price with OriginalPrice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Elrotix.Bll;
using Elrotix.Bll.Bidding;
using Elrotix.Log;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Miredor.Common;

namespace Elrotix.BiddingAd
{
    /// <summary>
    /// 一次要执行的竞价任务
    /// </summary>
    public class MRunTask
    {
        /// <summary>
        /// 调度方的标记
        /// </summary>
        public object Tag { get; set; }

        public MBidding Bidding { get; set; }

        /// <summary>
        /// 关键词状态：0 有效，1 无效
        /// </summary>
        public int KeywordStatus { get; set; }

        /// <summary>
        /// Rule.Region is the region that the rank query uses.
        /// </summary>
        public MBiddingRules Rule { get; set; }

        public MTask Task { get; set; }
    }

    /// <summary>
    /// 竞价的等待时间（毫秒）
    /// </summary>
    public class MBidSleep
    {
        /// <summary>
        /// 两轮出价之间的等待
        /// </summary>
        public int LocalSleep { get; set; }

        /// <summary>
        /// 排名查询失败后重试前的等待
        /// </summary>
        public int ServiceSleep { get; set; }
    }

    /// <summary>
    /// 竞价引擎：取到期的任务，按规则逐轮调价直到目标排名
    /// </summary>
    public class BidTemplate
    {
        #region 字段
        /// <summary>
        /// 左侧（主位置）的名次数，右侧名次排在其后
        /// </summary>
        public const int LeftPlaces = 3;

        /// <summary>
        /// 一次任务最多的出价轮数
        /// </summary>
        public const int MaxRounds = 50;

        /// <summary>
        /// 排名查询的尝试次数
        /// </summary>
        private const int RankTries = 3;

        /// <summary>
        /// A fixed store holds the bidding, task, rule and log tables.
        /// </summary>
        private readonly DBKey key = BBidding.BiddingKey;
        private readonly InterfaceBidding bidding;
        private readonly MBidSleep sleep;
        #endregion

        /// <summary>
        /// dbType 只为与调用方一致：竞价数据全程序一个库
        /// </summary>
        public BidTemplate(DBType dbType, InterfaceBidding bidding, MBidSleep sleep)
        {
            this.bidding = bidding;
            // A null sleep gives zero waits: no pause between rounds or between retries.
            this.sleep = sleep ?? new MBidSleep();
        }

        #region 属性
        /// <summary>
        /// 执行的任务
        /// </summary>
        public MRunTask RunTask { get; private set; }

        /// <summary>
        /// 最后一次查到的排名，Price 为此后关键词的出价
        /// </summary>
        public MADPostion TheLastADPostion { get; private set; }

        /// <summary>
        /// 执行前关键词的出价
        /// </summary>
        public double OriginalPrice { get; private set; }
        #endregion

        #region 取任务
        /// <summary>
        /// 取下一个到期的任务并标为执行中：任务未执行且开始时间已到，竞价未暂停、属于 ways、在日期与时段内，
        /// 有规则，且没有别的任务正在执行。没有时返回空。
        /// </summary>
        public static MRunTask GetRunBidTask(DBType dbType, EBiddingWays[] ways)
        {
            DBKey key = BBidding.BiddingKey;
            MyDataTable tasks = BTask.Table(key);
            DateTime now = DateTime.Now;
            Dictionary<string, MBidding> biddings = new Dictionary<string, MBidding>();
            // Biddings are indexed by uuid, with null mapped to the empty string. A later row with
            // the same uuid overwrites an earlier one.
            foreach (MBidding item in LocalDB.Query(BBidding.Table(key), null, null).Select(LocalDB.ToModel<MBidding>))
            {
                biddings[item.Biddinguuid ?? string.Empty] = item;
            }
            // Sorting by BeginTime ascending makes the earliest due task win.
            List<SqlSort> sorts = new List<SqlSort> { new SqlSort { ColumnName = ETask.BeginTime.ToString(), Order = Order.ASC } };
            lock (tasks.Table)
            {
                List<DataRow> rows = LocalDB.Query(tasks, null, sorts);
                List<MTask> models = rows.Select(LocalDB.ToModel<MTask>).ToList();
                // Collects the biddings that already have a running task, so this method never
                // starts a second task for any of them.
                HashSet<string> running = new HashSet<string>(models.Where(t => t.Status == ECompleteStatus.Exec).Select(t => t.Biddinguuid));
                for (int i = 0; i < rows.Count; i++)
                {
                    MTask task = models[i];
                    MBidding model;
                    // A task is skipped if it is not new, not yet due, its bidding is running, its
                    // bidding is missing, or the bidding is paused, of another way, or out of its
                    // dates or hours.
                    if (task.Status != ECompleteStatus.None || task.BeginTime > now || running.Contains(task.Biddinguuid)
                        || !biddings.TryGetValue(task.Biddinguuid ?? string.Empty, out model) || !IsDue(model, ways, now))
                    {
                        continue;
                    }
                    MBiddingRules rule = BBiddingRules.GetMBiddingRules(key, task.Biddinguuid);
                    if (rule == null)
                    {
                        // A task without a rule stays None and is reconsidered on a later call.
                        continue;
                    }
                    // The row is marked and saved before the lock is released, so another caller
                    // cannot pick the same task.
                    rows[i][ETask.Status.ToString()] = (int)ECompleteStatus.Exec;
                    LocalDB.Save(tasks);
                    task.Status = ECompleteStatus.Exec;
                    return new MRunTask { Bidding = model, Rule = rule, Task = task, KeywordStatus = model.KeywordStatus };
                }
            }
            // Returns null when no task is due.
            return null;
        }

        /// <summary>
        /// 竞价此刻可执行：未暂停、属于 ways、在开始与结束日期之间、在星期与时段内
        /// </summary>
        private static bool IsDue(MBidding model, EBiddingWays[] ways, DateTime now)
        {
            // StartDate is inclusive and EndDate is exclusive.
            return model.BiddingPause == EBiddingPause.Start && ways.Contains(model.Ways)
                && now >= model.StartDate && now < model.EndDate && IsOpen(model, now);
        }

        private static bool IsOpen(MBidding model, DateTime now)
        {
            // The bidding counts as open only when GetBeginTime returns exactly now. With no
            // OptHours, it is always open.
            return model.OptHours == null || model.OptHours.GetBeginTime(model.StartDate, model.EndDate, now) == now;
        }
        #endregion

        #region 执行
        /// <summary>
        /// 执行任务：验证计划、推广组、关键词，再逐轮查询规则地域的排名并按策略调价，每轮记一条任务日志。
        /// 到达目标排名、出价已到上下限或用户暂停了竞价时返回 ExecuteIsSuccess，时段结束返回 TimeIsUp，竞价结束返回 BiddingIsEnd，
        /// 验证或出价失败返回其状态，排名查询失败或出错返回 ErrAccountQH360；最多 MaxRounds 轮。
        /// </summary>
        public ECompleteStatus RunBidTask(MRunTask task)
        {
            // Stored before running, so it can be read even when the run fails.
            RunTask = task;
            try
            {
                return Run(task);
            }
            catch (Exception ex)
            {
                MyLog.BiddingAd.Print.Error("竞价任务出错" + task.Task.Taskuuid, ex);
                // Any exception is mapped to ErrAccountQH360 after logging.
                return ECompleteStatus.ErrAccountQH360;
            }
        }

        private ECompleteStatus Run(MRunTask task)
        {
            MBidding model = task.Bidding;
            MBiddingRules rule = task.Rule;
            long account = model.AccountId;
            double groupPrice, price;
            int keywordStatus, quality;
            ECompleteStatus status = bidding.GetVerifyCampaign(account, model.CampaignId);
            if (status != ECompleteStatus.Exec)
            {
                return status;
            }
            status = bidding.GetVerifyAdGroup(account, model.GroupId, out groupPrice);
            if (status != ECompleteStatus.Exec)
            {
                return status;
            }
            status = bidding.GetVerifyKeyword(account, model.KeywordId, out price, out keywordStatus, out quality);
            // The keyword status is stored even when verification fails.
            task.KeywordStatus = keywordStatus;
            if (status != ECompleteStatus.Exec)
            {
                return status;
            }
            // 关键词没有单独出价时使用推广组出价
            if (price <= 0)
            {
                // Example: a keyword price of 0 and a group price of 0.80 start the bidding at
                // 0.80.
                price = groupPrice;
            }
            OriginalPrice = price;
            List<string> urls = bidding.GetIdeaUrls(account, model.GroupId);
            // 目标排名区间；开始为0时只有结束一个名次
            int end = Math.Max(rule.AdRankEnd, 1);
            // Examples: begin 0 and end 3 give the range 3–3; begin 5 and end 3 give 3–3; an end
            // of 0 becomes 1.
            int begin = rule.AdRankBegin > 0 ? Math.Min(rule.AdRankBegin, end) : end;
            DateTime start = DateTime.Now;
            for (int round = 0; round < MaxRounds; round++)
            {
                DateTime now = DateTime.Now;
                // These limits are checked every round, so a long run stops when the dates or
                // hours run out.
                if (now >= model.EndDate)
                {
                    return ECompleteStatus.BiddingIsEnd;
                }
                if (!IsOpen(model, now))
                {
                    return ECompleteStatus.TimeIsUp;
                }
                // 用户在执行中暂停了竞价；一次性调价（Priority 0）不受暂停限制
                if (task.Task.Priority > 0 && BBidding.GetMBidding(key, model.Biddinguuid)?.BiddingPause == EBiddingPause.Pause)
                {
                    return ECompleteStatus.ExecuteIsSuccess;
                }
                MADPostion postion = GetPostion(model, rule, urls);
                if (postion == null)
                {
                    // The rank query failed in all its tries.
                    return ECompleteStatus.ErrAccountQH360;
                }
                postion.Price = price;
                TheLastADPostion = postion;
                int post = (int)ToPostionType(postion.Postion);
                // Left and right ranks are combined into one scale: left rank 2 gives 2, and when
                // the position type casts to 2, right rank 1 gives 4. No position or a rank of 0
                // gives 0.
                int rank = post == 0 || postion.Ranking <= 0 ? 0 : postion.Ranking + (post == 2 ? LeftPlaces : 0);
                model.CurrentPostion = post;
                // CurrentRank keeps the rank within its side, not the combined rank.
                model.CurrentRank = post == 0 ? 0 : postion.Ranking;
                model.CurrentPrice = price;
                BManager.SetColumns(BBidding.Table(key), EBidding.Biddinguuid, model.Biddinguuid, model,
                    EBidding.CurrentPostion, EBidding.CurrentRank, EBidding.CurrentPrice);
                // Inside the range, the price is kept. The price rises when the keyword is not
                // shown or is ranked worse than end, and falls when it is better than begin.
                // Example: range 2–3 with rank 5 raises the price; rank 1 lowers it.
                double next = rank >= begin && rank <= end ? price : NextPrice(rule, price, rank == 0 || rank > end);
                // Equal means either the target was reached or NextPrice was clamped to the bound
                // it moved toward.
                if (next == price)
                {
                    // 已到目标排名，或已到出价上下限
                    Log(task, start, price, price, post, postion.Ranking);
                    return ECompleteStatus.ExecuteIsSuccess;
                }
                int keywordState = task.KeywordStatus;
                // next and the keyword state are passed by reference, and the values written back
                // become this round's price and status.
                status = bidding.UpdateKeywodPrice(account, model.KeywordId, ref next, ref keywordState, ref quality);
                if (status != ECompleteStatus.Exec)
                {
                    return status;
                }
                task.KeywordStatus = keywordState;
                Log(task, start, price, next, post, postion.Ranking);
                price = next;
                postion.Price = price;
                // Counts the price changes that were sent.
                task.Task.Count++;
                if (sleep.LocalSleep > 0)
                {
                    Thread.Sleep(sleep.LocalSleep);
                }
            }
            // After MaxRounds without reaching the target, the task still reports success.
            return ECompleteStatus.ExecuteIsSuccess;
        }

        /// <summary>
        /// 查询规则地域的排名，失败时等待后重试；仍失败返回空
        /// </summary>
        private MADPostion GetPostion(MBidding model, MBiddingRules rule, List<string> urls)
        {
            for (int i = 0; i < RankTries; i++)
            {
                // The wait applies only before retries, never before the first query.
                if (i > 0 && sleep.ServiceSleep > 0)
                {
                    Thread.Sleep(sleep.ServiceSleep);
                }
                MADPostion postion = bidding.GetADPostionWebManager(model.AccountId, model.Keyword, urls, rule.RivalUrl, rule.Region);
                if (postion != null)
                {
                    return postion;
                }
            }
            return null;
        }

        /// <summary>
        /// 下一轮出价，限制在最低与最高出价之间：稳健出价每轮移动一个步长，快速出价每轮移到与上限或下限的中点
        /// </summary>
        private static double NextPrice(MBiddingRules rule, double price, bool raise)
        {
            double bound = raise ? rule.MaxBid : rule.MinBid;
            // Example raising from 1.00 toward a max of 3.00: Quick moves 1.00 to reach 2.00,
            // while Steady with step 0.10 reaches 1.10.
            double move = rule.Strategy == EBiddingRulesStrategy.Quick ? Math.Abs(bound - price) / 2 : rule.Step;
            // The minimum move of 0.01 ensures progress. At the max of 3.00, next is 3.01 and is
            // clamped back to 3.00, which stops the loop.
            move = Math.Max(move, 0.01);
            double next = Math.Round(raise ? price + move : price - move, 2);
            return Math.Min(Math.Max(next, rule.MinBid), rule.MaxBid);
        }

        private static ADPostion.PostionType ToPostionType(EPostionType postion)
        {
            // Any position other than Left or Right maps to Null, which the round treats as not
            // shown.
            switch (postion)
            {
                case EPostionType.Left:
                    return ADPostion.PostionType.PrimaryPosition;
                case EPostionType.Right:
                    return ADPostion.PostionType.SidePosition;
                default:
                    return ADPostion.PostionType.Null;
            }
        }

        private void Log(MRunTask task, DateTime start, double current, double price, int post, int ranking)
        {
            // AddDate is the task's start time and is shared by all its rounds. Date is the time
            // of this round.
            BTaskLog.Insert(key, new MTaskLog
            {
                Taskuuid = task.Task.Taskuuid,
                AddDate = start,
                Date = DateTime.Now,
                CurrentPrice = current,
                GetPrice = price,
                Post = post,
                Ranking = ranking
            });
        }
        #endregion
    }
}
