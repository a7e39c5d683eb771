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
        /// A box with an owner is shown on the owner's thread, since callers also report from
        /// worker threads.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            if (owner == null)
            {
                return MessageBox.Show(message, caption, button, icon);
            }
            return owner.Dispatcher.Invoke(() => MessageBox.Show(owner, message, caption, button, icon));
        }
    }
}
