/*
 * Lists the current account's bidding tasks in a grid and lets the user act on the checked rows. A
 * query is rebuilt each time the view changes: the account ID, the plan or group picked in the
 * left tree, and the search text and exact-match flag kept in the shared AppData.FilterEventArgs
 * go into a where-list, and BTask.GetTaskAll is called with it. After each query the code reads
 * BTask.TaskList for the record count. Row checkboxes (MTaskAll.IsChecked) are kept in step with
 * the grid selection, and every action reads them. Pause, run, delete and rank refresh are
 * bracketed by BeforeAsync and AfterAsync, which use the control's IsEnabled as a busy flag. Both
 * the pause/run/delete path and the rank refresh do their work through the thread pool and the
 * dispatcher. The ClickEven* methods are navigation callbacks, and they act only when the current
 * key is the API type and the state is 竞价监控.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Elrotix.Bll.Bidding;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Miredor.SemPro.POST.Optimization.Change;
using Miredor.SemPro.POST.Optimization.Create;
using Miredor.SoftWare.QH360.BiddingManager;
using Miredor.SoftWare.QH360.MyControl.Bidding.TreeView.ViewModels;
using Miredor.SoftWare.WPF.Control;
using Miredor.SoftWare.WPF.MyControl.Optimization;
using Elrotix.Bll;
using Elrotix.Common;
using Elrotix.Log;
using Elrotix.Model.EventArgs;
using Elrotix.Model.QH360Data;
using Elrotix.Model.TreeViewModel;
using static Elrotix.Model.Enum.Base.BaseEnum;
using MessageBox = Miredor.SoftWare.WPF.Control.MessageDialog;

#endregion

namespace Miredor.SoftWare.QH360.MyControl.Bidding
{
    /// <summary>
    /// MonitorControl.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorControl : UserControl
    {
        /// <summary>
        /// Store key passed to every BTask, BBidding and BBiddingRules call in this control; its
        /// Type is Bidding and its Key is the name of DBType.API.
        /// </summary>
        private DBKey _mAccountKey = new DBKey
        {
            Type = DBType.Bidding,
            Key = DBType.API.ToString()
        };

        /// <summary>
        /// Raised with NavigateEventArgs when the account button or a tree node changes the scope;
        /// it is invoked null-conditionally, so having no subscriber is fine.
        /// </summary>
        public TreeSelectionChangedEventHandler TreeSelectionChanged;

        public event RoutedEventHandler ShowOptionEvent;

        public CheckBox BaseCheckBox;

        /// <summary>
        /// Captured on the first click of the checkbox tagged "001"; until then it stays null and
        /// the selection handler leaves the header alone.
        /// </summary>
        public CheckBox HeaderCheckbox;

        /// <summary>
        /// Written by GetSelectedIds, in the same row order as the ServiceId array it returns, and
        /// read by UpdateStatus to choose which biddings change status.
        /// </summary>
        private string[] _selectedBiddingUuids;

        public MonitorControl()
        {
            this.InitializeComponent();
            // The first load runs an account-only query with no plan, group or search filter.
            this.Loaded += WorkbenchControl_Loaded;
            LeftRecordView.SelectedItemChanged += LeftRecordView_SelectedItemChanged;
            DataGrid_Opt.RoutedKeyEvent += DataGrid_Opt_RoutedKeyEvent;
        }




        private void WorkbenchControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Account-only filter: plan, group and search text are null and exact match is off, so
            // only the AccountID clause is produced.
            List<SqlWhere> whereAll = GetTaskSqlWhereAll(AppData.GetCurrentUser().AccountID.ToString(), null, null,
               null, false);
            List<SqlSort> sortAll = new List<SqlSort>();
            BTask.GetTaskAll(_mAccountKey, whereAll, sortAll);
            // The grid's ItemsSource is assigned only here; later queries call BTask.GetTaskAll
            // again without rebinding the grid.
            DataGrid_Opt.ItemsSource = BTask.TaskList;
            Control_RecordCount.RecordCountTextStr = BTask.TaskList.Count.ToString();
        }


        private void MI_Option_Opt_Click(object sender, RoutedEventArgs e)
        {
            // Only queues the re-enabling of the control and its four buttons, with no matching
            // BeforeAsync call.
            AfterAsync();
        }

        private void DataGrid_AdList_Text_SendChange_Click(object sender, RoutedEventArgs e)
        {
            SetStatus(OptimizationStatusType.Pause);
        }

        private void Button_StartAuto_Click(object sender, RoutedEventArgs e)
        {
            SetStatus(OptimizationStatusType.Run);
        }

        private void Button_Delete_Click(object sender, RoutedEventArgs e)
        {
            SetStatus(OptimizationStatusType.Delete);
        }

        private void SetStatus(OptimizationStatusType statusType)
        {
            // Besides returning ServiceIds, this call refreshes _selectedBiddingUuids; the
            // returned array only decides whether anything is checked, and UpdateStatus acts on
            // the uuid array.
            var selectedID = GetSelectedIds(false);
            if (selectedID.Length == 0)
            {
                MessageBox.Show("请先选择Campaign！", "提示", MessageBoxButton.OK);
                return;
            }
            // If the control is already disabled by a running operation, BeforeAsync returns false
            // and nothing is queued.
            if (!BeforeAsync())
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(UpdateStatus,
                new OptCommon.UpdateStatusModel
                {
                    Ids = selectedID,
                    StautsType = statusType
                });
        }

        private void MyBuildAD_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void RefreshInterval_Click(object sender, EventArgs e)
        {
        }

        private void DataGrid_Opt_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            // Keeps the status bar's selected count in step with the grid selection.
            Control_RecordCount.SelectedCountTextStr = DataGrid_Opt.SelectedItems.Count.ToString();

            var settedList = DataGrid_Opt.SelectedItems as ObservableCollection<object>;

            // The header checkbox is cleared whenever not every row is selected, for example 3 of
            // 5 rows; it is never set to true here.
            if (settedList.Count < DataGrid_Opt.Items.Count)
            {
                if (HeaderCheckbox != null)
                    HeaderCheckbox.IsChecked = false;
            }

            // Each selected row becomes checked.
            foreach (MTaskAll m in settedList)
            {
                m.IsChecked = true;
            }

            // Rows that are checked but no longer selected are unchecked, so after this handler
            // IsChecked matches selection membership for every row.
            foreach (MTaskAll o in DataGrid_Opt.Items)
            {
                if (!settedList.Contains(o)&&o.IsChecked)
                {
                    o.IsChecked = false;
                }


            }


        }

        #region 回调QH360Control的方法

        private void Button_LeftAccount_Click(object sender, RoutedEventArgs e)
        {
            SetAccountIniLoad();
        }

        /// <summary>
        /// 加载账户全部任务
        /// </summary>
        public void SetAccountIniLoad()
        {
            // Clears the label and text parts of the shared filter state before account-level args
            // go out to listeners.
            AppData.FilterEventArgs.ClearLabel();
            AppData.FilterEventArgs.ClearText();
            NavigateEventArgs args = new NavigateEventArgs
            {
                CurrentPlan = null,
                CurrentGroup = null,
                SearchType = FilterType.Account
            };


            // Sent with a null sender and no plan or group, so listeners see an account-wide
            // scope.
            TreeSelectionChanged?.Invoke(null, args);
            // Queries by account only and ignores the tree selection and the search text.
            List<SqlWhere> whereAll = GetTaskSqlWhereAll(AppData.GetCurrentUser().AccountID.ToString(), null, null,
                null, false);
            List<SqlSort> sortAll = new List<SqlSort>();
            BTask.GetTaskAll(_mAccountKey, whereAll, sortAll);
            Control_RecordCount.RecordCountTextStr = BTask.TaskList.Count.ToString();
        }

        private void Button_StartSelft_Click(object sender, RoutedEventArgs e)
        {
            // 修改勾选行的竞价
            List<MBidding> targets = BTask.TaskList.Where(t => t.IsChecked).Select(t => new MBidding
            {
                Biddinguuid = t.Biddinguuid,
                CampaignId = t.CampaignId,
                GroupId = t.GroupId,
                KeywordId = t.KeywordId,
                Keyword = t.Keyword
            }).ToList();
            // With no checked rows, a message is shown and no dialog opens.
            if (targets.Count == 0)
            {
                MessageBox.Show("请选择要优化的关键词！", "提示", MessageBoxButton.OK);
                return;
            }
            // The dialog is modal and owned by the main window; the task list is queried again
            // only when it returns true.
            AddBidding window = new AddBidding(targets) { Owner = System.Windows.Application.Current.MainWindow };
            if (window.ShowDialog() == true)
            {
                Monitor_SelectFilter();
            }
        }

        private void Button_RefreshRank_Click(object sender, RoutedEventArgs e)
        {
            // The uuids are taken from the checked rows on the UI thread before the work is
            // queued, so the worker reads no grid state.
            string[] biddinguuids = BTask.TaskList.Where(t => t.IsChecked).Select(t => t.Biddinguuid).ToArray();
            if (biddinguuids.Length == 0)
            {
                MessageBox.Show("请选择要刷新排名的关键词！", "提示", MessageBoxButton.OK);
                return;
            }
            if (!BeforeAsync())
            {
                return;
            }
            // 排名在工作线程上查询（按竞价规则的地域与对手网址），存到竞价后刷新列表
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // One BiddingQH360Instance serves every uuid in this batch.
                    BiddingQH360Instance instance = new BiddingQH360Instance();
                    foreach (string uuid in biddinguuids)
                    {
                        // A uuid whose bidding record is missing is skipped. A missing rule means
                        // a null rival URL and the BiddingAdRegions.CodeAll region.
                        MBidding bidding = BBidding.GetMBidding(_mAccountKey, uuid);
                        MBiddingRules rule = BBiddingRules.GetMBiddingRules(_mAccountKey, uuid);
                        if (bidding == null)
                        {
                            continue;
                        }
                        MADPostion postion = instance.GetADPostionWebManager(bidding.AccountId, bidding.Keyword, null,
                            rule == null ? null : rule.RivalUrl, rule == null ? BiddingAdRegions.CodeAll : rule.Region);
                        // Only a found position is stored. CurrentPostion holds Postion cast to
                        // int, CurrentRank holds Ranking, and the update is written through
                        // BManager with DBType.QH360.
                        if (postion != null)
                        {
                            bidding.CurrentPostion = (int)postion.Postion;
                            bidding.CurrentRank = postion.Ranking;
                            BManager.ICommand_RankUpdate(DBType.QH360, bidding);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The try wraps the whole loop, so an exception on one uuid also stops the
                    // uuids after it.
                    MyLog.QH360BiddingAd.Print.Error("刷新排名失败", ex);
                }
                finally
                {
                    // Runs whether the loop finished or threw: the list is queried again on the UI
                    // thread and the buttons are re-enabled.
                    this.Dispatcher.BeginInvoke(new MyDelegate(Monitor_SelectFilter));
                    AfterAsync();
                }
            });
        }

        private void Adgroup_Filter_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_MyCheck_Click(object sender, RoutedEventArgs e)
        {
            if (DataGrid_Opt == null)
                return;
            CheckBox s = (CheckBox)sender;
            // Only the header checkbox tagged "001" is handled; other tags fall through and do
            // nothing.
            switch (s.Tag.ToString())
            {
                case "001":
                    if (HeaderCheckbox == null)
                    {
                        HeaderCheckbox = s;
                    }
                    // Selecting all rows checks them through DataGrid_Opt_SelectionChanged.
                    // Clearing SelectedItem empties the selection, and that handler then unchecks
                    // every row.
                    if ((bool)s.IsChecked)
                        DataGrid_Opt.SelectAll();
                    else
                        DataGrid_Opt.SelectedItem = null;
                    break;
            }

        }

        #endregion
        private void LeftRecordView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItemViewModel Item = e.NewValue as TreeViewItemViewModel;
            if (Item == null)
            {
                return;
            }

            // Exact type comparison: only PlanViewModel and GroupViewModel nodes are handled, and
            // any other node type does nothing.
            Type t = Item.GetType();
            if (t.Equals(typeof(PlanViewModel)))
            {
                PlanViewModel dp = e.NewValue as PlanViewModel;
                NavigateEventArgs argsPlan = new NavigateEventArgs
                {
                    CurrentPlan = new NacigateModel { uuID = dp.Uuid, ItemName = dp.PlanName },
                    CurrentGroup = null,
                    SearchType = FilterType.Plan
                };
                // The grid is queried again from the new tree selection before listeners hear of
                // the plan scope.
                Monitor_SelectFilter();
                TreeSelectionChanged?.Invoke(sender, argsPlan);
            }
            else if (t.Equals(typeof(GroupViewModel)))
            {
                GroupViewModel gp = e.NewValue as GroupViewModel;
                // A group node's plan is its Parent, so the args carry both the plan and the
                // group.
                PlanViewModel pp = gp.Parent as PlanViewModel;
                NavigateEventArgs argsGroup = new NavigateEventArgs
                {
                    CurrentPlan = new NacigateModel { uuID = pp.Uuid, ItemName = pp.PlanName },
                    CurrentGroup = new NacigateModel { uuID = gp.Uuid, ItemName = gp.GroupName },
                    SearchType = FilterType.Group
                };
                Monitor_SelectFilter();
                TreeSelectionChanged?.Invoke(sender, argsGroup);
            }
        }

        public void Monitor_SelectFilter()
        {
            // Empty strings mean no tree filter, because GetTaskSqlWhereAll skips empty values.
            string planUuid = "";
            string groupUuid = "";
            TreeViewItemViewModel SetItem = LeftRecordView.SelectedItem;
            if (SetItem != null)
            {
                Type t = SetItem.GetType();
                if (t.Equals(typeof(PlanViewModel)))
                {
                    PlanViewModel p = SetItem as PlanViewModel;
                    if (p != null) planUuid = p.Uuid;
                }
                else if (t.Equals(typeof(GroupViewModel)))
                {
                    GroupViewModel g = SetItem as GroupViewModel;
                    // For a group node both uuids are set. For example, a group under a plan gives
                    // a CampaignId clause and a GroupId clause.
                    PlanViewModel p = g.Parent as PlanViewModel;
                    planUuid = p.Uuid;
                    groupUuid = g.Uuid;

                }
            }

            // The search terms and the exact-match flag always come from AppData.FilterEventArgs,
            // so callers update that shared state before calling this method.
            List<SqlWhere> whereAll = GetTaskSqlWhereAll(AppData.GetCurrentUser().AccountID.ToString(), planUuid, groupUuid,
                AppData.FilterEventArgs.SearchText, AppData.FilterEventArgs.SearchIsAccurate);
            List<SqlSort> sortAll = new List<SqlSort>();
            BTask.GetTaskAll(_mAccountKey, whereAll, sortAll);


            Control_RecordCount.RecordCountTextStr = BTask.TaskList.Count.ToString();
        }

        public void ClickEvenAccount(NacigateState state, NavigateEventArgs args)
        {
            // Every navigation callback below returns early unless the current key is the API type
            // and the state is 竞价监控. SelectEventAccount uses the Selected state instead and has
            // no body after its guard.
            if (AppData.GetCurrentKey().Type != Elrotix.Model.DBType.API || state != NacigateState.竞价监控)
                return;

            // Replaces the whole shared filter state with the incoming args.
            AppData.FilterEventArgs = args;

            // Clears the tree node's IsSelected flag before the query is run again.
            if (LeftRecordView.SelectedItem != null)
                LeftRecordView.SelectedItem.IsSelected = false;
            Monitor_SelectFilter();
        }
        public void ClickEvenPlan(NacigateState state, NavigateEventArgs args)
        {

            if (AppData.GetCurrentKey().Type != Elrotix.Model.DBType.API || state != NacigateState.竞价监控)
                return;
            AppData.FilterEventArgs = args;

            if (LeftRecordView.SelectedItem != null)
            {
                // When a group node is selected, its parent plan node is selected instead, which
                // moves the tree up to plan scope.
                if (LeftRecordView.SelectedItem.GetType().Equals(typeof(GroupViewModel)))
                {
                    LeftRecordView.SelectedItem.Parent.IsSelected = true;
                }
            }
            Monitor_SelectFilter();
        }

        public void ClickEvenGroup(NacigateState state, NavigateEventArgs args)
        {
            if (AppData.GetCurrentKey().Type != Elrotix.Model.DBType.API || state != NacigateState.竞价监控)
                return;

            // Stores the args and queries again; the tree selection is left as it is.
            AppData.FilterEventArgs = args;
            Monitor_SelectFilter();
        }

        public void ClickEvenSearch(NacigateState state, NavigateEventArgs args)
        {
            if (AppData.GetCurrentKey().Type != Elrotix.Model.DBType.API || state != NacigateState.竞价监控)
                return;
            // Copies only the three search fields, so the rest of the shared filter state stays as
            // it was, and then shows the search string in the filter bar.
            AppData.FilterEventArgs.SearchText = args.SearchText;
            AppData.FilterEventArgs.SearchTextString = args.SearchTextString;
            AppData.FilterEventArgs.SearchIsAccurate = args.SearchIsAccurate;
            SetFilterTextContent(AppData.FilterEventArgs.SearchTextString);

            SqlSort sort = new SqlSort();
            sort.ColumnName = EKeyWord.Keyword.ToString();
            if (sort.ColumnName == EKeyWord.ImpressionData.ToString() ||
                sort.ColumnName == EKeyWord.ClickData.ToString() ||
                sort.ColumnName == EKeyWord.CostData.ToString())
            {
                sort.Order = Order.ASC;
            }
            else
            {
                sort.Order = Order.DESC;
            }

            Monitor_SelectFilter();
        }

        public void SelectEvenSearchTab(NacigateState state, NavigateEventArgs args)
        {
            if (AppData.GetCurrentKey().Type != Elrotix.Model.DBType.API || state != NacigateState.竞价监控)
                return;
            // Records only the search tab; no query is run.
            AppData.FilterEventArgs.SearchTab = args.SearchTab;
        }



        public void SelectEventAccount(NacigateState state, NavigateEventArgs args)
        {
            if (state != NacigateState.Selected || AppData.GetCurrentKey().Type != Elrotix.Model.DBType.API)
                return;
        }

        public void SetFilterTextContent(string arg)
        {
            // Passes the text on to the filter bar control for display.
            MonitorFilterControl.FilterTextContext = arg;
        }

        public void ClearTextFilter()
        {
            // Hides the filter text, clears the search state and queries again without it.
            MonitorFilterControl.FilterTextVisibility = Visibility.Collapsed;
            AppData.FilterEventArgs.ClearText();
            Monitor_SelectFilter();
        }

        /// <summary>
        /// 修改出价
        /// 没有选择的，需提示并返回
        /// </summary>
        private void ChangeBid()
        {
            List<OptimizationTargets> setTarget = new List<OptimizationTargets>();
            List<string> planuuIDs = new List<string>();
            #region 验证数据合法性
            BidTargetFromUnitPrice(setTarget, planuuIDs);
            if (setTarget.Count <= 0)
            {
                MessageBox.Show("请选择要优化的关键词！", "提示", MessageBoxButton.OK);
                return;
            }
            #endregion
        }

        /// <summary>
        /// 遍历已勾选的任务
        /// </summary>
        /// <param name="_targets"></param>
        /// <param name="planuuIDs"></param>
        private void BidTargetFromUnitPrice(
            List<OptimizationTargets> _targets,
            List<string> planuuIDs)
        {
            {
                foreach (MTaskAll item in BTask.TaskList)
                {
                    if (!item.IsChecked)
                        continue;
                }
            }
        }

        /// <summary>
        /// 取得选中任务的ID
        /// </summary>
        /// <param name="bIsSelected"></param>
        /// <returns></returns>
        private string[] GetSelectedIds(bool bIsSelected = false)
        {
            // With bIsSelected set, every grid row is taken regardless of IsChecked. For example,
            // rows A (checked), B and C (checked) give A's and C's ServiceIds, with uuids [A, C]
            // stored in the field.
            List<string> ai_selectedIDs = new List<string>();
            List<string> biddinguuids = new List<string>();
            foreach (MTaskAll item in DataGrid_Opt.Items)
            {
                if (bIsSelected || item.IsChecked)
                {
                    ai_selectedIDs.Add(item.ServiceId);
                    biddinguuids.Add(item.Biddinguuid);
                }
            }
            _selectedBiddingUuids =biddinguuids.ToArray();
            return ai_selectedIDs.ToArray(); ;
        }

        /// <summary>
        /// 取得选中任务的编辑信息
        /// </summary>
        /// <param name="bIsSelected"></param>
        /// <returns></returns>
        private List<OptCommon.EditorItemInf> GetSelectedEditorItems(bool bIsSelected = false, bool bNotCare = false)
        {
            // bIsSelected limits the result to the grid's current row, and bNotCare ignores
            // IsChecked. Each entry copies ServiceId, Biddinguuid, and CampaignId and KeywordId as
            // strings.
            List<OptCommon.EditorItemInf> selectedIDs = new List<OptCommon.EditorItemInf>();
            if (bIsSelected)
            {
                var s = DataGrid_Opt.CurrentItem as MTaskAll;
                if (s != null && (s.IsChecked || bNotCare))
                {
                    OptCommon.EditorItemInf editInf = new OptCommon.EditorItemInf();
                    editInf.Serveruuid = s.ServiceId;
                    editInf.Bidinguuid = s.Biddinguuid;
                    editInf.CampaignId = s.CampaignId.ToString();
                    editInf.KeywordId = s.KeywordId.ToString();
                    selectedIDs.Add(editInf);
                }
            }
            else
            {
                foreach (MTaskAll item in DataGrid_Opt.Items)
                {
                    if (item.IsChecked || bNotCare)
                    {
                        OptCommon.EditorItemInf editInf = new OptCommon.EditorItemInf();
                        editInf.Serveruuid = item.ServiceId;
                        editInf.Bidinguuid = item.Biddinguuid;
                        editInf.CampaignId = item.CampaignId.ToString();
                        editInf.KeywordId = item.KeywordId.ToString();
                        selectedIDs.Add(editInf);
                    }
                }
            }
            return selectedIDs;
        }



        /// <summary>
        /// 异步线程启动之前
        /// </summary>
        /// <returns></returns>
        private bool BeforeAsync()
        {
            // IsEnabled works as a busy flag. It is set to false at once on the calling thread, so
            // a second click before AfterAsync runs returns false.
            if (!this.IsEnabled)
                return false;
            this.IsEnabled = false;
            // The four action buttons are disabled later, through the dispatcher.
            this.Dispatcher.BeginInvoke(new MyDelegate(() =>
            {
                Button_Run.IsEnabled = false;
                Button_Delete.IsEnabled = false;
                Button_Stop.IsEnabled = false;
                Button_StartSelft.IsEnabled = false;
            }));
            return true;
        }

        /// <summary>
        /// 异步线程结束之后
        /// </summary>
        /// <returns></returns>
        private void AfterAsync()
        {
            // Queued through the dispatcher, so it can be called from a pool thread; it restores
            // IsEnabled and the four buttons.
            this.Dispatcher.BeginInvoke(new MyDelegate(() =>
            {
                this.IsEnabled = true;
                Button_Run.IsEnabled = true;
                Button_Delete.IsEnabled = true;
                Button_Stop.IsEnabled = true;
                Button_StartSelft.IsEnabled = true;
            }));
        }

        /// <summary>
        /// 改变状态的异步线程
        /// 暂停、开启、删除
        /// </summary>
        /// <param name="_model"></param>
        /// <returns></returns>
        private void UpdateStatus(object _model)
        {
            // Called on a pool thread. The status change itself is queued onto the UI dispatcher,
            // and the finally block then queues AfterAsync.
            try
            {
                this.Dispatcher.BeginInvoke(new MyDelegate(() =>
                {
                    var model = _model as OptCommon.UpdateStatusModel;
                    // A null model, null ids or zero ids means no status change.
                    if (model == null || model.Ids == null || model.Ids.Length <= 0)
                        return;

                    // Run maps to BiddingActive, Pause to BiddingPause and Delete to
                    // DelectByBiddinguuid, and each call uses _selectedBiddingUuids rather than
                    // model.Ids.
                    if (model.StautsType == OptimizationStatusType.Run)
                    {
                        BBidding.BiddingActive(_mAccountKey, _selectedBiddingUuids);
                    }
                    else if (model.StautsType == OptimizationStatusType.Pause)
                    {
                        BBidding.BiddingPause(_mAccountKey, _selectedBiddingUuids);
                    }
                    else if (model.StautsType == OptimizationStatusType.Delete)
                    {
                        BBidding.DelectByBiddinguuid(_mAccountKey, _selectedBiddingUuids, null);

                        // After a delete, both counters are read again from TaskList and the grid
                        // selection; a null selection shows "0".
                        Control_RecordCount.RecordCountTextStr = BTask.TaskList.Count.ToString();
                        if (DataGrid_Opt.SelectedItems != null)
                        {
                            Control_RecordCount.SelectedCountTextStr = DataGrid_Opt.SelectedItems.Count.ToString();
                        }
                        else
                        {
                            Control_RecordCount.SelectedCountTextStr = "0";
                        }


                    }
                }));
            }
            catch (Exception e)
            {
                MyLog.QH360BiddingAd.Print.Error("Optimizing.UpdateStatus异步操作失败", e);
            }
            finally
            {
                AfterAsync();
            }
        }

        /// <summary>
        /// SQLiteParam,API类的参数赋值
        /// </summary>
        /// <param name="_accountUuid"></param>
        /// <param name="_planUuid"></param>
        /// <param name="_groupUuid"></param>
        /// <param name="_searchText"></param>
        /// <param name="_searchIsAccurate"></param>
        /// <returns></returns>
        private List<SqlWhere> GetTaskSqlWhereAll(
            string _accountUuid, string _planUuid, string _groupUuid,
            List<string> _searchText, bool _searchIsAccurate)
        {

            // Every clause is joined with And. The account, plan and group clauses are each added
            // only when their value is non-empty: account matches AccountID and plan matches
            // CampaignId.
            var SqlWhereAll = new List<SqlWhere>();
            if (!string.IsNullOrEmpty(_accountUuid))
            {
                var whereAccountUuid = new SqlWhere
                {
                    ColumnName = EBidding.AccountID.ToString(),
                    Search = SearchSign.EqualTo,
                    Value = _accountUuid,
                    Connection = ConnectionSign.And
                };

                SqlWhereAll.Add(whereAccountUuid);
            }

            if (!string.IsNullOrEmpty(_planUuid))
            {
                var wherePlanUuid = new SqlWhere
                {
                    ColumnName = EBidding.CampaignId.ToString(),
                    Search = SearchSign.EqualTo,
                    Value = _planUuid,
                    Connection = ConnectionSign.And
                };

                SqlWhereAll.Add(wherePlanUuid);
            }


            // The group uuid is matched against the GroupId column, and the plan uuid against
            // CampaignId. Tree selections therefore filter on those columns.
            if (!string.IsNullOrEmpty(_groupUuid))
            {
                var whereGroupUuid = new SqlWhere
                {
                    ColumnName =EBidding.GroupId.ToString(),
                    Search = SearchSign.EqualTo,
                    Value = _groupUuid,
                    Connection = ConnectionSign.And
                };
                SqlWhereAll.Add(whereGroupUuid);
            }


            //搜索的关键字
            var whereSearch = new SqlWhere
            {
                Search = SearchSign.Brackets,
                Connection = ConnectionSign.And,
                Wheres = new List<SqlWhere>()
            };

            if (_searchText != null && _searchText.Count > 0)
            {
                // Only the first search term is used. For example, ["abc", "def"] filters on "abc"
                // alone, and a null or empty list adds no search clause.
                var array = new string[] { _searchText[0] };

                // Exact match: ServiceId must be in the one-element array, wrapped in a bracket
                // group.
                if (_searchIsAccurate)
                {
                    var c1 = new SqlWhere
                    {
                        Connection = ConnectionSign.And,
                        ColumnName = Elrotix.Model.Bidding.EBidding.ServiceId.ToString(),
                        Search = SearchSign.SearchIn,
                        Value = array.ToArray() //转换到数组
                    };
                    whereSearch.Wheres.Add(c1);

                    SqlWhereAll.Add(whereSearch);
                }
                else
                {
                    // Fuzzy match: each term becomes an Or-joined LIKE "%term%" on ServiceId
                    // inside its own bracket group. For example, "abc" gives "%abc%".
                    var innerWheres = new SqlWhere
                    {
                        Search = SearchSign.Brackets,
                        Connection = ConnectionSign.And,
                        Wheres = new List<SqlWhere>()
                    };

                    foreach (var keyword in array)
                    {
                        var c1 = new SqlWhere
                        {
                            Connection = ConnectionSign.Or,
                            ColumnName = EBidding.ServiceId.ToString(),
                            Search = SearchSign.SearchLikeString,
                            Value = "%" + keyword + "%"
                        };
                        innerWheres.Wheres.Add(c1);
                    }

                    SqlWhereAll.Add(innerWheres);
                }
            }

            return SqlWhereAll;
        }

     
        private void Button_Copy_Click(object sender, RoutedEventArgs e)
        {
            Button Button_Click = (Button)sender;
            if (Button_Click.Tag != null)
            {
                // The button's Tag holds the bidding uuid, and a null Tag does nothing. The task
                // info dialog opens modally over the main window.
                var biddinguuid = Button_Click.Tag.ToString();
                
                OptimizationTaskInfo optimizationTaskInfo = new OptimizationTaskInfo();
                optimizationTaskInfo.Biddinguuid = biddinguuid;
                optimizationTaskInfo.Owner = System.Windows.Application.Current.MainWindow;
                optimizationTaskInfo.ShowDialog();
            }
        }

        #region 全选快捷键
        /// <summary>
        /// Ctrl+A 全选列表
        /// </summary>
        /// <returns></returns>
        private void DataGrid_Opt_RoutedKeyEvent(object sender, RoutedKeyEventArgs e)
        {
            // Ctrl+A selects every row, and DataGrid_Opt_SelectionChanged then checks them all.
            if (e.Gesture.Key == Key.A && e.Gesture.Modifiers == ModifierKeys.Control)
            {
                DataGrid_Opt.SelectAll();
            }
        }
        #endregion

        public void MainMenu_ExecuteSelectedAll()
        {
        }

    }
}
