using System.Windows;
using System.Windows.Controls;

namespace Miredor.SoftWare.WPF.Control.UserWindow
{
    /// <summary>
    /// 主窗体：FixedWindow 的模板和标题栏，可调整大小、可最小化，最大化按钮由 MaxVisibility 控制
    /// </summary>
    public class BaseWindow : FixedWindow
    {
        private Visibility maxVisibility = Visibility.Visible;

        public BaseWindow()
        {
            this.ResizeMode = ResizeMode.CanResize;
            // Runs after FixedWindow's Loaded handler, which collapses both buttons.
            this.Loaded += (d, e) =>
            {
                SetButtonVisibility("btnMin", Visibility.Visible);
                SetButtonVisibility("btnMax", maxVisibility);
            };
        }

        /// <summary>
        /// 最大化按钮是否显示
        /// </summary>
        public void MaxVisibility(Visibility visibility)
        {
            // Kept for Loaded when the template is not applied yet.
            maxVisibility = visibility;
            SetButtonVisibility("btnMax", visibility);
        }

        private void SetButtonVisibility(string name, Visibility visibility)
        {
            Button button = this.Template == null ? null : this.Template.FindName(name, this) as Button;
            if (button != null)
            {
                button.Visibility = visibility;
            }
        }
    }
}
