/*
 * Holds the main menu bar's display state and switches the account menu commands on or off as a
 * group. Setting Mode grays the logo when the mode is Disable. DisableEverything and
 * EnableEverything set Mode first and then the enabled flag of each account command, so the logo
 * and the commands change together. _isShow decides whether the logo is visible from the width
 * left beside Menu_Account, and it uses a wider threshold when ProSystemConfig.ProVersion is not
 * 关闭.
 */
#pragma warning disable 1591

namespace Miredor.SoftWare.QH360.Menu {
    using Elrotix.Common;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MenuMain.xaml 的交互逻辑
    /// </summary>
    public partial class MenuMain : UserControl {
        private string firstName;
        private string fullName;

        private MenuMode mode;
        public String FirstName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return firstName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { firstName = value; }
        }
        public String FullName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fullName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fullName = value; }
        }
        /// <summary>
        /// The setter is the one place here that calls LogoImage.ShowGray, so assigning the mode
        /// field directly would change the mode without updating the logo.
        /// </summary>
        public MenuMode Mode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { mode = value; LogoImage.ShowGray(value == MenuMode.Disable); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MenuMain() {
            InitializeComponent();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Double _getRestWidth() {
            double width = 0;
            width+= this.Menu_Account.Width;
            return width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FileName_SizeChanged(object sender, SizeChangedEventArgs e) {
            Size size= RenderSize;
            if(size.Width - e.NewSize.Width > 300) {
                this.LogoImage.Visibility = Visibility.Hidden;
            }else {
                this.LogoImage.Visibility = Visibility.Hidden;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MenuMain_SizeChanged(object sender, SizeChangedEventArgs e) {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _isShow() {
            // Example: with ProVersion not 关闭, a RenderSize width of 800 and a Menu_Account width
            // of 420 leave 380, which is above 360, so the logo shows. A Menu_Account width of 450
            // leaves 350 and hides it, while with ProVersion 关闭 the same 350 exceeds 300 and the
            // logo shows.
            int limit = 300;
            if(ProSystemConfig.ProVersion != ProVersionEnum.关闭) {
                limit = 360;
            }

            if(RenderSize.Width - this.Menu_Account.Width > limit) {
                this.LogoImage.Visibility = Visibility.Visible;
            }else {
                this.LogoImage.Visibility = Visibility.Hidden;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableEverything() {
            // Mode is set first so the logo turns gray in the same call. EnableEverything turns
            // the same seven controls back on, so a control added to one list needs adding to the
            // other.
            Mode = MenuMode.Disable;
            Menu_Account.Download_Menu.IsEnabled = false;
            Menu_Account.Upload_Command.IsEnabled = false;
            Menu_Account.Import_Command.IsEnabled = false;
            Menu_Account.Export_Command.IsEnabled = false;
            Menu_Account.Bidding_Monitor_Command.IsEnabled = false;
            Menu_Account.Bidding_Option_Command.IsEnabled = false;
            Menu_Account.Bidding_Report_Command.IsEnabled = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableEverything() {
            Mode = MenuMode.Normal;
            Menu_Account.Download_Menu.IsEnabled = true;
            Menu_Account.Upload_Command.IsEnabled = true;
            Menu_Account.Import_Command.IsEnabled = true;
            Menu_Account.Export_Command.IsEnabled = true;
            Menu_Account.Bidding_Monitor_Command.IsEnabled = true;
            Menu_Account.Bidding_Option_Command.IsEnabled = true;
            Menu_Account.Bidding_Report_Command.IsEnabled = true;
        }
    }
}
