using System.Resources;
using System.Windows;

namespace Miredor.SoftWare.WPF.Control.QH360
{
    /// <summary>
    /// 程序级对象：资源和主窗体
    /// </summary>
    public static class Manager
    {
        /// <summary>
        /// 程序资源，启动时由程序设置
        /// </summary>
        public static ResourceManager Resources { get; set; }

        /// <summary>
        /// 程序主窗体
        /// </summary>
        public static Window MainWindow
        {
            // Application.MainWindow may be read only on the UI thread, and callers also ask from
            // worker threads.
            get { return Application.Current.Dispatcher.Invoke(() => Application.Current.MainWindow); }
        }
    }
}
