/*
 * Dialog that sends an entered activation code to the API with the QH360 auth header from AppData
 * and reports the result in a message box. On success it sets IsActivateSuccess and closes itself,
 * so the opener can read the flag once the dialog ends. On a reported failure or an exception it
 * stays open for another try. A second button toggles a panel that explains how to activate.
 */
namespace Miredor.SoftWare.QH360.MyControl.Bidding
{
    using Microsoft.CSharp;
    using Elrotix.API.QH360.Common;
    using Elrotix.API.QH360.SDK.API;
    using Elrotix.Bll;
    using Elrotix.Log;
    using Miredor.SoftWare.WPF.Control;
    using Miredor.SoftWare.WPF.Control.UserWindow;
    using System;
    using System.CodeDom.Compiler;
    using System.Net;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Threading;

    public partial class ActivationCode : FixedWindow
    {
        /// <summary>
        /// Set to true only by a successful activation and never reset by this window's own code.
        /// </summary>
        private bool _isActivateSuccess;

        public ActivationCode()
        {
            this.InitializeComponent();
        }

        public bool IsActivateSuccess
        {
            get
            {
                return this._isActivateSuccess;
            }
            set
            {
                this._isActivateSuccess = value;
            }
        }

        /// <summary>
        /// 输入激活码
        /// </summary>
        private void btnActive_Click(object sender, RoutedEventArgs e)
        {
            string inputCode = this.txtCode.Text.Trim();
            // Blank or whitespace-only input is ignored without any message.
            if (string.IsNullOrEmpty(inputCode))
            {
                return;
            }
            try
            {
                MyAuthHeader authHeader = AppData.GetAuthHeaderQH360();
                APITool apiTool = new APITool();
                apiTool.AuthHeader = authHeader.ToPostHeaders();
                DateTime dtime = DateTime.MinValue;
                Elrotix.API.QH360.SDK.Model.Result result = apiTool.activationCode(inputCode, out dtime);
                string message = string.Empty;
                // A null Failures array counts as success.
                if ((result.Failures == null))
                {
                    message = string.Format("激活码激活成功", new object[0]);
                    this._isActivateSuccess = true;
                }
                else if ((result.Failures.Length > 0))
                {
                    // Only the first failure's code is reported; 80201 gets its own text, and any
                    // other code is looked up in ResHeaderError.Errors.
                    int Failures = result.Failures[0].code;
                    if ((Failures == 80201))
                    {
                        message = "该激活码不存在";
                    }
                    else
                    {
                        string detailMessage = Elrotix.API.QH360.Common.ResHeaderError.Errors.GetMessage(Failures);
                        message = ("激活码激活失败，原因：" + detailMessage);
                    }
                }
                // An empty but non-null Failures array leaves the message empty, so no dialog
                // appears and the window stays open.
                if (!string.IsNullOrEmpty(message))
                {
                    MessageDialog.Show(message, "消息", MessageBoxButton.OK);
                }
                if (this._isActivateSuccess)
                {
                    base.Close();
                }
            }
            catch (Exception ext)
            {
                MyLog.Windows.Print.Error(ext);
                string msg = ext.Message;
                // A WebException is replaced by a connection hint; any other exception shows its
                // own message text.
                if (ext is WebException)
                {
                    msg = "网络有问题，请连接网络，稍后重试";
                }
                MessageDialog.Show(msg, "错误", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// 显示激活方式
        /// </summary>
        private void Button_ShowActiveMsg_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the help panel: any state but Visible, Hidden included, becomes Visible, and
            // Visible becomes Collapsed.
            if ((this.SP_ShowMessge.Visibility != Visibility.Visible))
            {
                this.SP_ShowMessge.Visibility = Visibility.Visible;
            }
            else
            {
                this.SP_ShowMessge.Visibility = Visibility.Collapsed;
            }
        }
    }
}
