/*
 * Exercises the local store: accounts and agents in the user list, plan, group and keyword tables
 * queried through the monitor's conditions, bidding tasks, and data that has to come back after
 * the program restarts. Each test sets SEMConfig.DataPath to a fresh temporary folder and clears
 * the current user. Reload moves that folder and repoints DataPath, and Dispose deletes whichever
 * folder DataPath names at the end. Account keys are API-typed DBKeys named by the account id, and
 * saved tables of an account show up in a folder of that name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Elrotix.BiddingAd;
using Elrotix.Bll;
using Elrotix.Bll.Bidding;
using Elrotix.Bll.QH360;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Elrotix.Model.Enum;
using Elrotix.Model.LocalData;
using Elrotix.Model.QH360Data;
using Miredor.BLL;
using Miredor.BLL.ConfigDB;
using Miredor.Model;
using Miredor.Model.ConfigDB;
using Miredor.SemPro;
using Xunit;

namespace Miredor.Common.Tests
{
    /// <summary>
    /// Each test gets an empty data folder; the tests of this collection set the static SEMConfig.DataPath, so they
    /// never run at the same time.
    /// </summary>
    [Collection("LocalData")]
    public class LocalDataTests : IDisposable
    {
        /// <summary>
        /// The path is unique per instance, so the "-reload" name is free too and Directory.Move
        /// never meets an existing folder.
        /// </summary>
        readonly string dataPath = Path.Combine(Path.GetTempPath(), "qh360-" + Guid.NewGuid().ToString("N"));

        public LocalDataTests()
        {
            SEMConfig.DataPath = dataPath;
            // This clears any user a previous test left as current, since that setting is held
            // statically.
            AppGlobal.SetCurrentUser(null);
        }

        public void Dispose()
        {
            // This uses DataPath, not the field, because after Reload the data sits in the moved
            // folder.
            if (Directory.Exists(SEMConfig.DataPath))
            {
                Directory.Delete(SEMConfig.DataPath, true);
            }
        }

        /// <summary>
        /// The program started again on the same data: the folder moves and DataPath points at it, so each table is read from its file anew.
        /// </summary>
        internal static void Reload()
        {
            string moved = SEMConfig.DataPath + "-reload";
            Directory.Move(SEMConfig.DataPath, moved);
            SEMConfig.DataPath = moved;
        }

        static ModelUser NewUser(long id, string name, string agentUuid)
        {
            // Tokens derive from the id, so account 2's access token is "a2", as the auth header
            // check expects.
            ModelUser user = new ModelUser { AccountID = id, UserName = name, Accountuuid = Guid.NewGuid().ToString(), AccessToken = "a" + id, SessionToken = "s" + id };
            user.ConfigUser.AgentUuid = agentUuid;
            // UserType is 0 for a direct account and 1 for one under an agent.
            user.ConfigUser.UserType = agentUuid == null ? 0 : 1;
            // Lower ids logged in more recently: id 1 one day ago and id 2 two days ago.
            user.ConfigUser.LoginTime = DateTime.Now.AddDays(-id);
            return user;
        }

        static DBKey Account(long id)
        {
            // Its Key names the account's data folder, which is "1" for account 1.
            return new DBKey { Type = DBType.API, Key = id.ToString() };
        }

        [Fact]
        public void AccountsAreStoredListedAsTheAccountTreeAndDeletedWithOrWithoutData()
        {
            Agent agent = new Agent { AgentName = "agent", LoginTime = DateTime.Now };
            // AddAgentUser fills in agent.AgentUuid through the ref argument.
            AppData.QH360ClientUserManag.AddAgentUser(ref agent);
            AppData.QH360ClientUserManag.AddUser(NewUser(1, "direct", null));
            AppData.QH360ClientUserManag.AddUser(NewUser(2, "sub1", agent.AgentUuid));
            AppData.QH360ClientUserManag.AddUser(NewUser(3, "sub2", agent.AgentUuid));
            Agent again = new Agent { AgentName = "agent" };
            // Adding an agent under an existing name hands back the stored uuid rather than a
            // second agent.
            AppData.QH360ClientUserManag.AddAgentUser(ref again);
            Assert.Equal(agent.AgentUuid, again.AgentUuid);

            // The account window: agents at the top, then users without an agent, then each agent's users.
            Assert.Equal("agent", new BAgent().GetDataRowFromFilter(null, null).Single()["AgentName"]);
            // Direct users are the rows whose Agent_uuid is empty.
            Assert.Equal("direct", new BUser().GetDataRowFromFilter("", null).Single(r => string.IsNullOrEmpty(r["Agent_uuid"].ToString()))["Name"]);
            // Sub-users are filtered by agent uuid and sorted by Name.
            DataRow[] subs = new BUser().GetDataRowFromFilter(string.Format("Agent_uuid='{0}'", agent.AgentUuid), "Name");
            Assert.Equal(new[] { "sub1", "sub2" }, subs.Select(r => r["Name"].ToString()));
            Assert.Equal("a2", AppGlobal.GetAuthHeaderQH360(2).accessToken);

            // Saving gives accounts 1 and 2 a data folder each on disk.
            LocalDB.Save(BPlan.Table(Account(1)));
            LocalDB.Save(BPlan.Table(Account(2)));
            // true deletes the account's data too, so folder 1 goes.
            AppData.QH360ClientUserManag.DeleteUser("direct", true);
            // Removing the agent with false takes its two users out of the list but keeps their
            // data, so folder 2 stays.
            AppData.QH360ClientUserManag.DeleteAgentUser("agent", false);
            Assert.Empty(AppGlobal.CurrentUserList);
            Assert.Empty(new BAgent().GetDataRowFromFilter(null));
            Assert.False(Directory.Exists(Path.Combine(dataPath, "1")));
            Assert.True(Directory.Exists(Path.Combine(dataPath, "2")));
        }

        [Fact]
        public void TheLastLoginComesFirstAndAChosenAccountBecomesCurrent()
        {
            AppData.QH360ClientUserManag.AddUser(NewUser(1, "one", null));
            AppData.QH360ClientUserManag.AddUser(NewUser(2, "two", null));
            // Account 1 logged in more recently than account 2, so it leads.
            Assert.Equal(1, AppGlobal.CurrentUserList[0].AccountID);

            // setFirst moves the given account to the front of the list.
            AppData.QH360ClientUserManag.setFirst(NewUser(2, "two", null));
            Assert.Equal(2, AppGlobal.CurrentUserList[0].AccountID);
            // The account is chosen by AccountID alone, and the name comes from the stored user.
            AppData.SetCurrentUser(new MUser { AccountID = 1 });
            Assert.Equal("one", AppData.GetCurrentUser().Name);
        }

        [Fact]
        public void ASavedPasswordIsReadBackAsTyped()
        {
            // The login window stores the password encrypted; 重新登录 fills the box from the saved account.
            ModelUser user = NewUser(1, "direct", null);
            user.Password = Elrotix.Common.Encryptor.MyEncryption("pass_a");
            AppData.QH360ClientUserManag.AddUser(user);
            // After the reload, the encrypted password has been written to disk and read back.
            Reload();
            Assert.Equal("pass_a", Elrotix.Common.Encryptor.MyDecryption(AppGlobal.CurrentUserList.Single(u => u.AccountID == 1).Password));
        }

        [Fact]
        public void StructureIsReadBackThroughTheMonitorsConditions()
        {
            DBKey key = Account(9);
            LocalDB.Insert(BPlan.Table(key), new MPlan { Planuuid = "p2", AccountId = 9, PlanId = 12, PlanName_EN = "b plan" });
            // This plan is inserted second but sorts first by name.
            LocalDB.Insert(BPlan.Table(key), new MPlan { Planuuid = "p1", AccountId = 9, PlanId = 11, PlanName_EN = "a plan", RegionsBackup = "[\"1\"]" });
            LocalDB.Insert(BGroup.Table(key), new MGroup { Groupuuid = "g1", PlanId = 11, GroupId = 101, GroupName_CN = "kept" });
            // Marked 删除, this group is left out by both the isdelete=0 filter and the price tree.
            LocalDB.Insert(BGroup.Table(key), new MGroup { Groupuuid = "g2", PlanId = 11, GroupId = 102, GroupName_CN = "gone", OnlineType = (int)QH360Enum.OnlineType.删除 });
            foreach (string word in new[] { "red shoes", "blue shoes", "red hat" })
            {
                // Ids and prices follow the word length: red shoes gets 9 and 0.9, blue shoes 10
                // and 1.0, red hat 7 and 0.7.
                LocalDB.Insert(BKeyWord.Table(key), new MKeyWord { KeyWorduuid = word, PlanId = 11, GroupID = 101, KeywordId = word.Length, Keyword = word, Price = word.Length / 10.0 });
            }

            List<SqlSort> byName = new List<SqlSort> { new SqlSort { ColumnName = EPlan.PlanName_EN.ToString(), Order = Order.ASC } };
            Assert.Equal(new[] { "a plan", "b plan" }, BPlan.GetPlansTable(key, 9, byName).Rows.Cast<DataRow>().Select(r => r["PlanName_EN"].ToString()));
            Assert.Equal("[\"1\"]", BPlan.GetListRegionByIndex(key, new[] { "11" }).Single().RegionsBackup);
            Assert.Equal("kept", BGroup.GetGroupsTable(key, "11", null).Select("isdelete=0").Single()["GroupName_CN"]);
            Assert.Equal("kept", BGroup.GetPriceGroupTree(key, new PricePlanModel { Uuid = "11" }).Single().GroupName);

            // Equal, then a bracketed group of Or-ed likes, sorted descending.
            List<SqlWhere> wheres = new List<SqlWhere>
            {
                new SqlWhere { ColumnName = "GroupID", Search = SearchSign.EqualTo, Value = "101", Connection = ConnectionSign.And },
                new SqlWhere
                {
                    Search = SearchSign.Brackets, Connection = ConnectionSign.And, Wheres = new List<SqlWhere>
                    {
                        new SqlWhere { ColumnName = "Keyword", Search = SearchSign.SearchLikeString, Value = "%RED%", Connection = ConnectionSign.Or },
                        new SqlWhere { ColumnName = "Keyword", Search = SearchSign.SearchIn, Value = new[] { "blue shoes" }, Connection = ConnectionSign.Or }
                    }
                }
            };
            List<SqlSort> sorts = new List<SqlSort> { new SqlSort { ColumnName = "Price", Order = Order.DESC } };
            // The %RED% like matches the lowercase words, so it ignores case, and blue shoes comes
            // in through the In list. Sorted by price descending, the order is 1.0, 0.9, 0.7.
            Assert.Equal(new[] { "blue shoes", "red shoes", "red hat" }, LocalDB.Query(BKeyWord.Table(key), wheres, sorts).Select(r => r["Keyword"].ToString()));

            // The row is found by KeyWorduuid "red hat", and Keyword is not set in this model.
            BKeyWord.Update(key, new MKeyWord { KeyWorduuid = "red hat", Price = 1.5, PriceBackup = 1.5 }, null, true);
            // This fetches by KeywordId 7, the length of red hat; the update left the stored
            // Keyword as it was.
            MKeyWord hat = BKeyWord.GetMKeyWord(key, 7, null);
            Assert.Equal(1.5, hat.Price);
            Assert.Equal("red hat", hat.Keyword);
            Assert.Equal("red hat", BKeyWord.GetMKeyWord(key, 7, new EKeyWord[1]).KeyWorduuid);
        }

        [Fact]
        public void BiddingTasksAreCountedListedPausedAndActivated()
        {
            // Biddings and tasks are stored under BBidding.BiddingKey.
            DBKey key = BBidding.BiddingKey;
            foreach (int i in new[] { 1, 2 })
            {
                BBidding.Save(key, new MBidding { Biddinguuid = "b" + i, ServiceId = "kw" + i, AccountId = 9, CampaignId = 11, GroupId = 101, KeywordId = i, Keyword = "word" + i }, new MBiddingRules { Biddinguuid = "b" + i });
                // t1 is still executing, and t2 has finished.
                LocalDB.Insert(BTask.Table(key), new MTask { Taskuuid = "t" + i, Biddinguuid = "b" + i, Status = i == 1 ? ECompleteStatus.Exec : ECompleteStatus.ExecuteIsSuccess, BeginTime = DateTime.Now });
            }
            // This bidding belongs to account 8, which the account filter below has to leave out.
            BBidding.Save(key, new MBidding { Biddinguuid = "other", AccountId = 8 }, new MBiddingRules { Biddinguuid = "other" });
            // Only t1 is in Exec, so the count is one.
            Assert.Equal(1, BTask.GetTaskCount(new DBKey { Type = DBType.BoxBidding, Key = "BoxID" }));

            List<SqlWhere> wheres = LocalDB.Where(EBidding.AccountID, "9");
            // GetTaskAll fills the static BTask.TaskList instead of returning it, so the asserts
            // read that list.
            BTask.GetTaskAll(key, wheres, new List<SqlSort>());
            Assert.Equal(new[] { "b1", "b2" }, BTask.TaskList.Select(t => t.Biddinguuid));
            Assert.Equal("t1", BTask.TaskList[0].Taskuuid);

            // Pausing updates the task already in TaskList as well as the stored bidding.
            BBidding.BiddingPause(key, new[] { "b2" });
            Assert.Equal(EBiddingPause.Pause, BTask.TaskList[1].BiddingPause);
            // This reads through a Company key for QH360, and it reaches the same bidding b2.
            Assert.Equal(EBiddingPause.Pause, BBidding.GetMBidding(new DBKey { Type = DBType.Company, Key = "QH360" }, "b2").BiddingPause);

            BBidding.BiddingActive(key, new[] { "b2" });
            // Activation resets the bidding to WaitStart and its task to None.
            Assert.Equal(EBiddingStatus.WaitStart, BBidding.GetMBidding(key, "b2").BiddingStatus);
            Assert.Equal(ECompleteStatus.None, BTask.GetTaskuuidByBiddinguuid(key, "b2")[0].Status);

            // Deleting b1 removes it from TaskList and drops its task rows.
            BBidding.DelectByBiddinguuid(key, new[] { "b1" }, null);
            Assert.Equal(new[] { "b2" }, BTask.TaskList.Select(t => t.Biddinguuid));
            Assert.Empty(BTask.GetTaskuuidByBiddinguuid(key, "b1"));
        }

        [Fact]
        public void DataAndOriginalValuesSurviveAReload()
        {
            DBKey key = Account(9);
            LocalDB.Insert(BGroup.Table(key), new MGroup { Groupuuid = "g1", GroupId = 101, GroupName_CN = "online", Price = 1 });
            // Hours holds 24 ones, so a sum of 24 after the reload shows all of them were kept.
            BBidding.Save(BBidding.BiddingKey, new MBidding { Biddinguuid = "b1", OptHours = new MBiddingTimeRange { Hours = Enumerable.Repeat(1, 24).ToArray() } }, new MBiddingRules { Biddinguuid = "b1" });
            Miredor.Common.MyDataTable groups = BGroup.Table(key);
            // The table object is shared, so the edit is made under a lock on it.
            lock (groups.Table)
            {
                // AcceptChanges makes "online" the Original version, and the edit then sets
                // Current to "edited".
                groups.Table.AcceptChanges();
                groups.Table.Rows[0]["GroupName_CN"] = "edited";
            }
            // Both versions of the row are written, which the Original check after Reload relies
            // on.
            LocalDB.Save(groups);

            Reload();
            DataRow row = BGroup.Table(key).Select().Single();
            Assert.Equal("edited", row["GroupName_CN"]);
            Assert.Equal("online", row["GroupName_CN", DataRowVersion.Original]);
            Assert.Equal(24, BBidding.GetMBidding(BBidding.BiddingKey, "b1").OptHours.Hours.Sum());
        }
    }
}
