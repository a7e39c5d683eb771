/*
 * Imports CSV records into the plan, group, keyword and creative tables of one account, and checks
 * beforehand whether a file's headers fit a platform. Import maps CSV fields to column names, then
 * hands each non-blank line to ImportRow. ImportRow validates names and numbers, finds existing
 * rows by name within their parent, applies the Add, Edit or mixed rule, and inserts or updates
 * each level from top to bottom. AddRow, Update and Write share the added and edited row sets,
 * which become the counts in ImportResult. The four tables are saved once, after the last line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Elrotix.Bll.QH360;
using Elrotix.Model;
using Elrotix.Model.Enum;
using Elrotix.Model.Enum.Base;
using Elrotix.Model.ImportExport;
using Elrotix.Model.QH360Data;
using LumenWorks.Framework.IO.Csv;
using Miredor.Common;

namespace Elrotix.Bll.ImportExport
{
    /// <summary>
    /// 导入的结果
    /// </summary>
    public class ImportResult
    {
        public ImportResult()
        {
            Errors = new List<string>();
        }

        /// <summary>
        /// 新增的计划、推广组、关键词、创意数
        /// </summary>
        public int Added { get; set; }

        /// <summary>
        /// 修改的计划、推广组、关键词、创意数
        /// </summary>
        public int Edited { get; set; }

        /// <summary>
        /// 未导入的行：“第N行：原因”
        /// </summary>
        public List<string> Errors { get; private set; }

        /// <summary>
        /// The counts line is always produced; the failed lines follow it, one per line, only when
        /// there are any.
        /// </summary>
        public override string ToString()
        {
            string text = string.Format("导入完成：新增{0}条，修改{1}条。", Added, Edited);
            if (Errors.Count > 0)
            {
                text += Environment.NewLine + string.Format("以下{0}行未导入：", Errors.Count) + Environment.NewLine + string.Join(Environment.NewLine, Errors);
            }
            return text;
        }
    }

    /// <summary>
    /// CSV 导入到账户结构：计划、推广组、关键词、创意按名称在上一级中查找（标记删除的不算）。
    /// 新增的行标记为新增，计划和推广组在上传前用临时的负数ID（下级按它关联），关键词和创意的ID为0；
    /// 修改的行标记为修改（新增的仍为新增）。空的单元格不改原值。
    /// </summary>
    public static class AccountImport
    {
        #region 字段
        /// <summary>
        /// 导入时写入的列；其余列（状态、质量度，上传不带的创意描述2、显示URL）只读
        /// </summary>
        private static readonly HashSet<string> Writable = new HashSet<string>(new System.Enum[]
        {
            EPlan.PlanName_EN, EPlan.Budget, EGroup.GroupName_CN, EGroup.Price,
            EKeyWord.Keyword, EKeyWord.Price, EKeyWord.MatchType, EKeyWord.Url,
            ECreative.Title, ECreative.Description1, ECreative.DestinationUrl
        }.Select(ColumnItemsForTable.Name));
        #endregion

        #region 检查格式
        /// <summary>
        /// 文件格式是否属于该平台：每个 CSV 标题都是该平台的导入列，且有计划名称和推广组名称
        /// </summary>
        public static bool ValidateFileFormat(DBType netType, DataTable table)
        {
            // Any unmatched CSV header, or any column whose caption and name pair is not in this
            // platform's list, rejects the file; a Baidu file fails against the 360 list because
            // its group caption 推广单元名称 is absent there.
            List<ColumnItem> columns = ColumnItemsForTable.ImportColumns(netType);
            List<string> unknown = table.ExtendedProperties[ColumnItemsForTable.UnknownHeaders] as List<string>;
            if (unknown != null && unknown.Count > 0)
            {
                return false;
            }
            foreach (DataColumn column in table.Columns)
            {
                if (!columns.Any(c => c.Caption == column.Caption && c.ColumnName == column.ColumnName))
                {
                    return false;
                }
            }
            // Both name columns are required because ImportRow locates every row by plan name and
            // group name.
            return table.Columns.Contains(ColumnItemsForTable.Name(EPlan.PlanName_EN)) && table.Columns.Contains(ColumnItemsForTable.Name(EGroup.GroupName_CN));
        }
        #endregion

        #region 导入
        /// <summary>
        /// 把 reader 读出的行导入账户结构 key。table 为 CreateTableByCSVColumnName 建的表（标题到列），只导入 columns 中的列。
        /// type：Add 只新增，Edit 只修改，Keyword（与 None）新增和修改。
        /// 不符合的行（缺名称、数字无法识别、只新增时已存在、只修改时不存在、格式错误）记入结果，不导入。
        /// </summary>
        public static ImportResult Import(DBKey key, CsvReader reader, DataTable table, List<ColumnItem> columns, BaseEnum.ImportType type)
        {
            ImportResult result = new ImportResult();
            HashSet<DataRow> added = new HashSet<DataRow>();
            HashSet<DataRow> edited = new HashSet<DataRow>();
            long accountId;
            // A non-numeric key leaves accountId at 0 for any new plans.
            long.TryParse(key.Key, out accountId);

            // 字段序号 → 列名
            string[] headers = reader.GetFieldHeaders();
            // Maps each wanted column to the first CSV field whose trimmed header equals its
            // caption; later duplicate headers and columns outside columns are ignored.
            Dictionary<string, int> fields = new Dictionary<string, int>();
            for (int i = 0; i < headers.Length; i++)
            {
                DataColumn column = table.Columns.Cast<DataColumn>().FirstOrDefault(c => c.Caption == headers[i].Trim());
                if (column != null && columns.Any(c => c.ColumnName == column.ColumnName) && !fields.ContainsKey(column.ColumnName))
                {
                    fields[column.ColumnName] = i;
                }
            }

            // Reader parse errors are recorded as plain messages; the handler is detached in
            // finally so it is removed even when reading throws.
            EventHandler<ParseErrorEventArgs> parseError = (sender, e) => result.Errors.Add(e.Error.Message);
            reader.ParseError += parseError;
            try
            {
                while (reader.ReadNextRecord())
                {
                    Dictionary<string, string> values = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, int> field in fields)
                    {
                        // Cells are trimmed and blank ones dropped, so an empty cell never
                        // overwrites a stored value and Get treats it as absent.
                        string text = reader[field.Value].Trim();
                        if (text.Length > 0)
                        {
                            values[field.Key] = text;
                        }
                    }
                    // A line whose mapped cells are all blank is skipped without an error.
                    if (values.Count == 0)
                    {
                        continue;
                    }
                    string error = ImportRow(key, accountId, values, table, type, added, edited);
                    if (error != null)
                    {
                        result.Errors.Add(string.Format("第{0}行：{1}", reader.CurrentRecordIndex + 2, error));
                    }
                }
            }
            finally
            {
                reader.ParseError -= parseError;
            }

            // All four tables are saved together because a single line can touch every level.
            if (added.Count + edited.Count > 0)
            {
                foreach (MyDataTable data in new[] { BPlan.Table(key), BGroup.Table(key), BKeyWord.Table(key), Creatives(key) })
                {
                    LocalDB.Save(data);
                }
            }
            // Counts are of distinct rows, so a group named on ten lines and changed on several is
            // counted once.
            result.Added = added.Count;
            result.Edited = edited.Count;
            return result;
        }

        /// <summary>
        /// 导入一行，返回不导入的原因；导入了返回空
        /// </summary>
        private static string ImportRow(DBKey key, long accountId, Dictionary<string, string> values, DataTable table, BaseEnum.ImportType type,
            HashSet<DataRow> added, HashSet<DataRow> edited)
        {
            string planName = Get(values, EPlan.PlanName_EN);
            string groupName = Get(values, EGroup.GroupName_CN);
            string word = Get(values, EKeyWord.Keyword);
            string title = Get(values, ECreative.Title);
            // Only writable columns decide which levels a line touches; a line with a plan name
            // and just a group status is handled as plan-only.
            bool hasKeyword = Has(values, typeof(EKeyWord));
            bool hasCreative = Has(values, typeof(ECreative));
            bool hasGroup = hasKeyword || hasCreative || Has(values, typeof(EGroup));

            // Required names are checked from the top down, so the first missing level is the one
            // reported.
            if (planName == null)
            {
                return "缺少推广计划名称";
            }
            if (hasGroup && groupName == null)
            {
                return "缺少推广组名称";
            }
            if (hasKeyword && word == null)
            {
                return "缺少关键词";
            }
            if (hasCreative && title == null)
            {
                return "缺少创意标题";
            }
            // Numbers are checked before anything changes because Write parses them with
            // double.Parse, which would throw midway; for example, 12.5 passes and 12,5 is
            // rejected.
            foreach (KeyValuePair<string, string> value in values.Where(v => Writable.Contains(v.Key)))
            {
                double number;
                if (Column(key, value.Key).DataType == typeof(double)
                    && !double.TryParse(value.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return string.Format("{0}不是有效的数字：{1}", table.Columns[value.Key].Caption, value.Value);
                }
            }

            // 按名称找到的行；名称不在这一行中的级别为空
            DataRow plan = Find(BPlan.Table(key), null, 0, EPlan.PlanName_EN, planName);
            // Groups are searched only under the found plan and leaves only under the found group,
            // so when a parent is missing, every level below it is null and will be created.
            DataRow group = !hasGroup || plan == null ? null : Find(BGroup.Table(key), EGroup.PlanId, (long)plan[EPlan.PlanId.ToString()], EGroup.GroupName_CN, groupName);
            // groupId stays 0 until a group exists; it is refreshed after a new group is added.
            long groupId = group == null ? 0 : (long)group[EGroup.GroupId.ToString()];
            DataRow keyword = !hasKeyword || group == null ? null : Find(BKeyWord.Table(key), EKeyWord.GroupID, groupId, EKeyWord.Keyword, word);
            DataRow creative = !hasCreative || group == null ? null : Find(Creatives(key), ECreative.GroupId, groupId, ECreative.Title, title);

            // Edit reports the highest missing level: an unknown plan is reported even when its
            // keyword is missing too.
            if (type == BaseEnum.ImportType.Edit)
            {
                string missing = plan == null ? "推广计划：" + planName
                    : hasGroup && group == null ? "推广组：" + groupName
                    : hasKeyword && keyword == null ? "关键词：" + word
                    : hasCreative && creative == null ? "创意：" + title : null;
                if (missing != null)
                {
                    return "不存在的" + missing;
                }
            }
            if (type == BaseEnum.ImportType.Add)
            {
                // 只新增：这一行最下一级的关键词、创意（没有时为推广组或计划）必须是新的
                string existing = hasKeyword && keyword != null ? "关键词：" + word
                    : hasCreative && creative != null ? "创意：" + title
                    : !hasKeyword && !hasCreative && hasGroup && group != null ? "推广组：" + groupName
                    : !hasGroup && plan != null ? "推广计划：" + planName : null;
                if (existing != null)
                {
                    return "已存在的" + existing;
                }
            }

            // Only Add skips updates; for example, under Add, a line with an existing group and a
            // new keyword adds the keyword but leaves the group's bid untouched.
            bool edit = type != BaseEnum.ImportType.Add;
            if (plan == null)
            {
                // A new plan gets a random uuid and a temporary negative PlanId from NewId, which
                // any group created on this same line links to.
                plan = AddRow(BPlan.Table(key), new MPlan
                {
                    Planuuid = Guid.NewGuid().ToString(), AccountId = accountId, PlanId = NewId(BPlan.Table(key), EPlan.PlanId),
                    PlanName_EN = planName, OnlineType = (int)QH360Enum.OnlineType.新增
                }, values, added);
            }
            else if (edit)
            {
                Update(plan, values, added, edited);
            }
            if (!hasGroup)
            {
                return null;
            }
            // Read after a possible insert so that new groups point at the new plan's temporary
            // ID.
            long planId = (long)plan[EPlan.PlanId.ToString()];
            if (group == null)
            {
                group = AddRow(BGroup.Table(key), new MGroup
                {
                    Groupuuid = Guid.NewGuid().ToString(), PlanId = planId, GroupId = NewId(BGroup.Table(key), EGroup.GroupId),
                    GroupName_CN = groupName, OnlineType = (int)QH360Enum.OnlineType.新增
                }, values, added);
                // Without this refresh, keywords and creatives created on this line would link to
                // group 0.
                groupId = (long)group[EGroup.GroupId.ToString()];
            }
            else if (edit)
            {
                Update(group, values, added, edited);
            }
            if (hasKeyword && keyword == null)
            {
                // New keywords and creatives store both planId and groupId; their own IDs are not
                // set here.
                AddRow(BKeyWord.Table(key), new MKeyWord
                {
                    KeyWorduuid = Guid.NewGuid().ToString(), PlanId = planId, GroupID = groupId, Keyword = word, OnlineType = (int)QH360Enum.OnlineType.新增
                }, values, added);
            }
            else if (hasKeyword && edit)
            {
                Update(keyword, values, added, edited);
            }
            if (hasCreative && creative == null)
            {
                AddRow(Creatives(key), new MCreative
                {
                    Creativeuuid = Guid.NewGuid().ToString(), PlanId = planId, GroupId = groupId, Title = title, OnlineType = (int)QH360Enum.OnlineType.新增
                }, values, added);
            }
            else if (hasCreative && edit)
            {
                Update(creative, values, added, edited);
            }
            return null;
        }
        #endregion

        #region 行
        /// <summary>
        /// Creatives are reached through LocalDB.GetTable directly, unlike the other three levels,
        /// which have their own Table accessors.
        /// </summary>
        private static MyDataTable Creatives(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(ECreative), typeof(MCreative));
        }

        /// <summary>
        /// 列名“实体枚举.列”对应的账户结构的列
        /// </summary>
        private static DataColumn Column(DBKey key, string name)
        {
            // Any prefix other than the plan, group or keyword enum name resolves to the creative
            // table; the part after the dot indexes that table's columns.
            string[] parts = name.Split('.');
            MyDataTable data = parts[0] == typeof(EPlan).Name ? BPlan.Table(key)
                : parts[0] == typeof(EGroup).Name ? BGroup.Table(key)
                : parts[0] == typeof(EKeyWord).Name ? BKeyWord.Table(key) : Creatives(key);
            return data.Table.Columns[parts[1]];
        }

        private static string Get(Dictionary<string, string> values, System.Enum column)
        {
            string value;
            // Returns null for absent columns, which after blank trimming also covers empty cells.
            return values.TryGetValue(ColumnItemsForTable.Name(column), out value) ? value : null;
        }

        /// <summary>
        /// 这一行是否有该实体的可写列
        /// </summary>
        private static bool Has(Dictionary<string, string> values, Type entity)
        {
            return values.Keys.Any(k => Writable.Contains(k) && k.StartsWith(entity.Name + "."));
        }

        /// <summary>
        /// 上一级（parent 为空时不限）中名称为 name 且未标记删除的行
        /// </summary>
        private static DataRow Find(MyDataTable data, System.Enum parent, long parentId, System.Enum nameColumn, string name)
        {
            // Scans rows in order and returns the first match; names compare with ordinal,
            // case-sensitive equality, and a null name cell never matches.
            return data.Select().FirstOrDefault(r => (int)r["OnlineType"] != (int)QH360Enum.OnlineType.删除
                && (parent == null || (long)r[parent.ToString()] == parentId)
                && r[nameColumn.ToString()] as string == name);
        }

        /// <summary>
        /// 临时ID：比表中最小的ID和0都小1
        /// </summary>
        internal static long NewId(MyDataTable data, object column)
        {
            // Example: IDs {5, 12} give min(0, 5) − 1 = −1, IDs {5, −1, −3} give −4, and an empty
            // table gives −1. Each new ID is below every existing one, so it never repeats an
            // earlier ID.
            return Math.Min(0, data.Select().Select(r => (long)r[column.ToString()]).DefaultIfEmpty(0).Min()) - 1;
        }

        private static DataRow AddRow(MyDataTable data, object model, Dictionary<string, string> values, HashSet<DataRow> added)
        {
            // The table is locked so the row is built and appended as one step; Update locks the
            // same table object.
            lock (data.Table)
            {
                DataRow row = data.Table.NewRow();
                // Model values are set first, then Write overlays this line's writable cells for
                // the table, such as the budget of a new plan.
                LocalDB.SetRow(row, model, null);
                Write(row, values);
                data.Table.Rows.Add(row);
                added.Add(row);
                return row;
            }
        }

        /// <summary>
        /// 写入改变的值；有改变时未修改的行标记为修改，关键词的出价改变时标记价格待上传
        /// </summary>
        private static void Update(DataRow row, Dictionary<string, string> values, HashSet<DataRow> added, HashSet<DataRow> edited)
        {
            lock (row.Table)
            {
                // The keyword bid is captured before Write so that a change can be detected
                // afterwards; for other tables, price stays null.
                object price = row.Table.TableName == typeof(EKeyWord).Name ? row[EKeyWord.Price.ToString()] : null;
                // A line that changes nothing leaves the row's state alone and does not count it
                // as edited.
                if (!Write(row, values))
                {
                    return;
                }
                // Only rows in the Note state move to 修改; rows already marked 新增 keep that state.
                if ((int)row["OnlineType"] == (int)QH360Enum.OnlineType.Note)
                {
                    row["OnlineType"] = (int)QH360Enum.OnlineType.修改;
                }
                // Boxed values compare by value, so replacing a bid of 1.5 with 1.5 never reaches
                // here, and a bid changed to 2 sets the tag.
                if (price != null && !price.Equals(row[EKeyWord.Price.ToString()]))
                {
                    row[EKeyWord.PriceTag.ToString()] = (int)QH360Enum.ColumnState.Edit;
                }
            }
            // A row added earlier in the same import stays counted as added only.
            if (!added.Contains(row))
            {
                edited.Add(row);
            }
        }

        /// <summary>
        /// 把这一行中属于该表的可写列写入行，返回是否有改变
        /// </summary>
        private static bool Write(DataRow row, Dictionary<string, string> values)
        {
            bool changed = false;
            string prefix = row.Table.TableName + ".";
            // Only writable columns whose prefix is this row's table name are written, so a line's
            // group values never reach a keyword row.
            foreach (KeyValuePair<string, string> value in values.Where(v => Writable.Contains(v.Key) && v.Key.StartsWith(prefix)))
            {
                string name = value.Key.Substring(prefix.Length);
                // Double columns are parsed again here; ImportRow has already rejected lines whose
                // numbers would not parse.
                object cell = row.Table.Columns[name].DataType == typeof(double)
                    ? (object)double.Parse(value.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : value.Value;
                // Example: a stored budget of 100.0 and the cell "100" parse to equal doubles, so
                // nothing changes; a DBNull cell always differs and is overwritten.
                if (!cell.Equals(row[name]))
                {
                    row[name] = cell;
                    changed = true;
                }
            }
            return changed;
        }
        #endregion
    }
}
