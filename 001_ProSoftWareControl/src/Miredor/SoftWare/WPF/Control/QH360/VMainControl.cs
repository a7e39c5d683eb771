/*
 * Drives the grid of a MainControl. Its fields hold the current view: the kind of row, the plan
 * and group scope, the search words and tab, the view name and the report label. Each navigation
 * handler and command updates those fields and calls Reload, which reads matching rows from the
 * local database through BPromotion.GetList and then, on the UI thread, rebuilds columns when the
 * kind changed, shows the first page, refreshes the labels and menu state, and raises DataLoaded.
 * Network commands go through Run, which wraps the call in a progress dialog and retries once
 * after a token refresh, and Succeeded, which reports failures. Show only changes the view, while
 * Navigate also tells the navigation tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Bll;
using Elrotix.Bll.QH360;
using Elrotix.Common.Extensions;
using Elrotix.Log;
using Elrotix.Model;
using Elrotix.Model.Enum.Base;
using Elrotix.Model.EventArgs;
using Elrotix.Model.ImportExport;
using Elrotix.Model.QH360Data;
using Microsoft.Win32;
using Miredor.BLL;
using Miredor.SoftWare.WPF.Control.QH360.BindingAccountManager;
using Telerik.Windows.Controls;

namespace Miredor.SoftWare.WPF.Control.QH360
{
    /// <summary>
    /// 推广管理：按导航、搜索和查询视图列出当前账户的计划、推广组、关键词或创意（数据取自本地库），
    /// 执行下载、上传、复制、剪切、粘贴、删除、还原和报表命令（BPromotion）。
    /// </summary>
    public class VMainControl
    {
        #region 字段
        private readonly MainControl control;
        /// <summary>
        /// 列出的种类：EPlan、EGroup、EKeyWord、ECreative
        /// </summary>
        private Type kind = typeof(EPlan);
        /// <summary>
        /// The kind the current columns were built for. It starts null, so the first Reload builds
        /// columns, and later only a change of kind rebuilds them.
        /// </summary>
        private Type columnsKind;
        /// <summary>
        /// Current scope. A null plan means account level and a null group means plan level. Id
        /// turns their uuID into the numeric filter, and a null or non-numeric uuID gives 0.
        /// </summary>
        private NacigateModel plan;
        private NacigateModel group;
        private BaseEnum.FilterLabel tab = BaseEnum.FilterLabel.Keyword;
        /// <summary>
        /// An empty list means no search. While it has words, the kind follows the tab through
        /// KindOf instead of the scope.
        /// </summary>
        private List<string> words = new List<string>();
        private bool exact;
        private string viewName;
        /// <summary>
        /// Report period label. Null hides it.
        /// </summary>
        private string reportText;
        /// <summary>
        /// 复制或剪切的行，表名为种类
        /// </summary>
        private DataTable clip;
        /// <summary>
        /// All rows of the current list, not just the shown page. TotalCount counts these.
        /// </summary>
        private List<GridRow> rows = new List<GridRow>();
        /// <summary>
        /// Zero-based; Reload resets it to 0.
        /// </summary>
        private int pageIndex;
        #endregion

        public VMainControl(MainControl control)
        {
            this.control = control;
            // Copy, cut, delete and restore depend on the selection, so menu state is recomputed
            // together with the count.
            control.DataGrid_Main.SelectionChanged += (d, e) =>
            {
                ShowCount();
                RaiseMenuState();
            };
            control.DataGrid_Main.MouseDoubleClick += DataGrid_Main_MouseDoubleClick;
            // Closing either the search-text label or the tab label ends the whole search.
            control.Record_Filter.FilterTextCloseEvent += (d, e) => CloseSearch();
            control.Record_Filter.FilterLabelCloseEvent += (d, e) => CloseSearch();
            control.Record_Filter.FilterViewCloseEvent += (d, e) =>
            {
                // The view filters live in shared AppData, so they are cleared there. The list
                // then falls back to the search kind or to the scope's natural kind.
                AppData.ViewFilterList.Clear();
                kind = words.Count > 0 ? KindOf(tab) : NaturalKind();
                Reload();
            };
            control.Record_Filter.FilterReportCloseEvent += (d, e) =>
            {
                // Only the label goes away; the rows are not reloaded.
                reportText = null;
                ShowLabels();
            };
        }

        #region 事件与分页
        /// <summary>
        /// 双击计划或推广组进入下一级时通知导航
        /// </summary>
        public TreeSelectionChangedEventHandler TreeSelectionChanged { get; set; }

        /// <summary>
        /// 选中项改变时，各菜单命令是否可用
        /// </summary>
        public event EventHandler<MainMenuArgs> OnMainControlSelectedChanged;

        /// <summary>
        /// 列表载入后触发（程序的分页控件据此取 TotalCount 和 PageSize）
        /// </summary>
        public event EventHandler DataLoaded;

        /// <summary>
        /// 每页行数，0 为不分页
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 当前页（从 0 开始），设置后显示该页
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            // No range check is made. With PageSize 50, a value of 2 shows rows 100 to 149, and an
            // index past the end shows an empty page.
            set
            {
                pageIndex = value;
                ShowPage();
            }
        }

        /// <summary>
        /// 当前列表的总行数
        /// </summary>
        public int TotalCount
        {
            get { return rows.Count; }
        }
        #endregion

        #region 导航
        /// <summary>
        /// Like the other navigation handlers, this ignores every state but 推广管理. It returns to the
        /// account's plan list with no search.
        /// </summary>
        public void ClickEvenAccountQS360(BaseEnum.NacigateState state, NavigateEventArgs args)
        {
            if (state == BaseEnum.NacigateState.推广管理)
            {
                Show(typeof(EPlan), null, null);
            }
        }

        public void ClickEvenPlanQS360(BaseEnum.NacigateState state, NavigateEventArgs args)
        {
            if (state == BaseEnum.NacigateState.推广管理)
            {
                Show(typeof(EGroup), args.CurrentPlan, null);
            }
        }

        public void ClickEvenGroupQS360(BaseEnum.NacigateState state, NavigateEventArgs args)
        {
            if (state == BaseEnum.NacigateState.推广管理)
            {
                // Inside a group the tab chooses between keywords and creatives.
                Show(GroupKind(), args.CurrentPlan, args.CurrentGroup);
            }
        }

        /// <summary>
        /// 搜索：列出所选栏目中名称含搜索词的行（在当前计划、推广组内）
        /// </summary>
        public void ClickEvenSearchQS360(BaseEnum.NacigateState state, NavigateEventArgs args)
        {
            if (state != BaseEnum.NacigateState.推广管理)
            {
                return;
            }
            // The plan and group scope are kept, so the search runs inside them. An empty search
            // gives the natural kind of the scope.
            words = args.SearchText.ToList();
            exact = args.SearchIsAccurate;
            tab = args.SearchTab.Key;
            kind = words.Count > 0 ? KindOf(tab) : NaturalKind();
            Reload();
        }

        /// <summary>
        /// 栏目改变：搜索中时列出该栏目，在推广组内时切换关键词与创意
        /// </summary>
        public void SelectEvenSearchTabQS360(BaseEnum.NacigateState state, NavigateEventArgs args)
        {
            // The tab is stored even in other states, so later loads use it. The list reloads only
            // when the resulting kind actually changes.
            tab = args.SearchTab.Key;
            Type next = words.Count > 0 ? KindOf(tab) : NaturalKind();
            if (state == BaseEnum.NacigateState.推广管理 && next != kind)
            {
                kind = next;
                Reload();
            }
        }

        public void AccountChangedQS360(BaseEnum.NacigateState state, NavigateEventArgs args)
        {
            if (state == BaseEnum.NacigateState.推广管理)
            {
                Show(typeof(EPlan), null, null);
            }
        }

        /// <summary>
        /// 查询视图（条件在 AppData.ViewFilterList）：像搜索一样列出它选出的关键词；args.SearchTextString 为视图名
        /// </summary>
        public void ViewFilterEventQS360(BaseEnum.NacigateState state, NavigateEventArgs args)
        {
            // The name is stored whatever the state, for the label that ShowLabels builds later.
            viewName = args.SearchTextString;
            if (state == BaseEnum.NacigateState.推广管理)
            {
                kind = typeof(EKeyWord);
                Reload();
            }
        }

        /// <summary>
        /// 从本地库重新载入当前账户，回到账户的计划列表（可在后台线程调用）
        /// </summary>
        public void LoadDataSource()
        {
            // Scope and search are reset, while tab, view name and report label are kept.
            plan = null;
            group = null;
            kind = typeof(EPlan);
            words = new List<string>();
            Reload();
        }

        /// <summary>
        /// 清除检索条件的标签：搜索词、视图名和报表时段
        /// </summary>
        public void ClearFilderLabel()
        {
            viewName = null;
            reportText = null;
            // CloseSearch reloads, and Reload refreshes the labels. Without a search, refreshing
            // the labels is enough.
            if (words.Count > 0)
            {
                CloseSearch();
            }
            else
            {
                ShowLabels();
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 下载账户的结构到本地库（替换本地数据），然后回到账户
        /// </summary>
        public void ShowDownFileQH360()
        {
            // Nothing happens without a current user, or unless the user answers OK.
            if (AppGlobal.CurrentUser == null || MessageDialog.Show(Manager.MainWindow, "下载会用线上数据替换本地数据，未上传的修改将丢失。确定下载？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }
            // The key and account id are read here on the UI thread and captured by the lambda
            // that Run executes on a worker thread.
            DBKey key = AppData.GetCurrentKey();
            long accountId = AppData.GetCurrentUser().AccountID;
            if (Succeeded(Run("下载账户数据", header => BPromotion.Download(key, accountId, header)), "下载"))
            {
                // Navigate, rather than Show, moves the navigation tree back to the account too.
                Navigate(typeof(EPlan), null, null);
            }
        }

        /// <summary>
        /// 上传新增、修改、删除的行，然后回到账户
        /// </summary>
        public void ExecuteUploadCommand()
        {
            if (AppGlobal.CurrentUser == null)
            {
                return;
            }
            DBKey key = AppData.GetCurrentKey();
            if (Succeeded(Run("上传", header => BPromotion.Upload(key, header)), "上传"))
            {
                MessageDialog.Show(Manager.MainWindow, "上传完成");
            }
            // Returns to the plan list whether or not the upload succeeded, without telling the
            // tree.
            Show(typeof(EPlan), null, null);
        }

        public void MainMenu_ExecuteCopy()
        {
            List<string> uuids = SelectedUuids();
            if (uuids.Count > 0)
            {
                // The clip is a DataTable named after the kind. It survives navigation until
                // another copy or cut replaces it.
                clip = BPromotion.Copy(AppData.GetCurrentKey(), kind, uuids);
                RaiseMenuState();
            }
        }

        /// <summary>
        /// 剪切：复制后删除（标记删除，新增的行直接去掉）
        /// </summary>
        public void MainMenu_ExecuteCut()
        {
            List<string> uuids = SelectedUuids();
            if (uuids.Count > 0)
            {
                // Copying comes first so the clip still holds the rows that are deleted next.
                clip = BPromotion.Copy(AppData.GetCurrentKey(), kind, uuids);
                BPromotion.Delete(AppData.GetCurrentKey(), kind, uuids);
                Reload();
            }
        }

        /// <summary>
        /// 粘贴为新增行：计划到账户，推广组到当前计划，关键词和创意到当前推广组
        /// </summary>
        public void MainMenu_ExecutePaste()
        {
            if (clip == null)
            {
                return;
            }
            // A return of 0 is treated as having no target. Id gives 0 when no plan or group is
            // chosen, or when its uuID is not numeric. The message names a plan for copied groups
            // and a group for everything else.
            if (BPromotion.Paste(AppData.GetCurrentKey(), clip, AppData.GetCurrentUser().AccountID, Id(plan), Id(group)) == 0)
            {
                MessageDialog.Show(Manager.MainWindow, "请先在左侧选择已上传的" + (clip.TableName == typeof(EGroup).Name ? "推广计划" : "推广组") + "，再粘贴。");
                return;
            }
            // Maps the clip's table name back to its kind. First throws if no kind matches.
            Type pasted = BPromotion.Kinds.First(k => k.Name == clip.TableName);
            // Moves to where the pasted rows live: the account for plans, the current plan for
            // groups, and the current plan and group for keywords and creatives.
            Navigate(pasted, pasted == typeof(EPlan) ? null : plan, pasted == typeof(EPlan) || pasted == typeof(EGroup) ? null : group);
        }

        public void MainMenu_ExecuteRestore()
        {
            List<string> uuids = SelectedUuids();
            if (uuids.Count > 0)
            {
                BPromotion.Restore(AppData.GetCurrentKey(), kind, uuids);
                Reload();
            }
        }

        public void MainMenu_ExecuteDelete()
        {
            List<string> uuids = SelectedUuids();
            // The confirmation shows the count; the rows are only marked locally and removed
            // online on upload.
            if (uuids.Count > 0 && MessageDialog.Show(Manager.MainWindow, "确定删除选中的 " + uuids.Count + " 条记录？上传后在线删除。", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                BPromotion.Delete(AppData.GetCurrentKey(), kind, uuids);
                Reload();
            }
        }

        /// <summary>
        /// 更新报表：读取时段内的关键词报表到本地库，列出 reportType（BPromotion.ReportType）级别的行
        /// </summary>
        public void DownLoadReport(DateTime start, DateTime end, int reportType)
        {
            if (AppGlobal.CurrentUser == null)
            {
                return;
            }
            DBKey key = AppData.GetCurrentKey();
            // On failure the report label and the list are left unchanged.
            if (!Succeeded(Run("更新报表", header => BPromotion.DownloadReport(key, header, start, end)), "更新报表"))
            {
                return;
            }
            // Set before navigating, so the Reload inside Navigate shows the label.
            reportText = "报表：" + start.ToString("yyyy-MM-dd") + " 至 " + end.ToString("yyyy-MM-dd");
            // Any level other than plan or group lists keywords within the current scope.
            switch ((BPromotion.ReportType)reportType)
            {
                case BPromotion.ReportType.推广计划:
                    Navigate(typeof(EPlan), null, null);
                    break;
                case BPromotion.ReportType.推广组:
                    Navigate(typeof(EGroup), plan, null);
                    break;
                default:
                    Navigate(typeof(EKeyWord), plan, group);
                    break;
            }
        }

        /// <summary>
        /// 导出报表到用户选择的 CSV 文件：tree 中勾选的推广组，按 reportType 级别汇总，appendADay 时每天一行
        /// </summary>
        public void ExportReport(DateTime start, DateTime end, int reportType, bool appendADay, AccountModel tree)
        {
            if (AppGlobal.CurrentUser == null)
            {
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog
            {
                FileName = AppGlobal.CurrentUser.UserName + "报表" + start.ToString("yyyyMMdd") + "-" + end.ToString("yyyyMMdd"),
                DefaultExt = ".csv",
                Filter = "(*.csv)|*.csv"
            };
            // ShowDialog returns bool?, so only an explicit true goes on; cancel and close both
            // stop here.
            if (dialog.ShowDialog(Manager.MainWindow) != true)
            {
                return;
            }
            DBKey key = AppData.GetCurrentKey();
            string file = dialog.FileName;
            if (Succeeded(Run("导出报表", header => BPromotion.ExportReport(key, header, start, end, reportType, appendADay, tree, file)), "导出报表"))
            {
                MessageDialog.Show(Manager.MainWindow, "报表已导出到 " + file);
            }
        }

        /// <summary>
        /// 在进度对话框中调用接口；令牌过期（80102）时刷新令牌再试一次，异常记入日志并作为失败返回
        /// </summary>
        private Result Run(string title, Func<PostHeaders, Result> call)
        {
            // Assigned on the worker thread. MyProgress.ShowDialog is modal and returns only after
            // the work ends, so result is set when read below.
            Result result = null;
            MyProgress.ShowDialog(title, () =>
            {
                try
                {
                    // The header is read for each call, so the retry uses the refreshed token.
                    result = call(AppData.GetAuthHeaderQH360().ToPostHeaders());
                    // Only code 80102 triggers a refresh, and only one retry is made.
                    // FreshTokenSet shows its own message when the refresh fails, and the first
                    // result is then returned.
                    if (result.ResultCode == 80102 && ManagerTokenFresh.FreshTokenSet(AppGlobal.CurrentUser, true))
                    {
                        result = call(AppData.GetAuthHeaderQH360().ToPostHeaders());
                    }
                }
                catch (Exception ex)
                {
                    MyLog.WindowQH360.Print.Error(title, ex);
                    // A thrown call becomes a single failure with code -1, so Succeeded reports it
                    // like an interface failure.
                    result = new Result { Failures = new[] { new Failure { code = -1, message = ex.Message } } };
                }
            });
            return result;
        }

        private static bool Succeeded(Result result, string action)
        {
            // A null Failures means success; every failure is shown on its own line.
            if (result.Failures != null)
            {
                MessageDialog.Show(Manager.MainWindow, action + "失败：\n" + string.Join("\n", result.Failures.Select(f => f.ToString())));
            }
            return result.Failures == null;
        }
        #endregion

        #region 列表
        /// <summary>
        /// 换到一个级别并载入（不通知导航：导航发来的点击）
        /// </summary>
        private void Show(Type newKind, NacigateModel newPlan, NacigateModel newGroup)
        {
            kind = newKind;
            plan = newPlan;
            group = newGroup;
            // The search is dropped, but the tab stays for GroupKind.
            words = new List<string>();
            Reload();
        }

        /// <summary>
        /// 换到一个级别、载入并通知导航
        /// </summary>
        private void Navigate(Type newKind, NacigateModel newPlan, NacigateModel newGroup)
        {
            Show(newKind, newPlan, newGroup);
            // 账户一级的关键词或推广组列表不通知导航：导航回到账户时会改回计划列表
            if (TreeSelectionChanged != null && (plan != null || newKind == typeof(EPlan)))
            {
                // The filter type follows the narrowest scope set: a group gives Group, a plan
                // alone gives Plan, and neither gives Account.
                BaseEnum.FilterType type = group != null ? BaseEnum.FilterType.Group : plan != null ? BaseEnum.FilterType.Plan : BaseEnum.FilterType.Account;
                TreeSelectionChanged(this, new NavigateEventArgs { SearchType = type, CurrentPlan = plan, CurrentGroup = group });
            }
        }

        private void CloseSearch()
        {
            words = new List<string>();
            // Ending a search returns to the list that belongs to the current scope.
            kind = NaturalKind();
            Reload();
        }

        /// <summary>
        /// 从本地库读出列表（可在后台线程），在界面线程显示
        /// </summary>
        private void Reload()
        {
            // Without a current user, the list and the plan count are both empty.
            List<GridRow> list = new List<GridRow>();
            int plans = 0;
            if (AppGlobal.CurrentUser != null)
            {
                DBKey key = AppData.GetCurrentKey();
                // A missing plan or group passes 0, and the search words, exact flag and shared
                // view filters narrow the rows further.
                DataTable table = BPromotion.GetList(key, kind, Id(plan), Id(group), words, exact, AppData.ViewFilterList);
                list = table.Rows.Cast<DataRow>().Select(r => new GridRow(r)).ToList();
                // Counts every plan of the account, whatever is listed now.
                plans = BPlan.Table(key).Select().Length;
            }
            AccountSourceView.VirtualData.VirtualItemCount = plans;
            // Invoke waits until the grid is updated, so a caller on a worker thread returns only
            // after the display changed.
            control.Dispatcher.Invoke(() =>
            {
                if (columnsKind != kind)
                {
                    BuildColumns();
                }
                rows = list;
                // The field is set directly so the page is shown only once, by the next line.
                pageIndex = 0;
                ShowPage();
                ShowLabels();
                RaiseMenuState();
                if (DataLoaded != null)
                {
                    DataLoaded(this, EventArgs.Empty);
                }
            });
        }

        private void ShowPage()
        {
            // Page slice: with PageSize 20 and index 1, rows 20 to 39 are bound. PageSize 0 binds
            // every row.
            control.DataGrid_Main.ItemsSource = PageSize > 0 ? rows.Skip(pageIndex * PageSize).Take(PageSize).ToList() : rows;
            ShowCount();
        }

        private void ShowCount()
        {
            // The selection counts only rows of the shown page, while the total counts all rows.
            control.Record_Count.SelectedCountTextStr = "已选 " + control.DataGrid_Main.SelectedItems.Count;
            control.Record_Count.SelectedUnitLabelStr = "条，";
            control.Record_Count.RecordLabelStr = "共";
            control.Record_Count.RecordCountTextStr = rows.Count.ToString();
            control.Record_Count.TotalCountUnitLabelStr = "条";
        }

        private void ShowLabels()
        {
            control.Record_Filter.FilterTextContext = words.Count > 0 ? "搜索：" + string.Join("，", words) + (exact ? "（精确）" : string.Empty) : null;
            control.Record_Filter.FilterLabelContext = words.Count > 0 ? "栏目：" + tab.GetAttachBinderData() : null;
            // The view label appears only while view filters exist and keywords are listed.
            control.Record_Filter.FilterViewContext = AppData.ViewFilterList.Count > 0 && kind == typeof(EKeyWord) ? "视图：" + viewName : null;
            control.Record_Filter.FilterReportContext = reportText;
        }

        /// <summary>
        /// 列：修改标记、名称与各自的列、状态，报表数据（创意没有）
        /// </summary>
        private void BuildColumns()
        {
            // Recorded first so Reload skips the rebuild while the kind stays the same.
            columnsKind = kind;
            GridViewColumnCollection columns = control.DataGrid_Main.Columns;
            columns.Clear();
            columns.Add(new GridViewColumn { Header = "标记", CellTemplate = (DataTemplate)control.Resources["TagTemplate"] });
            // Header and column name pairs. The first pair becomes the name column and the rest
            // become data columns.
            string[] names;
            if (kind == typeof(EPlan))
            {
                names = new[] { "推广计划", "PlanName_EN", "每日预算", "Budget" };
            }
            else if (kind == typeof(EGroup))
            {
                names = new[] { "推广组", "GroupName_CN", "出价", "Price" };
            }
            else if (kind == typeof(EKeyWord))
            {
                names = new[] { "关键词", "Keyword", "出价", "Price", "匹配方式", "MatchType", "访问URL", "Url" };
            }
            else
            {
                names = new[] { "标题", "Title", "描述", "Description1", "访问URL", "DestinationUrl" };
            }
            if (kind != typeof(ECreative))
            {
                // Creatives have no report data, so only the other kinds get impression, click and
                // cost columns.
                names = names.Concat(new[] { "展示", "ImpressionData", "点击", "ClickData", "消费", "CostData" }).ToArray();
            }
            names = names.Concat(new[] { "状态", "Status" }).ToArray();
            // 名称列：删除的行显示删除线（样式 NameStyle）
            FrameworkElementFactory name = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
            // The bracket path goes through GridRow's indexer; for plans it reads [PlanName_EN].
            name.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new Binding("[" + names[1] + "]"));
            name.SetValue(FrameworkElement.StyleProperty, control.Resources["NameStyle"]);
            columns.Add(new GridViewColumn { Header = names[0], CellTemplate = new DataTemplate { VisualTree = name } });
            // Walks the pairs after the name: i is the header and i+1 is the column. A keyword
            // list has 16 names, so it gets 7 data columns here.
            for (int i = 2; i < names.Length; i += 2)
            {
                columns.Add(new GridViewDataColumn { Header = names[i], DataMemberBinding = new Binding("[" + names[i + 1] + "]") });
            }
            if (kind == typeof(EKeyWord))
            {
                // Only keyword lists get the quality column.
                columns.Add(new GridViewColumn { Header = "质量度", CellTemplate = (DataTemplate)control.Resources["QualityTemplate"] });
            }
        }

        /// <summary>
        /// 双击计划或推广组：进入下一级
        /// </summary>
        private void DataGrid_Main_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            // The clicked element's DataContext is its row. Clicks on headers or empty space have
            // no GridRow and are ignored.
            GridRow row = source == null ? null : source.DataContext as GridRow;
            if (row == null)
            {
                return;
            }
            if (kind == typeof(EPlan))
            {
                // A plan row opens that plan's groups.
                Navigate(typeof(EGroup), Model(row, typeof(EPlan)), null);
            }
            else if (kind == typeof(EGroup))
            {
                string planId = row["PlanId"].ToString();
                // Reuses the current plan when the row belongs to it. Otherwise it looks the plan
                // up by the row's PlanId, as when groups are listed by a search at account level;
                // if no plan is found, owner is null.
                NacigateModel owner = plan != null && plan.uuID == planId ? plan : BPlan.GetListRegionByIndex(AppData.GetCurrentKey(), new[] { planId })
                    .Select(p => new NacigateModel { uuID = planId, ItemName = p.PlanName_EN }).FirstOrDefault();
                Navigate(GroupKind(), owner, Model(row, typeof(EGroup)));
            }
        }

        private void RaiseMenuState()
        {
            if (OnMainControlSelectedChanged == null)
            {
                return;
            }
            List<GridRow> selected = control.DataGrid_Main.SelectedItems.OfType<GridRow>().ToList();
            MainMenuArgs args = new MainMenuArgs();
            args.MenuStateList[MainMenuState.Copy] = selected.Count > 0;
            args.MenuStateList[MainMenuState.Cut] = selected.Count > 0;
            args.MenuStateList[MainMenuState.Delete] = selected.Count > 0;
            // Restore needs at least one selected row with a nonzero OnlineType mark.
            args.MenuStateList[MainMenuState.Restore] = selected.Any(r => r.Tag != 0);
            // Plans can always be pasted. Groups need a plan with a numeric id, and keywords and
            // creatives need a group with a numeric id, the same targets that Paste requires.
            args.MenuStateList[MainMenuState.Paste] = clip != null && (clip.TableName == typeof(EPlan).Name || Id(clip.TableName == typeof(EGroup).Name ? plan : group) != 0);
            OnMainControlSelectedChanged(this, args);
        }

        private List<string> SelectedUuids()
        {
            // Reads each selected row's uuid from the column BPromotion names for the current
            // kind.
            return control.DataGrid_Main.SelectedItems.OfType<GridRow>().Select(r => r[BPromotion.UuidColumn(kind)].ToString()).ToList();
        }

        private static NacigateModel Model(GridRow row, Type rowKind)
        {
            return new NacigateModel { uuID = row[BPromotion.IdColumn(rowKind)].ToString(), ItemName = row[BPromotion.NameColumn(rowKind)].ToString() };
        }

        private static long Id(NacigateModel model)
        {
            long id;
            // Returns 0 for a null model or a uuID that does not parse as a long.
            return model != null && long.TryParse(model.uuID, out id) ? id : 0;
        }

        private Type KindOf(BaseEnum.FilterLabel label)
        {
            switch (label)
            {
                case BaseEnum.FilterLabel.Plan:
                    return typeof(EPlan);
                case BaseEnum.FilterLabel.Group:
                    return typeof(EGroup);
                case BaseEnum.FilterLabel.Creative:
                    return typeof(ECreative);
                default:
                    // The keyword tab and any other label list keywords.
                    return typeof(EKeyWord);
            }
        }

        /// <summary>
        /// 推广组内列出关键词，栏目为创意时列出创意
        /// </summary>
        private Type GroupKind()
        {
            return tab == BaseEnum.FilterLabel.Creative ? typeof(ECreative) : typeof(EKeyWord);
        }

        private Type NaturalKind()
        {
            // The scope decides: a group lists keywords or creatives, a plan lists groups, and the
            // account lists plans.
            return group != null ? GroupKind() : plan != null ? typeof(EGroup) : typeof(EPlan);
        }
        #endregion
    }
}
