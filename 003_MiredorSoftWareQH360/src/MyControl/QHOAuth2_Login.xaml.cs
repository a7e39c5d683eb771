/*
 * Login panel that settles the current account and then raises CompleteEvent with a null argument.
 * Saved users from AppGlobal.CurrentUserList fill the list, with the first one preselected. Enter
 * passes the chosen user to setFirst and completes at once. Re-login prefills a LoginWindow from
 * the user's saved config, and add opens an empty one marked IsAddNew. ShowLogin completes only
 * when the login window returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Elrotix.Bll;
using Miredor.BLL;
using Miredor.Model;
using Miredor.SoftWare.QH360.MyControl.Account;
using Miredor.SoftWare.WPF.Control;

namespace Miredor.SoftWare.QH360.MyControl
{
    /// <summary>
    /// QHOAuth2_Login.xaml 的交互逻辑：登录界面。选择保存的账户进入，或重新登录、添加账户；
    /// 有了当前账户后引发 CompleteEvent
    /// </summary>
    public partial class QHOAuth2_Login : UserControl
    {
        /// <summary>
        /// 当前账户已确定
        /// </summary>
        public event AsyncCallback CompleteEvent;

        public QHOAuth2_Login()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadUsers();
        }

        /// <summary>
        /// 保存的账户，最近登录的在前
        /// </summary>
        private void LoadUsers()
        {
            ListBox_User.ItemsSource = AppGlobal.CurrentUserList;
            // On an empty list, index 0 selects nothing, so Enter and re-login then show their
            // prompts.
            ListBox_User.SelectedIndex = 0;
        }

        private void Button_Enter_Click(object sender, RoutedEventArgs e)
        {
            ModelUser user = ListBox_User.SelectedItem as ModelUser;
            if (user == null)
            {
                MessageDialog.Show("请选择账户，或添加账户", "提示", MessageBoxButton.OK);
                return;
            }
            AppData.QH360ClientUserManag.setFirst(user);
            Complete();
        }

        private void Button_ReLogin_Click(object sender, RoutedEventArgs e)
        {
            ModelUser user = ListBox_User.SelectedItem as ModelUser;
            if (user == null)
            {
                MessageDialog.Show("请选择账户", "提示", MessageBoxButton.OK);
                return;
            }
            RegValue value = new RegValue
            {
                Name = user.UserName,
                ID = user.AccountID,
                AgentUuid = user.ConfigUser.AgentUuid,
                UserType = user.ConfigUser.UserType,
                AgentUser = user.ConfigUser.UserType == 1,
                LoginDate = user.ConfigUser.LoginTime.ToString()
            };
            LoginWindow window = new LoginWindow();
            window.UserValue = value;
            window.InitUserInfo(value);
            ShowLogin(window);
        }

        private void Button_Add_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow window = new LoginWindow();
            window.IsAddNew = true;
            ShowLogin(window);
        }

        /// <summary>
        /// 登录成功时登录窗口已把账户设为当前账户
        /// </summary>
        private void ShowLogin(LoginWindow window)
        {
            window.Owner = Window.GetWindow(this);
            if (window.ShowDialog() == true)
            {
                Complete();
            }
            else
            {
                // A cancelled login rebinds the list from AppGlobal.CurrentUserList and reselects
                // its first entry.
                LoadUsers();
            }
        }

        private void Complete()
        {
            // Nothing happens when no handler is attached.
            if (CompleteEvent != null)
            {
                CompleteEvent(null);
            }
        }
    }
}
