/*
 * A WPF navigation bar control that shows the current account, plan and group as breadcrumb
 * buttons, a search area with a filter-tab combo box, a multi-line keyword popup and an
 * exact-match checkbox, and a popup list of saved filter views. User actions write into the shared
 * AppGlobal.CurrentNavigate object and then raise one of the NavigateCallBack events with the
 * current NType and that object. SetNavigateChild_Method works the other way, letting outside code
 * push plan, group or tab state into the bar. NType decides which parts are visible, and setting
 * it clears the keyword state. Many visibility changes are posted through Dispatcher.BeginInvoke,
 * so they take effect after the calling code returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Miredor.BLL;
using System.Windows.Controls.Primitives;
using Elrotix.Model.EventArgs;
using Elrotix.Model.Enum.Base;
using Elrotix.Log;
using System.Windows.Threading;
using Elrotix.Model.QH360Data.Search;
using Elrotix.Common;
using Elrotix.Bll;

namespace Miredor.SoftWare.QH360.NavigateControl
{
    /// <summary>
    /// MyNavigate.xaml 的交互逻辑
    /// </summary>
    public partial class MyNavigate : UserControl
    {
        //回调函数
        public delegate void NavigateCallBack(BaseEnum.NacigateState state, NavigateEventArgs args);

        #region 属性

        /// <summary>
        /// Backing field for IsShowSearch. The field changes at once, but Dock_Search only follows
        /// when the queued ShowSearch_Method runs.
        /// </summary>
        private bool _isShowSearch;

        private bool _isShowSearchTab;

        private bool _isShowSearchHight;

        /// <summary>
        /// Starts as NotVisible. Because the NType setter returns early on an equal value,
        /// assigning NotVisible first does nothing and clears no search text.
        /// </summary>
        private BaseEnum.NacigateState _NType = BaseEnum.NacigateState.NotVisible;

        [System.ComponentModel.Category("Miredor MyNavigate"), System.ComponentModel.Description("是否显示搜索内容")]
        public bool IsShowSearch
        {
            get
            {
                return _isShowSearch;
            }
            set
            {
                _isShowSearch = value;
                // BeginInvoke queues ShowSearch_Method instead of calling it. The method reads the
                // field when it runs, so two quick assignments both apply the last value.
                this.Dispatcher.BeginInvoke(new MyDelegate(ShowSearch_Method), null);

            }
        }

        [System.ComponentModel.Category("Miredor MyNavigate"), System.ComponentModel.Description("是否显示搜索的标签")]
        public bool IsShowSearchTab
        {
            get
            {
                return _isShowSearchTab;

            }
            set
            {
                _isShowSearchTab = value;
                // The combo box visibility is applied later on the dispatcher, using the field
                // value at that moment rather than the value passed in.
                this.Dispatcher.BeginInvoke(new MyDelegate(() =>
                {
                    if (_isShowSearchTab == true)
                    {
                        Navigate_Search_ComboBox.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Navigate_Search_ComboBox.Visibility = Visibility.Collapsed;
                    }
                }), null);
            }
        }

        [System.ComponentModel.Category("Miredor MyNavigate"), System.ComponentModel.Description("是否显示高级查询")]
        public bool IsShowSearchHight
        {
            get
            {
                return _isShowSearchHight;

            }
            set
            {
                _isShowSearchHight = value;
                // Queued like the other flags: the advanced view button shows or hides only when
                // the dispatcher runs this delegate.
                this.Dispatcher.BeginInvoke(new MyDelegate(() =>
                {
                    if (_isShowSearchHight == true)
                    {
                        Navigate_View_Button.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Navigate_View_Button.Visibility = Visibility.Collapsed;
                    }
                }), null);
            }
        }


        [System.ComponentModel.Category("Miredor MyNavigate"), System.ComponentModel.Description("导航类型")]
        public BaseEnum.NacigateState NType
        {
            get
            {
                return _NType;
            }
            set
            {
                // Re-assigning the same state is ignored, so the keyword label and SearchText are
                // kept when the state does not really change.
                if (_NType == value)
                {
                    return;
                }
                _NType = value;
                Navigate_Search_Text.Content = string.Empty;
                // A new list is assigned rather than clearing the old one, so any code still
                // holding the previous SearchText list keeps its old keywords.
                AppGlobal.CurrentNavigate.SearchText = new List<string>();
                AppGlobal.CurrentNavigate.SearchTextString = string.Empty;
                // qdOverview shows the search dock, tab combo box and advanced view button.
                // qdPlanInfo, qdList and qdGroupList show only the search dock. All four hide the
                // plan and group breadcrumbs. NotVisible, and any value not listed, leaves
                // visibility untouched.
                switch (_NType)
                {
                    case BaseEnum.NacigateState.qdOverview:

                        IsShowSearch = true;

                        IsShowSearchTab = true;

                        IsShowSearchHight = true;
                        Grid_Plan.Visibility = Visibility.Collapsed;
                        Grid_Group.Visibility = Visibility.Collapsed;

                        break;
                    case BaseEnum.NacigateState.qdPlanInfo:
                        IsShowSearch = true;
                        IsShowSearchTab = false;
                        IsShowSearchHight = false;
                        Grid_Plan.Visibility = Visibility.Collapsed;
                        Grid_Group.Visibility = Visibility.Collapsed;
                        break;
                    case BaseEnum.NacigateState.qdList:
                    case BaseEnum.NacigateState.qdGroupList:
                        IsShowSearch = true;
                        IsShowSearchTab = false;
                        IsShowSearchHight = false;
                        Grid_Plan.Visibility = Visibility.Collapsed;
                        Grid_Group.Visibility = Visibility.Collapsed;
                        break;
                    case BaseEnum.NacigateState.NotVisible:
                        
                        break;
                }

                // The keyword popup is closed for every state except qdOverview, including
                // NotVisible.
                if (_NType != BaseEnum.NacigateState.qdOverview)
                {
                    Navigate_Search_Popup.IsOpen = false;
                }

            }
        }

        #endregion

        /// <summary>
        /// Like the other NavigateCallBack events, this one is raised with NType and the shared
        /// AppGlobal.CurrentNavigate object, so changes made by a subscriber stay in the global
        /// state. ViewFilterEvent is the exception and receives a fresh NavigateEventArgs.
        /// </summary>
        public event NavigateCallBack ClickEvenAccount;

        public event NavigateCallBack SelectEvenAccount;

        public event NavigateCallBack ClickEvenGroup;//计划栏目点击

        public event NavigateCallBack ClickEvenPlan;//计划名称点击事件

        public event NavigateCallBack ClickEvenSearch;//搜索事件

        public event NavigateCallBack SelectEvenSearchTab;//搜索栏目选择事件

        public event NavigateCallBack ViewFilterEvent;//搜索视图选择事件

        /// <summary>
        /// 构造函数
        /// </summary>
        public MyNavigate()
        {
            this.InitializeComponent();
            _multiLineList = new List<string>();
            _multiLineString = "";
            // Each new control replaces the global navigation state, so creating a second
            // MyNavigate resets the plan, group and search settings seen by every handler.
            AppGlobal.CurrentNavigate = new NavigateEventArgs();
        }

        public void MyNavigate_Loaded()
        {
            // The items are key/value pairs: the cast in the SelectionChanged handler expects
            // KeyValuePair<FilterLabel, string>. The Value is shown and the Key is used as
            // SelectedValue.
            Navigate_Search_ComboBox.ItemsSource = ComboBoxSource.LoadQH360FilterDataSource(App.CurrentLanguageName);
            Navigate_Search_ComboBox.DisplayMemberPath = "Value";
            Navigate_Search_ComboBox.SelectedValuePath = "Key";
            // If the source has items, moving from no selection to index 0 raises
            // SelectionChanged. That sets SearchType to None and fires SelectEvenSearchTab while
            // the control is still loading.
            Navigate_Search_ComboBox.SelectedIndex = 0;
            if (AppGlobal.CurrentUser != null)
            {
                // Without a current user, the account button keeps whatever content it already
                // had.
                Button_Account.Content = AppGlobal.CurrentUser.UserName;
            }
            Navigate_Search_CheckBox.IsChecked = false;
            Navigate_Search_MultiBox.Text = string.Empty;
            Navigate_Search_Popup.IsOpen = true;
            Navigate_Search_Popup.IsOpen = false;
            // Hides the breadcrumbs later on the dispatcher, but only in the qdOverview, qdList
            // and qdGroupList states.
            ClearNavigateChild();
        }

        /// <summary>
        /// This is the entry point for outside code to sync the bar. Account replays an account
        /// click, which also raises ClickEvenAccount. Plan and Group store the models at once,
        /// while the breadcrumb display is queued. None selects a tab. Search does nothing.
        /// </summary>
        public void SetNavigateChild_Method(object sender, NavigateEventArgs args)
        {
            switch (args.SearchType)
            {
                case BaseEnum.FilterType.Account:
                    // Button_Account_Click ignores its arguments, so a throwaway sender and empty
                    // RoutedEventArgs are enough here.
                    Button_Account_Click(new Object(), new RoutedEventArgs());

                    break;

                case BaseEnum.FilterType.Plan:

                    // Only the plan is replaced. AppGlobal.CurrentNavigate.CurrentGroup keeps any
                    // earlier group. A null plan is only logged by SetPlanInfo but is still stored
                    // on the next line.
                    SetPlanInfo(args.CurrentPlan);
                    AppGlobal.CurrentNavigate.CurrentPlan = args.CurrentPlan;
                    break;

                case BaseEnum.FilterType.Group:

                    SetGroupInfo(args.CurrentPlan, args.CurrentGroup);
                    AppGlobal.CurrentNavigate.CurrentPlan = args.CurrentPlan;
                    AppGlobal.CurrentNavigate.CurrentGroup = args.CurrentGroup;

                    break;

                case BaseEnum.FilterType.None:
                    // This raises SelectionChanged, and so SelectEvenSearchTab, only when the key
                    // differs from the current selection.
                    Navigate_Search_ComboBox.SelectedValue = args.SearchTab.Key;

                    break;

                case BaseEnum.FilterType.Search:

                    break;
            }
        }

        /// <summary>
        /// 清空计划组
        /// </summary>
        public void ClearNavigateChild()
        {
            // Posting through the dispatcher lets this be called off the UI thread. The hide
            // happens after the call returns.
            this.Dispatcher.BeginInvoke(new MyDelegate(ClearNavigateChild_Method), null);
        }

        private void ShowSearch_Method()
        {
            if (_isShowSearch)
            {
                Dock_Search.Visibility = Visibility.Visible;
            }
            else
            {
                Dock_Search.Visibility = Visibility.Collapsed;
            }
        }

        private void ClearNavigateChild_Method()
        {
            // In qdPlanInfo or NotVisible the breadcrumbs are left exactly as they are.
            if (NType == BaseEnum.NacigateState.qdOverview || NType == BaseEnum.NacigateState.qdList || NType == BaseEnum.NacigateState.qdGroupList)
            {
                Grid_Plan.Visibility = Visibility.Collapsed;
                Grid_Group.Visibility = Visibility.Collapsed;
            }
        }

        private void Navigate_User_CanExecute()
        {
            if (AppGlobal.CurrentUser == null)
            {
                return;
            }
        }


        #region 事件

        /// <summary>
        /// 点击账户事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Account_Click(object sender, RoutedEventArgs e)
        {
            Navigate_User_CanExecute();
            // The breadcrumbs are hidden only in list-style states, but CurrentPlan and
            // CurrentGroup are cleared in every state.
            if (NType == BaseEnum.NacigateState.qdOverview || NType == BaseEnum.NacigateState.qdList || NType == BaseEnum.NacigateState.qdGroupList)
            {
                Grid_Plan.Visibility = Visibility.Collapsed;
                Grid_Group.Visibility = Visibility.Collapsed;
            }
            AppGlobal.CurrentNavigate.CurrentGroup = null;
            AppGlobal.CurrentNavigate.CurrentPlan = null;
            AppGlobal.CurrentNavigate.SearchType = BaseEnum.FilterType.Account;

            if (ClickEvenAccount != null)
            {
                ClickEvenAccount(NType, AppGlobal.CurrentNavigate);
            }
        }

        /// <summary>
        /// 计划列表点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Planname_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a Button whose Tag holds a NacigateModel, as set by SetPlanInfo
            // or SetGroupInfo. Any other Tag makes the cast throw.
            Button btn = (Button)sender;
            NacigateModel model = (NacigateModel)btn.Tag;
            // Returning to the plan level hides only the group breadcrumb. The plan breadcrumb
            // stays visible.
            if (NType == BaseEnum.NacigateState.qdOverview || NType == BaseEnum.NacigateState.qdList || NType == BaseEnum.NacigateState.qdGroupList)
            {
                Grid_Group.Visibility = Visibility.Collapsed;
            }
            // The global object is replaced rather than updated. Any group, keywords, search tab
            // or exact-match flag from the old object are not carried over to ClickEvenPlan
            // subscribers.
            AppGlobal.CurrentNavigate = new NavigateEventArgs()
            {
                CurrentPlan = model,
                SearchType = BaseEnum.FilterType.Plan
            };
            if (ClickEvenPlan != null)
            {
                ClickEvenPlan(NType, AppGlobal.CurrentNavigate);
            }
        }

        /// <summary>
        /// 组名称点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Groupname_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            NacigateModel model = (NacigateModel)btn.Tag;
            // Unlike the plan click, this updates the existing object, so the current plan,
            // keywords and tab stay as they are.
            AppGlobal.CurrentNavigate.CurrentGroup = model;
            AppGlobal.CurrentNavigate.SearchType = BaseEnum.FilterType.Group;
            if (ClickEvenGroup != null)
            {
                ClickEvenGroup(NType, AppGlobal.CurrentNavigate);
            }
        }

        /// <summary>
        /// 点击搜索 关键词
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Navigate_Search_Button_Click(object sender, RoutedEventArgs e)
        {
            // The existing keyword list is cleared in place and refilled below, so holders of this
            // list see the new keywords.
            AppGlobal.CurrentNavigate.SearchText.Clear();
            // IsChecked is cast straight to bool, so the checkbox must be true or false at this
            // point.
            AppGlobal.CurrentNavigate.SearchIsAccurate = (bool)this.Navigate_Search_CheckBox.IsChecked;
            // Splitting on both '\r' and '\n' with RemoveEmptyEntries turns "a\r\n\r\nb" into
            // ["a","b"], so CRLF pairs and blank lines leave no empty entries.
            string[] strs = Navigate_Search_MultiBox.Text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string tagstr = "";//文本
            // The popup list is emptied here but only refilled by Navigate_MultiBox_Closed.
            _multiLineList.Clear();
            // Counts kept keywords only. Whitespace-only lines are skipped without counting, and
            // at most 150 keywords are kept.
            int num = 0;//用于计算1行字不超过50个，150行字换行 
            foreach (var item in strs)
            {
                if (num >= 150)// 150行字不超过50个，150行字换行 
                {
                    break;
                }
                string tempstr = item.Trim();
                if (tempstr.Length > 0)
                {
                    // The limit is measured in bytes of the system default code page, and the
                    // trimmed line is cut a character at a time until it fits. For example, a
                    // 60-letter ASCII line becomes its first 50 letters.
                    while (System.Text.Encoding.Default.GetByteCount(tempstr) > 50)
                    {
                        tempstr = tempstr.Substring(0, tempstr.Length - 1);
                    }
                    AppGlobal.CurrentNavigate.SearchText.Add(tempstr);
                    // The separator goes before every keyword, including the first. For example,
                    // "a" and "b" give IsNewLine+"a"+IsNewLine+"b". GetLineList drops the leading
                    // empty piece through RemoveEmptyEntries.
                    tagstr = tagstr + AppInfo.IsNewLine + tempstr;
                    num++;
                }
            }
            // The label and SearchTextString hold the same joined string, and GetLineList later
            // reads the keywords back from the label.
            Navigate_Search_Text.Content = tagstr;
            AppGlobal.CurrentNavigate.SearchTextString = tagstr;
            AppGlobal.CurrentNavigate.SearchType = BaseEnum.FilterType.Search;
            if (ClickEvenSearch != null)
            {
                ClickEvenSearch(NType, AppGlobal.CurrentNavigate);
            }
        }

        //关键词标签，选择

        private List<string> GetLineList()
        {
            List<string> strList = new List<string>();
            // The label is the source of truth here, so this returns the keywords from the last
            // search or popup close, not the popup's current text.
            string lineString = this.Navigate_Search_Text.Content.ToString().Trim();
            if (lineString.Trim().Length > 0)
            {
                string[] strs = lineString.Split(new string[] { AppInfo.IsNewLine }, StringSplitOptions.RemoveEmptyEntries);
                if (strs.Length > 0)
                {
                    for (int i = 0; i < strs.Length; i++)
                    {
                        strList.Add(strs[i]);
                    }
                }
            }
            return strList;
        }

        //关键词多行文本框
        private List<string> GetMultiLineList()//多行文本框再获取1次，
        {
            List<string> strList = new List<string>();
            // LineCount counts the text box's visual lines, so a wrapped line is returned as
            // separate pieces. If layout is not yet available it is -1 and the result is empty.
            int lineCount = this.Navigate_Search_MultiBox.LineCount;
            for (int i = 0; i < lineCount; i++)
            {
                string str = this.Navigate_Search_MultiBox.GetLineText(i).Replace("\r", "").Replace("\n", "");
                if (!string.IsNullOrEmpty(str))
                {
                    strList.Add(str);
                }
            }
            return strList;
        }

        /// <summary>
        /// 设置计划信息
        /// </summary>
        /// <param name="model"></param>
        private void SetPlanInfo(NacigateModel model)
        {
            // The NType check runs when the dispatcher executes the delegate, not when SetPlanInfo
            // is called. A state change in between decides whether anything is shown.
            MyDelegate del = delegate()
            {
                if (NType == BaseEnum.NacigateState.qdOverview || NType == BaseEnum.NacigateState.qdList || NType == BaseEnum.NacigateState.qdGroupList)
                {
                    if (model == null)
                    {
                        return;
                    }
                    Button_Planname.Tag = model;
                    Button_Planname.Content = model.ItemName;
                    Grid_Plan.Visibility = Visibility.Visible;
                    // Showing a new plan hides the group breadcrumb, since the group shown before
                    // belonged to the previous selection.
                    Grid_Group.Visibility = Visibility.Collapsed;
                }
            };
            // A null model raises an exception that is caught and logged right away. Callers never
            // see it, and nothing is queued.
            try
            {
                if (model == null)
                {
                    throw new Exception("model为NULL Error");
                }
                this.Dispatcher.BeginInvoke(del, null);
            }
            catch (Exception ex)
            {
                MyLog.WindowQH360.Print.Error("SetPlanInfo:" + ex.Message, ex);
            }

        }

        /// <summary>
        /// Both models are required. If either is null the problem is only logged and neither
        /// breadcrumb changes. Otherwise the plan and group breadcrumbs are both shown once the
        /// dispatcher runs.
        /// </summary>
        private void SetGroupInfo(NacigateModel plan, NacigateModel group)
        {
            MyDelegate del = delegate()
            {
                if (NType == BaseEnum.NacigateState.qdOverview || NType == BaseEnum.NacigateState.qdList || NType == BaseEnum.NacigateState.qdGroupList)
                {
                    Button_Planname.Tag = plan;
                    Button_Planname.Content = plan.ItemName;
                    Grid_Plan.Visibility = Visibility.Visible;
                    Button_Groupname.Tag = group;
                    Button_Groupname.Content = group.ItemName;
                    Grid_Group.Visibility = Visibility.Visible;
                }
            };
            try
            {
                if (plan == null)
                {
                    throw new Exception("plan为NULL Error");
                }
                if (group == null)
                {
                    throw new Exception("group为NULL Error");
                }
                this.Dispatcher.BeginInvoke(del, null);
            }
            catch (Exception ex)
            {
                MyLog.WindowQH360.Print.Error("SetGroupInfo:" + ex.Message, ex);
            }

        }

        /// <summary>
        /// 下拉框选择改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Navigate_Search_ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selected item, the previous SearchTab is kept, but SearchType is still set
            // to None and the event still fires.
            if (Navigate_Search_ComboBox.SelectedItem != null)
            {
                AppGlobal.CurrentNavigate.SearchTab = (KeyValuePair<BaseEnum.FilterLabel, string>)Navigate_Search_ComboBox.SelectedItem;
            }
            AppGlobal.CurrentNavigate.SearchType = BaseEnum.FilterType.None;
            if (SelectEvenSearchTab != null)
            {
                SelectEvenSearchTab(NType, AppGlobal.CurrentNavigate);
            }
        }

        /// <summary>
        /// 搜索精准
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Navigate_Search_CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Only the flag is recorded. No search is raised, and the search button reads the
            // checkbox again anyway.
            AppGlobal.CurrentNavigate.SearchIsAccurate = (bool)this.Navigate_Search_CheckBox.IsChecked;
        }

        /// <summary>
        /// 搜索条件框 点击获取焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_Button_Click(object sender, RoutedEventArgs e)
        {
            // This handles Click events bubbling from buttons inside the panel, picked out by
            // element Name. Clicks from other sources or on other buttons are ignored.
            Button btn = e.OriginalSource as Button;
            if (btn == null)
            {
                return;
            }
            if (btn.Name == "Navigate_Search_Text")
            {
                // A second click on the keyword label closes an open popup instead of reloading
                // it.
                if (Navigate_Search_Popup.IsOpen)
                {
                    Navigate_Search_Popup.IsOpen = false;
                    return;
                }
                // The popup is refilled from the label, so edits that were closed away without
                // searching are kept. For example, label IsNewLine+"a"+IsNewLine+"b" becomes
                // "a\r\nb".
                List<string> strList = GetLineList();
                StringBuilder sb = new StringBuilder(2048);
                foreach (string str in strList)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("\r\n");
                    }
                    sb.Append(str);
                }
                Navigate_Search_MultiBox.Text = sb.ToString();
                // Puts the caret after the last keyword so typing continues at the end.
                Navigate_Search_MultiBox.SelectionStart = Navigate_Search_MultiBox.Text.Length;
                Navigate_Search_Popup.IsOpen = true;
                Navigate_Search_MultiBox.Focus();

            }
        }

        /// <summary>
        /// Trimmed, non-empty popup lines from the last close, at most 150. The search button also
        /// empties it.
        /// </summary>
        private List<string> _multiLineList;

        private string _multiLineString = "";

        /// <summary>
        /// This uses the same split, trim and 150-line cap as the search button, but without the
        /// 50-byte cut. It only updates the label, so AppGlobal.CurrentNavigate.SearchText stays
        /// unchanged until the search button is clicked.
        /// </summary>
        private void Navigate_MultiBox_Closed(object sender, System.EventArgs e)//多行文本框 关闭事件
        {
            string[] strs = Navigate_Search_MultiBox.Text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string str = "";
            _multiLineList.Clear();
            int maxLine = 0;
            foreach (var item in strs)
            {
                if (maxLine >= 150)
                {
                    break;
                }
                string tag = item.Trim();
                if (tag.Length > 0)
                {
                    _multiLineList.Add(tag);
                    str = str + AppInfo.IsNewLine + tag;
                    maxLine++;
                }
            }
            Navigate_Search_Text.Content = str;
            _multiLineString = str;
        }

        /// <summary>
        /// 文本框 按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Navigate_Search_Text_Click(object sender, RoutedEventArgs e)
        {

            // Opens the popup without reloading its text from the label, unlike
            // StackPanel_Button_Click.
            if (!Navigate_Search_Popup.IsOpen)
            {
                Navigate_Search_Popup.IsOpen = true;
                Navigate_Search_MultiBox.Focus();
            }
        }
        #endregion


        //不可用
        public void DisableEverything()
        {
            Button_Planname.Content = "";
            // Hidden keeps the layout space of the breadcrumbs, while the other methods use
            // Collapsed. EnableEverything does not restore them; SetPlanInfo or SetGroupInfo must
            // show them again.
            Grid_Plan.Visibility = Visibility.Hidden;
            Button_Groupname.Content = "";
            Grid_Group.Visibility = Visibility.Hidden;
            Navigate_Search_ComboBox.IsEnabled = false;
            Navigate_Search_Text.IsEnabled = false;
            Navigate_Search_Button.IsEnabled = false;
            Navigate_Search_CheckBox.IsEnabled = false;
            // The account button keeps this fixed text after EnableEverything. MyNavigate_Loaded
            // writes the user name back.
            Button_Account.Content = "无账户";
            Button_Account.IsEnabled = false;
        }

        //可用
        public void EnableEverything()
        {
            Navigate_Search_ComboBox.IsEnabled = true;
            Navigate_Search_Text.IsEnabled = true;
            Navigate_Search_Button.IsEnabled = true;
            Navigate_Search_CheckBox.IsEnabled = true;
            // Only enabled states are restored here. Breadcrumb contents, visibility and the
            // account name are left as DisableEverything set them.
            Button_Account.IsEnabled = true;
        }


        /// <summary>
        /// 添加高级筛选条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Navigate_View_Button_Click(object sender, RoutedEventArgs e)
        {
            Navigate_View_Popup.IsOpen = true;
        }

        //新增筛选视图
        private void Button_NewView_Click(object sender, RoutedEventArgs e)
        {
            NavigateView view = new NavigateView();
            view.Owner = Application.Current.MainWindow;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog returns a nullable bool, and only a true result applies the dialog's
            // filters.
            if ((bool)view.ShowDialog())
            {
                // The filter list is replaced with the dialog's models, and ViewFilterEvent
                // subscribers read it from AppData.ViewFilterList, not from the event args.
                AppData.ViewFilterList = view.SearchControl.GetSearchModelList();
                if (ViewFilterEvent != null)
                {
                    // The event carries only a name. It is AppInfo.DefaultFilter when the name is
                    // blank or Save is unchecked, otherwise the trimmed name. For example, "  Top
                    // " with Save checked gives "Top".
                    ViewFilterEvent(NType, new NavigateEventArgs()
                    {
                        SearchTextString = string.IsNullOrEmpty(view.TextBox_ViewName.Text.Trim()) == true ||
                        (view.Checkbox_Save.IsChecked ?? false) == false ? AppInfo.DefaultFilter : view.TextBox_ViewName.Text.Trim()
                    });
                }
            }
        }

        //显示新增话的编辑栏，加载视图
        private void Navigate_View_Popup_Opened(object sender, EventArgs e)
        {
            // The rows are cleared first so each rebuild, including the one after a delete, does
            // not duplicate them.
            StackPanel_Views.Children.Clear();
            foreach (var item in AppData.GetViewList())
            {
                StackPanel stackPanel = new StackPanel();
                stackPanel.Background = Brushes.White;
                stackPanel.Margin = new Thickness(0, 5, 0, 0);
                stackPanel.Orientation = Orientation.Horizontal;

                // Each row holds a delete button, an edit button and a view button. The first two
                // start hidden, and the hover handlers show them while the pointer is over the
                // row.
                Button button_delete = new Button();
                button_delete.Visibility = Visibility.Hidden;
                button_delete.Width = 22;
                // FindResource throws if the style key cannot be found from the main window.
                button_delete.Style = Application.Current.MainWindow.FindResource("DelButton1User") as Style;
                button_delete.Margin = new Thickness(0);
                // The handlers tell row buttons apart by Tag.ToString(). The delete and edit
                // buttons carry these marker strings, while the view button carries its ViewList.
                button_delete.Tag = "Data_Query_View_Button_Delete";
                button_delete.VerticalAlignment = VerticalAlignment.Center;
                button_delete.Click += new RoutedEventHandler(this.Data_Query_View_Button_Click_Delete);
                stackPanel.Children.Add(button_delete);

                Button button_modify = new Button();
                button_modify.Visibility = Visibility.Hidden;
                button_modify.Width = 22;
                button_modify.Style = Application.Current.MainWindow.FindResource("QH360NavEdit") as Style;
                button_modify.Margin = new Thickness(0);
                button_modify.Tag = "button_modify";
                button_modify.VerticalAlignment = VerticalAlignment.Center;
                button_modify.Click += new RoutedEventHandler(this.Data_Query_View_Button_Click_Modify);
                stackPanel.Children.Add(button_modify);

                Button button = new Button();
                button.Content = item.ViewName;
                button.Style = Application.Current.MainWindow.FindResource("QH360Nav") as Style;
                button.Margin = new Thickness(0, 5, 0, 0);
                // The view button gets no Click handler of its own. StackPanel_Views_Click finds
                // it through the ViewList in its Tag.
                button.Tag = item;
                // The hover handlers sit on the row panel, so the edit and delete buttons appear
                // for the whole row.
                stackPanel.MouseEnter += new System.Windows.Input.MouseEventHandler(this.Data_Query_View_Mouse_Enter);
                stackPanel.MouseLeave += new System.Windows.Input.MouseEventHandler(this.Data_Query_View_Mouse_Leave);
                stackPanel.Children.Add(button);

                this.StackPanel_Views.Children.Add(stackPanel);
            }
        }


        private void Data_Query_View_Mouse_Enter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only events whose OriginalSource is the row panel itself toggle the buttons. The
            // foreach casts every child to Button, which holds for the rows built above.
            if (e.OriginalSource.GetType() == typeof(StackPanel))
            {
                StackPanel parent = e.OriginalSource as StackPanel;
                foreach (Button item1 in parent.Children)
                {
                    if (item1.Tag.ToString().Equals("Data_Query_View_Button_Delete"))
                    {
                        item1.Visibility = Visibility.Visible;
                    }
                    if (item1.Tag.ToString().Equals("button_modify"))
                    {
                        item1.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void Data_Query_View_Mouse_Leave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // This mirrors the enter handler: the edit and delete buttons are hidden again when
            // the pointer leaves the row.
            if (e.OriginalSource.GetType() == typeof(StackPanel))
            {
                StackPanel parent = e.OriginalSource as StackPanel;
                foreach (Button item1 in parent.Children)
                {
                    if (item1.Tag.ToString().Equals("Data_Query_View_Button_Delete"))
                    {
                        item1.Visibility = Visibility.Hidden;
                    }
                    if (item1.Tag.ToString().Equals("button_modify"))
                    {
                        item1.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        private void Data_Query_View_Button_Click_Delete(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(Button))
            {
                Button button = e.OriginalSource as Button;
                StackPanel stackpanel = button.Parent as StackPanel;
                // Every child whose Tag is not the delete marker passes, including the edit
                // button, for which item2 is null. The view button supplies the ViewList to
                // remove, and SaveViewList runs once for each passing child.
                foreach (Button item in stackpanel.Children)
                {
                    if (item.Tag.ToString().Equals("Data_Query_View_Button_Delete") == false)
                    {
                        ViewList item2 = item.Tag as ViewList;
                        AppData.GetViewList().Remove(item2);
                        AppData.SaveViewList();
                    }
                }
                // The rows are rebuilt at once so the deleted view disappears while the popup
                // stays open.
                Navigate_View_Popup_Opened(sender, e);
            }
        }

        private void Data_Query_View_Button_Click_Modify(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(Button))
            {
                Button button = e.OriginalSource as Button;
                StackPanel stackpanel = button.Parent as StackPanel;
                foreach (Button item in stackpanel.Children)
                {
                    // Only the view button passes both marker checks, so exactly one dialog opens,
                    // preloaded with that row's ViewList.
                    if (item.Tag.ToString().Equals("button_modify") == false && item.Tag.ToString().Equals("Data_Query_View_Button_Delete") == false)
                    {
                        NavigateView view = new NavigateView();
                        view.Owner = Application.Current.MainWindow;
                        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        ViewList item2 = item.Tag as ViewList;
                        view.LoadViewList(item2);
                        // A confirmed edit is handled like a new view: the filters are replaced
                        // and ViewFilterEvent gets the chosen or default name.
                        if ((bool)view.ShowDialog())
                        {
                            AppData.ViewFilterList = view.SearchControl.GetSearchModelList();
                            if (ViewFilterEvent != null)
                            {
                                ViewFilterEvent(NType, new NavigateEventArgs()
                                {
                                    SearchTextString = string.IsNullOrEmpty(view.TextBox_ViewName.Text.Trim()) == true ||
                                    (view.Checkbox_Save.IsChecked ?? false) == false ? AppInfo.DefaultFilter : view.TextBox_ViewName.Text.Trim()
                                });
                            }
                        }
                    }
                }
            }
        }

        //选择视图进行搜索
        private void StackPanel_Views_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(Button))
            {
                Button button = e.OriginalSource as Button;
                // The delete and edit buttons carry string Tags, so the cast gives null for them
                // and the click is ignored here.
                ViewList viewlist = button.Tag as ViewList;

                if (viewlist == null)
                {
                    return;
                }

                // The filters are copied into an array before ViewFilterList is cleared. The items
                // survive even if both names point to the same list, and later changes to
                // ViewFilterList do not touch the stored view.
                SearchModel[] searchModel = new SearchModel[viewlist.View.Count];
                viewlist.View.CopyTo(searchModel);
                AppData.ViewFilterList.Clear();
                AppData.ViewFilterList.AddRange(searchModel);


                if (ViewFilterEvent != null)
                {

                    // Only the view name travels in the args. Subscribers take the filters from
                    // AppData.ViewFilterList, which was filled just above.
                    ViewFilterEvent(NType, new NavigateEventArgs() { SearchTextString = viewlist.ViewName });
                }
            }
        }

    }
}
