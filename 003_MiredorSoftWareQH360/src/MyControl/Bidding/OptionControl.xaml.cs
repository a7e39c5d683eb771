/*
 * Drives the bidding optimisation page: the plan and group tree on the left decides which keywords
 * fill the grid on the right, and each keyword is joined with its bidding record and rule type.
 * Tree clicks, navigation calls and search text all end in Option_SelectFilter. That method reads
 * the tree's current selection and the search fields of the shared AppData.FilterEventArgs, then
 * rebuilds the grid. Tree clicks report back through TreeSelectionChanged, while the ClickEven*
 * and Select* methods act only when their state is 竞价优化. The bidding buttons open dialogs on the
 * selected rows, and each finished batch of the shared bid-adjust task reloads the grid and shows
 * a result dialog.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Elrotix.BiddingAd;
using Elrotix.Bll;
using Elrotix.Bll.Bidding;
using Elrotix.Bll.QH360;
using Elrotix.Common;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Elrotix.Model.Enum;
using Elrotix.Model.EventArgs;
using Elrotix.Model.QH360Data;
using Elrotix.Model.TreeViewModel;
using Miredor.Common;
using Miredor.SoftWare.QH360.MyControl.Bidding.TreeView.ViewModels;
using Miredor.SoftWare.WPF.Control;
using static Elrotix.Model.Enum.Base.BaseEnum;

#endregion

namespace Miredor.SoftWare.QH360.MyControl.Bidding
{
    /// <summary>
    /// OptionControl.xaml 的交互逻辑（竞价优化）：左侧计划、推广组树，右侧关键词和它的竞价
    /// </summary>
    public partial class OptionControl : UserControl
    {
        /// <summary>
        /// 竞价的列，随关键词一起显示
        /// </summary>
        private static readonly EBidding[] BiddingColumns =
        {
            EBidding.Biddinguuid, EBidding.Ways, EBidding.BiddingPause, EBidding.BiddingStatus,
            EBidding.CurrentPostion, EBidding.CurrentRank, EBidding.CurrentPrice
        };

        /// <summary>
        /// 树的选择改变时通知导航
        /// </summary>
        public TreeSelectionChangedEventHandler TreeSelectionChanged;

        /// <summary>
        /// 跳转竞价监控
        /// </summary>
        public event RoutedEventHandler ShowMonitorEvent;

        public OptionControl()
        {
            InitializeComponent();
            LeftRecordView.SelectedItemChanged += LeftRecordView_SelectedItemChanged;
            // Each OptionControl instance subscribes to the static task's Completed event, so
            // every instance reloads and shows the result dialog when a batch ends.
            BaseSetManager.RunBiddingSetTask.Completed += RunBiddingSetTask_Completed;
        }

        #region 左侧树
        private void Button_LeftAccount_Click(object sender, RoutedEventArgs e)
        {
            SetAccountIniLoad();
        }

        /// <summary>
        /// 加载账户全部关键词
        /// </summary>
        public void SetAccountIniLoad()
        {
            // Clearing the labels and search text removes the search filter. The grid still
            // follows whatever node the tree has selected, so it lists the whole account only when
            // no plan or group is selected.
            AppData.FilterEventArgs.ClearLabel();
            AppData.FilterEventArgs.ClearText();
            TreeSelectionChanged?.Invoke(null, new NavigateEventArgs { SearchType = FilterType.Account });
            Option_SelectFilter();
        }

        /// <summary>
        /// Turns the new tree node into navigation args: a plan gives only the plan, and a group
        /// gives the group and its parent plan. The parent cast expects every group to sit under a
        /// PlanViewModel. The grid is reloaded before the navigation bar is told.
        /// </summary>
        private void LeftRecordView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            NavigateEventArgs args;
            if (e.NewValue is PlanViewModel)
            {
                PlanViewModel plan = (PlanViewModel)e.NewValue;
                args = new NavigateEventArgs
                {
                    CurrentPlan = new NacigateModel { uuID = plan.Uuid, ItemName = plan.PlanName },
                    SearchType = FilterType.Plan
                };
            }
            else if (e.NewValue is GroupViewModel)
            {
                GroupViewModel group = (GroupViewModel)e.NewValue;
                PlanViewModel plan = (PlanViewModel)group.Parent;
                args = new NavigateEventArgs
                {
                    CurrentPlan = new NacigateModel { uuID = plan.Uuid, ItemName = plan.PlanName },
                    CurrentGroup = new NacigateModel { uuID = group.Uuid, ItemName = group.GroupName },
                    SearchType = FilterType.Group
                };
            }
            else
            {
                // Any other value, including null when the selection is cleared, leaves both the
                // grid and navigation untouched.
                return;
            }
            Option_SelectFilter();
            TreeSelectionChanged?.Invoke(sender, args);
        }
        #endregion

        #region 导航
        /// <summary>
        /// Replaces the shared filter args, then deselects the tree node so Option_SelectFilter
        /// sees no plan or group and loads keywords across the account. The SelectedItemChanged
        /// raised by the deselect has a null new value and returns early, which leaves the reload
        /// to the last line.
        /// </summary>
        public void ClickEvenAccount(NacigateState state, NavigateEventArgs args)
        {
            // Calls for other states are ignored, so navigation on other pages leaves this grid
            // alone.
            if (state != NacigateState.竞价优化)
                return;
            AppData.FilterEventArgs = args;
            if (LeftRecordView.SelectedItem != null)
                LeftRecordView.SelectedItem.IsSelected = false;
            Option_SelectFilter();
        }

        public void ClickEvenPlan(NacigateState state, NavigateEventArgs args)
        {
            if (state != NacigateState.竞价优化)
                return;
            AppData.FilterEventArgs = args;
            // With a group selected, selecting its parent plan lifts the tree to plan level. That
            // raises SelectedItemChanged, which already reloads and notifies navigation, and the
            // next line reloads again. With a plan or nothing selected, the tree stays as it is.
            if (LeftRecordView.SelectedItem is GroupViewModel)
            {
                LeftRecordView.SelectedItem.Parent.IsSelected = true;
            }
            Option_SelectFilter();
        }

        public void ClickEvenGroup(NacigateState state, NavigateEventArgs args)
        {
            if (state != NacigateState.竞价优化)
                return;
            // The tree is not touched, so the group filter comes from its current selection; the
            // new args only change the search text used.
            AppData.FilterEventArgs = args;
            Option_SelectFilter();
        }

        public void ClickEvenSearch(NacigateState state, NavigateEventArgs args)
        {
            if (state != NacigateState.竞价优化)
                return;
            // Only the three search fields are copied, so the plan, group and label state already
            // in the shared args survive a new search. The text also appears in the filter banner.
            AppData.FilterEventArgs.SearchText = args.SearchText;
            AppData.FilterEventArgs.SearchTextString = args.SearchTextString;
            AppData.FilterEventArgs.SearchIsAccurate = args.SearchIsAccurate;
            OptionFilterControl.FilterTextContext = args.SearchTextString;
            OptionFilterControl.FilterTextVisibility = Visibility.Visible;
            Option_SelectFilter();
        }

        public void SelectEvenSearchTab(NacigateState state, NavigateEventArgs args)
        {
            if (state != NacigateState.竞价优化)
                return;
            // Records the tab only; the grid is not reloaded.
            AppData.FilterEventArgs.SearchTab = args.SearchTab;
        }

        public void SelectEventAccount(NacigateState state, NavigateEventArgs args)
        {
            if (state != NacigateState.竞价优化)
                return;
            // Rebuilding the tree replaces all its nodes for the current account before the
            // keyword reload.
            LeftRecordView.Loading();
            SetAccountIniLoad();
        }

        public void ClearTextFilter()
        {
            // The tree selection, and with it the plan or group filter, stays in place.
            OptionFilterControl.FilterTextVisibility = Visibility.Collapsed;
            AppData.FilterEventArgs.ClearText();
            Option_SelectFilter();
        }
        #endregion

        #region 关键词列表
        /// <summary>
        /// 按树的选择和搜索词重新载入关键词
        /// </summary>
        public void Option_SelectFilter()
        {
            // The uuids stay empty when nothing is selected or when the node is of another type,
            // which means GetKeywordTable adds no plan or group condition.
            string planUuid = "";
            string groupUuid = "";
            TreeViewItemViewModel item = LeftRecordView.SelectedItem;
            if (item is PlanViewModel)
            {
                planUuid = ((PlanViewModel)item).Uuid;
            }
            else if (item is GroupViewModel)
            {
                planUuid = ((PlanViewModel)item.Parent).Uuid;
                groupUuid = ((GroupViewModel)item).Uuid;
            }
            // Only SearchText and SearchIsAccurate are taken from the shared args; plan and group
            // come from the tree alone.
            DataTable table = GetKeywordTable(planUuid, groupUuid, AppData.FilterEventArgs.SearchText, AppData.FilterEventArgs.SearchIsAccurate);
            DataGrid_Opt.ItemsSource = table.DefaultView;
            Control_RecordCount.RecordCountTextStr = table.Rows.Count.ToString();
            // The selected count starts at 0 with the new item source, and
            // DataGrid_Opt_SelectionChanged keeps it current afterwards.
            Control_RecordCount.SelectedCountTextStr = "0";
        }

        /// <summary>
        /// 当前账户未删除的关键词（按计划、推广组、搜索词筛选），带上它的竞价与规则的目标类型；没有竞价的竞价列为空
        /// </summary>
        private DataTable GetKeywordTable(string planUuid, string groupUuid, List<string> searchText, bool searchIsAccurate)
        {
            // Builds conditions for plan, group and search terms, queries the current account's
            // keywords and drops the deleted ones. It then appends the bidding columns and fills
            // them from the bidding store. Keywords without a bidding keep DBNull in every
            // appended column, which Button_RankShow_Click uses to skip them.
            DBKey key = AppData.GetCurrentKey();
            List<SqlWhere> wheres = new List<SqlWhere>();
            if (!string.IsNullOrEmpty(planUuid))
            {
                wheres.AddRange(LocalDB.Where(EKeyWord.PlanId, planUuid));
            }
            if (!string.IsNullOrEmpty(groupUuid))
            {
                wheres.AddRange(LocalDB.Where(EKeyWord.GroupID, groupUuid));
            }
            // For ["a", "b"] the nested terms get the values "%a%" and "%b%" when not exact, and
            // "a" and "b" when exact. The Brackets condition keeps them together as one group of
            // Or terms.
            if (searchText != null && searchText.Count > 0)
            {
                // 精确时关键词等于任一搜索词，否则包含任一搜索词
                wheres.Add(new SqlWhere
                {
                    Search = SearchSign.Brackets,
                    Wheres = searchText.Select(text => new SqlWhere
                    {
                        ColumnName = EKeyWord.Keyword.ToString(),
                        Search = searchIsAccurate ? SearchSign.EqualTo : SearchSign.SearchLikeString,
                        Value = searchIsAccurate ? text : "%" + text + "%",
                        Connection = ConnectionSign.Or
                    }).ToList()
                });
            }
            MyDataTable keywords = BKeyWord.Table(key);
            // Deleted rows are removed after the query. Equals on the boxed cell and the boxed int
            // matches only when OnlineType is stored as an Int32 equal to 删除.
            DataTable table = LocalDB.ToTable(keywords, LocalDB.Query(keywords, wheres, null)
                .Where(row => !Equals(row[EKeyWord.OnlineType.ToString()], (int)QH360Enum.OnlineType.删除)));

            // Biddings come from the separate BBidding.BiddingKey store and are narrowed to the
            // current account below, by AccountID equal to key.Key.
            MyDataTable biddings = BBidding.Table(BBidding.BiddingKey);
            foreach (EBidding column in BiddingColumns)
            {
                // 竞价模式列存枚举本身（列类型为 object；枚举类型的列会存成 int，而 ConverterBiddingWays 只认枚举）
                table.Columns.Add(column.ToString(), column == EBidding.Ways ? typeof(object) : biddings.Table.Columns[column.ToString()].DataType);
            }
            // The rule type stays DBNull unless the keyword has a bidding and that bidding has a
            // rule.
            table.Columns.Add(EBiddingRules.Type.ToString(), typeof(int));
            // Keyed by keyword id as a string, and the keyword side is also converted with
            // ToString, so a long 1001 meets the key "1001". When several bidding rows share a
            // keyword id, only the first one the query returns is used.
            Dictionary<string, DataRow> biddingByKeyword = LocalDB.Query(biddings, LocalDB.Where(EBidding.AccountID, key.Key), null)
                .GroupBy(row => row[EBidding.KeywordId.ToString()].ToString())
                .ToDictionary(g => g.Key, g => g.First());
            foreach (DataRow row in table.Rows)
            {
                DataRow bidding;
                if (biddingByKeyword.TryGetValue(row[EKeyWord.KeywordId.ToString()].ToString(), out bidding))
                {
                    foreach (EBidding column in BiddingColumns)
                    {
                        // Unboxing with (int) requires the Ways cell to hold an Int32, which is
                        // then stored as EBiddingWays.
                        row[column.ToString()] = column == EBidding.Ways ? (object)(EBiddingWays)(int)bidding[column.ToString()] : bidding[column.ToString()];
                    }
                    // The rule is looked up once per matched keyword, by the bidding's uuid.
                    MBiddingRules rule = BBiddingRules.GetMBiddingRules(BBidding.BiddingKey, bidding[EBidding.Biddinguuid.ToString()].ToString());
                    if (rule != null)
                    {
                        row[EBiddingRules.Type.ToString()] = (int)rule.Type;
                    }
                }
            }
            return table;
        }

        private void DataGrid_Opt_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            Control_RecordCount.SelectedCountTextStr = DataGrid_Opt.SelectedItems.Count.ToString();
        }
        #endregion

        private void Button_ShowMonitor_Click(object sender, RoutedEventArgs e)
        {
            ShowMonitorEvent?.Invoke(sender, e);
        }

        #region 竞价与调价
        /// <summary>
        /// 为选中的关键词新增竞价，已有竞价的关键词修改它的竞价
        /// </summary>
        private void Button_AddBidding_Click(object sender, RoutedEventArgs e)
        {
            // Rows without a bidding hold DBNull, which "as string" turns into null, so an
            // MBidding carries a uuid only when a bidding exists. The Convert.ToInt64 calls need
            // plan, group and keyword ids that convert to long.
            List<MBidding> targets = DataGrid_Opt.SelectedItems.Cast<DataRowView>().Select(row => new MBidding
            {
                Biddinguuid = row[EBidding.Biddinguuid.ToString()] as string,
                CampaignId = Convert.ToInt64(row[EKeyWord.PlanId.ToString()]),
                GroupId = Convert.ToInt64(row[EKeyWord.GroupID.ToString()]),
                KeywordId = Convert.ToInt64(row[EKeyWord.KeywordId.ToString()]),
                Keyword = row[EKeyWord.Keyword.ToString()].ToString()
            }).ToList();
            if (targets.Count == 0)
            {
                MessageDialog.Show("请选择关键词！", "提示");
                return;
            }
            AddBidding window = new AddBidding(targets) { Owner = Application.Current.MainWindow };
            if (window.ShowDialog() == true)
            {
                // Reloads only when the dialog returns true, so the grid then shows the new or
                // changed biddings.
                Option_SelectFilter();
            }
        }

        /// <summary>
        /// 选中的有竞价的关键词在指定地域调价一次
        /// </summary>
        private void Button_RankShow_Click(object sender, RoutedEventArgs e)
        {
            // Rows whose Biddinguuid is DBNull have no bidding and are left out. RankShow gets
            // each remaining keyword's KeyWorduuid and the distinct plan ids: three rows with plan
            // ids 5, 5 and 7 give the two entries "5" and "7".
            List<DataRowView> rows = DataGrid_Opt.SelectedItems.Cast<DataRowView>()
                .Where(row => !(row[EBidding.Biddinguuid.ToString()] is DBNull)).ToList();
            if (rows.Count == 0)
            {
                MessageDialog.Show("请选择已添加竞价的关键词！", "提示");
                return;
            }
            RankShow rankShow = new RankShow(rows.Select(row => row[EKeyWord.KeyWorduuid.ToString()].ToString()).ToList(),
                rows.Select(row => row[EKeyWord.PlanId.ToString()].ToString()).Distinct().ToList());
            rankShow.Title = "调价";
            rankShow.Owner = Application.Current.MainWindow;
            rankShow.ShowDialog();
        }

        /// <summary>
        /// 一批调价结束（工作线程上）：显示调价个数与成功个数，重新载入关键词
        /// </summary>
        private void RunBiddingSetTask_Completed(int count, int succeed)
        {
            // The task reports on a worker thread, so the work is posted to the UI thread with
            // BeginInvoke, which does not wait for the dialog. Accepting the dialog raises
            // ShowMonitorEvent with this control as the sender.
            Dispatcher.BeginInvoke(new MyDelegate(() =>
            {
                Option_SelectFilter();
                MonitorMessage message = new MonitorMessage { Title = "调价结果", Owner = Application.Current.MainWindow };
                message.SucceedNumber(count, succeed);
                if (message.ShowDialog() == true)
                {
                    ShowMonitorEvent?.Invoke(this, new RoutedEventArgs());
                }
            }));
        }
        #endregion
    }
}
