/*
 * Shows an update prompt that compares a local version with a published one. It has two modes,
 * picked by the _startup flag: startup mode reads the line config, and tool mode reads the
 * ToolCheckUpdate data. On Loaded, the handler either shows an up-to-date message with only a
 * confirm button, or shows the newest and current versions. A forced update disables Cancel and
 * sets _canClose false, so Window_Closing rejects every close until Update is clicked. Clicking
 * Update sets IsUpdate to true, which stays readable on the instance after the window closes.
 */
using static Elrotix.API.QH360.SDK.API.APITool;
using Miredor.SoftWare.QH360.Models.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using TextBox = System.Windows.Controls.TextBox;
namespace Miredor.SoftWare.QH360.Update
{
    /// UpdateForm.xaml 的交互逻辑
    public partial class UpdateForm : Miredor.SoftWare.WPF.Control.UserWindow.FixedWindow
    {
        /// <summary>
        /// Only one of these two sources is used, chosen by _startup; the other stays null.
        /// </summary>
        ToolCheckUpdate toolCheckUpdate = null;//工具更新
        config lineConfig = null;//工程更新
        /// <summary>
        /// True selects the lineConfig branch in Loaded; only the three-argument constructor can
        /// set it.
        /// </summary>
        bool _startup = false;
        string _localVersion = string.Empty;
        /// <summary>
        /// Reset to false on Loaded whenever a source is present, and set to true only by the
        /// Update button.
        /// </summary>
        private bool _IsUpdate = false;
        /// <summary>
        /// Checked in Window_Closing. Disabling the Cancel button alone would not stop the window
        /// from being closed by other means.
        /// </summary>
        private bool _canClose = true;
        /// <summary>
        /// Both sources stay null and _startup stays false, so Loaded takes the tool branch and
        /// shows the up-to-date message.
        /// </summary>
        public UpdateForm()
        {
            _canClose = true;
            InitializeComponent();
        }
        public UpdateForm(ToolCheckUpdate config, string localVersoin)
        {
            _canClose = true;
            toolCheckUpdate = config;
            _localVersion = localVersoin;
            InitializeComponent();
            this.Title = Elrotix.Common.OEMConfig.ConfigInfo.SystemTitle + "更新提示";
            Label_UpdateHeader.Content = Elrotix.Common.OEMConfig.ConfigInfo.SystemTitle + "已发布了一个新的版本";
        }
        public UpdateForm(config config, string localVersoin, bool startup)
        {
            _canClose = true;
            lineConfig = config;
            _localVersion = localVersoin;
            _startup = startup;
            InitializeComponent();
            this.Title = Elrotix.Common.OEMConfig.ConfigInfo.SystemTitle + "更新提示";
            Label_UpdateHeader.Content = Elrotix.Common.OEMConfig.ConfigInfo.SystemTitle + "已发布了一个新的版本";
        }
        public bool IsUpdate
        {
            get { return _IsUpdate; }
            set { _IsUpdate = value; }
        }
        private void QH360MessageForm_Loaded(object sender, RoutedEventArgs e)
        {
            if (_startup)
            {
                // With no line config, the window reports the local version as current and hides
                // the Update button.
                if (lineConfig == null)
                {
                    LineVersionLabel.Visibility = Visibility.Hidden;
                    LocalVersionLabel.Content = "启动工具(版本:" + _localVersion + ")，你使用的就是最新版本！";
                    CancelButton.Content = "确定";
                    UpdateButton.Visibility = Visibility.Hidden;
                    this.UpdateHeader.Background = (TryFindResource("packageAppSucess") as ImageBrush);
                    return;
                }
                _IsUpdate = false;
                bool hasNewVersion = LineConfig.hasNewVersion(lineConfig, _localVersion);
                if (hasNewVersion == true)
                {
                    LineVersionLabel.Visibility = Visibility.Visible;
                    LineVersionLabel.Content = "最新版本：" + lineConfig.VersionCode;
                    LocalVersionLabel.Content = "当前版本：" + _localVersion;
                    this.UpdateHeader.Background = (TryFindResource("packageAppSucess") as ImageBrush);
                    // In startup mode, whether the update is forced comes from
                    // LineConfig.needUpdate, not from a flag on the config.
                    bool IsForceUpdate = LineConfig.needUpdate(lineConfig, _localVersion);
                    if (IsForceUpdate == true)
                    {
                        CancelButton.IsEnabled = false;
                        _canClose = false;
                    }
                }
                else
                {
                    LineVersionLabel.Visibility = Visibility.Hidden;
                    LocalVersionLabel.Content = "启动工具(版本:" + _localVersion + ")，你使用的就是最新版本！";
                    CancelButton.Content = "确定";
                    UpdateButton.Visibility = Visibility.Hidden;
                    this.UpdateHeader.Background = (TryFindResource("packageAppSucess") as ImageBrush);
                }
            }
            else
            {
                // Same fallback as the startup branch, but with tool-mode wording.
                if (toolCheckUpdate == null)
                {
                    LineVersionLabel.Visibility = Visibility.Hidden;
                    LocalVersionLabel.Content = "当前工具(版本:" + _localVersion + ")，你更新的是最新版本！";
                    CancelButton.Content = "确定";
                    UpdateButton.Visibility = Visibility.Hidden;
                    this.UpdateHeader.Background = (TryFindResource("packageAppSucess") as ImageBrush);
                    return;
                }
                _IsUpdate = false;
                bool hasNewVersion = LineConfig.hasNewVersion(toolCheckUpdate, _localVersion);
                if (hasNewVersion == true)
                {
                    LineVersionLabel.Visibility = Visibility.Visible;
                    LineVersionLabel.Content = "最新版本：" + toolCheckUpdate.UpateVesion;
                    LocalVersionLabel.Content = "当前版本：" + _localVersion;
                    this.UpdateHeader.Background = (TryFindResource("packageAppSucess") as ImageBrush);
                    // In tool mode, the forced flag is read directly from the update data.
                    if (toolCheckUpdate.IsForceUpdate == true)
                    {
                        CancelButton.IsEnabled = false;
                        _canClose = false;
                    }
                }
                else
                {
                    LineVersionLabel.Visibility = Visibility.Hidden;
                    LocalVersionLabel.Content = "当前工具(版本:" + _localVersion + ")，你更新的是最新版本！";
                    CancelButton.Content = "确定";
                    UpdateButton.Visibility = Visibility.Hidden;
                    this.UpdateHeader.Background = (TryFindResource("packageAppSucess") as ImageBrush);
                }
            }
        }
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            IsUpdate = true;
            // Needed in the forced case, where _canClose is false and Window_Closing would
            // otherwise cancel this Close call.
            _canClose = true;
            this.Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_canClose)
            {
                e.Cancel = true;
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Only tool mode has a download link. UseShellExecute makes the system shell open the URL
        /// instead of starting it as an executable.
        /// </summary>
        private void LineVersionLabel_Click(object sender, RoutedEventArgs e)
        {
            if (toolCheckUpdate == null)
                return;
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(toolCheckUpdate.DownLoadUrl) { UseShellExecute = true });
        }
    }
}
