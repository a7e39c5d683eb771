/*
 * Biddings, their rules and their tasks are stored in LocalDB tables addressed by a DBKey, with
 * save, status and delete operations on top. Saves hold a lock on the underlying DataTable while
 * rows are queried and changed, then write to disk after the lock is released. Pausing and
 * starting update the stored rows first and then the in-memory monitor list in BTask.
 * BBiddingRules looks up rules and builds a one-row view that merges a bidding, its rules and its
 * latest task status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elrotix.BiddingAd;
using Elrotix.Bll.QH360;
using Elrotix.Common;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Elrotix.Model.QH360Data;
using Miredor.Common;

namespace Elrotix.Bll.Bidding
{
    /// <summary>
    /// 关键词竞价。竞价数据全程序一个库，行带账户ID。
    /// </summary>
    public static class BBidding
    {
        /// <summary>
        /// 竞价库
        /// </summary>
        public static readonly DBKey BiddingKey = new DBKey { Type = DBType.Bidding, Key = DBType.API.ToString() };

        public static MyDataTable Table(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(EBidding), typeof(MBidding));
        }

        /// <summary>
        /// 按标识取竞价；没有时返回空
        /// </summary>
        public static MBidding GetMBidding(DBKey key, string biddinguuid)
        {
            // Only the first matching row is used. Any further rows with the same uuid are
            // ignored.
            DataRow row = LocalDB.Query(Table(key), LocalDB.Where(EBidding.Biddinguuid, biddinguuid), null).FirstOrDefault();
            return row == null ? null : LocalDB.ToModel<MBidding>(row);
        }

        /// <summary>
        /// 保存竞价与它的规则：已有的改写全部列，没有的新增；竞价等待执行的任务删除，第一个任务由调用方新建
        /// </summary>
        public static void Save(DBKey key, MBidding bidding, MBiddingRules rules)
        {
            // Rules are matched by rules.Biddinguuid, not bidding.Biddinguuid, so the caller must
            // give both the same value to keep them linked.
            Save(Table(key), EBidding.Biddinguuid, bidding.Biddinguuid, bidding);
            Save(BBiddingRules.Table(key), EBiddingRules.Biddinguuid, rules.Biddinguuid, rules);
            // Removes every task of this bidding that is still in None (-1). Tasks that have run,
            // or are running, stay as history.
            LocalDB.Delete(BTask.Table(key), row => row[ETask.Biddinguuid.ToString()].ToString() == bidding.Biddinguuid
                && Convert.ToInt32(row[ETask.Status.ToString()]) == (int)ECompleteStatus.None);
        }

        private static void Save(MyDataTable table, Enum keyColumn, string uuid, object model)
        {
            // The lock covers both the query and the row writes, so concurrent saves to the same
            // table do not interleave. The disk save happens after the lock is released.
            lock (table.Table)
            {
                List<DataRow> rows = LocalDB.Query(table, LocalDB.Where(keyColumn, uuid), null);
                // With no row for the key, the model is inserted and the method returns before the
                // explicit LocalDB.Save below.
                if (rows.Count == 0)
                {
                    LocalDB.Insert(table, model);
                    return;
                }
                foreach (DataRow row in rows)
                {
                    // A null column list makes SetRow rewrite every column. Each row carrying this
                    // key gets the same values.
                    LocalDB.SetRow(row, model, null);
                }
            }
            LocalDB.Save(table);
        }

        /// <summary>
        /// 计划下有竞价的推广组，名称取当前账户的推广组
        /// </summary>
        public static List<PriceGroupModel> GetQH360OptimizationGroupsTree(DBKey key, string planUuid)
        {
            // Group names come from the current account's structure database whatever key is
            // passed, and biddings are filtered to the current account ID.
            DBKey accountKey = AppData.GetCurrentKey();
            DataTable groups = BGroup.GetGroupsTable(accountKey, planUuid, null);
            // Example: three biddings in plan P for groups 7, 7 and 9 give two entries. A group
            // missing from the account's table keeps its ID as its name.
            return LocalDB.Query(Table(key), LocalDB.Where(EBidding.CampaignId, planUuid), null)
                .Where(row => row[EBidding.AccountID.ToString()].ToString() == accountKey.Key)
                .Select(row => row[EBidding.GroupId.ToString()].ToString())
                .Distinct()
                .Select(id =>
                {
                    // groups.Select() runs again for each distinct group ID, scanning the
                    // account's whole group table each time.
                    DataRow group = groups.Select().FirstOrDefault(g => g[EGroup.GroupId.ToString()].ToString() == id);
                    return new PriceGroupModel { Uuid = id, GroupName = group == null ? id : group[EGroup.GroupName_CN.ToString()].ToString() };
                })
                .ToList();
        }

        #region 状态
        /// <summary>
        /// 开启竞价：取消暂停，没有待执行的任务时新建一个立即开始的任务
        /// </summary>
        public static void BiddingActive(DBKey key, string[] biddinguuids)
        {
            // Rows are set to Start and WaitStart before tasks are checked, and the monitor list
            // is updated inside SetPause.
            SetPause(key, biddinguuids, EBiddingPause.Start, EBiddingStatus.WaitStart);
            MyDataTable tasks = BTask.Table(key);
            foreach (string uuid in biddinguuids)
            {
                // A bidding that already has a task in None keeps it, so calling this again does
                // not add a second waiting task.
                bool waiting = LocalDB.Query(tasks, LocalDB.Where(ETask.Biddinguuid, uuid), null)
                    .Any(row => (int)row[ETask.Status.ToString()] == (int)ECompleteStatus.None);
                if (!waiting)
                {
                    // The new task starts now and ends one day later with priority 1. For example,
                    // a bidding activated at 09:00 gets a window that ends at 09:00 the next day.
                    DateTime now = DateTime.Now;
                    LocalDB.Insert(tasks, new MTask
                    {
                        Taskuuid = MyTools.NewGuid(),
                        Biddinguuid = uuid,
                        Status = ECompleteStatus.None,
                        BeginTime = now,
                        EndTime = now.AddDays(1),
                        Priority = 1
                    });
                }
            }
        }

        /// <summary>
        /// 暂停竞价
        /// </summary>
        public static void BiddingPause(DBKey key, string[] biddinguuids)
        {
            SetPause(key, biddinguuids, EBiddingPause.Pause, EBiddingStatus.LocalPause);
        }

        private static void SetPause(DBKey key, string[] biddinguuids, EBiddingPause pause, EBiddingStatus status)
        {
            MyDataTable table = Table(key);
            lock (table.Table)
            {
                // Scans the whole table once for all uuids. A uuid with no row is skipped without
                // error.
                foreach (DataRow row in table.Table.Rows.Cast<DataRow>().Where(r => biddinguuids.Contains(r[EBidding.Biddinguuid.ToString()].ToString())))
                {
                    row[EBidding.BiddingPause.ToString()] = (int)pause;
                    row[EBidding.BiddingStatus.ToString()] = (int)status;
                }
            }
            LocalDB.Save(table);
            // The monitor list is changed only after the table is saved, one uuid at a time.
            foreach (string uuid in biddinguuids)
            {
                BTask.UpdateTaskALLStateAndPause(uuid, status, pause);
            }
        }

        /// <summary>
        /// 删除竞价及其规则、任务和任务日志
        /// </summary>
        public static void DelectByBiddinguuid(DBKey key, string[] biddinguuids, string extra)
        {
            // One column name serves every table here, so the task, rules and bidding filters
            // depend on their enums sharing the name Biddinguuid.
            string bidding = EBidding.Biddinguuid.ToString();
            // Task IDs are collected first because logs point to tasks rather than biddings, and
            // the tasks themselves are deleted next.
            string[] taskuuids = LocalDB.Query(BTask.Table(key), null, null)
                .Where(row => biddinguuids.Contains(row[bidding].ToString()))
                .Select(row => row[ETask.Taskuuid.ToString()].ToString()).ToArray();
            // Deletes run child to parent: logs, tasks, rules, then biddings.
            LocalDB.Delete(BTaskLog.Table(key), row => taskuuids.Contains(row[ETaskLog.Taskuuid.ToString()].ToString()));
            LocalDB.Delete(BTask.Table(key), row => biddinguuids.Contains(row[bidding].ToString()));
            LocalDB.Delete(BBiddingRules.Table(key), row => biddinguuids.Contains(row[bidding].ToString()));
            LocalDB.Delete(Table(key), row => biddinguuids.Contains(row[bidding].ToString()));
            // Takes the same lock on the list that BTask uses. ToList copies the matches so
            // removing items does not disturb the enumeration.
            lock (BTask.TaskList)
            {
                foreach (MTaskAll item in BTask.TaskList.Where(t => biddinguuids.Contains(t.Biddinguuid)).ToList())
                {
                    BTask.TaskList.Remove(item);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 竞价规则
    /// </summary>
    public static class BBiddingRules
    {
        public static MyDataTable Table(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(EBiddingRules), typeof(MBiddingRules));
        }

        /// <summary>
        /// 竞价的规则；没有时返回空
        /// </summary>
        public static MBiddingRules GetMBiddingRules(DBKey key, string biddinguuid)
        {
            DataRow row = LocalDB.Query(Table(key), LocalDB.Where(EBiddingRules.Biddinguuid, biddinguuid), null).FirstOrDefault();
            return row == null ? null : LocalDB.ToModel<MBiddingRules>(row);
        }

        /// <summary>
        /// 竞价、规则与最近任务状态合成一行的表；没有该竞价时为空表
        /// </summary>
        public static DataTable GetBidinginf(DBKey key, string biddinguuid)
        {
            MyDataTable bidding = BBidding.Table(key);
            // The result starts with the bidding's own columns and every row that matches the
            // uuid.
            DataTable result = LocalDB.ToTable(bidding, LocalDB.Query(bidding, LocalDB.Where(EBidding.Biddinguuid, biddinguuid), null));
            DataTable rules = Table(key).Table;
            // Rule columns whose names the bidding already has, such as the uuid, are not added
            // again. They are later overwritten with the rule's value.
            foreach (DataColumn column in rules.Columns)
            {
                if (!result.Columns.Contains(column.ColumnName))
                {
                    result.Columns.Add(column.ColumnName, column.DataType);
                }
            }
            // Status is added even to an empty result, so callers always get the same set of
            // columns.
            result.Columns.Add(ETask.Status.ToString(), typeof(int));
            if (result.Rows.Count == 0)
            {
                return result;
            }
            // Only the first row is filled in. Any duplicate bidding rows keep empty rule and
            // status fields.
            DataRow row = result.Rows[0];
            DataRow rule = LocalDB.Query(Table(key), LocalDB.Where(EBiddingRules.Biddinguuid, biddinguuid), null).FirstOrDefault();
            if (rule != null)
            {
                foreach (DataColumn column in rules.Columns)
                {
                    row[column.ColumnName] = rule[column];
                }
            }
            MTask task = BTask.GetTaskuuidByBiddinguuid(key, biddinguuid).FirstOrDefault();
            // GetTaskuuidByBiddinguuid puts the newest BeginTime first, so this is the latest
            // task, which may be a waiting one. No task at all reads as None.
            row[ETask.Status.ToString()] = task == null ? (int)ECompleteStatus.None : (int)task.Status;
            return result;
        }
    }
}
