using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using Elrotix.API.QH360.SDK.API;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Bll;
using Elrotix.Bll.ImportExport;
using Elrotix.Bll.ImportExport.QH360;
using Elrotix.Bll.QH360;
using Elrotix.Model;
using Elrotix.Model.Enum;
using Elrotix.Model.Enum.Base;
using Elrotix.Model.ImportExport;
using Elrotix.Model.QH360Data;
using Elrotix.Model.QH360Data.Search;
using LumenWorks.Framework.IO.Csv;
using Miredor.BLL;
using Miredor.Model;
using Miredor.SemPro;
using Xunit;

namespace Miredor.Common.Tests
{
    /// <summary>
    /// Runs alone: it sets the static DataPath (as the LocalData tests do) and points ApiBaseUrl at its own stand-in.
    /// </summary>
    [CollectionDefinition("CampaignManagement", DisableParallelization = true)]
    public class CampaignManagementCollection
    {
    }

    /// <summary>
    /// Uses the collection defined above, whose parallelisation is disabled.
    /// </summary>
    [Collection("CampaignManagement")]
    public class CampaignManagementTests : IClassFixture<QH360ServerFixture>, IDisposable
    {
        readonly QH360ServerFixture server;
        /// <summary>
        /// A new folder per test, because xUnit builds a new instance for each test.
        /// </summary>
        readonly string dataPath = Path.Combine(Path.GetTempPath(), "qh360-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The local store key for API account 1001, used by every test except the token test.
        /// </summary>
        readonly DBKey key = new DBKey { Type = DBType.API, Key = "1001" };

        public CampaignManagementTests(QH360ServerFixture server)
        {
            this.server = server;
            SEMConfig.DataPath = dataPath;
        }

        public void Dispose()
        {
            if (Directory.Exists(SEMConfig.DataPath))
            {
                Directory.Delete(SEMConfig.DataPath, true);
            }
        }

        /// <summary>
        /// Returns the keyword row with that id, or null when there is none. A duplicate id would
        /// throw.
        /// </summary>
        DataRow Keyword(long id)
        {
            return BKeyWord.Table(key).Select().SingleOrDefault(r => (long)r["KeywordId"] == id);
        }

        /// <summary>
        /// Reads the header line first, so the table's columns follow the CSV headers mapped
        /// through ImportAllColumns. AccountImport then reads the remaining records.
        /// </summary>
        ImportResult Import(string csv, BaseEnum.ImportType type)
        {
            List<ColumnItem> columns = QH360ImportColumnsAdapter.ImportAllColumns;
            using (CsvReader reader = new CsvReader(new StringReader(csv), true, ','))
            {
                return AccountImport.Import(key, reader, ColumnItemsForTable.CreateTableByCSVColumnName(reader.GetFieldHeaders().ToList(), columns), columns, type);
            }
        }

        string[] Online(long groupId)
        {
            List<QH360MKeyword> words;
            List<QH360MCreative> ideas;
            new APIKeyword { AuthHeader = server.HeaderA }.getListByGroupId(groupId, out words);
            new APICreative { AuthHeader = server.HeaderA }.getListByGroupId(groupId, out ideas);
            return words.Select(k => k.word).Concat(ideas.Select(c => c.title)).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void DownloadThenRestoreTakesALocalEditBackAfterAReload()
        {
            // Null Failures means the download succeeded.
            Assert.Null(BPromotion.Download(key, 1001, server.HeaderA).Failures);
            Assert.Equal(new[] { "企业团购", "节日礼品", "鲜花速递" }, BPlan.GetListAll(key, EPlan.PlanName_EN).Select(p => p.PlanName_EN));
            // Plan 11's region backup is stored as a JSON list of region codes.
            Assert.Equal(new[] { "110000", "310000" }, Elrotix.Common.MyJson.Deserialize<List<string>>(BPlan.GetListRegionByIndex(key, new[] { "11" }).Single().RegionsBackup));
            // In the account tree, plan 11 has three children.
            Assert.Equal(3, BPlan.GetAccountTree(key, new Elrotix.Model.LocalData.MUser { AccountID = 1001 }).Children.Single(p => p.UUID == "11").Children.Count);
            BPromotion.Delete(key, typeof(EKeyWord), new[] { "10001" });
            // Reload reads the data back from disk, so the delete mark must have been saved.
            LocalDataTests.Reload();
            Assert.Equal((int)QH360Enum.OnlineType.删除, Keyword(10001)["OnlineType"]);
            BPromotion.Restore(key, typeof(EKeyWord), new[] { "10001" });
            LocalDataTests.Reload();
            // Restoring clears the delete mark, and this also survives a reload.
            Assert.Equal((int)QH360Enum.OnlineType.Note, Keyword(10001)["OnlineType"]);
        }

        [Fact]
        public void PasteAndDeleteAreUploadedAndTheirMarksCleared()
        {
            BPromotion.Download(key, 1001, server.HeaderA);
            // Pasting into group 0 adds nothing. Pasting into group 102 adds one keyword.
            Assert.Equal(0, BPromotion.Paste(key, BPromotion.Copy(key, typeof(EKeyWord), new[] { "10005" }), 1001, 11, 0));
            Assert.Equal(1, BPromotion.Paste(key, BPromotion.Copy(key, typeof(EKeyWord), new[] { "10005" }), 1001, 11, 102));
            BPromotion.Delete(key, typeof(EKeyWord), new[] { "10002" });
            DataRow pasted = BPromotion.GetList(key, typeof(EKeyWord), 11, 102, new List<string> { "同城" }, false, null).Rows.Cast<DataRow>().Single();
            Assert.Equal((int)QH360Enum.OnlineType.新增, pasted["OnlineType"]);
            // The pasted keyword is marked new and has no online id yet.
            Assert.Equal(0L, pasted["KeywordId"]);

            Assert.Null(BPromotion.Upload(key, server.HeaderA).Failures);
            Assert.Null(Keyword(10002));
            // After the upload the deleted row is gone and every remaining mark is cleared.
            Assert.All(BKeyWord.Table(key).Select(), r => Assert.Equal(0, r["OnlineType"]));
            List<QH360MKeyword> online;
            new APIKeyword { AuthHeader = server.HeaderA }.getListByGroupId(102, out online);
            long newId = online.Single(k => k.word == "同城送花").id;
            Assert.Equal(newId.ToString(), BKeyWord.GetListByUuid(key, newId.ToString()).KeyWorduuid);
            QH360MKeyword gone;
            Assert.Equal(90001, new APIKeyword { AuthHeader = server.HeaderA }.getInfoById(10002, out gone).ResultCode);
        }

        [Fact]
        public void AnImportedPlanGroupAndKeywordAreUploadedUnderTheIdsTheirParentsGet()
        {
            BPromotion.Download(key, 1001, server.HeaderA);
            List<ColumnItem> columns = QH360ImportColumnsAdapter.ImportAllColumns;
            // A single record naming a new plan, group and keyword with price 1.5.
            using (CsvReader reader = new CsvReader(new StringReader("推广计划名称,推广组名称,关键词,出价\r\n新计划,新组,新词,1.5\r\n"), true, ','))
            {
                DataTable table = ColumnItemsForTable.CreateTableByCSVColumnName(reader.GetFieldHeaders().ToList(), columns);
                AccountImport.Import(key, reader, table, columns, BaseEnum.ImportType.Add);
            }
            Assert.Null(BPromotion.Upload(key, server.HeaderA).Failures);
            DataRow word = BKeyWord.Table(key).Select().Single(r => r["Keyword"].ToString() == "新词");
            QH360MKeyword online;
            QH360MGroup group;
            Assert.Null(new APIKeyword { AuthHeader = server.HeaderA }.getInfoById((long)word["KeywordId"], out online).Failures);
            Assert.Null(new APIGroup { AuthHeader = server.HeaderA }.getInfoById(online.groupId, out group).Failures);
            // The group online carries the local plan's new id as its campaign, so the children
            // were uploaded under their parents' new ids.
            Assert.Equal(new object[] { "新组", word["PlanId"] }, new object[] { group.name, group.campaignId });
            // the other tests share the stand-in's account
            new APICampaign { AuthHeader = server.HeaderA }.deleteById(group.campaignId);
        }

        [Fact]
        public void AViewFiltersKeywordListsOnly()
        {
            BPromotion.Download(key, 1001, server.HeaderA);
            // The view keeps keywords containing 玫瑰 with price 2.
            List<SearchModel> view = new List<SearchModel>
            {
                new SearchModel { ColumnName = "Keyword", Search = SearchSign.SearchLikeString, Value = "%玫瑰%" },
                new SearchModel { ColumnName = "Price", Search = SearchSign.EqualTo, Value = "2" }
            };
            // The group list ignores the view: plan 11 still lists all three groups.
            Assert.Equal(3, BPromotion.GetList(key, typeof(EGroup), 11, 0, null, false, view).Rows.Count);
            // The keyword list applies the view and leaves one keyword.
            Assert.Equal("玫瑰花速递", BPromotion.GetList(key, typeof(EKeyWord), 0, 0, null, false, view).Rows.Cast<DataRow>().Single()["Keyword"]);
        }

        [Fact]
        public void DeletingOrRestoringANewPlanTakesItsNewGroupsAndKeywords()
        {
            BPromotion.Download(key, 1001, server.HeaderA);
            // Two new plans, each with a new group and keyword.
            Import("推广计划名称,推广组名称,关键词\r\n新计划,新组,新词\r\n新计划2,新组2,新词2\r\n", BaseEnum.ImportType.Add);
            Func<string, string[]> plan = name => new[] { BPlan.Table(key).Select().Single(r => r["PlanName_EN"].ToString() == name)["Planuuid"].ToString() };
            BPromotion.Delete(key, typeof(EPlan), plan("新计划"));
            // The not-yet-uploaded 新计划 is deleted, and 新计划2, which was never deleted, is restored.
            // The upload must still succeed.
            BPromotion.Restore(key, typeof(EPlan), plan("新计划2"));
            Assert.Null(BPromotion.Upload(key, server.HeaderA).Failures);
        }

        [Fact]
        public void ACopiedGroupIsPastedAndUploadedWithItsKeywordsAndCreatives()
        {
            BPromotion.Download(key, 1001, server.HeaderA);
            // Copies group 101 into plan 12.
            BPromotion.Paste(key, BPromotion.Copy(key, typeof(EGroup), new[] { "101" }), 1001, 12, 0);
            Assert.Null(BPromotion.Upload(key, server.HeaderA).Failures);
            List<QH360MGroup> groups;
            new APIGroup { AuthHeader = server.HeaderA }.getListByCampaignId(12, out groups);
            long copy = groups.Single(g => g.name == "玫瑰").id;
            // The copy holds the same keywords and creative titles as the original.
            Assert.Equal(Online(101), Online(copy));
            // the other tests share the stand-in's account
            new APIGroup { AuthHeader = server.HeaderA }.deleteById(copy);
        }

        [Fact]
        public void CreativeFieldsTheUploadDoesNotSendAreNotImported()
        {
            BPromotion.Download(key, 1001, server.HeaderA);
            // Editing the creative fields 创意描述2 and 显示URL through an import changes no row.
            Assert.Equal(0, Import("推广计划名称,推广组名称,创意标题,创意描述2,显示URL\r\n鲜花速递,玫瑰,鲜花预订优惠,全场九折,flowers.example\r\n", BaseEnum.ImportType.Edit).Edited);
        }

        [Fact]
        public void ReportSumsEachKeywordsDaysIntoItsColumnsAndThePlans()
        {
            BPromotion.Download(key, 1001, server.HeaderA);
            // The range is the three days ending yesterday.
            DateTime end = DateTime.Today.AddDays(-1), start = end.AddDays(-2);
            Assert.Null(BPromotion.DownloadReport(key, server.HeaderA, start, end).Failures);
            List<QH360MKeywordReport> days;
            new APIReport { AuthHeader = server.HeaderA }.getKeywordReport(start, end, out days);
            // Keyword 10001 has one report row per day.
            Assert.Equal(3, days.Count(d => d.keywordId == 10001));
            // ImpressionData is the sum of the keyword's daily views.
            Assert.Equal(days.Where(d => d.keywordId == 10001).Sum(d => d.views), (long)Keyword(10001)["ImpressionData"]);
            // Keyword 10003 gets zero clicks.
            Assert.Equal(0L, Keyword(10003)["ClickData"]);
            // Writing report figures leaves the row Unchanged, so they are not taken for edits.
            Assert.Equal(DataRowState.Unchanged, Keyword(10001).RowState);
            DataRow plan = BPromotion.GetList(key, typeof(EPlan), 0, 0, null, false, null).Rows.Cast<DataRow>().Single(r => (long)r["PlanId"] == 11);
            // Plan 11's impressions equal the views summed over every report row.
            Assert.Equal(days.Sum(d => d.views), (long)plan["ImpressionData"]);
        }

        [Fact]
        public void AnExpiredTokenIsRenewedFromTheStoredSessionToken()
        {
            PostHeaders header = server.Login("qh_direct_b", "pass_b");
            ModelUser user = new ModelUser { AccountID = 1002, UserName = "qh_direct_b", Accountuuid = "b", AccessToken = header.accessToken, SessionToken = header.sessionToken };
            // Registers the user so that AppGlobal can look up its header by account id.
            AppData.QH360ClientUserManag.AddUser(user);
            using (HttpClient client = new HttpClient())
            {
                client.Send(new HttpRequestMessage(HttpMethod.Post, SEMConfig.ApiBaseUrl + "/stand-in/expire/qh_direct_b")).EnsureSuccessStatusCode();
            }
            Assert.Null(BPromotion.RefreshToken(user).Failures);
            // Renewal stores a new access token for account 1002.
            Assert.NotEqual(header.accessToken, AppGlobal.GetAuthHeaderQH360(1002).accessToken);
            MAccountInfo info;
            new APIAccount { AuthHeader = AppGlobal.GetAuthHeaderQH360(1002).ToPostHeaders() }.getInfo(out info);
            Assert.Equal(1002L, info.uid);
            // An account with no stored session (9) fails with 70002.
            Assert.Equal(70002, BPromotion.RefreshToken(new ModelUser { AccountID = 9 }).ResultCode);
        }
    }
}
