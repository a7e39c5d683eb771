namespace Miredor.SoftWare.QH360.MyControl.Option
{
    using Microsoft.CSharp;
    using Miredor.SemPro;
    using Miredor.SoftWare.WPF.Control.UserWindow;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Threading;

    public partial class FontMessage : FixedWindow
    {
        /// <summary>
        /// Window only wires up its XAML content; both buttons close it, the download button after
        /// opening the official site.
        /// </summary>
        public FontMessage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 下载字体：打开官方网站
        /// </summary>
        private void Button_Download_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(SEMConfig.Miredor360WebUrl) { UseShellExecute = true });
            Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
