/*
 * Tests the bidding engine against a fresh local data folder for each test and a fake 360 account.
 * Add stores a bidding, its rule and a waiting task through BBidding.Save and
 * BManager.ICommand_TaskInsert. BidTemplate.GetRunBidTask claims a due task, and RunBidTask climbs
 * the fake keyword's price until it reaches the target rank. The tests then check the fake's
 * writes and region, the task log and the rank stored on the bidding. The class sits in the
 * LocalData collection because it sets the static SEMConfig.DataPath, which tests in other
 * collections running alongside would overwrite; Dispose deletes the folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elrotix.BiddingAd;
using Elrotix.Bll;
using Elrotix.Bll.Bidding;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Miredor.SemPro;
using Xunit;

namespace Miredor.Common.Tests
{
    /// <summary>
    /// A small 360 account for the engine: one keyword whose rank follows the competitors' bids (left places 1-3, then right).
    /// </summary>
    class FakeBidding : InterfaceBidding
    {
        /// <summary>
        /// The keyword's current bid. UpdateKeywodPrice overwrites it, and GetVerifyKeyword and
        /// GetADPostionWebManager read it back, so every write changes the next ranking.
        /// </summary>
        public double Price = 0.5;
        /// <summary>
        /// Rank is the count of competitors bidding at least Price, plus one. At 0.5 all five
        /// count, giving rank 6. At 3.0 only the 3.0 bid counts, giving rank 2.
        /// </summary>
        public double[] Competitors = { 3.0, 2.5, 2.0, 1.5, 1.0 };
        /// <summary>
        /// Statuses returned by the verify calls. A Keyword status other than Exec also makes the
        /// keyword report price -1 and status 1.
        /// </summary>
        public ECompleteStatus Campaign = ECompleteStatus.Exec, Keyword = ECompleteStatus.Exec;
        /// <summary>
        /// Counts UpdateKeywodPrice calls, so a run that must not change the price can assert zero.
        /// </summary>
        public int Writes;
        /// <summary>
        /// The last region passed to GetADPostionWebManager, which lets a test see which region a
        /// run used.
        /// </summary>
        public string Region;

        public List<string> GetIdeaUrls(long accountid, long groupid) { return null; }
        public ECompleteStatus GetVerifyCampaign(long accountid, long campaignid) { return Campaign; }
        /// <summary>
        /// Group checks always pass, with a fixed group price of 0.3.
        /// </summary>
        public ECompleteStatus GetVerifyAdGroup(long accountid, long adgroupid, out double price) { price = 0.3; return ECompleteStatus.Exec; }

        /// <summary>
        /// Reports the keyword's status, price and quality score. The values depend only on whether
        /// Keyword is Exec.
        /// </summary>
        public ECompleteStatus GetVerifyKeyword(long accountid, long keywordid, out double price, out int status, out int qualityscope)
        {
            bool on = Keyword == ECompleteStatus.Exec;
            price = on ? Price : -1;
            status = on ? 0 : 1;
            qualityscope = 0;
            return Keyword;
        }

        /// <summary>
        /// The other position sources throw, so a run that used them instead of
        /// GetADPostionWebManager would fail its test.
        /// </summary>
        public MADPostion GetADPostionSearchEngine(string keyword, List<string> ideaurls, string rivalsurl) { throw new NotSupportedException(); }
        public MADPostion GetADPostionMiredorService(string keyword, List<string> ideaurls, string rivalsurl, string region) { throw new NotSupportedException(); }

        /// <summary>
        /// Maps rank to place. Ranks 1-3 are left places 1-3, ranks 4-8 are right places 1-5, and
        /// anything above 8 has no place with ranking 0. For example, price 0.5 gives rank 6, which
        /// is right place 3.
        /// </summary>
        public MADPostion GetADPostionWebManager(long accountid, string keyword, List<string> ideaurls, string rivalsurl, string region)
        {
            Region = region;
            int rank = Competitors.Count(b => b >= Price) + 1;
            return new MADPostion { Keyword = keyword, Postion = rank <= 3 ? EPostionType.Left : rank <= 8 ? EPostionType.Right : EPostionType.NoPostion, Ranking = rank <= 3 ? rank : rank <= 8 ? rank - 3 : 0 };
        }

        /// <summary>
        /// Takes the new price and ignores the status and quality arguments.
        /// </summary>
        public ECompleteStatus UpdateKeywodPrice(long accountid, long keywordid, ref double price, ref int status, ref int qualityscope)
        {
            Writes++;
            Price = price;
            return ECompleteStatus.Exec;
        }

        public MResultOpt GetResultOpt(MADPostion adpostion, long accountid, string serviceid, double historyprice, int keywordstatus, int qualityscope, EMemoryType memorytype) { return null; }
    }

    [Collection("LocalData")]
    public class BiddingEngineTests : IDisposable
    {
        /// <summary>
        /// A new folder per test, because xUnit builds a new instance of the class for each test.
        /// </summary>
        readonly string dataPath = Path.Combine(Path.GetTempPath(), "bidding-" + Guid.NewGuid().ToString("N"));
        readonly DBKey key = BBidding.BiddingKey;
        /// <summary>
        /// The ways the tests ask GetRunBidTask for. A request for Mobile alone finds nothing, as
        /// the first test checks.
        /// </summary>
        static readonly EBiddingWays[] Ways = { EBiddingWays.Days, EBiddingWays.Normal };

        public BiddingEngineTests()
        {
            // Set in the constructor, before any store is touched, so each test starts from empty
            // data.
            SEMConfig.DataPath = dataPath;
        }

        public void Dispose()
        {
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
        }

        /// <summary>
        /// A bidding of account 9 on keyword id n with a steady rule (target rank 2, step 0.5, bids 0.3-5) and a task beginning at begin.
        /// </summary>
        void Add(int n, DateTime begin, EBiddingPause pause = EBiddingPause.Start)
        {
            // The bidding is "b" plus n and its task is "t" plus n. The tests refer to them by
            // these ids.
            string uuid = "b" + n;
            // The dates run from yesterday to a week ahead, so today falls inside the bidding's
            // period.
            BBidding.Save(key, new MBidding { Biddinguuid = uuid, AccountId = 9, CampaignId = 1, GroupId = 2, KeywordId = n, Keyword = "word" + n, BiddingPause = pause,
                StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddDays(7) },
                new MBiddingRules { Biddinguuid = uuid, AdRankEnd = 2, Strategy = EBiddingRulesStrategy.Steady, Step = 0.5, MinBid = 0.3, MaxBid = 5, Region = "1" });
            // Status None marks the task as waiting. It may be taken from begin until one day
            // later.
            BManager.ICommand_TaskInsert(DBType.QH360, new MTask { Taskuuid = "t" + n, Biddinguuid = uuid, Status = ECompleteStatus.None, BeginTime = begin, EndTime = begin.AddDays(1), Priority = 1 });
        }

        [Fact]
        public void ADueTaskIsTakenOnceAndANotYetDueOrPausedOneIsNot()
        {
            // b1 is due. b2 is due but paused, and b3 only begins in ten minutes.
            Add(1, DateTime.Now.AddMinutes(-1));
            Add(2, DateTime.Now.AddMinutes(-1), EBiddingPause.Pause);
            Add(3, DateTime.Now.AddMinutes(10));
            // Eight callers race for tasks. Exactly one gets b1's task, which shows that a due
            // task is handed out once.
            MRunTask[] taken = Enumerable.Range(0, 8).AsParallel().Select(i => BidTemplate.GetRunBidTask(DBType.QH360, Ways)).ToArray();
            MRunTask task = Assert.Single(taken, t => t != null);
            Assert.Equal("t1", task.Task.Taskuuid);
            Assert.Equal(2, task.Rule.AdRankEnd);
            // Taking the task marks it Exec in the store.
            Assert.Equal(ECompleteStatus.Exec, BTask.GetTaskuuidByBiddinguuid(key, "b1")[0].Status);
            Assert.Null(BidTemplate.GetRunBidTask(DBType.QH360, new[] { EBiddingWays.Mobile }));

            // a task left running by a crash is due again
            BManager.Initialize();
            Assert.Equal("t1", BidTemplate.GetRunBidTask(DBType.QH360, Ways).Task.Taskuuid);
        }

        [Fact]
        public void ARunMovesThePriceToTheTargetRankAndLogsEachRound()
        {
            Add(1, DateTime.Now);
            FakeBidding fake = new FakeBidding();
            // This test passes a sleep setting, while the others pass null.
            BidTemplate template = new BidTemplate(DBType.QH360, fake, new MBidSleep());
            Assert.Equal(ECompleteStatus.ExecuteIsSuccess, template.RunBidTask(BidTemplate.GetRunBidTask(DBType.QH360, Ways)));

            // 0.5, 1.0, 1.5, 2.0, 2.5 rank below 2; 3.0 beats all but one competitor
            Assert.Equal(3.0, fake.Price, 2);
            // Steps of 0.5 from 0.5 to 3.0 make five writes: 1.0, 1.5, 2.0, 2.5 and 3.0.
            Assert.Equal(5, fake.Writes);
            // The region comes from the rule's Region "1".
            Assert.Equal("1", fake.Region);
            // OriginalPrice is the price read before the first write.
            Assert.Equal(0.5, template.OriginalPrice);
            Assert.Equal(3.0, template.TheLastADPostion.Price, 2);
            Assert.Equal(2, template.TheLastADPostion.Ranking);
            System.Data.DataTable log = BTaskLog.GetTableByTaskuuid(key, "t1");
            // There is one log row per ranking check: the check at the starting price plus one
            // after each of the five writes.
            Assert.Equal(6, log.Rows.Count);
            // The first round logs the starting price 0.5, the next price 1.0 one step up, and the
            // place and ranking 3 that the fake gives for rank 6.
            Assert.Equal(new object[] { 0.5, 1.0, 2, 3 }, new[] { "CurrentPrice", "GetPrice", "Post", "Ranking" }.Select(c => log.Rows[0][c]));
            MBidding bidding = BBidding.GetMBidding(key, "b1");
            // The bidding row keeps the last round's place, rank 2 and price 3.0.
            Assert.Equal(new object[] { 1, 2, 3.0 }, new object[] { bidding.CurrentPostion, bidding.CurrentRank, bidding.CurrentPrice });
        }

        [Fact]
        public void ViewingTheBiddingShowsTheTaskThatRanNotTheNextOne()
        {
            Add(1, DateTime.Now);
            MRunTask task = BidTemplate.GetRunBidTask(DBType.QH360, Ways);
            // The run's result becomes the task's status before the task is saved back.
            task.Task.Status = new BidTemplate(DBType.QH360, new FakeBidding(), null).RunBidTask(task);
            BManager.ICommand_TaskUpdate(DBType.QH360, task.Task);
            // A next task, waiting 30 minutes ahead, exists alongside the finished one.
            BManager.ICommand_TaskInsert(DBType.QH360, new MTask { Taskuuid = "t2", Biddinguuid = "b1", Status = ECompleteStatus.None, BeginTime = DateTime.Now.AddMinutes(30) });
            // GetLastRunTask picks t1, which has run, over t2, which is still waiting.
            MTask shown = BTask.GetLastRunTask(key, "b1");
            Assert.Equal(new object[] { "t1", ECompleteStatus.ExecuteIsSuccess }, new object[] { shown.Taskuuid, shown.Status });
            Assert.Equal(6, BTaskLog.GetTableByTaskuuid(key, shown.Taskuuid).Rows.Count);
        }

        [Fact]
        public void PausingARunningBiddingEndsItsTask()
        {
            Add(1, DateTime.Now);
            MRunTask task = BidTemplate.GetRunBidTask(DBType.QH360, Ways);
            // The pause comes after the task was taken, so the run itself must notice it.
            BBidding.BiddingPause(key, new[] { "b1" });
            FakeBidding fake = new FakeBidding();
            Assert.Equal(ECompleteStatus.ExecuteIsSuccess, new BidTemplate(DBType.QH360, fake, null).RunBidTask(task));
            // The run ends without writing any price.
            Assert.Equal(0, fake.Writes);
        }

        [Fact]
        public void APausedKeywordOrAnAccountErrorEndsTheRunWithoutAPriceChange()
        {
            // The keyword reports itself as paused on the 360 side.
            FakeBidding fake = new FakeBidding { Keyword = ECompleteStatus.NoExecPauseQH360 };
            Add(1, DateTime.Now);
            MRunTask task = BidTemplate.GetRunBidTask(DBType.QH360, Ways);
            Assert.Equal(ECompleteStatus.NoExecPauseQH360, new BidTemplate(DBType.QH360, fake, null).RunBidTask(task));
            // KeywordStatus holds the status 1 that the fake reports for a keyword that is not
            // Exec.
            Assert.Equal(1, task.KeywordStatus);
            // The same task runs again, now with the campaign check failing.
            fake.Campaign = ECompleteStatus.ErrAccountQH360;
            Assert.Equal(ECompleteStatus.ErrAccountQH360, new BidTemplate(DBType.QH360, fake, null).RunBidTask(task));
            Assert.Equal(0, fake.Writes);
            // Neither run writes a price or a log row.
            Assert.Equal(0, BTaskLog.GetTableByTaskuuid(key, "t1").Rows.Count);
        }

        [Fact]
        public void TheNextBeginTimeSkipsClosedHoursAndWeekdays()
        {
            MBiddingTimeRange range = new MBiddingTimeRange();
            // Open hours are 9:00 to 17:59. Days 0-4 are open, and the test expects Saturday and
            // Sunday to be closed.
            for (int h = 9; h < 18; h++) range.Hours[h] = 1;
            for (int d = 0; d < 5; d++) range.Weeks[d] = 1;
            DateTime friday = new DateTime(2024, 5, 31, 18, 30, 0);
            // Friday 18:30 is after closing, so the next begin is Monday 9:00.
            Assert.Equal(new DateTime(2024, 6, 3, 9, 0, 0), range.GetBeginTime(friday.AddDays(-7), friday.AddDays(7), friday));
            // Friday 16:30 is open, so it is returned unchanged.
            Assert.Equal(friday.AddHours(-2), range.GetBeginTime(friday.AddDays(-7), friday.AddDays(7), friday.AddHours(-2)));
            // With the end on Sunday 18:30 no open hour remains, so the result is null.
            Assert.Null(range.GetBeginTime(friday.AddDays(-7), friday.AddDays(2), friday));
        }

        [Fact]
        public void SavingRewritesAnEditedBiddingAndDropsItsWaitingTaskAndARefreshedRankIsStored()
        {
            // The task waits an hour, so it is still waiting when the bidding is saved again.
            Add(1, DateTime.Now.AddHours(1));
            MBidding bidding = BBidding.GetMBidding(key, "b1");
            bidding.Ways = EBiddingWays.Mobile;
            // Saving b1 again, with edited ways and new rules, must rewrite its rows rather than
            // add new ones.
            BBidding.Save(key, bidding, new MBiddingRules { Biddinguuid = "b1", AdRankEnd = 4, MaxBid = 2 });
            BBidding.Save(key, new MBidding { Biddinguuid = "b2", AccountId = 9, KeywordId = 2 }, new MBiddingRules { Biddinguuid = "b2" });
            // There are two rows in each table, b1 and b2, so the edit did not duplicate b1.
            Assert.Equal(new[] { 2, 2 }, new[] { BBidding.Table(key).Table.Rows.Count, BBiddingRules.Table(key).Table.Rows.Count });
            Assert.Equal(EBiddingWays.Mobile, BBidding.GetMBidding(key, "b1").Ways);
            Assert.Equal(4, BBiddingRules.GetMBiddingRules(key, "b1").AdRankEnd);
            // The edit removed b1's waiting task.
            Assert.Empty(BTask.GetTaskuuidByBiddinguuid(key, "b1"));
            // The rank update carries only place and rank.
            BManager.ICommand_RankUpdate(DBType.QH360, new MBidding { Biddinguuid = "b1", CurrentPostion = 2, CurrentRank = 1 });
            bidding = BBidding.GetMBidding(key, "b1");
            Assert.Equal(new[] { 2, 1 }, new[] { bidding.CurrentPostion, bidding.CurrentRank });
            // The keyword survives the rank update, so fields the update does not carry are kept.
            Assert.Equal("word1", bidding.Keyword);
        }

        [Fact]
        public void TheOneOffBidRunsQueuedKeywordsInTheChosenRegionAndCountsThem()
        {
            Add(1, DateTime.Now.AddHours(1));
            FakeBidding fake = new FakeBidding();
            // These statics are shared; the finally block below resets them.
            BaseSetManager.Bidding = fake;
            // Only the name "北京" maps to a code, "1000".
            BaseSetManager.RegionCode = name => name == "北京" ? "1000" : null;
            int[] counts = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // Records the count of queued keywords and the count that succeeded, then releases the
            // wait.
            Action<int, int> completed = (count, succeed) => { counts = new[] { count, succeed }; done.Set(); };
            BaseSetManager.RunBiddingSetTask.Completed += completed;
            try
            {
                DBKey account = new DBKey { Type = DBType.UserDB, Key = "9" };
                // Only keyword 1 has a bidding (b1). Keyword 7 is counted but cannot succeed,
                // which gives the counts 2 and 1.
                foreach (int n in new[] { 1, 7 })
                {
                    BaseSetManager.BiddingSetManager.SetKeywordTask(new BaseSetManager.SetKeywordModule { DBkey = account, KeywordId = n, Keyworduuid = "k" + n, Region = "北京" });
                }
                // The one-off run completes on another thread. This waits up to ten seconds for
                // it.
                Assert.True(done.Wait(10000));
            }
            finally
            {
                // Unsubscribing keeps later tests from setting this test's counts.
                BaseSetManager.RunBiddingSetTask.Completed -= completed;
                BaseSetManager.Bidding = null;
            }
            Assert.Equal(new[] { 2, 1 }, counts);
            // The chosen region's code reaches the fake in place of the rule's "1".
            Assert.Equal("1000", fake.Region);
            // The one-off climbs the price to 3.0, the same as a scheduled run.
            Assert.Equal(3.0, fake.Price, 2);
            // No keyword is left frozen once the run ends.
            Assert.Empty(BaseSetManager.SetKeywordDictionary.ForzenKeyword);
            // the one-off keeps its own task and leaves the scheduled one waiting
            Assert.Equal(new[] { ECompleteStatus.None, ECompleteStatus.ExecuteIsSuccess }, BTask.GetTaskuuidByBiddinguuid(key, "b1").Select(t => t.Status));
        }
    }
}
