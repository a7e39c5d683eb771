/*
 * Saves what a bidding run reports back: keyword state, rank, task status and new tasks.
 * Everything goes to the single BBidding.BiddingKey database, and the dbType parameters are not
 * read. Updates go through SetColumns, which writes only the named columns of matching rows under
 * the table lock and saves afterwards. Initialize resolves tasks that were left in Exec by a
 * previous run.
 */
using System;
using System.Data;
using System.Linq;
using Elrotix.BiddingAd;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Miredor.Common;

namespace Elrotix.Bll.Bidding
{
    /// <summary>
    /// 竞价调度的数据：竞价结果、任务状态、下次任务。竞价数据全程序一个库，dbType 只为与调用方一致。
    /// </summary>
    public static class BManager
    {
        #region 启动
        /// <summary>
        /// 启动时收拾上次退出时仍在执行的任务：竞价已有等待的任务时结束它，否则它重新等待执行
        /// </summary>
        public static void Initialize()
        {
            MyDataTable table = BTask.Table(BBidding.BiddingKey);
            string status = ETask.Status.ToString(), bidding = ETask.Biddinguuid.ToString();
            lock (table.Table)
            {
                DataRow[] rows = table.Select();
                // rows holds the same DataRow objects that the loop changes, so a task reset to
                // None here counts as waiting for later Exec rows. Example: two Exec tasks of one
                // bidding and no None task: the first becomes None and the second becomes
                // TimeIsUp.
                foreach (DataRow row in rows.Where(r => Convert.ToInt32(r[status]) == (int)ECompleteStatus.Exec))
                {
                    bool waiting = rows.Any(r => r[bidding].Equals(row[bidding]) && Convert.ToInt32(r[status]) == (int)ECompleteStatus.None);
                    // Example: bidding B has T1 in Exec and T2 in None, so T1 becomes TimeIsUp.
                    // Without T2, T1 would go back to None and be waiting again.
                    row[status] = (int)(waiting ? ECompleteStatus.TimeIsUp : ECompleteStatus.None);
                }
            }
            LocalDB.Save(table);
        }
        #endregion

        #region 命令
        /// <summary>
        /// 保存一次竞价后的关键词状态、暂停与竞价状态
        /// </summary>
        public static void ICommand_BiddingUpdate(DBType dbType, MBidding model)
        {
            MBidding stored = BBidding.GetMBidding(BBidding.BiddingKey, model.Biddinguuid);
            // 运行期间用户暂停的竞价保持暂停，只有开启竞价才取消暂停
            bool paused = stored != null && stored.BiddingPause == EBiddingPause.Pause;
            // When the bidding is paused, only KeywordStatus is written. Otherwise the pause and
            // status values also come from the model. A missing stored row leaves paused false,
            // and SetColumns then finds no row to change.
            SetColumns(BBidding.Table(BBidding.BiddingKey), EBidding.Biddinguuid, model.Biddinguuid, model,
                paused ? new Enum[] { EBidding.KeywordStatus } : new Enum[] { EBidding.KeywordStatus, EBidding.BiddingPause, EBidding.BiddingStatus });
        }

        /// <summary>
        /// 保存任务的完成状态与结束时间
        /// </summary>
        public static void ICommand_TaskUpdate(DBType dbType, MTask task)
        {
            // Only Status and EndTime change. BeginTime and Priority keep their values from the
            // insert.
            SetColumns(BTask.Table(BBidding.BiddingKey), ETask.Taskuuid, task.Taskuuid, task, ETask.Status, ETask.EndTime);
        }

        /// <summary>
        /// 保存查到的排名：当前位置（0 无排名，1 主位置，2 侧位置）与当前排名
        /// </summary>
        public static void ICommand_RankUpdate(DBType dbType, MBidding model)
        {
            SetColumns(BBidding.Table(BBidding.BiddingKey), EBidding.Biddinguuid, model.Biddinguuid, model, EBidding.CurrentPostion, EBidding.CurrentRank);
        }

        /// <summary>
        /// 新增任务
        /// </summary>
        public static void ICommand_TaskInsert(DBType dbType, MTask task)
        {
            LocalDB.Insert(BTask.Table(BBidding.BiddingKey), task);
        }

        /// <summary>
        /// 把实体的 columns 列写入 keyColumn 等于 uuid 的行并保存
        /// </summary>
        internal static void SetColumns(MyDataTable table, Enum keyColumn, string uuid, object model, params Enum[] columns)
        {
            lock (table.Table)
            {
                foreach (DataRow row in LocalDB.Query(table, LocalDB.Where(keyColumn, uuid), null))
                {
                    // Only the listed column names are copied from the model. For example,
                    // ICommand_RankUpdate copies just CurrentPostion and CurrentRank.
                    LocalDB.SetRow(row, model, columns.Select(c => c.ToString()));
                }
            }
            LocalDB.Save(table);
        }
        #endregion
    }
}
