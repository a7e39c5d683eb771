using System.Windows;
using System.Windows.Controls;
using Miredor.SoftWare.WPF.Control.Progress;
using Miredor.SoftWare.WPF.Control.UserWindow;

namespace Miredor.SoftWare.WPF.Control.QH360.UserWindow
{
    /// <summary>
    /// 进度窗体：说明文字和进度条
    /// </summary>
    public class LoadProgressCount : FixedWindow
    {
        private TextBlock TextBlock_Text;
        private MyProgressBar ProgressBar_Count;

        public LoadProgressCount()
        {
            this.Title = "请稍候";
            this.Width = 360;
            this.SizeToContent = SizeToContent.Height;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            TextBlock_Text = new TextBlock() { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap };
            // Runs without a scale until a maximum is given.
            ProgressBar_Count = new MyProgressBar() { Height = 16, IsIndeterminate = true };
            StackPanel panel = new StackPanel() { Margin = new Thickness(12) };
            panel.Children.Add(TextBlock_Text);
            panel.Children.Add(ProgressBar_Count);
            this.Content = panel;
        }

        // The three setters touch the window, so they are called on its thread: ExportWindow's
        // BackgroundWorker raises ProgressChanged there, and it sets the maximum through the
        // Dispatcher.
        public void SetText(string text)
        {
            TextBlock_Text.Text = text;
        }

        public void SetProgressMaximum(int maximum)
        {
            ProgressBar_Count.IsIndeterminate = false;
            ProgressBar_Count.Maximum = maximum;
        }

        public void SetProgressValue(int value)
        {
            ProgressBar_Count.Value = value;
        }
    }
}
