/*
 * Runs the problem-report flow in two dialogs that share static fields. WriteLineLog copies the
 * period, the report type, and the description plus a contact line from ExceptionInput into those
 * fields. It then shows ExceptionSending modally, and the window's retry event queues SendLog on
 * the thread pool. SendLog reads the fields off the UI thread, sends through MyProServer, and
 * moves the window between its progress, retry and number panels via Show. Because the fields are
 * statics, a later WriteLineLog replaces what a pending send transmits.
 */
using System;
using System.Windows;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Log;
using Elrotix.Model.Enum.Base;
using Miredor.SemPro;

namespace Miredor.SoftWare.QH360.MyControl.ExceptionReport.Core
{
    /// <summary>
    /// 问题反馈：填写问题（ExceptionInput），再把所选时间段的日志发给服务端（ExceptionSending），显示报告编号
    /// </summary>
    public static class Factory
    {
        /// <summary>
        /// 时间段：1 近一天、2 近三天、3 近一个月、4 近三个月
        /// </summary>
        private static int period;
        private static ThriftReportType kind;
        private static string text;
        private static ExceptionSending sending;

        /// <summary>
        /// 填写问题；确定后打开发送窗口，发送失败时可以重试
        /// </summary>
        public static void WriteLineLog()
        {
            ExceptionInput input = new ExceptionInput();
            input.Owner = Application.Current.MainWindow;
            if (input.ShowDialog() != true)
            {
                return;
            }
            // The unboxing casts need SelectedValue to hold an int and a ThriftReportType; an
            // empty selection gives null and throws.
            period = (int)input.ComboBox_Time.SelectedValue;
            kind = (ThriftReportType)input.ComboBox_Type.SelectedValue;
            text = input.TextBox_Desc.Text + Environment.NewLine + "联系方式：" + input.TextBox_Phone.Text;
            sending = new ExceptionSending();
            sending.Owner = Application.Current.MainWindow;
            sending.ReyTryEvent += (sender, e) => System.Threading.ThreadPool.QueueUserWorkItem(SendLog);
            sending.ShowDialog();
        }

        /// <summary>
        /// 发送日志（工作线程），内容取自最近一次填写的问题
        /// </summary>
        public static void SendLog(object state)
        {
            // The window is read once into a local, so the whole send updates the same window even
            // if WriteLineLog replaces the field meanwhile. With no window yet, there is nothing
            // to report to.
            ExceptionSending window = sending;
            if (window == null)
            {
                return;
            }
            Show(window, true, false, false);
            try
            {
                long number;
                Result result = new MyProServer().SendLog(period, kind, text, out number);
                // A null Failures list means success: the number is shown and only the number
                // panel stays visible. Otherwise only the first failure is logged.
                if (result.Failures == null)
                {
                    window.Dispatcher.Invoke(() => window.Label_Number.Content = number.ToString());
                    Show(window, false, false, true);
                    return;
                }
                MyLog.Windows.Print.Error("发送日志失败：" + result.Failures[0].ToString());
            }
            catch (Exception ex)
            {
                MyLog.Windows.Print.Error("发送日志失败", ex);
            }
            // A reported failure and an exception both end here, showing the retry panel.
            Show(window, false, true, false);
        }

        /// <summary>
        /// 发送窗口只显示进度、重试、编号其中一部分
        /// </summary>
        private static void Show(ExceptionSending window, bool progress, bool retry, bool number)
        {
            // Invoke blocks the worker until the UI thread has applied the update. The label and
            // button text are reset every time, and exactly the flagged panels are made visible.
            window.Dispatcher.Invoke(() =>
            {
                window.Label_state.Content = "正在发送日志...";
                window.Progress_state.IsIndeterminate = progress;
                window.Button_ReTry.Content = "发送失败，点击重试";
                window.Panel_Progress.Visibility = progress ? Visibility.Visible : Visibility.Collapsed;
                window.Panel_ReTry.Visibility = retry ? Visibility.Visible : Visibility.Collapsed;
                window.Panel_Number.Visibility = number ? Visibility.Visible : Visibility.Collapsed;
            });
        }
    }
}
