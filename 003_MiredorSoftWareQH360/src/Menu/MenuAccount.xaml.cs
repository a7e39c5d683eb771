using System.Windows.Controls;

namespace Miredor.SoftWare.QH360.Menu
{
    /// <summary>
    /// MenuAccount.xaml 的交互逻辑：推广管理和竞价管理两组命令，由 MiredorMain 接上
    /// </summary>
    public partial class MenuAccount : UserControl
    {
        public MenuAccount()
        {
            InitializeComponent();
        }
    }
}
