/*
 * Dialog that creates or updates bids for a batch of selected keywords. The constructor fills the
 * form from the first target that already has a stored bid and its rules, or from defaults; the
 * ways and strategy combo boxes map by index into WaysItems and StrategyItems. On save it
 * validates the inputs, enforces the trial keyword limit, then for each target loads or creates an
 * MBidding, writes the same schedule and rules into it, saves both and inserts a first task.
 * DialogResult true tells the caller that bids were saved.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Elrotix.BiddingAd;
using Elrotix.Bll;
using Elrotix.Bll.Bidding;
using Elrotix.Common;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Elrotix.Model.LocalData;
using Miredor.SoftWare.QH360.BiddingManager;
using Miredor.SoftWare.WPF.Control;
using Miredor.SoftWare.WPF.Control.UserWindow;
using BiddingAdRegions = Miredor.SoftWare.QH360.BiddingManager.BiddingAdRegions;
using static Elrotix.Model.Enum.Base.BaseEnum;

#endregion

namespace Miredor.SoftWare.QH360.MyControl.Bidding
{
    /// <summary>
    /// AddBidding.xaml 的交互逻辑：为选中的关键词新增竞价，或修改它们已有的竞价
    /// </summary>
    public partial class AddBidding : FixedWindow
    {
        /// <summary>
        /// 试用版一个账户最多竞价的关键词数
        /// </summary>
        public const int TrialKeywordLimit = 10;

        /// <summary>
        /// 下拉框的竞价模式与出价策略，顺序同 XAML 的选项
        /// </summary>
        private static readonly EBiddingWays[] WaysItems = { EBiddingWays.Normal, EBiddingWays.Days, EBiddingWays.Once, EBiddingWays.Mobile };
        /// <summary>
        /// SelectedIndex is used directly as an index into these arrays, so their order must match
        /// the XAML items.
        /// </summary>
        private static readonly EBiddingRulesStrategy[] StrategyItems = { EBiddingRulesStrategy.Steady, EBiddingRulesStrategy.Quick };

        /// <summary>
        /// Every read and save in this dialog uses the bidding database key from BBidding.
        /// </summary>
        private readonly DBKey _key = BBidding.BiddingKey;

        /// <summary>
        /// 选中的关键词：Biddinguuid 为空时新增竞价，否则修改该竞价
        /// </summary>
        private readonly List<MBidding> _targets;

        public AddBidding(List<MBidding> targets)
        {
            InitializeComponent();
            _targets = targets;
            Label_Keywords.Content = string.Format("共{0}个关键词", targets.Count);
            // Ranks 1 to 10 are added as boxed ints; Save casts SelectedItem back to int, so items
            // must stay ints.
            for (int i = 1; i <= 10; i++)
            {
                ComboBox_RankBegin.Items.Add(i);
                ComboBox_RankEnd.Items.Add(i);
            }
            ComboBox_Region.ItemsSource = BiddingAdRegions.ListRegions;

            // 修改时显示第一个已有竞价的设置；新增时每天全天、一个月、目标排名1-3
            MBidding bidding = targets.Where(t => !string.IsNullOrEmpty(t.Biddinguuid))
                .Select(t => BBidding.GetMBidding(_key, t.Biddinguuid)).FirstOrDefault(b => b != null);
            // Rules are only looked up when an existing bid was found.
            MBiddingRules rule = bidding == null ? null : BBiddingRules.GetMBiddingRules(_key, bidding.Biddinguuid);
            if (bidding == null)
            {
                // New-bid defaults: normal mode, from today to one month ahead.
                bidding = new MBidding { Ways = EBiddingWays.Normal, StartDate = DateTime.Today, EndDate = DateTime.Today.AddMonths(1) };
            }
            // The ?? also covers an existing bid whose rules are missing: rank 1 to 3, bid 0.3 to
            // 5, step 0.1, 30-minute interval, all regions.
            rule = rule ?? new MBiddingRules { AdRankBegin = 1, AdRankEnd = 3, MinBid = 0.3, MaxBid = 5, Step = 0.1, ScheduleInterval = 30, Region = BiddingAdRegions.CodeAll };
            MBiddingTimeRange range = bidding.OptHours;
            // A range that is missing or has no hour set to 1 is replaced with all 24 hours and
            // all 7 weekdays switched on.
            if (range == null || Array.IndexOf(range.Hours, 1) < 0)
            {
                range = new MBiddingTimeRange { Hours = Enumerable.Repeat(1, 24).ToArray(), Weeks = Enumerable.Repeat(1, 7).ToArray() };
            }
            Control_DTime.SetDateTimeRange(bidding.StartDate, bidding.EndDate, range, bidding.Ways == EBiddingWays.Once);
            // A stored mode that is not in WaysItems gives -1, which Math.Max turns into the first
            // item, Normal.
            ComboBox_Ways.SelectedIndex = Math.Max(Array.IndexOf(WaysItems, bidding.Ways), 0);
            // A begin rank of 0 or less falls back to the end rank: stored 0 to 3 shows 3 to 3.
            ComboBox_RankBegin.SelectedItem = rule.AdRankBegin > 0 ? rule.AdRankBegin : rule.AdRankEnd;
            ComboBox_RankEnd.SelectedItem = rule.AdRankEnd;
            TextBox_MinBid.Text = rule.MinBid.ToString();
            TextBox_MaxBid.Text = rule.MaxBid.ToString();
            ComboBox_Strategy.SelectedIndex = Math.Max(Array.IndexOf(StrategyItems, rule.Strategy), 0);
            TextBox_Step.Text = rule.Step.ToString();
            // The stored region code is matched against the list; an unknown code selects
            // AllRegions.
            ComboBox_Region.SelectedItem = BiddingAdRegions.ListRegions.Find(r => r.Areacode == rule.Region) ?? BiddingAdRegions.AllRegions;
            TextBox_Interval.Text = rule.ScheduleInterval.ToString();
        }

        /// <summary>
        /// 临时出价只选开始日期与开始时间，其余模式选日期、星期与时段
        /// </summary>
        private void ComboBox_Ways_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool once = WaysItems[ComboBox_Ways.SelectedIndex] == EBiddingWays.Once;
            if (Control_DTime.TimeRange != null && once != Control_DTime.Once)
            {
                // Only re-laid out when a range exists and the once flag actually changes. The
                // constructor passes the stored, exclusive end and Save adds a day to EndDate, so
                // a day is added back here to keep the same last day.
                Control_DTime.SetDateTimeRange(Control_DTime.StartDate, Control_DTime.EndDate.AddDays(1), Control_DTime.TimeRange, once);
            }
        }

        #region 保存
        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            double minBid, maxBid, step;
            int interval;
            try
            {
                // Date problems come back as exceptions whose message is shown as is.
                Control_DTime.ValidDateFormat();
            }
            catch (Exception ex)
            {
                MessageDialog.Show(ex.Message, "提示");
                return;
            }
            if (ComboBox_RankBegin.SelectedItem == null || ComboBox_RankEnd.SelectedItem == null
                || (int)ComboBox_RankBegin.SelectedItem > (int)ComboBox_RankEnd.SelectedItem)
            {
                MessageDialog.Show("请选择目标排名，开始不能大于结束！", "提示");
                return;
            }
            // Parses with the current culture; the minimum must be positive and not above the
            // maximum.
            if (!double.TryParse(TextBox_MinBid.Text, out minBid) || !double.TryParse(TextBox_MaxBid.Text, out maxBid) || minBid <= 0 || minBid > maxBid)
            {
                MessageDialog.Show("请填写出价范围，最低出价不能大于最高出价！", "提示");
                return;
            }
            if (!double.TryParse(TextBox_Step.Text, out step) || step <= 0 || !int.TryParse(TextBox_Interval.Text, out interval) || interval <= 0)
            {
                MessageDialog.Show("请填写步长与调整间隔（整数分钟）！", "提示");
                return;
            }
            // Runs after all field checks, so the activation prompt appears only for otherwise
            // valid input.
            if (!CheckTrial())
            {
                return;
            }
            Control_DTime.GetDateTimeRange();
            DateTime start = Control_DTime.StartDate.Date;
            // The stored end is exclusive: choosing the 10th to the 12th stores the 13th at 00:00,
            // so the whole last day is covered.
            DateTime end = Control_DTime.EndDate.Date.AddDays(1);
            EBiddingWays ways = WaysItems[ComboBox_Ways.SelectedIndex];
            foreach (MBidding target in _targets)
            {
                // Each target's bid is reloaded; a target whose uuid no longer resolves gets a new
                // bid.
                MBidding bidding = string.IsNullOrEmpty(target.Biddinguuid) ? null : BBidding.GetMBidding(_key, target.Biddinguuid);
                if (bidding == null)
                {
                    // A new bid gets a fresh uuid, and its ServiceId is the keyword ID as text.
                    bidding = new MBidding
                    {
                        Biddinguuid = MyTools.NewGuid(),
                        ServiceId = target.KeywordId.ToString(),
                        AccountId = AppData.GetCurrentUser().AccountID,
                        CampaignId = target.CampaignId,
                        GroupId = target.GroupId,
                        KeywordId = target.KeywordId,
                        Keyword = target.Keyword
                    };
                }
                bidding.Ways = ways;
                // Every save restarts the bid as started and waiting, whatever its previous state.
                bidding.BiddingPause = EBiddingPause.Start;
                bidding.BiddingStatus = EBiddingStatus.WaitStart;
                bidding.StartDate = start;
                bidding.EndDate = end;
                bidding.OptHours = Control_DTime.TimeRange;

                // Existing rules are kept and overwritten field by field; new rules are keyed by
                // the bid's uuid.
                MBiddingRules rule = BBiddingRules.GetMBiddingRules(_key, bidding.Biddinguuid) ?? new MBiddingRules { Biddinguuid = bidding.Biddinguuid };
                rule.AdRankBegin = (int)ComboBox_RankBegin.SelectedItem;
                rule.AdRankEnd = (int)ComboBox_RankEnd.SelectedItem;
                rule.MinBid = minBid;
                rule.MaxBid = maxBid;
                rule.Strategy = StrategyItems[ComboBox_Strategy.SelectedIndex];
                rule.Step = step;
                rule.Region = ((BiddingRegions)ComboBox_Region.SelectedItem).Areacode;
                rule.ScheduleInterval = interval;
                // Bid and rules are saved together before the task referring to them is inserted.
                BBidding.Save(_key, bidding, rule);

                // 第一个任务：从现在起第一个可出价的时间开始，没有时从开始日期开始
                DateTime now = DateTime.Now;
                // A new task is inserted on every save, including edits of existing bids.
                BManager.ICommand_TaskInsert(DBType.QH360, new MTask
                {
                    Taskuuid = MyTools.NewGuid(),
                    Biddinguuid = bidding.Biddinguuid,
                    Status = ECompleteStatus.None,
                    BeginTime = bidding.OptHours.GetBeginTime(start, end, now) ?? start,
                    EndTime = end,
                    Priority = 1
                });
            }
            // Setting DialogResult closes the modal window and returns true from ShowDialog.
            DialogResult = true;
        }

        /// <summary>
        /// 试用版超出可竞价的关键词数时须激活；激活未成功不保存
        /// </summary>
        private bool CheckTrial()
        {
            MUser user = AppData.GetCurrentUser();
            // Only trial users are limited; any other Use value passes.
            if (user.Use != UseType.ProTry)
            {
                return true;
            }
            // Counts distinct keyword IDs already bid on for this account plus the selected ones:
            // 8 stored and 4 selected with 2 overlapping gives 10, allowed; one more new keyword
            // gives 11 and prompts for activation.
            HashSet<long> keywords = new HashSet<long>(LocalDB.Query(BBidding.Table(_key), LocalDB.Where(EBidding.AccountID, user.AccountID), null)
                .Select(row => Convert.ToInt64(row[EBidding.KeywordId.ToString()])));
            keywords.UnionWith(_targets.Select(t => t.KeywordId));
            if (keywords.Count <= TrialKeywordLimit)
            {
                return true;
            }
            ActivationCode activation = new ActivationCode { Owner = this, Title = string.Format("试用版最多为{0}个关键词竞价，请输入激活码", TrialKeywordLimit) };
            activation.ShowDialog();
            // When activation does not succeed, Save returns without saving anything.
            return activation.IsActivateSuccess;
        }
        #endregion
    }
}
