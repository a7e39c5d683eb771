/*
 * Schedules and runs bidding tasks in two separate lanes, each driven by a one-shot
 * System.Threading.Timer that re-arms itself after every tick. On each tick a lane compares its
 * running-task count with its limit and asks BidTemplate.GetRunBidTask for one runnable task of
 * its bidding ways. If it gets one, it bumps the count and hands the task to the thread pool.
 * RunTaskThreadPoolCallback runs the bid, writes back bidding and task state, may insert the next
 * task and may sync the returned price. It then frees the lane's slot, which it picks from the
 * bool stored in the task's Tag. Initialize must be called once after construction to start both
 * lanes.
 */
using System;
using System.Threading;
using Elrotix.Model;
using Elrotix.BiddingAd;
using Elrotix.Model.Bidding;
using Elrotix.Bll.Bidding;
using Elrotix.Model.QH360Data;
using Elrotix.Log;

namespace Miredor.SoftWare.QH360.BiddingManager
{
    /// <summary>
    /// 多账户调度
    /// </summary>
    public class BidManager
    {

        /// <summary>
        /// Database target passed to every BidTemplate and BManager call; the constructor fixes it
        /// to QH360.
        /// </summary>
        private DBType dbType;
        /// <summary>
        /// 推广管理（任务创建调度器）
        /// </summary>
        private Timer TimerCreateTask;
        /// <summary>
        /// 推广管理，执行竞价。（任务的执行调度器）
        /// </summary>
        private Timer TimerRunTask;


        /// <summary>
        /// Maximum number of default-lane tasks allowed in flight at once; the constructor sets it
        /// to 30.
        /// </summary>
        private int LimitTask_DefaultRule;

        /// <summary>
        /// Same cap for the real-time lane, also 30; the two lanes count separately, so up to 60
        /// tasks can run together.
        /// </summary>
        private int LimitTask_RealRule;

        /// <summary>
        /// 当前执行的任务数。
        /// </summary>
        private int RunningTask_DefaultRule;
        /// <summary>
        /// 当前实时竞价任务数
        /// </summary>
        private int RunningTask_RealRule;


        private DateTime PauseTime;

        /// <summary>
        /// Initialize starts both timers: the default rule and the real-time rule.
        /// </summary>
        public BidManager()
        {
            // The constructor only sets fields; no timer exists and nothing runs until Initialize
            // is called.
            this.dbType = DBType.QH360;
            this.LimitTask_DefaultRule = 30;
            this.LimitTask_RealRule = 30;
            this.PauseTime = DateTime.Now;
        }

        public void Initialize()
        {
            // BManager is initialized before the timers are created, because both timers fire at
            // due time 0.
            BManager.Initialize();
            //任务调度周期用默认规则
            TimerCreateTask = new Timer(new TimerCallback(TimerCreateTask_CallBack), false, 0, Timeout.Infinite);
            TimerRunTask = new Timer(new TimerCallback(TimerRunTask_CallBack), true, 0, Timeout.Infinite);
        }

