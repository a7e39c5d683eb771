using System.Windows;
using System.Windows.Controls;
namespace Miredor.SoftWare.QH360.Menu
{
    /// MenuLogo.xaml 的交互逻辑
    public partial class MenuLogo : UserControl
    {
        /// <summary>
        /// Logo control with no behaviour beyond loading its XAML.
        /// </summary>
        public MenuLogo()
        {
            InitializeComponent();
        }
    }
}
