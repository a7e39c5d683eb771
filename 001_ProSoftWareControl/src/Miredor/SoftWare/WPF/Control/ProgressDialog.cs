using System;
using System.Threading;
using System.Windows;
using Elrotix.Log;
using Miredor.SoftWare.WPF.Control.QH360;
using Miredor.SoftWare.WPF.Control.QH360.UserWindow;

namespace Miredor.SoftWare.WPF.Control
{
    /// <summary>
    /// 进度对话框：工作在后台线程执行，期间显示模态进度窗体，执行完毕自动关闭
    /// </summary>
    public class ProgressDialog
    {
        private Action work;

        public ProgressDialog(Action work)
        {
            this.work = work;
        }

        /// <summary>
        /// Call on the UI thread. The work must marshal its own UI changes through the Dispatcher.
        /// </summary>
        public void ShowDialog(string title)
        {
            LoadProgressCount load = new LoadProgressCount();
            load.SetText(title);
            Window owner = Manager.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                load.Owner = owner;
            }
            bool done = false;
            // 工作结束前不能关闭进度窗体
            load.Closing += (sender, e) => e.Cancel = !done;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    MyLog.Windows.Print.Error(title, ex);
                }
                finally
                {
                    done = true;
                    // Queued on the UI thread, so it runs inside the dialog's loop even when the
                    // work ends before ShowDialog below is reached.
                    load.Dispatcher.BeginInvoke(new Action(load.Close));
                }
            });
            load.ShowDialog();
        }
    }

    /// <summary>
    /// 进度对话框（委托形式）
    /// </summary>
    public class MyProgress
    {
        public delegate void CallbackHandler();

        public static void ShowDialog(string title, CallbackHandler callback)
        {
            new ProgressDialog(new Action(callback)).ShowDialog(title);
        }
    }
}
