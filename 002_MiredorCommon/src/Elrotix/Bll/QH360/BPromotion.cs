/*
 * Manages the local copy of an account's structure and syncs it with the QH360 API. Each kind is a
 * column enum: Table, UuidColumn, IdColumn and NameColumn derive table and column names from it,
 * and Kinds fixes the parent-before-child order that Copy, DeleteNewChildren and Upload rely on.
 * Download replaces all four tables and accepts them as the baseline. Local edits then change rows
 * and their OnlineType, which Restore undoes through RejectChanges and Upload sends and accepts
 * row by row. The report methods pull keyword statistics and either sum them into the keyword
 * table or write a CSV.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Elrotix.API.QH360.Common;
using Elrotix.API.QH360.SDK.API;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Bll.ImportExport;
using Elrotix.Common;
using Elrotix.Model;
using Elrotix.Model.Enum;
using Elrotix.Model.ImportExport;
using Elrotix.Model.QH360Data;
using Elrotix.Model.QH360Data.Search;
using Miredor.BLL;
using Miredor.Common;
using Miredor.Model;

namespace Elrotix.Bll.QH360
{
    /// <summary>
    /// 推广管理：账户结构的下载、本地修改（复制、粘贴、删除、还原）、上传，关键词报表和令牌刷新。
    /// 结构的种类用列枚举表示：EPlan、EGroup、EKeyWord、ECreative。行的标识（uuid）下载时为它的360 ID，
    /// 新增的行为新的 GUID、360 ID 为 0，上传成功后换成新的 ID。
    /// </summary>
    public static class BPromotion
    {
        #region 种类
        /// <summary>
        /// 报表级别（报表对话框的报告类型）
        /// </summary>
        public enum ReportType
        {
            /// <summary>
            /// The values are cast from ExportReport's int argument and compared with &gt;=, so
            /// their numeric order of plan, then group, then keyword matters.
            /// </summary>
            推广计划 = 0,
            推广组 = 1,
            关键词 = 2
        }

        /// <summary>
        /// 上传的顺序：先计划，后推广组、关键词、创意
        /// </summary>
        public static readonly Type[] Kinds = { typeof(EPlan), typeof(EGroup), typeof(EKeyWord), typeof(ECreative) };

        /// <summary>
        /// Keyword report columns. DownloadReport relies on this order: views, then clicks, then
        /// cost.
        /// </summary>
        private static readonly string[] ReportColumns = { EKeyWord.ImpressionData.ToString(), EKeyWord.ClickData.ToString(), EKeyWord.CostData.ToString() };

        /// <summary>
        /// Name of the state column shared by all four tables.
        /// </summary>
        private const string OnlineType = "OnlineType";

        public static MyDataTable Table(DBKey key, Type kind)
        {
            // Any type not matched here falls through to the creative table.
            if (kind == typeof(EPlan))
            {
                return BPlan.Table(key);
            }
            if (kind == typeof(EGroup))
            {
                return BGroup.Table(key);
            }
            return kind == typeof(EKeyWord) ? BKeyWord.Table(key) : BCreative.Table(key);
        }

        /// <summary>
        /// 标识列：Planuuid、Groupuuid、KeyWorduuid、Creativeuuid
        /// </summary>
        public static string UuidColumn(Type kind)
        {
            // For example, EPlan drops its leading E to give Planuuid.
            return kind.Name.Substring(1) + "uuid";
        }

        /// <summary>
        /// 360 ID 列（列名不分大小写）：PlanId、GroupId、KeywordId、CreativeId
        /// </summary>
        public static string IdColumn(Type kind)
        {
            // For example, EKeyWord gives KeyWordId, which differs from the KeywordId member only
            // in case.
            return kind.Name.Substring(1) + "Id";
        }

        /// <summary>
        /// 名称列，搜索和排序用
        /// </summary>
        public static string NameColumn(Type kind)
        {
            if (kind == typeof(EPlan))
            {
                return EPlan.PlanName_EN.ToString();
            }
            if (kind == typeof(EGroup))
            {
                return EGroup.GroupName_CN.ToString();
            }
            return kind == typeof(EKeyWord) ? EKeyWord.Keyword.ToString() : ECreative.Title.ToString();
        }
        #endregion

        #region 列表
        /// <summary>
        /// 计划或推广组下（ID 为 0 时不限）某种结构的行，按名称排序；words 不为空时只取名称含其中一个词的（exact 为整词相等），
        /// view 为查询视图的条件，只用于关键词。计划与推广组的行带上其下关键词报表数据的合计。
        /// </summary>
        public static DataTable GetList(DBKey key, Type kind, long planId, long groupId, List<string> words, bool exact, List<SearchModel> view)
        {
            MyDataTable table = Table(key, kind);
            List<SqlWhere> wheres = new List<SqlWhere>();
            // The plan filter uses the PlanId column name, which every kind's table has; 0 means
            // no plan filter.
            if (planId != 0)
            {
                wheres.AddRange(LocalDB.Where(EGroup.PlanId, planId));
            }
            // Plans have no group column, so the group filter is skipped for them.
            if (groupId != 0 && kind != typeof(EPlan))
            {
                wheres.AddRange(LocalDB.Where(EGroup.GroupId, groupId));
            }
            if (words != null && words.Count > 0)
            {
                // The words form one bracketed Or-group. For example, shoe and bag without exact
                // become LIKE %shoe% OR LIKE %bag% on the name column, matched ignoring case.
                wheres.Add(new SqlWhere
                {
                    Search = SearchSign.Brackets,
                    Wheres = words.Select(w => new SqlWhere
                    {
                        ColumnName = NameColumn(kind),
                        Search = exact ? SearchSign.EqualTo : SearchSign.SearchLikeString,
                        Value = exact ? w : "%" + w + "%",
                        Connection = ConnectionSign.Or
                    }).ToList()
                });
            }
            // View conditions apply only to keywords, and a condition is dropped when its column
            // is missing from the table.
            foreach (SearchModel item in (view ?? new List<SearchModel>()).Where(v => kind == typeof(EKeyWord) && v.ColumnName != null && table.Table.Columns.Contains(v.ColumnName)))
            {
                wheres.Add(new SqlWhere { ColumnName = item.ColumnName, Search = item.Search, Value = item.Value });
            }
            List<SqlSort> sorts = new List<SqlSort> { new SqlSort { ColumnName = NameColumn(kind), Order = Order.ASC } };
            // The result is a copy, so the report columns added below never reach the stored plan
            // or group table.
            DataTable result = LocalDB.ToTable(table, LocalDB.Query(table, wheres, sorts));
            if (kind == typeof(EPlan) || kind == typeof(EGroup))
            {
                // 计划、推广组的报表数据为其下关键词之和
                string parent = IdColumn(kind);
                MyDataTable keywords = BKeyWord.Table(key);
                // Keywords are indexed by the text of their parent ID column: PlanId for plans,
                // GroupId for groups.
                ILookup<string, DataRow> children = keywords.Select().ToLookup(r => r[parent].ToString());
                foreach (string column in ReportColumns)
                {
                    result.Columns.Add(column, keywords.Table.Columns[column].DataType);
                    foreach (DataRow row in result.Rows)
                    {
                        // For example, a group with two keywords whose ClickData are 3 and null
                        // gets 3. A plan or group with no keywords gets 0.
                        row[column] = children[row[parent].ToString()].Sum(r => r.IsNull(column) ? 0 : Convert.ToDouble(r[column]));
                    }
                }
            }
            return result;
        }
        #endregion

        #region 下载
        /// <summary>
        /// 通过接口下载账户的计划、推广组、关键词、创意，替换本地的结构并作为原始值（本地修改全部丢弃）。
        /// 有调用失败时返回该失败，本地不变。
        /// </summary>
        public static Result Download(DBKey key, long accountId, PostHeaders header)
        {
            List<QH360MCampaign> campaigns;
            // Plans are fetched first. If this call fails, the loops run over empty lists and the
            // failure is returned unchanged.
            Result result = new APICampaign { AuthHeader = header }.getList(out campaigns);
            List<object> plans = new List<object>(), groups = new List<object>(), keywords = new List<object>(), creatives = new List<object>();
            foreach (QH360MCampaign campaign in result.Failures == null ? campaigns : new List<QH360MCampaign>())
            {
                // The uuid starts as the API ID text. The region list is kept as JSON in
                // RegionsBackup, which Send deserialises on upload.
                plans.Add(new MPlan { Planuuid = campaign.id.ToString(), AccountId = accountId, PlanId = campaign.id, PlanName_EN = campaign.name, Budget = campaign.budget, RegionsBackup = MyJson.Serialize(campaign.region), Status = campaign.status });
                List<QH360MGroup> models;
                // result is overwritten by each call, so after each step it holds the latest
                // call's outcome.
                result = new APIGroup { AuthHeader = header }.getListByCampaignId(campaign.id, out models);
                foreach (QH360MGroup group in result.Failures == null ? models : new List<QH360MGroup>())
                {
                    groups.Add(new MGroup { Groupuuid = group.id.ToString(), PlanId = campaign.id, GroupId = group.id, GroupName_CN = group.name, Price = group.price, Status = group.status });
                    List<QH360MKeyword> words;
                    List<QH360MCreative> ideas = null;
                    // Creatives are requested only when the keyword call succeeded.
                    result = new APIKeyword { AuthHeader = header }.getListByGroupId(group.id, out words);
                    if (result.Failures == null)
                    {
                        result = new APICreative { AuthHeader = header }.getListByGroupId(group.id, out ideas);
                    }
                    if (result.Failures != null)
                    {
                        // Returning here leaves all four local tables untouched, because Replace
                        // only runs after every call has succeeded.
                        return result;
                    }
                    // PriceBackup starts equal to Price, the downloaded price.
                    keywords.AddRange(words.Select(k => new MKeyWord
                    {
                        KeyWorduuid = k.id.ToString(), PlanId = campaign.id, GroupID = group.id, KeywordId = k.id, Keyword = k.word, Price = k.price, PriceBackup = k.price,
                        MatchType = k.matchType, Url = k.url, Status = k.status, QualityScore = k.qualityScore
                    }));
                    creatives.AddRange(ideas.Select(c => new MCreative
                    {
                        Creativeuuid = c.id.ToString(), PlanId = campaign.id, GroupId = group.id, CreativeId = c.id, Title = c.title, Description1 = c.description, DestinationUrl = c.url, Status = c.status
                    }));
                }
                // Catches a failed group list call for this plan, whose inner loop then ran over
                // an empty list.
                if (result.Failures != null)
                {
                    return result;
                }
            }
            // A failure that reaches this point can only come from the first plan list call.
            if (result.Failures == null)
            {
                Replace(BPlan.Table(key), plans);
                Replace(BGroup.Table(key), groups);
                Replace(BKeyWord.Table(key), keywords);
                Replace(BCreative.Table(key), creatives);
            }
            return result;
        }

        private static void Replace(MyDataTable table, List<object> models)
        {
            lock (table.Table)
            {
                // Clearing drops every row, including pending local additions, deletions and
                // edits.
                table.Table.Rows.Clear();
                foreach (object model in models)
                {
                    DataRow row = table.Table.NewRow();
                    LocalDB.SetRow(row, model, null);
                    table.Table.Rows.Add(row);
                }
                // AcceptChanges makes the downloaded values the originals that Restore returns to.
                table.Table.AcceptChanges();
            }
            LocalDB.Save(table);
        }
        #endregion

        #region 本地修改
        /// <summary>
        /// 复制选中的行；返回的表名为种类（列枚举名），粘贴时用。计划、推广组连同其下未标记删除的行，
        /// 每个种类一个表，放在返回的表所在的 DataSet 中
        /// </summary>
        public static DataTable Copy(DBKey key, Type kind, IEnumerable<string> uuids)
        {
            MyDataTable table = Table(key, kind);
            // ToTable keeps the source table name, which is the kind's enum name that Paste reads
            // back.
            DataTable clip = LocalDB.ToTable(table, Rows(table, kind, uuids));
            // The clip is placed in a DataSet so that child kinds can travel with it through
            // clip.DataSet.
            new DataSet().Tables.Add(clip);
            // Only plans and groups pull in children. The Kinds order puts a parent table in the
            // DataSet before its children are selected from it.
            foreach (Type child in Kinds.Skip(Array.IndexOf(Kinds, kind) + 1).Where(c => kind == typeof(EPlan) || kind == typeof(EGroup)))
            {
                // 推广组按复制了的计划，关键词、创意按复制了的推广组选取
                Type parent = child == typeof(EGroup) ? typeof(EPlan) : typeof(EGroup);
                // Holds the parent IDs of the copied rows. For example, copying plan 7 selects
                // groups with PlanId 7, and keywords and creatives are then selected by those
                // groups' GroupId.
                HashSet<string> ids = new HashSet<string>(clip.DataSet.Tables[parent.Name].Rows.Cast<DataRow>().Select(r => r[IdColumn(parent)].ToString()));
                MyDataTable rows = Table(key, child);
                // Children in the OnlineType.删除 state are left out, while the selected rows
                // themselves are copied in any state.
                clip.DataSet.Tables.Add(LocalDB.ToTable(rows, rows.Select().Where(r => ids.Contains(r[IdColumn(parent)].ToString()) && Convert.ToInt32(r[OnlineType]) != (int)QH360Enum.OnlineType.删除)));
            }
            return clip;
        }

        /// <summary>
        /// 把复制的行作为新增行粘贴：计划粘贴到账户，推广组粘贴到计划，关键词和创意粘贴到推广组；
        /// 新行的标识为新 GUID，360 ID 为 0，报表数据清零。目标计划或推广组未选定或尚未上传（ID 不大于 0）时不粘贴，返回 0。
        /// 一并复制的下级行跟着粘贴：新的计划、推广组用导入那样的临时负数 ID，其下的行按它关联，上传时改指向新 ID。
        /// </summary>
        public static int Paste(DBKey key, DataTable clip, long accountId, long planId, long groupId)
        {
            // clip.TableName must be one of the Kinds names, otherwise First throws.
            Type kind = Kinds.First(k => k.Name == clip.TableName);
            bool inGroup = kind == typeof(EKeyWord) || kind == typeof(ECreative);
            // Plans need no target. Groups need planId above 0. Keywords and creatives need both
            // planId and groupId above 0.
            if ((kind != typeof(EPlan) && planId <= 0) || (inGroup && groupId <= 0))
            {
                return 0;
            }
            // 复制的计划、推广组（ID 列名 + ID）→ 新行的临时 ID
            Dictionary<string, long> ids = new Dictionary<string, long>();
            // Tables are pasted in the DataSet's order, which Copy builds parent first, so ids
            // already holds a parent's new ID when its children are pasted.
            foreach (DataTable part in clip.DataSet.Tables)
            {
                Paste(key, part, ids, accountId, planId, groupId);
            }
            // Only the rows of the top table are counted, not the pasted children.
            return clip.Rows.Count;
        }

        private static void Paste(DBKey key, DataTable clip, Dictionary<string, long> ids, long accountId, long planId, long groupId)
        {
            Type kind = Kinds.First(k => k.Name == clip.TableName);
            bool inGroup = kind == typeof(EKeyWord) || kind == typeof(ECreative);
            MyDataTable table = Table(key, kind);
            lock (table.Table)
            {
                foreach (DataRow source in clip.Rows)
                {
                    DataRow row = table.Table.NewRow();
                    // Computed columns and columns the target table lacks are not copied.
                    foreach (DataColumn column in clip.Columns.Cast<DataColumn>().Where(c => c.Expression.Length == 0 && table.Table.Columns.Contains(c.ColumnName)))
                    {
                        row[column.ColumnName] = source[column];
                    }
                    row[UuidColumn(kind)] = MyTools.NewGuid();
                    // For a plan or group, the new ID is recorded under IdColumn plus the old ID,
                    // for example PlanId7. The lookups below build the same key from EGroup.PlanId
                    // or EGroup.GroupId, whose names match IdColumn of EPlan and EGroup.
                    row[IdColumn(kind)] = inGroup ? 0L : (ids[IdColumn(kind) + source[IdColumn(kind)]] = AccountImport.NewId(table, IdColumn(kind)));
                    row[OnlineType] = (int)QH360Enum.OnlineType.新增;
                    long id;
                    if (kind == typeof(EPlan))
                    {
                        row[EPlan.AccountId.ToString()] = accountId;
                    }
                    else
                    {
                        // A row whose parent plan was pasted with it follows that plan's new ID. A
                        // row pasted at the top goes under the chosen planId.
                        row[EGroup.PlanId.ToString()] = ids.TryGetValue(EGroup.PlanId.ToString() + source[EGroup.PlanId.ToString()], out id) ? id : planId;
                    }
                    if (inGroup)
                    {
                        // In the same way, keywords and creatives follow a pasted group, or else
                        // go under the chosen groupId.
                        row[EGroup.GroupId.ToString()] = ids.TryGetValue(EGroup.GroupId.ToString() + source[EGroup.GroupId.ToString()], out id) ? id : groupId;
                    }
                    // Only tables that carry report columns get them set to zero.
                    foreach (string column in ReportColumns.Where(c => table.Table.Columns.Contains(c)))
                    {
                        row[column] = 0;
                    }
                    table.Table.Rows.Add(row);
                }
            }
            LocalDB.Save(table);
        }

        /// <summary>
        /// 删除：行标记为删除，上传时删除；新增的行连同其下新增的行直接去掉
        /// </summary>
        public static void Delete(DBKey key, Type kind, IEnumerable<string> uuids)
        {
            MyDataTable table = Table(key, kind);
            lock (table.Table)
            {
                foreach (DataRow row in Rows(table, kind, uuids))
                {
                    // A row that was never uploaded has nothing to delete remotely, so it and its
                    // pasted children are removed at once. Other rows only change state, which
                    // leaves the original for Restore.
                    if (Convert.ToInt32(row[OnlineType]) == (int)QH360Enum.OnlineType.新增)
                    {
                        // Children are cleared using the row's ID first, and only then is the row
                        // itself deleted.
                        DeleteNewChildren(key, kind, row);
                        // Delete on an added row removes it outright instead of marking it.
                        row.Delete();
                    }
                    else
                    {
                        // The state change makes the row Modified, so RejectChanges later brings
                        // back its previous state.
                        row[OnlineType] = (int)QH360Enum.OnlineType.删除;
                    }
                }
            }
            LocalDB.Save(table);
        }

        /// <summary>
        /// 还原：行回到下载（或上次上传）时的内容，新增的行连同其下新增的行去掉
        /// </summary>
        public static void Restore(DBKey key, Type kind, IEnumerable<string> uuids)
        {
            MyDataTable table = Table(key, kind);
            lock (table.Table)
            {
                foreach (DataRow row in Rows(table, kind, uuids))
                {
                    // Pasted children of a new plan or group are removed first; DeleteNewChildren
                    // does nothing for any other row.
                    DeleteNewChildren(key, kind, row);
                    // RejectChanges drops an added row and resets a modified row to its last
                    // accepted values, including OnlineType.
                    row.RejectChanges();
                }
            }
            LocalDB.Save(table);
        }

        /// <summary>
        /// 新增的计划、推广组：去掉其下按它的临时 ID 关联的行（都是新增的）
        /// </summary>
        private static void DeleteNewChildren(DBKey key, Type kind, DataRow row)
        {
            if ((kind == typeof(EPlan) || kind == typeof(EGroup)) && Convert.ToInt32(row[OnlineType]) == (int)QH360Enum.OnlineType.新增)
            {
                // Children point to their parent through the ID column of the parent's kind, for
                // example PlanId for a plan.
                string id = row[IdColumn(kind)].ToString();
                foreach (Type child in Kinds.Skip(Array.IndexOf(Kinds, kind) + 1))
                {
                    // LocalDB.Delete removes the matches without leaving an original and saves
                    // each child table.
                    LocalDB.Delete(Table(key, child), r => r[IdColumn(kind)].ToString() == id);
                }
            }
        }

        private static List<DataRow> Rows(MyDataTable table, Type kind, IEnumerable<string> uuids)
        {
            // uuids are compared as text with the kind's uuid column. ToList lets callers delete
            // rows while iterating.
            HashSet<string> set = new HashSet<string>(uuids);
            return table.Select().Where(r => set.Contains(r[UuidColumn(kind)].ToString())).ToList();
        }
        #endregion

        #region 上传
        /// <summary>
        /// 按计划、推广组、关键词、创意的顺序，把新增、修改、删除的行通过接口上传。成功的行接受为原始值：
        /// 新增的换成新 ID，删除的连同其下的行从本地去掉；失败的行保留标记，失败写入返回结果（message 前加行的名称）。
        /// </summary>
        public static Result Upload(DBKey key, PostHeaders header)
        {
            List<Failure> failures = new List<Failure>();
            // Because of the Kinds order, each new parent gets its real ID before its children are
            // sent.
            foreach (Type kind in Kinds)
            {
                MyDataTable table = Table(key, kind);
                // Rows in the OnlineType.Note state have no pending change and are skipped.
                foreach (DataRow row in table.Select().Where(r => Convert.ToInt32(r[OnlineType]) != (int)QH360Enum.OnlineType.Note))
                {
                    QH360Enum.OnlineType type = (QH360Enum.OnlineType)Convert.ToInt32(row[OnlineType]);
                    // The ID before the call, needed to find children that are linked to a
                    // temporary ID.
                    string oldId = row[IdColumn(kind)].ToString();
                    long id;
                    Result result = Send(header, kind, row, type, out id);
                    if (result.Failures != null)
                    {
                        // A failed row keeps its state and is tried again on the next upload. Only
                        // the first failure message is kept, with the row's name in front.
                        failures.Add(new Failure { code = result.ResultCode, message = row[NameColumn(kind)] + "：" + result.Failures[0].message });
                        continue;
                    }
                    if (type == QH360Enum.OnlineType.删除 && (kind == typeof(EPlan) || kind == typeof(EGroup)))
                    {
                        // 接口已删除其下的推广组、关键词、创意
                        foreach (Type child in Kinds.Skip(Array.IndexOf(Kinds, kind) + 1))
                        {
                            // For a delete, id is still the row's own ID, so children carrying
                            // that parent ID are removed locally.
                            LocalDB.Delete(Table(key, child), r => r[IdColumn(kind)].ToString() == id.ToString());
                        }
                    }
                    if (type == QH360Enum.OnlineType.新增 && (kind == typeof(EPlan) || kind == typeof(EGroup)))
                    {
                        // 其下新增的行改指向接口给的新 ID，随后上传
                        foreach (Type child in Kinds.Skip(Array.IndexOf(Kinds, kind) + 1))
                        {
                            MyDataTable children = Table(key, child);
                            lock (children.Table)
                            {
                                // For example, a pasted group with temporary ID X that comes back
                                // as 900 has its keywords and creatives moved from X to 900 before
                                // they are sent.
                                foreach (DataRow r in children.Select().Where(r => r[IdColumn(kind)].ToString() == oldId))
                                {
                                    r[IdColumn(kind)] = id;
                                }
                            }
                        }
                    }
                    lock (table.Table)
                    {
                        if (type == QH360Enum.OnlineType.删除)
                        {
                            // Delete followed by AcceptChanges removes the row for good.
                            row.Delete();
                        }
                        else
                        {
                            row[IdColumn(kind)] = id;
                            // The uuid becomes the API ID text, as for downloaded rows.
                            row[UuidColumn(kind)] = id.ToString();
                            row[OnlineType] = (int)QH360Enum.OnlineType.Note;
                            if (kind == typeof(EKeyWord))
                            {
                                // The uploaded price becomes the new backup, and the price mark is
                                // reset.
                                row[EKeyWord.PriceBackup.ToString()] = row[EKeyWord.Price.ToString()];
                                row[EKeyWord.PriceTag.ToString()] = (int)QH360Enum.ColumnState.Not;
                            }
                        }
                        // Accepting makes the uploaded values the baseline for Restore.
                        row.AcceptChanges();
                    }
                }
                // The table is saved once per kind, after all its rows are processed.
                LocalDB.Save(table);
            }
            // Failures is null when every row succeeded.
            return new Result { Failures = failures.Count == 0 ? null : failures.ToArray() };
        }

        /// <summary>
        /// 一行的接口调用；id 为行的 ID，新增时为新 ID，关键词改了文本时为接口换的新 ID
        /// </summary>
        private static Result Send(PostHeaders header, Type kind, DataRow row, QH360Enum.OnlineType type, out long id)
        {
            // id starts as the row's ID. add replaces it with the new ID, and a keyword update can
            // replace it as well.
            id = Convert.ToInt64(row[IdColumn(kind)]);
            if (kind == typeof(EPlan))
            {
                MPlan plan = LocalDB.ToModel<MPlan>(row);
                APICampaign api = new APICampaign { AuthHeader = header };
                // Regions come from the JSON stored in RegionsBackup at download.
                QH360MCampaign model = new QH360MCampaign { id = id, name = plan.PlanName_EN, budget = plan.Budget, region = MyJson.Deserialize<List<string>>(plan.RegionsBackup), status = Status(plan.Status) };
                return type == QH360Enum.OnlineType.删除 ? api.deleteById(id) : type == QH360Enum.OnlineType.新增 ? api.add(model, out id) : api.update(model);
            }
            if (kind == typeof(EGroup))
            {
                MGroup group = LocalDB.ToModel<MGroup>(row);
                APIGroup api = new APIGroup { AuthHeader = header };
                QH360MGroup model = new QH360MGroup { id = id, campaignId = group.PlanId, name = group.GroupName_CN, price = group.Price, status = Status(group.Status) };
                return type == QH360Enum.OnlineType.删除 ? api.deleteById(id) : type == QH360Enum.OnlineType.新增 ? api.add(model, out id) : api.update(model);
            }
            if (kind == typeof(EKeyWord))
            {
                MKeyWord keyword = LocalDB.ToModel<MKeyWord>(row);
                APIKeyword api = new APIKeyword { AuthHeader = header };
                QH360MKeyword model = new QH360MKeyword { id = id, groupId = keyword.GroupID, word = keyword.Keyword, price = keyword.Price, url = keyword.Url, matchType = keyword.MatchType, status = Status(keyword.Status) };
                // Keyword updates pass the fields one by one and return the ID through id.
                return type == QH360Enum.OnlineType.删除 ? api.deleteById(id) : type == QH360Enum.OnlineType.新增 ? api.add(model, out id) : api.update(id, model.word, model.price, model.url, model.status, out id);
            }
            MCreative creative = LocalDB.ToModel<MCreative>(row);
            APICreative apiCreative = new APICreative { AuthHeader = header };
            QH360MCreative idea = new QH360MCreative { id = id, groupId = creative.GroupId, title = creative.Title, description = creative.Description1, url = creative.DestinationUrl, status = Status(creative.Status) };
            return type == QH360Enum.OnlineType.删除 ? apiCreative.deleteById(id) : type == QH360Enum.OnlineType.新增 ? apiCreative.add(idea, out id) : apiCreative.update(idea);
        }

        private static string Status(string status)
        {
            // Empty and null status values both become null.
            return string.IsNullOrEmpty(status) ? null : status;
        }
        #endregion

        #region 报表
        /// <summary>
        /// 读取时段内的关键词报表，把每个关键词的展示、点击、消费之和写入关键词表（没有数据的为 0）；
        /// 未修改的行仍为未修改，还原不受影响。
        /// </summary>
        public static Result DownloadReport(DBKey key, PostHeaders header, DateTime start, DateTime end)
        {
            List<QH360MKeywordReport> reports;
            Result result = new APIReport { AuthHeader = header }.getKeywordReport(start, end, out reports);
            if (result.Failures != null)
            {
                return result;
            }
            // Report entries are grouped by keyword ID text, one entry per day, and matched
            // against each row's KeywordId.
            ILookup<string, QH360MKeywordReport> days = reports.ToLookup(r => r.keywordId.ToString());
            MyDataTable table = BKeyWord.Table(key);
            lock (table.Table)
            {
                foreach (DataRow row in table.Select())
                {
                    // Recorded before writing, because the writes below turn an unchanged row into
                    // a modified one.
                    bool unchanged = row.RowState == DataRowState.Unchanged;
                    IEnumerable<QH360MKeywordReport> report = days[row[EKeyWord.KeywordId.ToString()].ToString()];
                    row[ReportColumns[0]] = report.Sum(r => r.views);
                    row[ReportColumns[1]] = report.Sum(r => r.clicks);
                    // For example, daily costs of 1.234 and 2.1 sum to 3.334, which is stored as
                    // 3.33. A keyword with no entries gets 0 in all three columns.
                    row[ReportColumns[2]] = Math.Round(report.Sum(r => r.cost), 2);
                    if (unchanged)
                    {
                        // Only unchanged rows are accepted, so report data does not look like a
                        // local edit. Rows already edited keep their originals, because accepting
                        // them would lose the pending changes.
                        row.AcceptChanges();
                    }
                }
            }
            LocalDB.Save(table);
            return result;
        }

        /// <summary>
        /// 把时段内的报表按级别（计划、推广组、关键词）汇总，只取 tree 中勾选的推广组，byDay 时每天一行，
        /// 写成 CSV 文件（UTF-8）。接口失败时返回该失败，不写文件。
        /// </summary>
        public static Result ExportReport(DBKey key, PostHeaders header, DateTime start, DateTime end, int reportType, bool byDay, AccountModel tree, string file)
        {
            List<QH360MKeywordReport> reports;
            Result result = new APIReport { AuthHeader = header }.getKeywordReport(start, end, out reports);
            if (result.Failures != null)
            {
                return result;
            }
            // Only checked group nodes count, and their UUID is the GroupId text that
            // GetAccountTree puts there.
            HashSet<string> groups = new HashSet<string>(tree.Children.SelectMany(p => p.Children).Where(g => g.IsChecked).Select(g => g.UUID));
            // Lookup tables keyed by ID text. The keyword rows also give each report entry its
            // plan and group.
            Dictionary<string, DataRow> keywords = Names(BKeyWord.Table(key), EKeyWord.KeywordId);
            Dictionary<string, DataRow> plans = Names(BPlan.Table(key), EPlan.PlanId);
            Dictionary<string, DataRow> groupRows = Names(BGroup.Table(key), EGroup.GroupId);
            ReportType level = (ReportType)reportType;
            // Entries for keywords missing locally, or outside the checked groups, are dropped
            // before grouping. When byDay is false every date collapses to DateTime.MinValue, and
            // levels below the chosen one get empty keys. For example, a plan-level report sums
            // all groups and keywords of each plan.
            var rows = reports.Where(r => keywords.ContainsKey(r.keywordId.ToString()))
                .Select(r => new { Report = r, Keyword = keywords[r.keywordId.ToString()] })
                .Where(x => groups.Contains(x.Keyword[EKeyWord.GroupID.ToString()].ToString()))
                .GroupBy(x => new
                {
                    Date = byDay ? x.Report.date.Date : DateTime.MinValue,
                    Plan = x.Keyword[EKeyWord.PlanId.ToString()].ToString(),
                    Group = level >= ReportType.推广组 ? x.Keyword[EKeyWord.GroupID.ToString()].ToString() : string.Empty,
                    Keyword = level == ReportType.关键词 ? x.Report.keywordId.ToString() : string.Empty
                })
                .OrderBy(g => g.Key.Date).ThenBy(g => g.Key.Plan).ThenBy(g => g.Key.Group).ThenBy(g => g.Key.Keyword);
            // Builds a row's leading cells, dropping the date when byDay is false and the group or
            // keyword cell when the level is higher. For example, group level without byDay gives
            // only plan and group.
            Func<string, string, string, string, List<string>> line = (day, plan, group, word) =>
                new[] { byDay ? day : null, plan, level >= ReportType.推广组 ? group : null, level == ReportType.关键词 ? word : null }.Where(c => c != null).ToList();
            // For group level without byDay the header is 推广计划,推广组,展示,点击,消费.
            List<string> lines = new List<string> { Csv(line("日期", "推广计划", "推广组", "关键词").Concat(new[] { "展示", "点击", "消费" })) };
            foreach (var row in rows)
            {
                // Each name falls back to the ID text when no local row has that ID.
                List<string> cells = line(row.Key.Date.ToString("yyyy-MM-dd"), Name(plans, row.Key.Plan, EPlan.PlanName_EN), Name(groupRows, row.Key.Group, EGroup.GroupName_CN), Name(keywords, row.Key.Keyword, EKeyWord.Keyword));
                cells.Add(row.Sum(x => x.Report.views).ToString());
                cells.Add(row.Sum(x => x.Report.clicks).ToString());
                cells.Add(Math.Round(row.Sum(x => x.Report.cost), 2).ToString());
                lines.Add(Csv(cells));
            }
            // UTF8Encoding(true) writes a byte order mark before the text.
            File.WriteAllLines(file, lines, new UTF8Encoding(true));
            return result;
        }

        /// <summary>
        /// 按 ID 取行（同一 ID 多行时取第一行，新增的行 ID 都为 0）
        /// </summary>
        private static Dictionary<string, DataRow> Names(MyDataTable table, object idColumn)
        {
            // GroupBy followed by First keeps ToDictionary from failing on duplicate keys.
            return table.Select().GroupBy(r => r[idColumn.ToString()].ToString()).ToDictionary(g => g.Key, g => g.First());
        }

        private static string Name(Dictionary<string, DataRow> rows, string id, object nameColumn)
        {
            DataRow row;
            return rows.TryGetValue(id, out row) ? row[nameColumn.ToString()].ToString() : id;
        }

        private static string Csv(IEnumerable<string> cells)
        {
            // Cells containing a comma, quote or line break are quoted with their quotes doubled;
            // for example, a"b,c becomes "a""b,c".
            return string.Join(",", cells.Select(c => c.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? c : "\"" + c.Replace("\"", "\"\"") + "\""));
        }
        #endregion

        #region 令牌
        /// <summary>
        /// 用本地保存的会话令牌通过接口换新的令牌，成功时写回账户（user 同时更新）
        /// </summary>
        public static Result RefreshToken(ModelUser user)
        {
            MyAuthHeader stored = AppGlobal.GetAuthHeaderQH360(user.AccountID);
            if (stored == null)
            {
                // No API call is made when the account has no stored header.
                return new Result { Failures = new[] { new Failure { code = 70002, message = "本地没有该账户" } } };
            }
            PostHeaders header = stored.ToPostHeaders();
            // The app credentials come from the token configuration and replace whatever the
            // stored header carried.
            header.appId = AppData.TokenConfig.AppId;
            header.apiSecretID = AppData.TokenConfig.AppSecretID;
            LoginToken token;
            Result result = new APIAccount { AuthHeader = header }.refreshToken(out token);
            if (result.Failures == null)
            {
                // The user object is changed only on success and is then passed to AddUser.
                user.AccessToken = token.accessToken;
                user.SessionToken = token.sessionToken;
                AppData.QH360ClientUserManag.AddUser(user);
            }
            return result;
        }
        #endregion
    }
}
