using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace Miredor.SoftWare.QH360.Menu
{
    /// MenuLogo.xaml 的交互逻辑
    public partial class MenuLogo : UserControl
    {
        /// <summary>
        /// 标志图片
        /// </summary>
        private BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/Resources/Img/logo.png"));

        /// <summary>
        /// Logo control: the logo painted as its background, in colour until ShowGray(true).
        /// </summary>
        public MenuLogo()
        {
            InitializeComponent();
            ShowGray(false);
        }

        /// <summary>
        /// 灰色显示（菜单禁用时），灰度图由 ImageUtil 生成
        /// </summary>
        public void ShowGray(bool gray)
        {
            Grid_Logo.Background = gray ? ImageUtil.GetGrayImage(logo) : new ImageBrush(logo);
        }
    }
}
