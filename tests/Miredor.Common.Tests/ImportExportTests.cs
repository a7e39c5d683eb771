/*
 * Seeds a small local account for user 7, feeds QH360 CSV text through the header mapping, format
 * check and import that the import window uses, and reads the keyword table back to see what was
 * added, edited or refused. The constructor points SEMConfig.DataPath at a fresh temporary folder
 * before any table is opened, so every test starts from the same plans, groups and keywords.
 * Dispose deletes that folder. The import test runs three imports in order, and each acts on the
 * data the one before left. The export test builds a checked tree from the stored plans and groups
 * and exports it as rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Elrotix.Bll;
using Elrotix.Bll.ImportExport;
using Elrotix.Bll.ImportExport.QH360;
using Elrotix.Bll.QH360;
using Elrotix.Model;
using Elrotix.Model.Enum;
using Elrotix.Model.Enum.Base;
using Elrotix.Model.ImportExport;
using Elrotix.Model.QH360Data;
using LumenWorks.Framework.IO.Csv;
using Miredor.BLL;
using Miredor.Model;
using Miredor.SemPro;
using Xunit;

namespace Miredor.Common.Tests
{
    /// <summary>
    /// CSV import into the current account's structure and export of the checked part of the account tree.
    /// </summary>
    [Collection("LocalData")]
    public class ImportExportTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps the folder unique, so no earlier run's tables
        /// are read.
        /// </summary>
        readonly string dataPath = Path.Combine(Path.GetTempPath(), "qh360-" + Guid.NewGuid().ToString("N"));
        readonly DBKey key;

        public ImportExportTests()
        {
            // This is set first because the tables below are opened under this path.
            SEMConfig.DataPath = dataPath;
            AppGlobal.SetCurrentUser(new ModelUser { AccountID = 7, UserName = "imp" });
            // The key follows the current user, so it can only be taken after SetCurrentUser;
            // Import asks for it again the same way.
            key = AppData.GetCurrentKey();
            // The account as downloaded: 计划A / 组A / 鲜花, 组B / 牡丹, and 计划C without groups.
            LocalDB.Insert(BPlan.Table(key), new MPlan { Planuuid = "p1", AccountId = 7, PlanId = 1, PlanName_EN = "计划A", Budget = 100 });
            LocalDB.Insert(BPlan.Table(key), new MPlan { Planuuid = "p3", AccountId = 7, PlanId = 3, PlanName_EN = "计划C" });
            LocalDB.Insert(BGroup.Table(key), new MGroup { Groupuuid = "g11", PlanId = 1, GroupId = 11, GroupName_CN = "组A", Price = 1 });
            LocalDB.Insert(BGroup.Table(key), new MGroup { Groupuuid = "g12", PlanId = 1, GroupId = 12, GroupName_CN = "组B" });
            // The URL holds a comma, and the export test checks that it comes back whole.
            LocalDB.Insert(BKeyWord.Table(key), new MKeyWord { KeyWorduuid = "k111", PlanId = 1, GroupID = 11, KeywordId = 111, Keyword = "鲜花", Price = 1, MatchType = "exact", Url = "http://x/?a=1,2" });
            LocalDB.Insert(BKeyWord.Table(key), new MKeyWord { KeyWorduuid = "k121", PlanId = 1, GroupID = 12, KeywordId = 121, Keyword = "牡丹", Price = 2 });
        }

        public void Dispose()
        {
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
        }

        /// <summary>
        /// Rows joined by the separator; a field holding the separator, a quote or a comma is quoted.
        /// </summary>
        static string Csv(char separator, params string[][] rows)
        {
            // A comma forces quoting even when the separator is something else, and inner quotes
            // are doubled. The last row gets no line break, which lets the import test append a
            // raw line after its own "\r\n".
            return string.Join("\r\n", rows.Select(r => string.Join(separator.ToString(),
                r.Select(f => f.IndexOfAny(new[] { separator, '"', ',' }) < 0 ? f : "\"" + f.Replace("\"", "\"\"") + "\""))));
        }

        /// <summary>
        /// As ImportWindow does: headers to the table, the format check, then the import.
        /// </summary>
        ImportResult Import(TextReader text, char separator, BaseEnum.ImportType type)
        {
            using (CsvReader reader = new CsvReader(text, true, separator))
            {
                List<ColumnItem> columns = QH360ImportColumnsAdapter.ImportAllColumns;
                // Each CSV header is matched to a known import column, giving the table whose
                // columns the format check inspects.
                DataTable table = ColumnItemsForTable.CreateTableByCSVColumnName(reader.GetFieldHeaders().ToList(), columns);
                Assert.True(AccountImport.ValidateFileFormat(DBType.QH360, table));
                // Import reads the remaining rows from the same reader, and type chooses adding,
                // editing or both.
                return AccountImport.Import(AppData.GetCurrentKey(), reader, table, columns, type);
            }
        }

        MKeyWord Keyword(string word)
        {
            // This returns null when the word is missing, and SingleOrDefault throws if the word
            // is stored twice, so a duplicate insert fails the test here.
            return LocalDB.Query(BKeyWord.Table(key), LocalDB.Where(EKeyWord.Keyword, word), null).Select(LocalDB.ToModel<MKeyWord>).SingleOrDefault();
        }

        [Fact]
        public void A360FileIsAddedEditedOrBothAndBadRowsAreReported()
        {
            const char separator = ',';
            string[] headers = { "推广计划名称", "推广组名称", "关键词", "出价", "访问URL" };
            ImportResult add = Import(new StringReader(Csv(separator, headers,
                new[] { "计划A", "组A", "鲜花", "5", "" },
                new[] { "计划A", "组A", "玫瑰", "1.5", "http://x/?r=1,2" },
                new[] { "计划B", "组B", "百合", "0.8", "" },
                new[] { "计划A", "组A", "兰花", "abc", "" },
                new[] { "计划A", "", "兰花", "1", "" }) + "\r\n计划A" + separator + "组A" + separator + "坏\"行"), separator, BaseEnum.ImportType.Add);
            // The four are 玫瑰, 百合 and the new 计划B and 组B. 鲜花 already exists, and Add mode refuses
            // it.
            Assert.Equal(4, add.Added);
            // Each message starts with 第N行, and the text between 第 and 行 is the line number: 2 is
            // the existing 鲜花, 5 the price abc, 6 the empty group name and 7 the broken quote.
            Assert.Equal(new[] { 2, 5, 6, 7 }, add.Errors.Select(e => int.Parse(e.Substring(1, e.IndexOf('行') - 1))));
            // The refused row leaves the stored price at 1, not 5.
            Assert.Equal(1, Keyword("鲜花").Price);
            MKeyWord rose = Keyword("玫瑰");
            // The new keyword joins the existing 组A (id 11), has KeywordId 0, keeps the quoted
            // comma in its URL and is marked 新增.
            Assert.Equal((11L, 0L, 1.5, "http://x/?r=1,2", (int)QH360Enum.OnlineType.新增), (rose.GroupID, rose.KeywordId, rose.Price, rose.Url, rose.OnlineType));
            // New plans and groups get temporary ids below zero, which their children point to.
            MPlan planB = BPlan.GetListAll(key, EPlan.PlanName_EN).Single(p => p.PlanName_EN == "计划B");
            MGroup groupB = LocalDB.ToModel<MGroup>(BGroup.GetGroupsTable(key, planB.PlanId.ToString(), null).Rows.Cast<DataRow>().Single());
            Assert.True(planB.PlanId < 0 && groupB.GroupId < 0);
            Assert.Equal(groupB.GroupId, Keyword("百合").GroupID);

            // In Edit mode, rows matching an existing plan, group and keyword change it, and all
            // other rows are errors.
            ImportResult edit = Import(new StringReader(Csv(separator, headers,
                new[] { "计划A", "组A", "鲜花", "3", "" },
                new[] { "计划A", "组A", "没有", "1", "" },
                new[] { "计划B", "组B", "百合", "0.9", "" })), separator, BaseEnum.ImportType.Edit);
            Assert.Equal((0, 2), (edit.Added, edit.Edited));
            Assert.StartsWith("第3行：不存在", edit.Errors.Single());
            MKeyWord flower = Keyword("鲜花");
            // 鲜花 came with the seed, so the edit marks it 修改 and tags its price column Edit.
            Assert.Equal((3.0, (int)QH360Enum.OnlineType.修改, QH360Enum.ColumnState.Edit), (flower.Price, flower.OnlineType, flower.PriceTag));
            // 百合 was created by the first import, so the edit keeps it 新增 and only changes the
            // price.
            Assert.Equal((0.9, (int)QH360Enum.OnlineType.新增), (Keyword("百合").Price, Keyword("百合").OnlineType));

            // Keyword mode edits what exists and adds what is missing.
            ImportResult both = Import(new StringReader(Csv(separator, headers,
                new[] { "计划A", "组A", "鲜花", "3.5", "" },
                new[] { "计划C", "组C", "水仙", "1", "" })), separator, BaseEnum.ImportType.Keyword);
            // Added counts the new 组C and 水仙, and edited counts 鲜花; 计划C is found, not added.
            Assert.Equal((2, 1, 0), (both.Added, both.Edited, both.Errors.Count));
            Assert.Equal(3.5, Keyword("鲜花").Price);
            // 水仙 goes under the seeded 计划C (PlanId 3), which is found by name even though it had
            // no groups.
            Assert.Equal(3L, Keyword("水仙").PlanId);
        }

        [Fact]
        public void AFileOfAnotherNetworkIsRejected()
        {
            List<string> baidu = new List<string> { "推广计划名称", "推广单元名称", "关键词名称", "关键词出价" };
            List<string> qh360 = new List<string> { "推广计划名称", "推广组名称", "关键词", "出价" };
            Assert.False(AccountImport.ValidateFileFormat(DBType.QH360, ColumnItemsForTable.CreateTableByCSVColumnName(baidu, QH360ImportColumnsAdapter.ImportAllColumns)));
            Assert.False(AccountImport.ValidateFileFormat(DBType.SG, ColumnItemsForTable.CreateTableByCSVColumnName(qh360, ColumnItemsForTable.ImportColumns(DBType.SG))));
            Assert.True(AccountImport.ValidateFileFormat(DBType.BD, ColumnItemsForTable.CreateTableByCSVColumnName(baidu, ColumnItemsForTable.ImportColumns(DBType.BD))));
        }

        [Fact]
        public void TheCheckedTreeIsExported()
        {
            // The tree as ExportWindow builds it, with 组B unchecked.
            AccountModel account = new AccountModel();
            // These are the plans of account 7 in the table's own order; the test then takes 计划A
            // to be first.
            foreach (DataRow planRow in BPlan.GetPlansTable(key, 7, null).Rows)
            {
                PlanModel plan = new PlanModel { UUID = planRow["PlanId"].ToString(), Parent = account };
                // Only rows with isdelete=0 become nodes. The plan's UUID holds its PlanId as a
                // string, which is what the group query is given.
                foreach (DataRow groupRow in BGroup.GetGroupsTable(key, plan.UUID, null).Select("isdelete=0"))
                {
                    plan.Children.Add(new GroupModel { UUID = groupRow["GroupId"].ToString(), DisplayName = groupRow["GroupName_CN"].ToString(), Parent = plan });
                }
                account.Children.Add(plan);
            }
            // Unchecking 组B leaves 组A under 计划A, plus 计划C, which has no groups.
            account.Children[0].Children.Single(g => g.DisplayName == "组B").IsChecked = false;

            // There are two framework rows: 计划A with 组A, and 计划C on its own.
            Assert.Equal(2, AccountExport.ExportForTable(key, QH360ExportColumnsAdapter.ExportFrameworkColumns, account).Rows.Count);
            DataTable table = AccountExport.ExportForTable(key, QH360ExportColumnsAdapter.ExportBaseColumns, account);
            // 组B's 牡丹 is absent, and the second row is 计划C with an empty keyword. Columns are
            // named as enum type and member joined by a dot.
            Assert.Equal(new[] { "鲜花", "" }, table.Rows.Cast<DataRow>().Select(r => r["EKeyWord.Keyword"].ToString()));
            Assert.Equal("http://x/?a=1,2", table.Rows[0]["EKeyWord.Url"]);
        }
    }
}
