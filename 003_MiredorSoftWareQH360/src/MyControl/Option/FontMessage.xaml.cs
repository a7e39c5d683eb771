namespace Miredor.SoftWare.QH360.MyControl.Option
{
    using Microsoft.CSharp;
    using Miredor.SoftWare.WPF.Control.UserWindow;
    using System.CodeDom.Compiler;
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
        /// Window only wires up its XAML content; the download and cancel buttons have no handlers
        /// in this code-behind.
        /// </summary>
        public FontMessage()
        {
            this.InitializeComponent();
        }
    }
}
