using System.Linq;
using System.Windows;

namespace Miredor.SoftWare.WPF.Control
{
    /// <summary>
    /// 消息框
    /// </summary>
    public static class MessageDialog
    {
        public static MessageBoxResult Show(string message, string caption)
        {
            return Show(null, message, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button)
        {
            return Show(null, message, caption, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(Window owner, string message)
        {
            return Show(owner, message, "提示", MessageBoxButton.OK, MessageBoxImage.None);
        }

        /// <summary>
        /// A box is shown on the UI thread, since callers also report from worker threads; without an
        /// owner it belongs to the active window, so it is not hidden behind a modal dialog.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            if (owner == null)
            {
                Application app = Application.Current;
                if (app == null)
                {
                    return MessageBox.Show(message, caption, button, icon);
                }
                return app.Dispatcher.Invoke(() =>
                {
                    Window active = app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
                    return active == null ? MessageBox.Show(message, caption, button, icon) : MessageBox.Show(active, message, caption, button, icon);
                });
            }
            return owner.Dispatcher.Invoke(() => MessageBox.Show(owner, message, caption, button, icon));
        }
    }
}
