/*
 * Shows one bidding record, chosen by Biddinguuid, in a WPF detail view, reading from a company
 * database keyed by the current user's network. When the control loads and a user is signed in, it
 * clears any existing log rows. It then fills the summary labels from the bidding model, its rules
 * and the latest task that ran. Finally it adds one striped row for each log entry of that task.
 * BindBasicInfo sets the shared dbKey field that BindMonitorLog needs, so the two must run in that
 * order. BindKeywordInfo fills the same labels from a single DataTable row instead of typed
 * models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Elrotix.Common.Extensions;


namespace Miredor.SoftWare.WPF.MyControl.Optimization
{
    public partial class OptimizationTaskInfo
    {
        /// <summary>
        /// Built from the current user's network by BindBasicInfo or BindKeywordInfo and read by
        /// BindMonitorLog, which does nothing while it is still null.
        /// </summary>
        Elrotix.Model.DBKey dbKey;
        /// <summary>
        /// Every lookup in this control passes this id, so it must be set before the control loads.
        /// </summary>
        public string Biddinguuid { get; set; }
        public OptimizationTaskInfo()
        {
            InitializeComponent();
            // Binding waits for Loaded rather than running here, so a Biddinguuid assigned after
            // construction is the one that gets used.
            Loaded += OptimizationTaskInfoLoaded;
        }
        private void OptimizationTaskInfoLoaded(object sender, RoutedEventArgs e)
        {
            // Without a signed-in user there is no network to build the database key from, so
            // nothing is bound and the XAML defaults remain.
            if (Miredor.BLL.AppGlobal.CurrentUser == null)
            {
                return;
            }
            // Loaded can fire again when the control re-enters the visual tree; clearing first
            // keeps the log rows from being appended twice.
            DockPanel_Content.Children.Clear();
           // 绑定基本信息
          BindBasicInfo();
            //绑定监控日志 
            BindMonitorLog();
        }
        /// <summary>
        /// 绑定基本信息
        /// </summary>
        private void BindBasicInfo()
        {
            // The key is set before any lookup, so BindMonitorLog still has it even when this
            // method returns early below.
            dbKey = new Elrotix.Model.DBKey()
            {
                Type = Elrotix.Model.DBType.Company,
                Key = Miredor.BLL.AppGlobal.CurrentUser.NetWork.ToString()
            };
            Elrotix.Model.Bidding.MBidding model = Elrotix.Bll.Bidding.BBidding.GetMBidding(dbKey, Biddinguuid);
            // False is also one of the statuses for which no failure reason is shown further down.
            Elrotix.Model.Bidding.EBiddingStatus BiddingStatus = Elrotix.Model.Bidding.EBiddingStatus.False;
            if (model != null)
            {
                BiddingStatus = model.BiddingStatus;
            }
            // A missing bidding record leaves every label at its XAML default.
            if (model == null)
                return;
            Label_KeywordName.Content = model.Keyword;
            Label_KeywordState.Content = model.BiddingPause.GetAttachBinderData();
            Label_BiddingStatus.Content = BiddingStatus.GetAttachBinderData();
            int CurrentPostion = model.CurrentPostion;
            // Position 0 means no rank data, and 1 and 2 mark main and side placement; for
            // example, position 1 with CurrentRank 3 gives "第3名/主位置". Any other code shows "未知".
            switch (CurrentPostion)
            {
                case 0:
                    Label_CurrentRank.Content = "暂无排名数据";
                    break;
                case 1:
                    Label_CurrentRank.Content = "第" + model.CurrentRank.ToString() + "名/主位置";
                    break;

                case 2:
                    Label_CurrentRank.Content = "第" + model.CurrentRank.ToString() + "名/侧位置";
                    break;

                default:
                    Label_CurrentRank.Content = "未知";
                    break;
            }
            // Rules are looked up by the same bidding id. Without them, the labels from here on
            // keep their defaults, including region and failure reason.
            Elrotix.Model.Bidding.MBiddingRules rules = Elrotix.Bll.Bidding.BBiddingRules.GetMBiddingRules(dbKey, Biddinguuid);
            if (rules == null)
                return;
            // Only modes 0 and -2 show the schedule interval, and a Ways value not listed here
            // leaves the mode label unchanged.
            switch ((int)model.Ways)
            {
                case 0:
                    Label_BiddingModel.Content = "常规CPC";
                    Label_ScheduleInterval.Content = rules.ScheduleInterval + "分钟";
                    break;
                case 1:
                    Label_BiddingModel.Content = "低价引流";
                    break;
                case -1:
                    Label_BiddingModel.Content = "临时出价";
                    break;
                case -2:
                    Label_BiddingModel.Content = "手机CPC";
                    Label_ScheduleInterval.Content = rules.ScheduleInterval + "分钟";
                    break;
            }
            // Content is built up by string concatenation: the rule type text, a colon, the rival
            // URL if one exists, then a rank suffix.
            Label_TargetRank.Content = rules.Type.GetAttachBinderData();
            Label_TargetRank.Content += ":";
            if (!string.IsNullOrEmpty(rules.RivalUrl))
            {
                Label_TargetRank.Content += rules.RivalUrl;

            }
            // AdRankBegin 2 with AdRankEnd 5 gives "(第2名到第5名之间)". AdRankEnd 3 with AdRankBegin 3
            // or more gives "(第3名)". AdRankEnd 0 adds nothing.
            if (rules.AdRankEnd != 0 && rules.AdRankEnd > rules.AdRankBegin)
            {
                Label_TargetRank.Content += "(第" + rules.AdRankBegin + "名到第" + rules.AdRankEnd + "名之间)";
            }
            else if (rules.AdRankEnd != 0)
            {
                Label_TargetRank.Content += "(第" + rules.AdRankEnd + "名)";
            }
            Label_Strategy.Content = rules.Strategy.GetAttachBinderData();
            // "#0.00" always gives two decimals and at least one integer digit, so 0.5 shows as
            // "0.50".
            Label_MaxBid.Content = rules.MaxBid.ToString("#0.00") + "(元)";
            Label_MinBid.Content = rules.MinBid.ToString("#0.00") + "(元)";
            Label_CurrentPrice.Content = model.CurrentPrice.ToString("#0.00") + "(元)";
            // This text stays when VirtualHeightType is neither 1 nor 2. Type 1 shows
            // VirtualHeight rounded to two places as a rank. Type 2 treats it as a fraction, so
            // 0.5 shows as 50%.
            Label_Virtual.Content = "未定制";
            if (1 == rules.VirtualHeightType)
            {
                Label_Virtual.Content = "第" + Math.Round(rules.VirtualHeight, 2) + "名优先";
            }
            else if (2 == rules.VirtualHeightType)
            {
                Label_Virtual.Content = "排名位置是第" + rules.VirtualHeight * 100 + "%的能力";
            }
            //转换地域
            int region = 0;
            // Region is stored as text, and a non-numeric value leaves the region label untouched.
            // Baidu and Sogou look the code up as an int and QH360 as a string; an unknown code or
            // any other network also leaves the label untouched.
            if (int.TryParse(rules.Region, out region))
            {
                switch (Miredor.BLL.AppGlobal.CurrentUser.NetWork)
                {
                    case Miredor.Model.NetWork.BAIDU:
                        var oBidRegion = Elrotix.BiddingAd.BiddingAdRegions.Baidu.GetRegionByCode(region);
                        if (oBidRegion != null)
                        {
                            Label_Region.Content = oBidRegion.Text;
                        }
                        break;
                    case Miredor.Model.NetWork.SOGOU:
                        var oSRegion = Elrotix.BiddingAd.BiddingAdRegions.Sogou.GetRegionByCode(region);
                        if (oSRegion != null)
                        {
                            Label_Region.Content = oSRegion.Text;
                        }
                        break;
                    case Miredor.Model.NetWork.QH360:
                        string region360 = Miredor.SoftWare.QH360.BiddingManager.BiddingAdRegions.GetRegionText(region.ToString());
                        if (!string.IsNullOrEmpty(region360))
                        {
                            Label_Region.Content = region360;
                        }

                        break;
                }
            }
            // Only the latest task that ran is considered, both here and in the monitoring log; the
            // next task, still waiting, has no result yet.
            Elrotix.Model.Bidding.MTask mTask = Elrotix.Bll.Bidding.BTask.GetLastRunTask(dbKey, Biddinguuid);
            if (mTask == null)
                return;
            // A failure reason appears only for statuses other than False, Null and
            // CurrentStrategy. The task's numeric Status is cast to ECompleteStatus to get its
            // display text, and the tooltip repeats the full text.
            if (mTask != null && BiddingStatus != Elrotix.Model.Bidding.EBiddingStatus.False
                    && BiddingStatus != Elrotix.Model.Bidding.EBiddingStatus.Null
                    && BiddingStatus != Elrotix.Model.Bidding.EBiddingStatus.CurrentStrategy)
            {
                Label_FailReason.Visibility = Visibility.Visible;
                Label_FailReason.Content = "出价不成功原因：" + ((Elrotix.BiddingAd.ECompleteStatus)mTask.Status).GetAttachBinderData()
                    + "(请联系师兄提供解决方案！)";
                Label_FailReason.ToolTip = Label_FailReason.Content;

            }
        }

        #region 绑定基本信息
        /// <summary>
        /// Fills the same labels from the first row of one DataTable instead of typed models. Only
        /// Ways 0 and -1 are named, only AdRankEnd is shown for the target, and numbers are parsed
        /// from text, so a value that fails to parse leaves its label unchanged.
        /// </summary>
        void BindKeywordInfo()
        {
            dbKey = new Elrotix.Model.DBKey()
            {
                Type = Elrotix.Model.DBType.Company,
                Key = Miredor.BLL.AppGlobal.CurrentUser.NetWork.ToString()
            };

            // Columns are read by the names of EBidding, EBiddingRules and ETask members, so the
            // table must carry all of them; the DataRow indexer throws on a missing column.
            System.Data.DataTable dt = Elrotix.Bll.Bidding.BBiddingRules.GetBidinginf(dbKey, Biddinguuid);
            if (dt == null || dt.Rows.Count <= 0)
                return;
            System.Data.DataRow dr = dt.Rows[0];
            Label_KeywordName.Content = dr[Elrotix.Model.Bidding.EBidding.Keyword.ToString()].ToString();
            if (dr[Elrotix.Model.Bidding.EBidding.Ways.ToString()].ToString() == "0")
            {
                Label_BiddingModel.Content = "常规CPC";
                Label_ScheduleInterval.Content = dr[Elrotix.Model.Bidding.EBiddingRules.ScheduleInterval.ToString()].ToString() + "分钟";
            }
            else if (dr[Elrotix.Model.Bidding.EBidding.Ways.ToString()].ToString() == "-1")
            {
                Label_BiddingModel.Content = "临时出价";
            }
            if (!string.IsNullOrEmpty(dr[Elrotix.Model.Bidding.EBidding.BiddingPause.ToString()].ToString()))
            {
                Label_KeywordState.Content = ((Elrotix.Model.Bidding.EBiddingPause)Elrotix.Common.MyConvert.ToInt(dr[Elrotix.Model.Bidding.EBidding.BiddingPause.ToString()].ToString())).GetAttachBinderData();
            }
            // Only the first task in the list is looked at. An empty or null list stops here,
            // before rank, status, target, bids and region are filled.
            List<Elrotix.Model.Bidding.MTask> mTaskuuid = Elrotix.Bll.Bidding.BTask.GetTaskuuidByBiddinguuid(dbKey, Biddinguuid);
            if (mTaskuuid == null || mTaskuuid.Count == 0)
                return;
            Elrotix.Model.Bidding.MTask mTask = mTaskuuid[0];
            // The reason text comes from the row's task Status and is skipped when that value is
            // blank or "-1".
            if (mTask == null && !string.IsNullOrEmpty(dr[Elrotix.Model.Bidding.ETask.Status.ToString()].ToString())
                    && dr[Elrotix.Model.Bidding.ETask.Status.ToString()].ToString() != "-1")
            {
                Label_FailReason.Content = ((Elrotix.BiddingAd.ECompleteStatus)Elrotix.Common.MyConvert.ToInt(dr[Elrotix.Model.Bidding.ETask.Status.ToString()].ToString())).GetAttachBinderData();
            }
            int CurrentPostion = 0;
            // A non-numeric position leaves CurrentPostion at 0, which shows the no-rank text.
            int.TryParse(dr[Elrotix.Model.Bidding.EBidding.CurrentPostion.ToString()].ToString(), out CurrentPostion);
            switch (CurrentPostion)
            {
                case 0:
                    Label_CurrentRank.Content = "暂无排名数据";
                    break;
                case 1:
                    Label_CurrentRank.Content = "第" + dr[Elrotix.Model.Bidding.EBidding.CurrentRank.ToString()].ToString() + "名/主位置";
                    break;

                case 2:
                    Label_CurrentRank.Content = "第" + dr[Elrotix.Model.Bidding.EBidding.CurrentRank.ToString()].ToString() + "名/侧位置";
                    break;

                default:
                    Label_CurrentRank.Content = "未知";
                    break;
            }
            if (!string.IsNullOrEmpty(dr[Elrotix.Model.Bidding.EBidding.BiddingStatus.ToString()].ToString()))
            {
                Label_BiddingStatus.Content = ((Elrotix.Model.Bidding.EBiddingStatus)Elrotix.Common.MyConvert.ToInt(dr[Elrotix.Model.Bidding.EBidding.BiddingStatus.ToString()].ToString())).GetAttachBinderData();
            }
            if (!string.IsNullOrEmpty(dr[Elrotix.Model.Bidding.EBiddingRules.Type.ToString()].ToString()))
            {
                Label_TargetRank.Content = ((Elrotix.Model.Bidding.EBiddingRulesType)Elrotix.Common.MyConvert.ToInt(dr[Elrotix.Model.Bidding.EBiddingRules.Type.ToString()])).GetAttachBinderData();
                Label_TargetRank.Content += ":";
                if (dr[Elrotix.Model.Bidding.EBiddingRules.RivalUrl.ToString()].ToString() != "")
                {
                    Label_TargetRank.Content += dr[Elrotix.Model.Bidding.EBiddingRules.RivalUrl.ToString()].ToString();

                }
                if (dr[Elrotix.Model.Bidding.EBiddingRules.AdRankEnd.ToString()].ToString() != "0")
                {
                    Label_TargetRank.Content += "(第" + dr[Elrotix.Model.Bidding.EBiddingRules.AdRankEnd.ToString()].ToString() + "名)";
                }
            }
            if (!string.IsNullOrEmpty(dr[Elrotix.Model.Bidding.EBiddingRules.Strategy.ToString()].ToString()))
            {
                Label_Strategy.Content = ((Elrotix.Model.Bidding.EBiddingRulesStrategy)Elrotix.Common.MyConvert.ToInt(dr[Elrotix.Model.Bidding.EBiddingRules.Strategy.ToString()])).GetAttachBinderData();
            }
            // Money is reused for three parses, and each label is set only when its own parse
            // succeeds.
            double Money = 0;
            if (double.TryParse(dr[Elrotix.Model.Bidding.EBiddingRules.MaxBid.ToString()].ToString(), out Money))
            {
                Label_MaxBid.Content = Money.ToString("#0.00") + "(元)";
            }
            if (double.TryParse(dr[Elrotix.Model.Bidding.EBiddingRules.MinBid.ToString()].ToString(), out Money))
            {
                Label_MinBid.Content = Money.ToString("#0.00") + "(元)";
            }

            if (double.TryParse(dr[Elrotix.Model.Bidding.EBidding.CurrentPrice.ToString()].ToString(), out Money))
            {
                Label_CurrentPrice.Content = Money.ToString("#0.00") + "(元)";
            }
            int region = 0;
            // As in BindBasicInfo, a non-numeric region leaves the label unchanged; the lookup
            // depends on the user's network.
            if (int.TryParse(dr[Elrotix.Model.Bidding.EBiddingRules.Region.ToString()].ToString(), out region))
            {
                switch (Miredor.BLL.AppGlobal.CurrentUser.NetWork)
                {
                    case Miredor.Model.NetWork.BAIDU:
                        var itemb = Elrotix.BiddingAd.BiddingAdRegions.Baidu.GetRegionByCode(region);
                        Label_Region.Content = itemb.Text;
                        break;
                    case Miredor.Model.NetWork.SOGOU:
                        var items = Elrotix.BiddingAd.BiddingAdRegions.Sogou.GetRegionByCode(region);
                        Label_Region.Content = items.Text;
                        break;
                    case Miredor.Model.NetWork.QH360:
                        var _360RegionsModel = Miredor.SoftWare.QH360.BiddingManager.BiddingAdRegions.GetBiddingRegionsByCode(region.ToString());
                        Label_Region.Content = _360RegionsModel.Areaname;
                        break;
                }
            }
        }
        #endregion

        #region 监控日志
        /// <summary>
        /// Adds one row for each log entry of the latest run task and takes the start and end times
        /// from the first and last rows. An empty table sets neither time and adds no rows.
        /// </summary>
        private void BindMonitorLog()
        {
            if (dbKey == null)
            {
                return;
            }
            // The log belongs to the latest task of this bidding that ran. No such task means no log
            // rows and no start or end time.
            Elrotix.Model.Bidding.MTask mTask = Elrotix.Bll.Bidding.BTask.GetLastRunTask(dbKey, Biddinguuid);
            if (mTask == null)
                return;
            // A null table ends binding here, so the times and rows keep whatever they held
            // before.
            System.Data.DataTable dtLog = Elrotix.Bll.Bidding.BTaskLog.GetTableByTaskuuid(dbKey, mTask.Taskuuid);
            int index = 0;
            if (dtLog == null)
                return;
            if (dtLog.Rows.Count > 0)
            {
                // The start comes from the first row's AddDate and the end from the last row's
                // Date, in the order the table returns its rows.
                DateTime start = Elrotix.Common.MyConvert.ToDateTime(dtLog.Rows[0]["AddDate"]);
                var dateText = start.ToString("yyyy年MM月dd日 HH时mm分ss秒");
                // A start at or before the 1753 bound, SQL Server's earliest datetime, leaves the
                // start label as it is.
                if (start > new DateTime(1753, 1, 1))
                    Label_StartTime.Content = dateText;

                dateText = Elrotix.Common.MyConvert.ToDateTime(dtLog.Rows[dtLog.Rows.Count - 1]["Date"]).ToString("yyyy年MM月dd日 HH时mm分ss秒");
                // The end is compared as formatted text against DateTime.MinValue, so only a value
                // equal to MinValue down to the second is hidden.
                if (dateText != DateTime.MinValue.ToString("yyyy年MM月dd日 HH时mm分ss秒"))
                    Label_EndTime.Content = dateText;
            }
            // index starts at 0 and goes up by one per row; BindingGridContent uses it to label
            // each row.
            foreach (System.Data.DataRow dr in dtLog.Rows)
            {
                double CurrentPrice = Elrotix.Common.MyConvert.ToDouble(dr["CurrentPrice"]);
                double GetPrice = Elrotix.Common.MyConvert.ToDouble(dr["GetPrice"]);
                int Post = Elrotix.Common.MyConvert.ToInt(dr["Post"]);
                int Ranking = Elrotix.Common.MyConvert.ToInt(dr["Ranking"]);
                DateTime KDate = Elrotix.Common.MyConvert.ToDateTime(dr["Date"]);
                BindingGridContent(index++, CurrentPrice, Post, Ranking, GetPrice, KDate);
            }
        }


        /// <summary>
        /// Builds one log row of five labels, docked left in this order: id, current price,
        /// position and rank, get price, and date. The date label is the last child and fills the
        /// remaining width. Styles and brushes come from MyDockPanel's resources.
        /// </summary>
        private void BindingGridContent(int Id, double CurrentPrice, int Post, int Ranking, double GetPrice, DateTime time)
        {
            DockPanel dp = new DockPanel();
            dp.LastChildFill = true;
            dp.Height = 30;
            DockPanel.SetDock(dp, Dock.Top);
            // The background alternates by the number of rows already added, so the first row gets
            // Brush_Row and the second Brush_Row2.
            if (DockPanel_Content.Children.Count % 2 == 0)
            {
                dp.Background = (Brush)MyDockPanel.Resources["Brush_Row"];
            }
            else
            {
                dp.Background = (Brush)MyDockPanel.Resources["Brush_Row2"];
            }
            Label txtID = new Label();
            txtID.Style = (Style)MyDockPanel.Resources["ListBox_ColumnHeaderStyle"];
            // Index 0 gets its own first-data text, while later rows show the raw index, so the
            // second row reads "1次数据".
            if (Id == 0)
            {
                txtID.Content = "(第1次数据)";
            }
            else
            {
                txtID.Content = Id + "次数据";
            }
            DockPanel.SetDock(txtID, Dock.Left);
            dp.Children.Add(txtID);
            Label txtMaxRankPriceBid = new Label();
            txtMaxRankPriceBid.Style = (Style)MyDockPanel.Resources["ListBox_ColumnHeaderStylec"];
            txtMaxRankPriceBid.Content = CurrentPrice.ToString("#0.00");
            DockPanel.SetDock(txtMaxRankPriceBid, Dock.Left);
            DockPanel.SetDock(txtMaxRankPriceBid, Dock.Left);
            dp.Children.Add(txtMaxRankPriceBid);
            Label txtMyBid = new Label();
            txtMyBid.Style = (Style)MyDockPanel.Resources["ListBox_ColumnHeaderStylec"];
            // A Post outside Null, PrimaryPosition and SidePosition leaves the text empty. The
            // rank is appended only when Post is positive, so Ranking 4 adds "第4".
            Elrotix.BiddingAd.ADPostion.PostionType post = (Elrotix.BiddingAd.ADPostion.PostionType)Post;
            string sPost = string.Empty;
            switch (post)
            {
                case Elrotix.BiddingAd.ADPostion.PostionType.Null:
                    sPost = "未知";
                    break;
                case Elrotix.BiddingAd.ADPostion.PostionType.PrimaryPosition:
                    sPost = "主位置";
                    break;
                case Elrotix.BiddingAd.ADPostion.PostionType.SidePosition:
                    sPost = "侧位置";
                    break;
            }
            txtMyBid.Content = sPost + (Post > 0 ? "第" + Ranking : string.Empty);
            DockPanel.SetDock(txtMyBid, Dock.Left);
            dp.Children.Add(txtMyBid);
            Label txtMyAuctionRanking = new Label();
            txtMyAuctionRanking.Style = (Style)MyDockPanel.Resources["ListBox_ColumnHeaderStylec"];
            txtMyAuctionRanking.Content = GetPrice.ToString("#0.00");
            DockPanel.SetDock(txtMyAuctionRanking, Dock.Left);
            dp.Children.Add(txtMyAuctionRanking);
            Label txtDate = new Label();
            txtDate.Style = (Style)MyDockPanel.Resources["ListBox_ColumnHeaderStylec"];
            // This uses "H" with no leading zero, unlike the "HH" in the start and end times.
            txtDate.Content = time.ToString("yyyy年MM月dd日 H时mm分ss秒");
            dp.Children.Add(txtDate);
            DockPanel_Content.Children.Add(dp);
        }

        #endregion
    }
}
