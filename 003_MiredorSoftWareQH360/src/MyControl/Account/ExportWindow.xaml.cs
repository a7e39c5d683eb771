/*
 * Exports the current account's plans and groups to a tab-separated file and shows a progress
 * dialog while it writes. Window_Loaded builds an account, plan and group tree from global tables
 * or database queries, chosen by AppGlobal.CurrentUser.NetWork, and binds it to the tree view.
 * Window_Export_Command asks for a file path, starts a BackgroundWorker and shows the progress
 * window modally. DoWork builds the DataTable on the UI thread through the dispatcher, then
 * SaveCSV writes it row by row and reports each row, and RunWorkerCompleted closes the progress
 * window so the modal call returns. The table, row count, path, worker and progress window are
 * fields shared across these steps.
 */
#pragma warning disable 1591

namespace Miredor.SoftWare.QH360.MyControl.Account {
    using Elrotix.Bll;
    using Elrotix.Bll.ImportExport.Baidu;
    using Elrotix.Bll.ImportExport.Sogou;
    using Elrotix.Bll.ImportExport.QH360;
    using Elrotix.Bll.QH360;
    using Elrotix.Common;
    using Elrotix.Log;
    using Elrotix.Model;
    using Elrotix.Model.Enum.Base;
    using Elrotix.Model.ImportExport;
    using Elrotix.Model.QH360Data;
    using Miredor.BLL;
    using Miredor.Model;
    using Miredor.Model.Sogou;
    using Miredor.Model.Baidu;
    using Miredor.SoftWare.WPF.Control;
    using Miredor.SoftWare.WPF.Control.QH360;
    using Miredor.SoftWare.WPF.Control.QH360.UserWindow;
    using Miredor.SoftWare.WPF.Control.UserWindow;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ExportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExportWindow : FixedWindow {
        /// <summary>
        /// Root of the export tree. InitTreeViewData fills its Children, and its CheckState decides
        /// whether an export may start.
        /// </summary>
        private AccountModel account;
        /// <summary>
        /// Replaced by a new worker on each export. SaveCSV reports progress through this field, so
        /// it must refer to the worker that is running.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Progress window, replaced on each export and closed by RunWorkerCompleted.
        /// </summary>
        private LoadProgressCount load;

        /// <summary>
        /// Set inside DoWork and then written out by SaveCSV.
        /// </summary>
        private DataTable table;
        /// <summary>
        /// Total number of rows, shown by ProgressChanged as the "of" count.
        /// </summary>
        private long rowCount;

        /// <summary>
        /// File name chosen in the save dialog. It is set before the worker starts and read in
        /// DoWork.
        /// </summary>
        private string path;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExportWindow() {
            account = new AccountModel();
            backgroundWorker = new BackgroundWorker();
            load = new LoadProgressCount();
            table = new DataTable();
            path = "";

            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // InitTreeViewData appends to the existing account.Children without clearing it, so it
            // runs once, when the window loads.
            account = this.InitTreeViewData();

            account.IsSelected = true;
            account.IsExpanded = true;

            // Wrapping the account in a one-item list makes it the single top node of the tree.
            this.Export_TreeView.ItemsSource = new List<AccountModel>{ account };
            this.Export_All_CheckBox.IsChecked = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoWork(object sender, DoWorkEventArgs e) {
            try {
                // The table is built inside Dispatcher.Invoke because it reads check boxes owned
                // by the UI thread. The worker thread waits for that call to finish, and only the
                // file writing after it runs off the UI thread.
                this.Dispatcher.Invoke(new MyDelegate(delegate {
                    if(AppGlobal.CurrentUser.NetWork == NetWork.百度) {

                        // For each network, the check boxes pick one of three column sets.
                        // Export_Only takes priority and uses the framework columns, then
                        // Export_All uses all columns, and if neither is checked the base columns
                        // are used.
                        if(this.Export_Only_CheckBox.IsChecked == true) {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(BaiduExportColumnsAdapter.ExportFrameworkColumns, account, NetWork.百度);
                        } else if(this.Export_All_CheckBox.IsChecked == true) {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(BaiduExportColumnsAdapter.ExportAllColumns, account, NetWork.百度);
                        } else {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(BaiduExportColumnsAdapter.ExportBaseColumns, account, NetWork.百度);
                        }

                    } else if(AppGlobal.CurrentUser.NetWork == NetWork.搜狗) {

                        if(this.Export_Only_CheckBox.IsChecked == true) {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(SogouExportColumnsAdapter.ExportFrameworkColumns, account, NetWork.搜狗);
                        } else if(this.Export_All_CheckBox.IsChecked == true) {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(SogouExportColumnsAdapter.ExportAllColumns, account, NetWork.搜狗);
                        } else {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(SogouExportColumnsAdapter.ExportBaseColumns, account, NetWork.搜狗);
                        }

                    } else if(AppGlobal.CurrentUser.NetWork == NetWork.奇虎) {

                        if(this.Export_Only_CheckBox.IsChecked == true) {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(QH360ExportColumnsAdapter.ExportFrameworkColumns, account, NetWork.奇虎);
                        } else if(this.Export_All_CheckBox.IsChecked == true) {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(QH360ExportColumnsAdapter.ExportAllColumns, account, NetWork.奇虎);
                        } else {
                            this.table = Miredor.SoftWare.QH360.ImportExport.ExportAdapter.ExportForTable(QH360ExportColumnsAdapter.ExportBaseColumns, account, NetWork.奇虎);
                        }
                    }

                    // Both the total and the progress maximum come from the finished table, so
                    // each reported row count lines up with the progress bar.
                    this.rowCount = this.table.Rows.Count * 1;
                    this.load.SetProgressMaximum(this.table.Rows.Count * 1);
                }));

                Thread.Sleep(1000);
                // SaveCSV runs on the worker thread and reports one progress step per row written.
                this.SaveCSV(this.path, this.table);
                
            }catch(Exception ex){
                (MyLog.WindowQH360 as MyLogParent).Print.Error("导出数据", ex);
                // Errors from building the table are logged and shown here. Errors while writing
                // are caught inside SaveCSV and do not reach this handler.
                MessageDialog.Show("导出发生问题：" + ex.Message, "导出");
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // ProgressPercentage carries the number of rows written passed to ReportProgress, not a
            // percentage. With 50 rows the last report reads 50 of 50.
            String text = String.Format("导出操作正在执行中(完成{0}条/共{1}条)...", e.ProgressPercentage, this.rowCount);
            this.load.SetText(text);
            this.load.SetProgressValue(Elrotix.Common.MyTools.MyToInt32(e.ProgressPercentage));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Closing the progress window ends the modal ShowDialog in Window_Export_Command,
            // which then asks whether to continue.
            this.load.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AccountModel InitTreeViewData() {

            // The root's name and id come from the first row of the global account table for 百度
            // and 搜狗, which use different column names, and from the current user for 奇虎. For the
            // first two networks, the account table needs at least one row.
            switch(AppGlobal.CurrentUser.NetWork) {
                case NetWork.百度:
                    account.DisplayName = AppGlobal.AccountTable.Table.Rows[0]["accountname"].ToString();
                    account.UUID = AppGlobal.AccountTable.Table.Rows[0]["accountid"].ToString();
                    break;
                case NetWork.搜狗:
                    account.DisplayName = AppGlobal.AccountTable.Table.Rows[0]["ACCOUNTNAME_EN"].ToString();
                    account.UUID = AppGlobal.AccountTable.Table.Rows[0]["ACCOUNTID"].ToString();
                    break;
                case NetWork.奇虎:
                    account.DisplayName = AppData.GetCurrentUser().Name;
                    account.UUID = AppData.GetCurrentUser().Useruuid;
                    break;
            }

            // 百度 and 搜狗 reuse the global plan table. 奇虎 queries the current account's plans sorted
            // ascending by PlanName_EN. NetWork has to be one of these three values, because plans
            // stays null otherwise.
            DataTable plans = null;
            switch(AppGlobal.CurrentUser.NetWork) {
                case NetWork.百度:
                    plans = AppGlobal.PlanTable.Table;
                    break;
                case NetWork.搜狗:
                    plans = AppGlobal.PlanTable.Table;
                    break;
                case NetWork.奇虎:
                    SqlSort sort = new SqlSort();
                    sort.ColumnName = EPlan.PlanName_EN.ToString();
                    sort.Order = Order.ASC;

                    List<SqlSort> list = new List<SqlSort> { sort };
                    plans = BPlan.GetPlansTable(AppData.GetCurrentKey(), AppData.GetCurrentUser().AccountID, list);
                    break;
            }

            // Each plan row becomes a PlanModel, and the id and name columns it reads depend on
            // the network.
            foreach(DataRow row in plans.Rows) {
                PlanModel _planModel = new PlanModel();
                if(AppGlobal.CurrentUser.NetWork == NetWork.百度) {
                    _planModel.UUID = row[BaiduEnum.PlanColumnsEnum.PLANID.ToString()].ToString();
                    _planModel.DisplayName = row[BaiduEnum.PlanColumnsEnum.PLANNAME_CN.ToString()].ToString();
                }else if(AppGlobal.CurrentUser.NetWork == NetWork.搜狗) {
                    _planModel.UUID = row[SogouEnum.PlanColumnsEnum.PLANID.ToString()].ToString();
                    _planModel.DisplayName = row[SogouEnum.PlanColumnsEnum.PLANNAME_CN.ToString()].ToString();
                }else if(AppGlobal.CurrentUser.NetWork == NetWork.奇虎) {
                    _planModel.UUID = row[EPlan.PlanId.ToString()].ToString();
                    _planModel.DisplayName = row[EPlan.PlanName_EN.ToString()].ToString();
                }

                //在广告组表查找
                DataRow[] _selectGroups = null;
                // 百度 and 搜狗 filter the global group table with a DataTable.Select expression in
                // which the plan id appears unquoted; for example, plan 123 gives the filter
                // PLANID=123. 奇虎 queries that plan's groups sorted by GroupName_CN and keeps only
                // rows whose isdelete is 0.
                switch(AppGlobal.CurrentUser.NetWork) {
                    case NetWork.百度:
                        _selectGroups = AppGlobal.GroupTable.Table.Select("PLANID=" + _planModel.UUID + ""); 
                        break;
                    case NetWork.搜狗:
                        _selectGroups = AppGlobal.GroupTable.Table.Select("PLANID=" + _planModel.UUID + ""); 
                        break;
                    case NetWork.奇虎:
                        SqlSort sort = new SqlSort();
                        sort.ColumnName = EGroup.GroupName_CN.ToString();
                        sort.Order = Order.ASC;

                        List<SqlSort> list = new List<SqlSort> { sort };
                        DataTable groups = BGroup.GetGroupsTable(AppData.GetCurrentKey(), _planModel.UUID, list);
                        _selectGroups = groups.Select("isdelete=0");
                        break;
                }

                // Select returns an empty array, not null, when nothing matches, so a plan with no
                // groups is still added with no children. The null case only arises when NetWork
                // matched no branch.
                if(_selectGroups!=null) {
                    foreach(DataRow r in _selectGroups) {
                        GroupModel _groupModel = new GroupModel();
                        if(AppGlobal.CurrentUser.NetWork == NetWork.百度) {
                            _groupModel.UUID = r[BaiduEnum.GroupColumnsEnum.ADGROUPID.ToString()].ToString();
                            _groupModel.DisplayName = r[BaiduEnum.GroupColumnsEnum.ADGROUPNAME_CN.ToString()].ToString();
                        } else if(AppGlobal.CurrentUser.NetWork == NetWork.搜狗) {
                            _groupModel.UUID = r[SogouEnum.GroupColumnsEnum.ADGROUPID.ToString()].ToString();
                            _groupModel.DisplayName = r[SogouEnum.GroupColumnsEnum.ADGROUPNAME_CN.ToString()].ToString();
                        } else if(AppGlobal.CurrentUser.NetWork == NetWork.奇虎) {
                            _groupModel.UUID = r[EGroup.GroupId.ToString()].ToString();
                            _groupModel.DisplayName = r[EGroup.GroupName_CN.ToString()].ToString();
                        }
                        // Each group links back to its plan, and each plan links back to the
                        // account, which gives a three-level tree.
                        _groupModel.Parent = _planModel;
                        _planModel.Children.Add(_groupModel);
                    }
                    _planModel.Parent = account;
                    account.Children.Add(_planModel);
                }

            }

            return account;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Export_Command(object sender, RoutedEventArgs e) {
            // Export starts only when the root's CheckState is anything other than UnChecked.
            if(account.CheckState == CheckBoxState.UnChecked) {
                MessageDialog.Show("没有节点被选中", "导出", MessageBoxButton.OK);
                return;
            }

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // The suggested name is the user name, an opening bracket and the current time
            // formatted as yyyyMMddHHmmss. DefaultExt supplies the .csv extension.
            dlg.FileName = AppGlobal.CurrentUser.UserName + "[" + DateTime.Now.ToString("yyyyMMddHHmmss");
            dlg.DefaultExt = ".csv";
            dlg.Filter = "(*.csv)|*.csv";

            // ShowDialog returns false or null when the user cancels, and then nothing is
            // exported.
            Nullable<bool> result = dlg.ShowDialog(this);

            if(result == true) {

                this.path = dlg.FileName;

                // A fresh worker and progress window are created for each export. Reusing the
                // worker would stack a second set of handlers, and a closed WPF window cannot be
                // shown again.
                backgroundWorker = new System.ComponentModel.BackgroundWorker();

                this.load = new LoadProgressCount();
                this.load.SetText("开始导出...");
                this.load.Owner = App.Current.MainWindow;

                //A. 汇报进度
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);

                //B. 开始工作
                backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);

                //C. 工作完成
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);

                //D. 配置操作
                backgroundWorker.WorkerReportsProgress = true;
                backgroundWorker.WorkerSupportsCancellation = true;
                //实施
                backgroundWorker.RunWorkerAsync();
                //加载
                this.load.ShowDialog();

                // This runs once the progress window has closed. Answering No closes the export
                // window, while Yes keeps it open for another export.
                if(System.Windows.MessageBoxResult.No == MessageDialog.Show("是否要继续导出操作？", "导出操作", MessageBoxButton.YesNo)) {
                    this.Close();
                }
            }

        }


        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="csva"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private  void SaveCSV(string fileName, DataTable csva) {
            // The writer is declared outside the try block so the finally block can flush and
            // close whatever was opened.
            StreamWriter writer = null;

            try {
                // FileMode.Create overwrites an existing file. Encoding.Unicode writes UTF-16
                // little-endian text with a byte order mark.
                writer = new StreamWriter(new FileStream(fileName, FileMode.Create), Encoding.Unicode);

                StringBuilder builderTitle = new StringBuilder();
                StringBuilder builder = new StringBuilder();

                // The header joins column captions with tabs, and the trailing tab is removed
                // afterwards. With no columns the builder is empty, Remove throws
                // ArgumentOutOfRangeException, and the catch below shows that message.
                foreach(DataColumn col in csva.Columns) {
                    builderTitle.Append(col.Caption);
                    builderTitle.Append("\t");
                }
                
                builderTitle.Remove(builderTitle.Length - 1, 1);
                
                writer.WriteLine(builderTitle);


                // Values are read by ColumnName while the header uses Caption, so the header text
                // can differ from the names used for lookup.
                for(int i = 0; i < csva.Rows.Count; i++) {
                    // The same builder is cleared and reused for every row.
                    builder.Remove(0, builder.Length);
                    foreach(DataColumn col in csva.Columns) {
                        string value = csva.Rows[i][col.ColumnName].ToString();
                        // Fields are separated by tabs; quoting is triggered by quotes, commas, tabs
                        // or line breaks. Embedded quotes are doubled: a"b becomes "a""b".
                        if(value.IndexOfAny(new char[] { '"', ',', '\t', '\r', '\n' }) != -1) {
                            value = String.Format("\"{0}\"", value.Replace("\"", "\"\""));
                        }
                        builder.Append(value);
                        builder.Append("\t");
                    }
                    // Drops the trailing tab after the last value; for example, values a and b
                    // give a, tab, b, tab, which becomes a, tab, b.
                    builder.Remove(builder.Length - 1, 1);

                    writer.WriteLine(builder);
                    
                    // Reports the number of rows written. This is the value ProgressChanged shows as
                    // the count of finished rows.
                    this.backgroundWorker.ReportProgress(i + 1);
                }
                
            } catch(Exception eu) {
                // Write errors are shown and not rethrown, so DoWork still returns normally,
                // RunWorkerCompleted runs and the progress window closes.
                MessageDialog.Show(Manager.MainWindow, eu.Message);
            }finally{
                // Runs after an error as well, so rows written before the failure are flushed and
                // remain in the file.
                if(writer != null) {
                    writer.Flush();
                    writer.Close();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_Cancel_Command(object sender, RoutedEventArgs e) {
            // Closes the window without exporting; no worker has been started at this point.
            this.Close();
        }


        /// <summary>
        /// 只导出-计划和推广组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Export_Only_CheckBox_Checked(object sender, RoutedEventArgs e) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Export_Only_CheckBox_Unchecked(object sender, RoutedEventArgs e) {
        }
    }
}