        private void TimerCreateTask_CallBack(object state)
        {
            // Delay in milliseconds before the next tick; it stays 1 when a task was queued or an
            // exception was thrown, so the lane polls again almost at once.
            int num = 1;
            try
            {
                // The count only rises in this callback and only falls in
                // RunTaskThreadPoolCallback.
                if ((this.RunningTask_DefaultRule >= LimitTask_DefaultRule))
                {
                    //当前运行中的任务达到上限时，等待0.5秒
                    num = 500;
                    return;
                }
                //获取当前可执行的任务。这些任务是：目前时间有可运行的竞价帐户，在竞价开启，暂停时间不是24。
                MRunTask runTask = BidTemplate.GetRunBidTask(dbType, new EBiddingWays[] { EBiddingWays.Days, default(EBiddingWays) });
                if ((runTask == null))
                {
                    //如果没有找到可运行的任务，则等待三秒，再看有没有可运行的任务
                    num = 3000;
                    return;
                }
                //已运行任务加一
                Interlocked.Increment(ref RunningTask_DefaultRule);
                // Tag false marks a default-lane task; RunTaskThreadPoolCallback reads it to
                // decrement the matching counter.
                runTask.Tag = false;
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(RunTaskThreadPoolCallback), runTask);
            }
            catch (Exception ext)
            {
                MyLog.BiddingAd.Print.Error("创建账户竞价任务" ,ext);
            }
            finally
            {
                // Runs after a queued task, an early return or an exception alike, so the timer is
                // re-armed each time: 500 ms at the limit, 3000 ms when no task is found,
                // otherwise 1 ms.
                TimerCreateTask.Change(num, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Real-time lane: same flow as TimerCreateTask_CallBack, but with its own counter, a 1000
        /// ms back-off at the limit, and the ways (EBiddingWays)(-1) and (EBiddingWays)(-2).
        /// </summary>
        private void TimerRunTask_CallBack(object state)
        {
            int num = 1;
            try
            {
                if ((this.RunningTask_RealRule >= LimitTask_RealRule))
                {
                    //当前运行中的。任务大于30时，等待1秒
                    num = 1000;
                    return;
                }
                //获取当前可执行的任务。这些任务是：目前时间有可运行的竞价帐户，在竞价开启，暂停时间不是24。
                MRunTask runTask = BidTemplate.GetRunBidTask(dbType, new EBiddingWays[] { (EBiddingWays)(-1), (EBiddingWays)(-2) });
                if ((runTask == null))
                {
                    //如果没有找到可运行的任务，则等待三秒，再看有没有可运行的任务
                    num = 3000;
                    return;
                }
                //已运行任务加一
                Interlocked.Increment(ref RunningTask_RealRule);
                // Tag true routes the final decrement to RunningTask_RealRule.
                runTask.Tag = true;
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(RunTaskThreadPoolCallback), runTask);
            }
            catch (Exception ext)
            {
                MyLog.BiddingAd.Print.Error("创建账户竞价任务", ext);
            }
            finally
            {
                TimerRunTask.Change(num, Timeout.Infinite);
            }
        }

        private void RunTaskThreadPoolCallback(object state)
        {
            MRunTask runTask = (MRunTask)state;
            try
            {
                // Each task gets its own BidTemplate; both the local and the service sleep come
                // from the ChangeInterval setting.
                BidTemplate templateBidding = new BidTemplate(dbType, new BiddingQH360Instance(), new MBidSleep()
                {   
                    LocalSleep = Properties.Settings.Default.ChangeInterval,
                    ServiceSleep = Properties.Settings.Default.ChangeInterval
                });
                // The returned completion status drives the bidding status, the task status and
                // whether the run counts as successful.
                ECompleteStatus completedStatus = templateBidding.RunBidTask(runTask);
                MBidding model = new MBidding();
                model.Biddinguuid = templateBidding.RunTask.Bidding.Biddinguuid;
                model.KeywordStatus = templateBidding.RunTask.KeywordStatus;
                // Only for EBiddingWays.Days or the way cast from -1 is the pause set to
                // (EBiddingPause)1, which also skips creating the next task below.
                if ((templateBidding.RunTask.Bidding.Ways == EBiddingWays.Days) || templateBidding.RunTask.Bidding.Ways == (EBiddingWays)(-1))
                {
                    //模式：按日。暂停时间由任务返回的状态值决定
                    model.BiddingPause = (EBiddingPause)1;
                }
                EBiddingStatus biddingStatus = EBiddingStatus.Normal;
                // Maps the completion status: ExecuteIsSuccess to Normal, TimeIsUp to DayEnd,
                // BiddingIsEnd to End, and any other value to WaitStart.
                switch (completedStatus)
                {
                    case ECompleteStatus.ExecuteIsSuccess:
                        biddingStatus = EBiddingStatus.Normal;
                        break;
                    case ECompleteStatus.TimeIsUp:
                        biddingStatus = EBiddingStatus.DayEnd;
                        break;
                    case ECompleteStatus.BiddingIsEnd:
                        biddingStatus = EBiddingStatus.End;
                        break;
                    default:
                        biddingStatus = EBiddingStatus.WaitStart;
                        break;
                }
                model.BiddingStatus = biddingStatus;
                BManager.ICommand_BiddingUpdate(dbType, model);

                //更新推广暂停时间。（24小时制）
                // 显示保存的暂停与状态：运行期间用户暂停的竞价保持暂停
                MBidding stored = BBidding.GetMBidding(BBidding.BiddingKey, model.Biddinguuid) ?? model;
                BTask.UpdateTaskALLStateAndPause(runTask.Bidding.Biddinguuid, stored.BiddingStatus, stored.BiddingPause);
                //更新任务状态
                MTask task = new MTask();
                task.Taskuuid = runTask.Task.Taskuuid;
                task.Status = completedStatus;
                task.EndTime = DateTime.Now;
                // The finished task is closed with its completion status and the current time as
                // its end.
                BManager.ICommand_TaskUpdate(dbType, task);
                // A follow-up task is created only while the model's pause value equals
                // (EBiddingPause)0.
                if (model.BiddingPause ==(EBiddingPause)0)
                {
                    //创建下次任务
                    MTask task2 = new MTask();
                    //任务时间间隔是任务执行完成后的时间加上调度周期
                    DateTime? dt = DateTime.Now.AddMinutes((double)templateBidding.RunTask.Rule.ScheduleInterval);
                    //在实时竞价的开启时段内。获取下一次开启时间
                    if ((templateBidding.RunTask.Bidding.OptHours != null))
                    {
                        // The candidate time is now plus ScheduleInterval minutes, e.g. 14:00 plus
                        // 10 gives 14:10. With opening hours set, GetBeginTime moves it within the
                        // bidding's start and end dates and may return null, in which case no next
                        // task is inserted.
                        dt = templateBidding.RunTask.Bidding.OptHours.GetBeginTime(templateBidding.RunTask.Bidding.StartDate, templateBidding.RunTask.Bidding.EndDate, (DateTime)dt.Value);
                    }
                    else
                    {
                        task2.BeginTime = (DateTime)dt.Value;
                    }

                    if (dt.HasValue)
                    {
                        // The new task has count 0, priority 1 and status None, and is valid for
                        // one day from its begin time, e.g. 14:10 today to 14:10 tomorrow.
                        task2.Taskuuid = Elrotix.Common.MyTools.NewGuid();
                        task2.Biddinguuid = templateBidding.RunTask.Bidding.Biddinguuid;
                        task2.Count = 0;
                        task2.BeginTime = (DateTime)dt.Value;
                        task2.EndTime = task2.BeginTime.AddDays(1);
                        task2.Priority = 1;
                        task2.Status = ECompleteStatus.None;
                        BManager.ICommand_TaskInsert(dbType, task2);
                    }
                }

                if ((templateBidding.TheLastADPostion != null) )
                {
                    double backPrice = templateBidding.TheLastADPostion.Price;
                    // The local keyword is synced only when the returned price changed and is at
                    // least 0.3. For example, original 1.20 and returned 1.05 set both Price and
                    // PriceBackup to 1.05, while 0.25 or an unchanged 1.20 is skipped.
                    if ((backPrice != templateBidding.OriginalPrice) && (backPrice >= 0.3))
                    { 
                        //采用返回的价格更新本地列表
                        Elrotix.Model.DBKey key = new Elrotix.Model.DBKey()
                        {
                            Key = runTask.Bidding.AccountId.ToString(),
                            Type = Elrotix.Model.DBType.QH360
                        };
                        // Looks the keyword up under the bidding's account id; if it is missing
                        // locally, nothing is written.
                        MKeyWord keyword = Elrotix.Bll.QH360.BKeyWord.GetMKeyWord(key, runTask.Bidding.KeywordId, new EKeyWord[1]);
                        if ((keyword != null))
                        {
                            Elrotix.Bll.QH360.BKeyWord.Update(key, new MKeyWord()
                            {
                                KeyWorduuid = keyword.KeyWorduuid,
                                Price = backPrice,
                                PriceBackup = backPrice,
                                PriceTag = Elrotix.Model.Enum.QH360Enum.ColumnState.Not
                            }, null, true);
                        }
                    }
                }
            }
            catch (Exception ext)
            {
                // Failures are only logged; any bidding or task state written before the exception
                // stays as written.
                MyLog.BiddingAd.Print.Error("执行账户竞价任务", ext);
            }
            finally
            {
                // Releases the slot taken by whichever scheduler queued this task, also when
                // anything above throws.
                if ((bool)runTask.Tag == true)
                {
                    Interlocked.Decrement(ref this.RunningTask_RealRule);
                }
                else
                {
                    Interlocked.Decrement(ref this.RunningTask_DefaultRule);
                }
            }
        }
    }
}
