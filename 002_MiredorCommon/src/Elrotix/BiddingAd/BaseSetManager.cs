/*
 * Queues one-off bid adjustments for single keywords in a chosen region and runs them one at a
 * time on a background thread. BiddingSetManager.SetKeywordTask first registers the keyword in
 * SetKeywordDictionary, keyed by Keyworduuid, and queues it only if that registration succeeds, so
 * a keyword that is already queued or running is dropped. The worker in RunBiddingSetTask takes
 * each item, runs it through BidTemplate using the static Bidding, RegionCode and Sleep settings,
 * removes it from the dictionary and counts the outcome. When no new item arrives within 500 ms,
 * it raises Completed with the batch totals and resets them. If Bidding is not set, every item
 * counts as a failure.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading;
using Elrotix.Bll;
using Elrotix.Bll.Bidding;
using Elrotix.Bll.QH360;
using Elrotix.Common;
using Elrotix.Log;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Elrotix.Model.Enum;
using Elrotix.Model.QH360Data;
using Miredor.Common;

namespace Elrotix.BiddingAd
{
    /// <summary>
    /// 指定关键词在指定地域的一次性调价：排队后由一个工作线程用竞价引擎逐个执行
    /// </summary>
    public static class BaseSetManager
    {
        #region 属性
        /// <summary>
        /// 调价使用的推广平台接口，程序启动时设置
        /// </summary>
        public static InterfaceBidding Bidding { get; set; }

        /// <summary>
        /// 地域名称转为地域代码，程序启动时设置；未设置或转换为空时使用名称本身
        /// </summary>
        public static Func<string, string> RegionCode { get; set; }

        /// <summary>
        /// 调价的等待时间，程序启动时设置；默认不等待
        /// </summary>
        public static MBidSleep Sleep { get; set; }

        /// <summary>
        /// These three instances are shared by every caller through the read-only static properties
        /// below.
        /// </summary>
        private static readonly RunBiddingSetTask runBiddingSetTask = new RunBiddingSetTask();
        private static readonly SetKeywordDictionary setKeywordDictionary = new SetKeywordDictionary();
        private static readonly BiddingSetManager biddingSetManager = new BiddingSetManager();

        /// <summary>
        /// 调价队列的工作线程，及本批的调价个数与结果
        /// </summary>
        public static RunBiddingSetTask RunBiddingSetTask
        {
            get { return runBiddingSetTask; }
        }

        /// <summary>
        /// 排队或执行中的关键词
        /// </summary>
        public static SetKeywordDictionary SetKeywordDictionary
        {
            get { return setKeywordDictionary; }
        }

        /// <summary>
        /// 关键词调价入队
        /// </summary>
        public static BiddingSetManager BiddingSetManager
        {
            get { return biddingSetManager; }
        }
        #endregion

        /// <summary>
        /// 一个关键词的调价
        /// </summary>
        public class SetKeywordModule
        {
            /// <summary>
            /// 账户库
            /// </summary>
            public DBKey DBkey { get; set; }

            public long GroupId { get; set; }

            public string Keyword { get; set; }

            public long KeywordId { get; set; }

            public string Keyworduuid { get; set; }

            /// <summary>
            /// 地域名称
            /// </summary>
            public string Region { get; set; }
        }
    }

    /// <summary>
    /// 排队或执行中的关键词，按关键词标识
    /// </summary>
    public class SetKeywordDictionary
    {
        /// <summary>
        /// A null Keyworduuid is stored under the empty string, so only one such module can be
        /// queued or running at a time.
        /// </summary>
        private readonly ConcurrentDictionary<string, BaseSetManager.SetKeywordModule> keywords = new ConcurrentDictionary<string, BaseSetManager.SetKeywordModule>();

        /// <summary>
        /// 排队或执行中的关键词标识
        /// </summary>
        public ICollection ForzenKeyword
        {
            // ToList takes a snapshot, so callers can enumerate it while the worker adds and
            // removes keys.
            get { return keywords.Keys.ToList(); }
        }

        internal bool Add(BaseSetManager.SetKeywordModule module)
        {
            // TryAdd returns false for a key that is already present. SetKeywordTask relies on
            // this to skip duplicates.
            return keywords.TryAdd(module.Keyworduuid ?? string.Empty, module);
        }

        internal void Remove(BaseSetManager.SetKeywordModule module)
        {
            BaseSetManager.SetKeywordModule removed;
            // Removing a key that is absent does nothing.
            keywords.TryRemove(module.Keyworduuid ?? string.Empty, out removed);
        }
    }

    /// <summary>
    /// 关键词调价入队
    /// </summary>
    public class BiddingSetManager
    {
        /// <summary>
        /// 关键词入队；已在队列或执行中的关键词不重复入队
        /// </summary>
        public void SetKeywordTask(BaseSetManager.SetKeywordModule module)
        {
            // Registration comes before queueing, so two fast calls for the same keyword queue it
            // only once.
            if (BaseSetManager.SetKeywordDictionary.Add(module))
            {
                BaseSetManager.RunBiddingSetTask.Add(module);
            }
        }
    }

    /// <summary>
    /// 调价队列的工作线程。每个关键词用它竞价的规则（地域换为所选地域）执行一次竞价引擎；
    /// 没有竞价或规则的关键词记为失败。队列空时以本批的调价个数与成功个数引发 Completed。
    /// </summary>
    public class RunBiddingSetTask
    {
        #region 字段
        /// <summary>
        /// The collection has no bound and is ordered first in, first out. Take blocks until an
        /// item is available.
        /// </summary>
        private readonly BlockingCollection<BaseSetManager.SetKeywordModule> queue = new BlockingCollection<BaseSetManager.SetKeywordModule>();
        private readonly object syncRoot = new object();
        private Thread worker;
        /// <summary>
        /// count and succeed are only read and written on the worker thread.
        /// </summary>
        private int count;
        private int succeed;
        /// <summary>
        /// 一批中两个关键词之间最多等待的毫秒数
        /// </summary>
        private const int BatchWait = 500;
        #endregion

        #region 事件
        /// <summary>
        /// 一批调价结束时引发（在工作线程上），参数为本批的调价个数与成功个数
        /// </summary>
        public event Action<int, int> Completed;
        #endregion

        #region 方法
        /// <summary>
        /// 启动工作线程（只启动一次）
        /// </summary>
        public void InitTaskQueue()
        {
            // The lock makes concurrent Add calls start a single thread. Because the thread runs
            // in the background, it does not keep the process alive.
            lock (syncRoot)
            {
                if (worker == null)
                {
                    worker = new Thread(Work) { IsBackground = true, Name = "BiddingSetTask" };
                    worker.Start();
                }
            }
        }

        internal void Add(BaseSetManager.SetKeywordModule module)
        {
            // The item is queued before the thread is ensured, so the first Add both queues its
            // item and starts the worker.
            queue.Add(module);
            InitTaskQueue();
        }

        private void Work()
        {
            // Blocks until the first keyword is queued.
            BaseSetManager.SetKeywordModule module = queue.Take();
            while (true)
            {
                bool ok = false;
                try
                {
                    // An exception from Run is logged and counted as a failure, so the loop keeps
                    // running.
                    ok = Run(module);
                }
                catch (Exception ex)
                {
                    MyLog.BiddingAd.Print.Error("关键词调价出错" + module.KeywordId, ex);
                }
                count++;
                if (ok)
                {
                    succeed++;
                }
                // The key is removed only after the run, so the same keyword can be queued again
                // once it finishes. Repeats sent while it runs are dropped.
                BaseSetManager.SetKeywordDictionary.Remove(module);
                // 调价窗口逐个加入关键词：稍等仍没有新词，这一批才算结束
                if (!queue.TryTake(out module, BatchWait))
                {
                    // The totals are copied before the reset. Example: three keywords arrive less
                    // than 500 ms apart and two of them succeed, giving Completed(3, 2).
                    int batch = count, done = succeed;
                    count = 0;
                    succeed = 0;
                    try
                    {
                        // Handlers run on the worker thread. Their exceptions are logged so that
                        // the loop survives them.
                        Action<int, int> handler = Completed;
                        if (handler != null)
                        {
                            handler(batch, done);
                        }
                    }
                    catch (Exception ex)
                    {
                        MyLog.BiddingAd.Print.Error("调价完成通知出错", ex);
                    }
                    // Blocks until the next batch starts.
                    module = queue.Take();
                }
            }
        }

        /// <summary>
        /// 执行一个关键词：取它的竞价与规则，记一个执行中的任务，执行后保存任务状态与新价格
        /// </summary>
        private static bool Run(BaseSetManager.SetKeywordModule module)
        {
            // Bidding and task data come from the single BiddingKey store, not from module.DBkey.
            DBKey key = BBidding.BiddingKey;
            // Selects the first bidding row for the keyword id. When DBkey is given, the row's
            // AccountID must also equal DBkey.Key.
            DataRow row = LocalDB.Query(BBidding.Table(key), LocalDB.Where(EBidding.KeywordId, module.KeywordId), null)
                .FirstOrDefault(r => module.DBkey == null || r[EBidding.AccountID.ToString()].ToString() == module.DBkey.Key);
            // Nothing is written when the keyword has no bidding row or no platform interface is
            // set.
            if (row == null || BaseSetManager.Bidding == null)
            {
                return false;
            }
            MBidding bidding = LocalDB.ToModel<MBidding>(row);
            MBiddingRules rule = BBiddingRules.GetMBiddingRules(key, bidding.Biddinguuid);
            if (rule == null)
            {
                return false;
            }
            // A null or empty code falls back to the region name itself.
            string code = BaseSetManager.RegionCode == null ? null : BaseSetManager.RegionCode(module.Region);
            rule.Region = string.IsNullOrEmpty(code) ? module.Region : code;
            // 一次性调价即刻执行，不受竞价的日期与时段限制
            bidding.OptHours = null;
            // With EndDate at MaxValue, the engine's per-round end-date check never stops this
            // run.
            bidding.EndDate = DateTime.MaxValue;
            DateTime now = DateTime.Now;
            // Priority 0 lets the engine skip its pause check. Begin and end times both start at
            // now.
            MTask task = new MTask { Taskuuid = MyTools.NewGuid(), Biddinguuid = bidding.Biddinguuid, Status = ECompleteStatus.Exec, BeginTime = now, EndTime = now, Priority = 0 };
            MyDataTable tasks = BTask.Table(key);
            // GetRunBidTask locks the same table, so the check for a running task and the insert
            // below cannot interleave with it.
            lock (tasks.Table)
            {
                // 同一竞价正在执行时不调价
                if (BTask.GetTaskuuidByBiddinguuid(key, bidding.Biddinguuid).Any(t => t.Status == ECompleteStatus.Exec))
                {
                    // Returns before inserting anything, so the task that is already running is
                    // left untouched.
                    return false;
                }
                // Inserted with status Exec, which makes GetRunBidTask skip other tasks of this
                // bidding while this one runs.
                LocalDB.Insert(tasks, task);
            }
            BidTemplate template = new BidTemplate(key.Type, BaseSetManager.Bidding, BaseSetManager.Sleep);
            // RunBidTask catches its own exceptions and turns them into a status.
            task.Status = template.RunBidTask(new MRunTask { Bidding = bidding, Rule = rule, Task = task, KeywordStatus = bidding.KeywordStatus });
            task.EndTime = DateTime.Now;
            // Saves the final status and end time of the task.
            BManager.ICommand_TaskUpdate(key.Type, task);
            // The keyword is written only if its price changed and its account store is known.
            // Example: original 1.20, last 1.50 saves Price and PriceBackup as 1.50.
            if (template.TheLastADPostion != null && template.TheLastADPostion.Price != template.OriginalPrice && module.DBkey != null)
            {
                double price = template.TheLastADPostion.Price;
                BKeyWord.Update(module.DBkey, new MKeyWord { KeyWorduuid = module.Keyworduuid, Price = price, PriceBackup = price, PriceTag = QH360Enum.ColumnState.Not }, null, true);
            }
            // Any other final status, such as TimeIsUp, counts as a failure for the batch.
            return task.Status == ECompleteStatus.ExecuteIsSuccess;
        }
        #endregion
    }
}
