/*
 * Hosts the main view: it builds the management, bidding-option, bidding-monitor and report views,
 * wires the navigation tree and menu commands to them, and swaps the chosen view into MainPanel so
 * that only that view stays as a child. Initialize must run before any menu or navigation handler,
 * because those handlers use the view fields it creates. Each Show…Data path goes through a
 * progress dialog or the dispatcher, sets the navigation mode, swaps the container and then has
 * the view load its account data. The pager follows the management list's total count and page
 * index, and the remaining API quota is shown in tbQuota.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using Miredor.BLL;
using Miredor.Model;

using Elrotix.Common;
using Elrotix.Bll;
using Elrotix.Bll.QH360;
using Elrotix.Log;
using Elrotix.Model;
using Elrotix.Model.QH360Data;
using Elrotix.Model.ImportExport;
using Elrotix.Model.EventArgs;
using Elrotix.BiddingAd;

using Miredor.SemPro;
using Miredor.SoftWare.WPF.Control;
using Miredor.SoftWare.WPF.Control.QH360;
using Miredor.SoftWare.WPF.Control.QH360.BindingAccountManager;
using Miredor.SoftWare.WPF.Control.QH360.View.Report;
using Miredor.SoftWare.QH360.Update;
using Miredor.SoftWare.QH360.NavigateControl;
using Miredor.SoftWare.QH360.MyControl.Account;
using Miredor.SoftWare.QH360.MyControl.Option;
using Miredor.SoftWare.QH360.MyControl.Bidding;
using Miredor.SoftWare.QH360.BiddingManager;

using Elrotix.API.QH360.SDK.Common;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Input;

using NacigateState = Elrotix.Model.Enum.Base.BaseEnum.NacigateState;
using UseType = Elrotix.Model.Enum.Base.BaseEnum.UseType;
using ExitType = Elrotix.Model.Enum.Base.BaseEnum.ExitType;
using OnlineType = Elrotix.Model.Enum.QH360Enum.OnlineType;

namespace Miredor.SoftWare.QH360
{
    /// <summary>
    /// MiredorMain.xaml 的交互逻辑
    /// </summary>
    public partial class MiredorMain : UserControl
    {
        #region 变量
        /// <summary>
        /// Raised by Login_Change_Click so the hosting window can run the account switch; nothing
        /// here subscribes to it.
        /// </summary>
        public event RoutedEventHandler AccountSwitching;
        AutoResetEvent mre = new AutoResetEvent(true);
        MainControl MainControl = null;
        MonitorControl monitorControl = null;
        OptionControl optionControl = null;
        ReportControl reportControl = null;
        /// <summary>
        /// The view now shown in MainPanel. UpdateContainer compares against it to skip repeat
        /// switches, and ClearControl keeps only this child.
        /// </summary>
        UserControl oldControl = null;
        UserControl oldChildControl = null;
        Timer timer = null;
        BidManager bidManager = new BidManager();
        /// <summary>
        /// Window that the report dialogs, the option dialog and ShowWindow use as their owner, and
        /// that Menu_Close_Click closes; the host sets it through Owner.
        /// </summary>
        private Window owner;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public MiredorMain()
        {
            InitializeComponent();
            // Subscribed in the constructor, so quota changes reach tbQuota even before Initialize
            // has run.
            QhApiGlobal.ResultQuotaChanged += new EventHandler(QhApiGlobal_ResultQuotaChanged);
        }

        #region    Method
        private void UpdateContainer(UserControl control)
        {
            // A null control or the view already shown is a no-op, so repeated navigation clicks
            // do not rebuild the panel or flip pager visibility.
            if (control == null)
                return;
            if (control == oldControl)
                return;

            oldControl = control;
            // 分页只用于推广管理列表
            Paging_Control.Visibility = control == MainControl ? Visibility.Visible : Visibility.Collapsed;
            // The new view is added before ClearControl runs: ClearControl stops only when a
            // single child remains, and that child has to be oldControl for the loop to end with
            // the right view left.
            if (!MainPanel.Children.Contains(control))
                MainPanel.Children.Add(control);

            ClearControl();
        }

        private void ClearControl()
        {
            // Removes one child other than oldControl per pass and restarts the scan, because
            // removing while indexing forward would shift later children. Example: children [A, B,
            // C] with oldControl C takes two passes, leaving [C].
            while (MainPanel.Children.Count > 1)
            {
                for (int i = 0; i < MainPanel.Children.Count; i++)
                {
                    if (MainPanel.Children[i] != oldControl)
                    {
                        MainPanel.Children.Remove(MainPanel.Children[i]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 父窗口
        /// </summary>
        public new Window Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
        
        /// <summary>
        /// 导航初始化
        /// </summary>
        public void Initialize()
        {
            try
            {
                // Makes the first user in the list current; an empty list throws here, and the
                // catch below only logs it, so nothing after this line is wired.
                AppGlobal.SetCurrentUser(AppGlobal.CurrentUserList[0]);
                // These four views are created once and reused; later switches only move them in
                // and out of MainPanel.
                MainControl = new MainControl();
                monitorControl = new MonitorControl();
                optionControl = new OptionControl();
                reportControl = new ReportControl();

                Miredor.SoftWare.WPF.Control.QH360.Manager.Resources = App.rm;

                //导航和主内容
                MainControl.VMainControl.TreeSelectionChanged = Navigate_Control.SetNavigateChild_Method;
                // Each view reports tree selection back through the same navigation method, so
                // whichever view is shown drives the tree's child items.
                monitorControl.TreeSelectionChanged = Navigate_Control.SetNavigateChild_Method;
                optionControl.TreeSelectionChanged = Navigate_Control.SetNavigateChild_Method;
                optionControl.OptionFilterControl.FilterTextCloseEvent += OptionFilterControl_FilterTextCloseEvent;
                optionControl.ShowMonitorEvent += aBiddingOption_ShowMonitorEvent;
                monitorControl.ShowOptionEvent += aBiddingMonitor_ShowOptionEvent;
                monitorControl.MonitorFilterControl.FilterTextCloseEvent += MonitorFilterControl_FilterTextCloseEvent;
                
                // Loads the navigation tree before its events are hooked, so the initial load does
                // not reach the views' handlers.
                Navigate_Control.MyNavigate_Loaded();
                // Multicast handlers run in subscription order, so this one, which puts
                // MainControl into the panel, runs before the views' own account-changed handlers
                // added below.
                Navigate_Control.SelectEvenAccount+=new MyNavigate.NavigateCallBack(Navigate_Control_SelectEvenAccount);

                // All three views subscribe to the same navigation events, so each one updates on
                // every click, whether or not it is the view currently shown.
                Navigate_Control.ClickEvenAccount += MainControl.VMainControl.ClickEvenAccountQS360;
                Navigate_Control.ClickEvenPlan += MainControl.VMainControl.ClickEvenPlanQS360;
                Navigate_Control.ClickEvenGroup += MainControl.VMainControl.ClickEvenGroupQS360;
                Navigate_Control.ClickEvenSearch += MainControl.VMainControl.ClickEvenSearchQS360;
                Navigate_Control.SelectEvenSearchTab += MainControl.VMainControl.SelectEvenSearchTabQS360;
                Navigate_Control.SelectEvenAccount += MainControl.VMainControl.AccountChangedQS360;
                Navigate_Control.ViewFilterEvent += MainControl.VMainControl.ViewFilterEventQS360;

                Navigate_Control.ClickEvenAccount += monitorControl.ClickEvenAccount;
                Navigate_Control.ClickEvenPlan += monitorControl.ClickEvenPlan;
                Navigate_Control.ClickEvenGroup += monitorControl.ClickEvenGroup;
                Navigate_Control.ClickEvenSearch += monitorControl.ClickEvenSearch;
                Navigate_Control.SelectEvenSearchTab += monitorControl.SelectEvenSearchTab;
                Navigate_Control.SelectEvenAccount += monitorControl.SelectEventAccount;

                Navigate_Control.ClickEvenAccount += optionControl.ClickEvenAccount;
                Navigate_Control.ClickEvenPlan += optionControl.ClickEvenPlan;
                Navigate_Control.ClickEvenGroup += optionControl.ClickEvenGroup;
                Navigate_Control.ClickEvenSearch += optionControl.ClickEvenSearch;
                Navigate_Control.SelectEvenSearchTab += optionControl.SelectEvenSearchTab;
                Navigate_Control.SelectEvenAccount += optionControl.SelectEventAccount;

                //菜单事件
                Menu_Control.Menu_Account.Account_Command.Click += AccountWindow_Click;
                Menu_Control.Menu_Account.Import_Command.Click += Import_Click;
                Menu_Control.Menu_Account.Export_Command.Click += Export_Click;
                Menu_Control.Menu_Account.Download_Menu.Click += Downloan_Click;
                
                Menu_Control.Menu_Account.Upload_Command.Click += Upload_Click;
                Menu_Control.Menu_Account.Copy_Command.Click += Copy_Click;
                Menu_Control.Menu_Account.Cut_Command.Click += Cut_Click;
                Menu_Control.Menu_Account.Paste_Command.Click += Paste_Click;
                Menu_Control.Menu_Account.Restore_Command.Click += Restore_Click;
                Menu_Control.Menu_Account.Delete_Command.Click += Delete_Click;
                Menu_Control.Menu_Account.Bidding_Monitor_Command.Click += Monitor_Click;
                Menu_Control.Menu_Account.Bidding_Report_Command.Click += Report_Basic_Click;
                Menu_Control.Menu_Account.Bidding_Option_Command.Click += Option_Click;
                Menu_Control.Menu_Account.Report_Command.Click += Report_Click;
                Menu_Control.Menu_Account.ReportExport_Command.Click += ReportExport_Click;
                Menu_Control.Menu_Account.Manager_Command.Checked += Manager_Command_Click;
                Menu_Control.Menu_Account.Bidding_Command.Checked += Bidding_Command_Click;
                
                // Menu state changes from the management list are handled by MainControl_Change.
                MainControl.VMainControl.OnMainControlSelectedChanged += MainControl_Change;

                //推广管理列表分页
                MainControl.VMainControl.PageSize = Paging_Control.CurrentPageSize;
                MainControl.VMainControl.DataLoaded += VMainControl_DataLoaded;
                Paging_Control.SetPageSize += Paging_Control_SetPageSize;
                Paging_Control.SelectPageEvent += Paging_Control_SelectPageEvent;
                // Update check, bidding task queue and bid manager start last, after all views and
                // events are wired.
                UpdateManager.NeedUpdate();
                BaseSetManager.RunBiddingSetTask.InitTaskQueue();
                bidManager.Initialize();
            }
            catch (Exception ex)
            {
                // Any exception stops wiring at the point it was thrown and is only logged; the
                // control is left as far as it got.
                MyLog.Windows.Print.Error(string.Format("Init()异常：{0}\r\n{1}", ex.Message, ex.StackTrace), ex);
            }
        }

        #region 菜单事件
        //主列表
        private void Account_Click(object sender, RoutedEventArgs e)
        {
            ShowManagerData();
        }

        /// <summary>
        /// 推广管理界面数据
        /// </summary>
        public void ShowManagerData()
        {
            // The running assembly version is passed to the database update for the current key; a
            // failed update shows a message but loading still goes on.
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if(!DBUpdateManger.ExecuteDBUpdate(AppData.GetCurrentKey(),version,true))
            {
                MessageDialog.Show(Application.Current.MainWindow, "账户异常");
            }
            // For every user type except ProTry the load runs under MyProgress with a title;
            // ProTry users load directly on the calling thread without the dialog.
            if (AppData.GetCurrentUser().Use != UseType.ProTry)
            {
                MyProgress.ShowDialog("推广管理", ShowManagerDatas);
            }
            else
                ShowManagerDatas();
        }

        /// <summary>
        /// 竞价优化界面数据初始化
        /// </summary>
        public void ShowBiddingOptionData()
        {
            ProgressDialog openDB = new ProgressDialog(ShowBiddingOptionDataStart);
            openDB.ShowDialog("竞价优化");
        }

        /// <summary>
        /// 竞价监控界面数据初始化
        /// </summary>
        public void ShowBiddingMonitorData()
        {
            ProgressDialog openDB = new ProgressDialog(ShowBiddingMonitorDataStart);
            openDB.ShowDialog("竞价监控");
        }

        //加载推广管理左侧数据
        void ShowManagerDatas()
        {
            // Invoke is synchronous, so the navigation mode and container are switched before the
            // list loads; Dispatcher.Invoke also works when the caller is already on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(new MyDelegate(SuccessHandler));
            // Clearing the view filters first makes LoadDataSource load the unfiltered list.
            AppData.ViewFilterList.Clear();
            MainControl.VMainControl.LoadDataSource();
            // BeginInvoke queues the label clearing after the load without waiting for it.
            Application.Current.Dispatcher.BeginInvoke(new MyDelegate(ClearHandler));
        }

        //加载竞价优化左侧数据
        void ShowBiddingOptionDataStart()
        {
            Application.Current.Dispatcher.Invoke(new MyDelegate(SuccessOptionHandler));
        }

        //加载竞价监控左侧数据
        void ShowBiddingMonitorDataStart()
        {
            Application.Current.Dispatcher.Invoke(new MyDelegate(SuccessMonitorHandler));
        }

        //推广管理
        private void ShowManager_Click(object sender, RoutedEventArgs e)
        {
            Navigate_Control.NType = NacigateState.推广管理;
            // Only QH360 databases have a management list here; for other networks only the
            // navigation mode changes.
            if (AppGlobal.CurrentDBKey.DBType != NetWork.QH360)
                return;
            UpdateContainer(MainControl);
            MainControl.VMainControl.LoadDataSource();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            NetWork network = AppGlobal.CurrentUser.NetWork;
            // For QH360 the export needs at least one account in the left list; a count of 0 shows
            // a prompt instead of the export window. Other networks open the window directly.
            if (network == NetWork.QH360 && AccountSourceView.VirtualData.VirtualItemCount == 0)
            {
                MessageDialog.Show("请左侧选择账号", "提示");
                return;
            }

            ExportWindow windw = new ExportWindow();//导出窗口
            windw.Owner = Application.Current.MainWindow;//主窗口设置为父窗口
            windw.ShowDialog();
        }

        internal void AccountWindow_Click(object sender, RoutedEventArgs e)
        {
            AccountWindow windw = new AccountWindow();

            // Deleting accounts inside the window can disable the whole UI through this event;
            // re-enabling happens below only when users remain.
            windw.DisableEverythingEvent += windw_DisableEverythingEvent;

            windw.Owner = Application.Current.MainWindow;//主窗口设置为父窗口

            // The current user is captured before the dialog so a change of current user can be
            // detected afterwards.
            ModelUser current = AppGlobal.CurrentUser;
            bool? showDialog = windw.ShowDialog();

            // ShowDialog returns a nullable value; reading .Value assumes the window always sets
            // DialogResult, and a null result would throw here. Deleting the current account makes
            // the next one current, so that also reloads; with none left it stays disabled.
            if (showDialog.Value || (AppGlobal.CurrentUser != current && AppGlobal.CurrentUser != null))
            {
                if (AppData.CurrentUserList.Count > 0)
                {
                    windw_EnableEverythingEvent();
                }
                // Reloads whichever view the navigation mode points at; any other mode value
                // reloads nothing.
                switch (Navigate_Control.NType)
                {
                    case NacigateState.推广管理:
                        ShowManagerData();
                        break;
                    case NacigateState.竞价优化:
                        ShowBiddingOptionData();
                        break;
                    case NacigateState.竞价监控:
                        ShowBiddingMonitorData();
                        break;
                }
            }

        }

        private void windw_DisableEverythingEvent(object sender, RoutedEventArgs e)
        {
            DisableEverything();
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            ImportWindow windw = new ImportWindow();
            windw.Owner = Application.Current.MainWindow;//主窗口设置为父窗口
            windw.ShowDialog();
            // 与下载一样，回到账户重新载入列表
            MainControl.VMainControl.LoadDataSource();
            Navigate_Control.SetNavigateChild_Method(this, new NavigateEventArgs { SearchType = Elrotix.Model.Enum.Base.BaseEnum.FilterType.Account });
        }

        private void Downloan_Click(object sender, RoutedEventArgs e)
        {

            // This and the edit handlers below act only when the current user's network is QH360;
            // for others the click does nothing.
            NetWork network = AppGlobal.CurrentUser.NetWork;
            if (network != NetWork.QH360)
                return;
            //获取数据

            MainControl.VMainControl.ShowDownFileQH360();
            
        }

        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            NetWork network = AppGlobal.CurrentUser.NetWork;
            if (network != NetWork.QH360)
                return;
            MainControl.VMainControl.ExecuteUploadCommand();
            // After an upload the navigation children are cleared, so stale plan or group items
            // are not left selected.
            Navigate_Control.ClearNavigateChild();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            NetWork network = AppGlobal.CurrentUser.NetWork;
            if (network != NetWork.QH360)
                return;
            MainControl.VMainControl.MainMenu_ExecuteCopy();
        }

        private void Cut_Click(object sender, RoutedEventArgs e)
        {
            NetWork network = AppGlobal.CurrentUser.NetWork;
            if (network != NetWork.QH360)
                return;
            MainControl.VMainControl.MainMenu_ExecuteCut();
        }

        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            NetWork network = AppGlobal.CurrentUser.NetWork;
            if (network != NetWork.QH360)
                return;
            MainControl.VMainControl.MainMenu_ExecutePaste();
        }

        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            NetWork network = AppGlobal.CurrentUser.NetWork;
            if (network != NetWork.QH360)
                return;
            MainControl.VMainControl.MainMenu_ExecuteRestore();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            NetWork network = AppGlobal.CurrentUser.NetWork;
            if (network != NetWork.QH360)
                return;
            MainControl.VMainControl.MainMenu_ExecuteDelete();
        }
        #endregion/////////

        
        private void Navigate_Control_SelectEvenAccount(NacigateState type, NavigateEventArgs arg)
        {
            // Only the management mode with a QH360 user brings MainControl back; in the bidding
            // modes the current view stays.
            if (type != NacigateState.推广管理)
                return;
            NetWork network = AppGlobal.CurrentUser.NetWork;
            if (network != NetWork.QH360)
                return;
            if (!MainPanel.Children.Contains(MainControl))
                UpdateContainer(MainControl);
        }

        private void ShowWindow(Window window, RoutedEventArgs e)
        {
            // Dialogs opened here share the host's owner window and block until closed.
            window.Owner = this.Owner;
            window.ShowDialog();
        }
             
        void QhApiGlobal_ResultQuotaChanged(object sender, EventArgs e)
        {
            // The event carries the remaining quota as a boxed long in sender rather than in the
            // event args.
            long quotaRemain = (long)sender;
            // Invoke marshals the text update onto this control's dispatcher, so the handler can
            // be raised from any thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                tbQuota.Text = quotaRemain.ToString();
            }));
        }

        void QhApiGlobal_HttpWebResultInvoke(string arg1, bool arg2)
        {
        }

        void MainControl_Change(object sender, MainMenuArgs e)
        {
            foreach (KeyValuePair<MainMenuState, bool> keyValuePair in e.MenuStateList)
            {
                QhApiGlobal_HttpWebResultInvoke(keyValuePair.Key.ToString(), keyValuePair.Value);
            }
        }

        #region 分页
        /// <summary>
        /// 列表载入后回到第一页，总数取自推广管理列表
        /// </summary>
        void VMainControl_DataLoaded(object sender, EventArgs e)
        {
            // Each load resets the pager to page 1 with the list's current total count.
            Paging_Control.RowCountAll = MainControl.VMainControl.TotalCount;
            Paging_Control.CurrentPage = 1;
        }

        bool Paging_Control_SetPageSize(int size)
        {
            // Changing page size sets the list's size, resets the pager to page 1 via the
            // DataLoaded handler and sets PageIndex to 0, so the view does not stay on a page that
            // may no longer exist.
            MainControl.VMainControl.PageSize = size;
            VMainControl_DataLoaded(null, EventArgs.Empty);
            MainControl.VMainControl.PageIndex = 0;
            return true;
        }

        /// <summary>
        /// 页码从 1 开始，PageIndex 从 0 开始；没有数据时（页码 0）不翻页
        /// </summary>
        bool Paging_Control_SelectPageEvent(int number)
        {
            // Example: page 3 sets PageIndex 2; a number of 0 returns false and leaves the list
            // unchanged.
            if (number < 1)
                return false;
            MainControl.VMainControl.PageIndex = number - 1;
            return true;
        }
        #endregion

        /// <summary>
        /// 更新报表
        /// </summary>
        private void Report_Click(object sender, RoutedEventArgs e)
        {
            SqlWhere where = new SqlWhere();
            where.ColumnName = "OnlineType";
            where.Search = SearchSign.Equal;
            where.Value = OnlineType.Note;
            List<SqlWhere> lstWhere = new List<SqlWhere>();
            lstWhere.Add(where);

            DBKey currentKey = AppData.GetCurrentKey();
            // With no plans in the current database the command returns silently and no dialog
            // opens.
            List<MPlan> modPlans = BPlan.GetListAll(currentKey, EPlan.OnlineType);
            if (modPlans == null || modPlans.Count == 0)
                return;

            ReportSet reportSetWindow = new ReportSet();
            reportSetWindow.Owner = this.Owner;
            bool? dialogResult = reportSetWindow.ShowDialog();
            // Equals(true) on the nullable result is false for both false and null, so only a
            // confirmed dialog starts the download.
            if (dialogResult.Equals(true))
            {
                DateTime start = reportSetWindow.StartDate;
                DateTime end = reportSetWindow.EndDate;
                // The dialog's date range and report type go straight to the management list's
                // report download.
                MainControl.VMainControl.DownLoadReport(start, end, reportSetWindow.ReportType);
            }
        }

        /// <summary>
        /// 导出报表
        /// </summary>
        private void ReportExport_Click(object sender, RoutedEventArgs e)
        {
            SqlWhere where = new SqlWhere();
            where.ColumnName = "OnlineState";
            where.Search = SearchSign.Equal;
            where.Value = OnlineType.Note;
            List<SqlWhere> lstWhere = new List<SqlWhere>();
            lstWhere.Add(where);

            DBKey currentKey = AppData.GetCurrentKey();
            List<MPlan> modPlans = BPlan.GetListAll(currentKey, EPlan.OnlineType);
            if (modPlans == null || modPlans.Count == 0)
                return;

            ExportReport reportSetWindow = new ExportReport();
            reportSetWindow.Owner = this.Owner;
            bool? dialogResult = reportSetWindow.ShowDialog();

            // As above, only a confirmed dialog exports; the account tree, date range, report type
            // and per-day flag come from the dialog.
            if (dialogResult.Equals(true))
            {
                AccountModel tree = reportSetWindow.AccountTree;
                DateTime start = reportSetWindow.StartDate;
                DateTime end = reportSetWindow.EndDate;

                bool isAppendKeyword = reportSetWindow.IsExportKeyword;
                bool isAppendADay = reportSetWindow.IsExportADay;
                
                MainControl.VMainControl.ExportReport(start, end, reportSetWindow.SelectedReportType,isAppendADay, tree);
            }
        }

        private void Menu_Update_Click(object sender, RoutedEventArgs e)
        {
            UpdateManager.CheckUpdate(false);
        }

        private void Menu_Close_Click(object sender, RoutedEventArgs e)
        {
            // For any exit type other than Exit, SettingOption.IsShow is set before the owner
            // closes; Owner must already have been assigned by the host.
            if (SettingOption.ConfigInfo.ExitType != ExitType.Exit)
            {
                SettingOption.IsShow = true;
            }
            this.Owner.Close();
        }

        private void Login_Change_Click(object sender, RoutedEventArgs e)
        {
            // Switching accounts is left to the host: MainWindow opens the account window here, as
            // 账户 › 打开 does.
            if (AccountSwitching != null)
            {
                AccountSwitching(sender, e);
            }
        }

        private void Menu_Help_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the configured address open in the default browser rather than
            // being run as an executable.
            Process.Start(new ProcessStartInfo(SEMConfig.QH360HelpUrl) { UseShellExecute = true });
        }

        private void HyperlinkMiredor360Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(SEMConfig.Miredor360WebUrl) { UseShellExecute = true });
        }

        /// <summary>
        /// Disables list, navigation and menu together; windw_EnableEverythingEvent is its
        /// counterpart and turns the same three back on.
        /// </summary>
        private void DisableEverything()
        {
            MainControl.DisableEverything();
            Navigate_Control.DisableEverything();
            Menu_Control.DisableEverything();
        }

        private void windw_EnableEverythingEvent()
        {
            MainControl.EnableEverything();
            Navigate_Control.EnableEverything();
            Menu_Control.EnableEverything();
        }

        private void Menu_LineSystem_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed address through the shell, the same way as the help links.
            Process.Start(new ProcessStartInfo("http://www.online-service.example") { UseShellExecute = true });
        }

        private void Menu_Update_Click_1(object sender, RoutedEventArgs e)
        {
            UpdateManager.CheckUpdate(false);
        }

        private void Menu_Option_Click(object sender, RoutedEventArgs e)
        {
            Window window = new SystemOption();
            window.Owner = Owner;
            window.ShowDialog();
        }

        /// <summary>
        /// 竞价监控
        /// </summary>
        private void Monitor_Click(object sender, RoutedEventArgs e)
        {
            ShowBiddingMonitorData();
        }

        /// <summary>
        /// 竞价报告
        /// </summary>
        private void Report_Basic_Click(object sender, RoutedEventArgs e)
        {
            // Called from a click on the UI thread, this Invoke runs the switch to the report view
            // at once.
            Application.Current.Dispatcher.Invoke(new MyDelegate(ReportSuccessHandler));
        }
        /// <summary>
        /// 竞价优化
        /// </summary>
        private void Option_Click(object sender, RoutedEventArgs e)
        {
            ShowBiddingOptionData();
        }

        /// <summary>
        /// Closing the filter text box clears the text filter of the matching view; the monitor
        /// handler below does the same for its view.
        /// </summary>
        public void OptionFilterControl_FilterTextCloseEvent(object sender, RoutedEventArgs args)
        {
            optionControl.ClearTextFilter();
        }

        public void MonitorFilterControl_FilterTextCloseEvent(object sender, RoutedEventArgs args)
        {
            monitorControl.ClearTextFilter();
        }

        public void Manager_Command_Click(object sender, RoutedEventArgs args)
        {
            // Acts only when the management panel is collapsed, so checking the command while
            // management is already shown does not reload the data.
            if (Menu_Control.Menu_Account.StackPanel_Manager.Visibility == Visibility.Collapsed)
            {
                Menu_Control.Menu_Account.StackPanel_Manager.Visibility = Visibility.Visible;
                Menu_Control.Menu_Account.StackPanel_Bidding.Visibility = Visibility.Collapsed;
                ShowManagerData();
            }

        }
        public void Bidding_Command_Click(object sender, RoutedEventArgs args)
        {
            if (Menu_Control.Menu_Account.StackPanel_Bidding.Visibility == Visibility.Collapsed)
            {
                Menu_Control.Menu_Account.StackPanel_Manager.Visibility = Visibility.Collapsed;
                Menu_Control.Menu_Account.StackPanel_Bidding.Visibility = Visibility.Visible;

                // Checking the option command together with showing the bidding panel keeps the
                // menu selection in step with the option view loaded next.
                Menu_Control.Menu_Account.Bidding_Option_Command.IsChecked = true;
                ShowBiddingOptionData();
            }
        }

        //优化界面内点击关联账户跳转监控界面
        public void aBiddingOption_ShowMonitorEvent(object sender, RoutedEventArgs args)
        {
            ShowBiddingMonitorData();
        }

        //监控界面内点击关联账户跳转优化界面
        public void aBiddingMonitor_ShowOptionEvent(object sender, RoutedEventArgs args)
        {
            ShowBiddingOptionData();
        }
        #endregion


        void SuccessHandler()
        {
            // Reloads the navigation tree and user name on every entry, since the current user may
            // have changed since the last view.
            Navigate_Control.MyNavigate_Loaded();
            Login_User.Content = AppGlobal.CurrentUser.UserName;

            // Setting IsChecked raises Checked only when it changes from unchecked;
            // Manager_Command_Click then calls ShowManagerData again only if the management panel
            // is collapsed.
            Menu_Control.Menu_Account.Manager_Command.IsChecked = true;

            Navigate_Control.NType = NacigateState.推广管理;

            // MainControl is shown before LoadDataSource runs in ShowManagerDatas.
            UpdateContainer(MainControl);

        }

        void ClearHandler()
        {
            MainControl.VMainControl.ClearFilderLabel();
        }

        //竞价优化
        void SuccessOptionHandler()
        {
            Navigate_Control.MyNavigate_Loaded();
            Login_User.Content = AppGlobal.CurrentUser.UserName;
            // The mode is set before the container swap, so navigation events during the account
            // load are routed for the option view.
            Navigate_Control.NType = NacigateState.竞价优化;
            UpdateContainer(optionControl);
            // The left record list is set to loading before the account data load starts.
            optionControl.LeftRecordView.Loading();
            optionControl.SetAccountIniLoad();//加载账户数据
        }

        //竞价监控
        void SuccessMonitorHandler()
        {
            Navigate_Control.MyNavigate_Loaded();
            Login_User.Content = AppGlobal.CurrentUser.UserName;
            // Same order as the option view: mode, container, loading state, then account data.
            Navigate_Control.NType = NacigateState.竞价监控;
            UpdateContainer(monitorControl);
            monitorControl.LeftRecordView.Loading();
            monitorControl.SetAccountIniLoad();
        }

        void ReportSuccessHandler()
        {
            // The report view is only swapped in; no data is loaded and the navigation mode stays
            // as it was.
            UpdateContainer(reportControl);
        }
    }
}
