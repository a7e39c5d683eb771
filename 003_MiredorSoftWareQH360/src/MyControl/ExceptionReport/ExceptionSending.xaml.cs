/*
 * Window shown while an exception report is sent. Loading it queues Core.Factory.SendLog on the
 * thread pool, a retry button forwards its click to ReyTryEvent subscribers, and a copy button
 * puts the shown number on the clipboard.
 */
namespace Miredor.SoftWare.QH360.MyControl.ExceptionReport
{
    using Microsoft.CSharp;
    using System.CodeDom.Compiler;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Threading;

    /// <summary>
    /// 异常报告发送窗体
    /// </summary>
    public partial class ExceptionSending : Miredor.SoftWare.WPF.Control.UserWindow.FixedWindow
    {
        public ExceptionSending()
        {
            this.InitializeComponent();
        }

        public event RoutedEventHandler ReyTryEvent;

        private void Button_ReTry_Click(object sender, RoutedEventArgs e)
        {
            if (this.ReyTryEvent != null)
                this.ReyTryEvent(sender, e);
        }

        private void ExceptionSendMsg_Loaded(object sender, RoutedEventArgs e)
        {
            // SendLog runs off the UI thread with a null state, so the window stays responsive
            // while the report is sent.
            ThreadPool.QueueUserWorkItem(new WaitCallback(Core.Factory.SendLog));
        }


        private void Button_GetCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copies the label's content as plain text through its ToString.
            Clipboard.SetDataObject(this.Label_Number.Content.ToString());
        }
    }
}
