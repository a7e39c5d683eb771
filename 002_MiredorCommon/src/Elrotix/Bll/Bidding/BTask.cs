/*
 * Reads and lists bidding tasks and task logs from LocalDB, and keeps the shared monitor list.
 * Tasks are fetched with the newest BeginTime first, and GetLastRunTask, GetTaskAll and
 * BBiddingRules rely on that order to pick the latest one. GetTaskAll rebuilds the list under a
 * lock on the collection itself. That is the same lock BBidding takes when removing items and
 * UpdateTaskALLStateAndPause takes when searching. BTaskLog stores one row per bidding round and
 * returns them by date.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Elrotix.BiddingAd;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Miredor.Common;

namespace Elrotix.Bll.Bidding
{
    /// <summary>
    /// 竞价任务
    /// </summary>
    public static class BTask
    {
        /// <summary>
        /// One instance for the whole process. Refreshes clear and refill it, so anyone holding the
        /// reference sees the changes.
        /// </summary>
        private static readonly ObservableCollection<MTaskAll> taskList = new ObservableCollection<MTaskAll>();

        /// <summary>
        /// 竞价监控列表，GetTaskAll 原地刷新
        /// </summary>
        public static ObservableCollection<MTaskAll> TaskList
        {
            get { return taskList; }
        }

        public static MyDataTable Table(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(ETask), typeof(MTask));
        }

        /// <summary>
        /// 正在执行的任务数
        /// </summary>
        public static int GetTaskCount(DBKey key)
        {
            // Counts tasks in Exec across every bidding in the key's database.
            return LocalDB.Query(Table(key), LocalDB.Where(ETask.Status, ECompleteStatus.Exec), null).Count;
        }

        /// <summary>
        /// 竞价的任务，最近开始的在前
        /// </summary>
        public static List<MTask> GetTaskuuidByBiddinguuid(DBKey key, string biddinguuid)
        {
            // Newest BeginTime first, so FirstOrDefault on this list gives the latest task, which
            // may be the waiting one.
            List<SqlSort> sorts = new List<SqlSort> { new SqlSort { ColumnName = ETask.BeginTime.ToString(), Order = Order.DESC } };
            return LocalDB.Query(Table(key), LocalDB.Where(ETask.Biddinguuid, biddinguuid), sorts).Select(LocalDB.ToModel<MTask>).ToList();
        }

        /// <summary>
        /// 竞价最近执行过的任务（跳过等待执行的下次任务）；没有时返回空
        /// </summary>
        public static MTask GetLastRunTask(DBKey key, string biddinguuid)
        {
            // Example: a task begun at 10:00 that is still in None and one begun at 08:00 in
            // TimeIsUp return the 08:00 task.
            return GetTaskuuidByBiddinguuid(key, biddinguuid).FirstOrDefault(t => t.Status != ECompleteStatus.None);
        }

        /// <summary>
        /// 按竞价的条件和排序刷新监控列表：每个竞价一行，带它最近的任务
        /// </summary>
        public static void GetTaskAll(DBKey key, List<SqlWhere> wheres, List<SqlSort> sorts)
        {
            // All queries run before the lock is taken, so the list is locked only for the swap.
            List<MTaskAll> rows = LocalDB.Query(BBidding.Table(key), wheres, sorts).Select(row =>
            {
                MBidding bidding = LocalDB.ToModel<MBidding>(row);
                // The Taskuuid shown is the newest task's, which may be the waiting one. It is
                // null when the bidding has no tasks.
                MTask task = GetTaskuuidByBiddinguuid(key, bidding.Biddinguuid).FirstOrDefault();
                return new MTaskAll
                {
                    Taskuuid = task == null ? null : task.Taskuuid,
                    Biddinguuid = bidding.Biddinguuid,
                    ServiceId = bidding.ServiceId,
                    CampaignId = bidding.CampaignId,
                    GroupId = bidding.GroupId,
                    KeywordId = bidding.KeywordId,
                    Keyword = bidding.Keyword,
                    Ways = bidding.Ways,
                    BiddingPause = bidding.BiddingPause,
                    BiddingStatus = bidding.BiddingStatus,
                    CurrentPostion = bidding.CurrentPostion,
                    CurrentRank = bidding.CurrentRank,
                    CurrentPrice = bidding.CurrentPrice
                };
            }).ToList();
            lock (taskList)
            {
                // Cleared and refilled in place rather than replaced, so the TaskList reference
                // stays valid.
                taskList.Clear();
                foreach (MTaskAll item in rows)
                {
                    taskList.Add(item);
                }
            }
        }

        /// <summary>
        /// 监控列表中该竞价的状态与暂停
        /// </summary>
        public static void UpdateTaskALLStateAndPause(string biddinguuid, EBiddingStatus status, EBiddingPause pause)
        {
            MTaskAll[] items;
            // 竞价线程调用时界面可能正在刷新列表
            lock (taskList)
            {
                // Matches are copied out under the lock, and the properties are set after the lock
                // is released.
                items = taskList.Where(t => t.Biddinguuid == biddinguuid).ToArray();
            }
            foreach (MTaskAll item in items)
            {
                item.BiddingStatus = status;
                item.BiddingPause = pause;
            }
        }
    }

    /// <summary>
    /// 任务日志
    /// </summary>
    public static class BTaskLog
    {
        public static MyDataTable Table(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(ETaskLog), typeof(MTaskLog));
        }

        /// <summary>
        /// 任务的日志，按轮次先后
        /// </summary>
        public static DataTable GetTableByTaskuuid(DBKey key, string taskuuid)
        {
            MyDataTable table = Table(key);
            // Ascending Date lists the rounds oldest first.
            List<SqlSort> sorts = new List<SqlSort> { new SqlSort { ColumnName = ETaskLog.Date.ToString(), Order = Order.ASC } };
            return LocalDB.ToTable(table, LocalDB.Query(table, LocalDB.Where(ETaskLog.Taskuuid, taskuuid), sorts));
        }

        /// <summary>
        /// 记一轮出价
        /// </summary>
        public static void Insert(DBKey key, MTaskLog log)
        {
            LocalDB.Insert(Table(key), log);
        }
    }
}
