/*
 * Hosts the login control first and, once its completion callback fires, swaps in the main
 * workspace, maximizes the window and creates a tray icon with an exit menu. Update checks are
 * queued on thread-pool threads at startup and again when the tray icon is first built. Closing is
 * intercepted: after login a close may warn about interfaces still bidding, show an exit dialog or
 * hide the window to the tray. The process only ends through SystemClose, run under a progress
 * dialog. The field first, SettingOption.IsShow and the config's ExitWarning and ExitType decide
 * which path a close takes.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Miredor.SoftWare.WPF.Control;
using System.Windows.Interop;
using Elrotix.Common;
using Elrotix.Model;
using Elrotix.Model.Enum.Base;
using Miredor.SemPro;
using Miredor.SoftWare.QH360.Update;
using Miredor.SoftWare.WPF.Control.UserWindow;
using Miredor.SoftWare.QH360.MyControl;
using System.Diagnostics;
using System.Windows.Forms;
using Miredor.SoftWare.QH360.MyControl.Option;
using Elrotix.Bll.Bidding;
using System.Windows.Input;
using System.Threading;

namespace Miredor.SoftWare.QH360
{

    public partial class MainWindow : BaseWindow
    {
        System.Threading.Timer Timer_UploadData;
        MiredorMain MiredorIndex;
        NotifyIcon MyNotifyIcon;
        QHOAuth2_Login QHOAuth2_Login;
        /// <summary>
        /// Set only when login completes, so the bidding check in Window_Closing runs only after
        /// the main workspace exists.
        /// </summary>
        bool first;

        public MainWindow()
        {
            InitializeComponent();
            string Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.Title = Elrotix.Common.OEMConfig.ConfigInfo.SystemTitle + "—— Version " + Version.Substring(0, Version.LastIndexOf('.'));
            QHOAuth2_Login = new QHOAuth2_Login();
            // The login control reports success through this callback, which replaces it with the
            // main workspace.
            QHOAuth2_Login.CompleteEvent += new AsyncCallback(Entrance_GetResult);
            My_Content.Children.Add(QHOAuth2_Login);
            // Resizing stays off while the login form is shown.
            this.ResizeMode = ResizeMode.NoResize;
            ThreadPool.QueueUserWorkItem(new WaitCallback(Update_CheckUpdate), "");
        }


        void Server_UserLoginCheck(object w)
        {
            MyProServer GetBaoJiaList = new MyProServer();
            GetBaoJiaList.BeginUserLoginCheck();
        }

        /// <summary>
        /// Runs once login succeeds: the main control is built and added, the window maximized,
        /// then aEventHandler removes the login control and sets up the tray icon.
        /// </summary>
        void Entrance_GetResult(IAsyncResult ar)
        {
            MiredorIndex = new MiredorMain();
            MiredorIndex.Owner = this;
            MiredorIndex.Initialize();
            MiredorIndex.AccountSwitching += MiredorIndex.AccountWindow_Click;//切换账户：选择账户后重新载入
            // The login check is queued on a pool thread so it does not block the UI while the
            // workspace loads.
            ThreadPool.QueueUserWorkItem(new WaitCallback(Server_UserLoginCheck));
            this.My_Content.Children.Add(MiredorIndex);
            this.WindowState = System.Windows.WindowState.Maximized;
            MiredorIndex.ShowManagerData();
            aEventHandler("", new EventArgs());
            first = true;
        }

        /// <summary>
        /// Undoes the login-time layout: the maximize control that RibbonWindow_Loaded collapsed is
        /// shown again and the login control removed.
        /// </summary>
        public void aEventHandler(Object snder, EventArgs e)
        {
            MaxVisibility(Visibility.Visible);
            this.My_Content.Children.Remove(QHOAuth2_Login);
            this.Height = 710;
            this.Width = 1000;
            // The null check keeps a second call from creating another tray icon and menu.
            if (MyNotifyIcon == null)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(Update_CheckUpdate), "");
                MyNotifyIcon = new NotifyIcon();
                MyNotifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
                MyNotifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(MyNotifyIcon_MouseClick);
                MyNotifyIcon.Visible = true;
                System.Windows.Forms.ToolStripMenuItem menuItem = new ToolStripMenuItem("退出");
                var bitmapresoure = System.Windows.Application.GetResourceStream(new Uri(@"pack://application:,,,/" + Elrotix.Common.OEMConfig.ConfigInfo.SystemResources + @";component/Resources/Img/favicon.ico", UriKind.Absolute));
                menuItem.Image = System.Drawing.Image.FromStream(bitmapresoure.Stream);
                menuItem.Click += delegate(object sender, EventArgs e_)
                {
                    // Any exit type other than Exit sets IsShow, so Window_Closing shows the exit
                    // dialog instead of silently minimizing back to the tray.
                    if (SettingOption.ConfigInfo.ExitType != BaseEnum.ExitType.Exit)
                    {
                        SettingOption.IsShow = true;
                    }
                    System.Windows.Application.Current.MainWindow.Close();

                };
                MyNotifyIcon.ContextMenuStrip = new ContextMenuStrip();
                MyNotifyIcon.ContextMenuStrip.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Only a left click restores the window, reversing the tray hide done in Window_Closing by
        /// showing it, maximizing it if minimized, bringing it to the foreground and putting it
        /// back in the taskbar.
        /// </summary>
        void MyNotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.Visibility = Visibility.Visible;
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Maximized;
                }
                IntPtr h = new WindowInteropHelper(this).Handle;
                HdtPopup.SetForegroundWindow(h);
                this.ShowInTaskbar = true;
            }
        }


        #region 检查更新

        void Update_CheckUpdate(object w)
        {
            UpdateManager.MiredorCheckUpdate(true);
        }
        void Update_CheckUpdate2(object w)
        {
            UpdateManager.CheckUpdate(true);
        }
        #endregion



        /// <summary>
        /// Every path after login cancels the close; the application ends only when SystemClose
        /// calls Environment.Exit.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Before login there is nothing to save or warn about, so the window closes normally.
            if (MiredorIndex == null)//判断是否登录
            {
                e.Cancel = false;
                return;
            }
            #region 检查是否有盒子在投标

            if (first)
            {
                string ErrorMessage = string.Empty;
                int Box_BiddingCount = 0;
                // Counts the tasks stored under the box-bidding key; any count above zero makes
                // the user confirm the exit, and answering No keeps the window open.
                Box_BiddingCount = BTask.GetTaskCount(new DBKey() { Type = DBType.BoxBidding, Key = DBType.BoxID.ToString() });
                if (Box_BiddingCount > 0)
                {
                    ErrorMessage = ErrorMessage + " 有 " + Box_BiddingCount + " 个接口【正在投标】 ";
                }
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage += " \r\n ";
                    if (Miredor.SoftWare.WPF.Control.MessageDialog.Show(this, ErrorMessage, "投标提醒", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            #endregion
            #region 直接退出｜显示退出
            // IsShow is reset here so that a tray-menu exit forces the dialog only once.
            if (SettingOption.ConfigInfo.ExitWarning || SettingOption.IsShow)
            {
                SettingOption.IsShow = false;
                ExitMessage MessageWindow = new ExitMessage();
                MessageWindow.Owner = this;
                MessageWindow.ShowDialog();
                // OK with a normal state means really exit; a minimized state from the dialog
                // hides the window to the tray instead.
                if (MessageWindow.Result == MessageBoxResult.OK && MessageWindow.State == WindowState.Normal)
                {
                    // The close is cancelled because SystemClose ends the process itself once the
                    // progress dialog runs it.
                    MyProgress.ShowDialog("退出程序中...", new Miredor.SoftWare.WPF.Control.MyProgress.CallbackHandler(SystemClose));
                    e.Cancel = true;
                    return;
                }
                else if (MessageWindow.State == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Minimized;
                    this.ShowInTaskbar = false;
                }
                e.Cancel = true;
            }
            else
            {
                // Without a warning, Minisize hides the window to the tray and any other exit type
                // shuts down directly.
                if (SettingOption.ConfigInfo.ExitType == Elrotix.Model.Enum.Base.BaseEnum.ExitType.Minisize)
                {
                    this.WindowState = WindowState.Minimized;
                    this.ShowInTaskbar = false;
                    e.Cancel = true;
                    return;
                }
                MyProgress.ShowDialog("退出程序中...", new Miredor.SoftWare.WPF.Control.MyProgress.CallbackHandler(SystemClose));
                e.Cancel = true;
            }
            #endregion
        }
        #region 关闭窗体

        /// <summary>
        /// The tray icon is disposed before Environment.Exit(0) so it does not remain in the
        /// notification area after the process ends.
        /// </summary>
        void SystemClose()
        {
            if (MyNotifyIcon != null)
            {
                MyNotifyIcon.Dispose();
            }
            Environment.Exit(0);
        }
        #endregion

        #region 修复内存不释放
        private void RibbonWindow_StateChanged(object sender, EventArgs e)
        {
            var win = sender as Window;
            //最小化的时候清空工作集
            if (win.WindowState == WindowState.Minimized)
            {
                // Trims the process memory each time the window becomes minimized, including hides
                // to the tray.
                MyTools.FlushMemory();
            }
        }
        #endregion

        #region 工具按钮
        private void RibbonWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The maximize control starts hidden during login; aEventHandler shows it again.
            MaxVisibility(Visibility.Collapsed);
            // 字体提醒（选项→字体设置中可关闭）
            if (SettingOption.ConfigInfo.FontWarning)
            {
                FontMessage MessageWindow = new FontMessage();
                MessageWindow.Owner = this;
                MessageWindow.ShowDialog();
            }
        }

        private void Button_FeedBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MyControl.ExceptionReport.Core.Factory.WriteLineLog();
        }

        private void Button_Help_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // UseShellExecute lets the system open the help URL with its default handler.
            Process.Start(new ProcessStartInfo(SEMConfig.QH360HelpUrl) { UseShellExecute = true });
        }

        private void Button_Check_Upadte_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This manual check passes false, whereas the background checks queued at startup pass
            // true.
            UpdateManager.CheckUpdate(false);
        }
        #endregion


        private void CheckRestriction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always allowed.
            e.CanExecute = true;
        }

    }
}
