using System.Windows;
using System.Windows.Controls;

namespace Pro.SoftWare.Control
{
    /// <summary>
    /// 检索条件标签：条件文本和关闭按钮
    /// </summary>
    public class FilterLabel : UserControl
    {
        private TextBlock FilterContextText;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FilterLabel()
        {
            FilterContextText = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            Button closeButton = new Button() { Content = "×", Padding = new Thickness(4, 0, 4, 0) };
            // The label does not hide itself; the owner decides what a close means.
            closeButton.Click += (d, e) =>
            {
                if (ConditionCloseEvent != null)
                {
                    ConditionCloseEvent(this, e);
                }
            };
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            panel.Children.Add(FilterContextText);
            panel.Children.Add(closeButton);
            this.Content = panel;
            // No condition yet, so nothing to show.
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 关闭事件
        /// </summary>
        public event RoutedEventHandler ConditionCloseEvent;

        /// <summary>
        /// 条件文本
        /// </summary>
        public string FilterContext
        {
            // Setting a text shows the label again, and an empty text hides it.
            get { return FilterContextText.Text; }
            set
            {
                FilterContextText.Text = value;
                this.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
