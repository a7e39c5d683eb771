/*
 * Shows the locally stored accounts as a two-level tree and lets the operator add, reload, search,
 * delete, refresh agent tokens or switch the current account. Agent accounts are listed at the top
 * with their sub-accounts under them, followed by users with no agent. MLocalAccountManage
 * supplies the tree data, and every handler that changes data reloads the view by giving
 * LTreeView_User a new model and then calling treeViewInitData. Opening an account reuses an
 * access token from AppGlobal.CurrentUserList or runs LoginWindow first, then sets the current
 * user, resets the bidding account and closes with DialogResult true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Miredor.SoftWare.WPF.Control;
using System.Windows;
using System.Windows.Input;
using Miredor.SoftWare.WPF.Control.ListTreeView;
using Miredor.BLL;
using Miredor.BLL.ConfigDB;
using System.Data;
using System.Windows.Controls;
using Miredor.SoftWare.WPF.Control.QH360;
using Elrotix.Bll;

namespace Miredor.SoftWare.QH360.MyControl.Account
{
    /// <summary>
    /// AccountWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AccountWindow : Miredor.SoftWare.WPF.Control.UserWindow.FixedWindow
    {
        /// <summary>
        /// 禁用所有控件事件
        /// </summary>
        public event RoutedEventHandler DisableEverythingEvent;

        public AccountWindow()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Opens LoginWindow in add mode; the tree is reloaded only when ShowDialog returns true.
        /// </summary>
        private void Button_Yes_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow win = new LoginWindow();
            win.Owner = this;
            win.IsAddNew = true;
            var tem = win.ShowDialog();
            if (tem.Value)
            {
                // A new model makes the tree query the database again; its filter is empty, so any
                // search keyword typed earlier is dropped.
                LTreeView_User.Model = new MLocalAccountManage();
                treeViewInitData();
            }

        }

        private void Button_Update_Click(object sender, RoutedEventArgs e)
        {
            LTreeView_User.Model = new MLocalAccountManage();
            treeViewInitData();
        }



        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Agent rows (UserType -1, ID 0) carry no account of their own and are ignored here; only
        /// standalone users and sub-accounts can be opened.
        /// </summary>
        private void Button_open_Click(object sender, RoutedEventArgs e)
        {
            var treeView = this.LTreeView_User.SelectedItem as Miredor.SoftWare.WPF.Control.ListTreeView.TreeNode;
            if (treeView == null)
                return;
            var value = treeView.Tag as RegValue;
            if (value == null)
                return;
            if (value.UserType == -1)
            {
                return;
            }
            string AccessToken = string.Empty;
            // Matches the row's ID against AccountID of the users held in memory; the stored token
            // is used only when it is non-empty.
            var user = AppGlobal.CurrentUserList.FirstOrDefault(b => b.AccountID.Equals(value.ID));

            if (user != null && !string.IsNullOrEmpty(user.AccessToken)) AccessToken = user.AccessToken;
            // No stored token for this account: the login dialog must succeed before it becomes
            // current. The user lookup above can return null, so the success branch takes the
            // name and ID from the selected row.
            if (string.IsNullOrEmpty(AccessToken))
            {//如果本地没有数据
                LoginWindow win = new LoginWindow();
                win.Owner = this;
                win.UserValue = value;
                win.IsAddNew = false;
                win.InitUserInfo(value);
                var tem = win.ShowDialog();
                if (tem.Value)
                {
                    // On successful login the current user is built from the selected row's name
                    // and ID, then the bidding token is pointed at that ID.
                    AppData.SetCurrentUser(new Elrotix.Model.LocalData.MUser() { Name = value.Name, AccountID = value.ID });
                    BiddingManager.BiddingToken.ReSetAccount(value.ID);//web 修改账户
                    this.DialogResult = true;
                    Close();
                }
            }
            else
            {//如果本地数据已经存在
                // Selecting the account that is already current closes the dialog at once, with no
                // API call and no change of user.
                if (value.ID == AppData.GetCurrentUser().AccountID)
                {
                    this.DialogResult = true;
                    Close();
                    return;
                }
                var appKey = Elrotix.Bll.AppData.TokenConfig.AppKey;
                var appId = Elrotix.Bll.AppData.TokenConfig.AppId;

                // The auth header combines the application key and ID from TokenConfig with the
                // stored user's access and session tokens before getInfo is called.
                var apiAccount = new Elrotix.API.QH360.SDK.API.APIAccount();
                apiAccount.AuthHeader = new Elrotix.API.QH360.SDK.Model.PostHeaders()
                {
                    apiKey = appKey,
                    appId = appId,
                    accessToken = user.AccessToken,
                    sessionToken = user.SessionToken,
                };
                Elrotix.API.QH360.SDK.Model.MAccountInfo accountInfoV = null;
                apiAccount.getInfo(out accountInfoV);

                // Here the name and ID come from the stored user record, not from the tree row.
                AppData.SetCurrentUser(new Elrotix.Model.LocalData.MUser() { Name = user.UserName, AccountID = user.AccountID });
                BiddingManager.BiddingToken.ReSetAccount(user.AccountID);//web 修改账户
                this.DialogResult = true;
                Close();
            }
        }
        /// <summary>
        /// No selection disables Open. Agent rows hide Open and show Update, and every other row
        /// shows Open and hides Update. Nodes whose Tag is not a RegValue leave visibility
        /// unchanged.
        /// </summary>
        private void LTreeView_User_SelectionChanged(object s, SelectionChangedEventArgs e)
        {
            var treeNode = this.LTreeView_User.SelectedItem as Miredor.SoftWare.WPF.Control.ListTreeView.TreeNode;
            if (treeNode == null)
            {
                Button_Open.Visibility = System.Windows.Visibility.Visible;
                Button_Update.Visibility = System.Windows.Visibility.Collapsed;


                Button_Open.IsEnabled = false;
                return;
            }
            Button_Open.IsEnabled = true;
            var value = treeNode.Tag as RegValue;

            if (value != null)
            {
                if (value.UserType == -1)
                {
                    Button_Open.Visibility = System.Windows.Visibility.Collapsed;
                    Button_Update.Visibility = System.Windows.Visibility.Visible;

                }
                else
                {
                    Button_Open.Visibility = System.Windows.Visibility.Visible;
                    Button_Update.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Does nothing when nothing is selected. Each selected node is deleted by name through the
        /// agent or the user path, according to its AgentUser flag.
        /// </summary>
        private void Button_delete_Click(object sender, RoutedEventArgs e)
        {
            if (LTreeView_User.SelectedItems != null && LTreeView_User.SelectedItems.Count > 0)
            {

                MessageBoxResult result = MessageDialog.Show("删除本地账户数据", "请选择删除方式", MessageBoxButton.YesNoCancel);

                switch (result)
                {
                    // Yes passes true and No passes false as the second argument of the delete
                    // calls. Both then reload the tree.
                    case MessageBoxResult.Yes:
                        foreach (TreeNode item in LTreeView_User.SelectedItems)
                        {
                            var value = item.Tag as RegValue;
                            if (value.AgentUser)
                            {
                                AppData.QH360ClientUserManag.DeleteAgentUser(value.Name, true);
                            }
                            else
                            {
                                AppData.QH360ClientUserManag.DeleteUser(value.Name, true);
                            }
                        }

                        LTreeView_User.Model = new MLocalAccountManage();
                        treeViewInitData();
                        break;
                    case MessageBoxResult.No:
                        foreach (TreeNode item in LTreeView_User.SelectedItems)
                        {
                            var value = item.Tag as RegValue;
                            if (value.AgentUser)
                            {
                                AppData.QH360ClientUserManag.DeleteAgentUser(value.Name, false);
                            }
                            else
                            {
                                AppData.QH360ClientUserManag.DeleteUser(value.Name, false);
                            }
                        }

                        LTreeView_User.Model = new MLocalAccountManage();
                        treeViewInitData();
                        break;
                    // Cancel deletes nothing and does not reload the tree.
                    case MessageBoxResult.Cancel:
                        break;
                }
                // This check also runs after Cancel, so the event fires whenever the user list is
                // empty, even if nothing was deleted.
                if (AppData.CurrentUserList.Count == 0)
                {
                    if (this.DisableEverythingEvent != null)
                    {
                        DisableEverythingEvent(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// The keyword is trimmed and matched as a case-sensitive substring of top-level names. For
        /// example, "abc" matches "xabcx" but not "ABC". Sub-accounts under a matching agent are
        /// listed without filtering.
        /// </summary>
        private void Button_search_Click(object sender, RoutedEventArgs e)
        {
            string keyWord = TextBox_serach.Text.Trim();
            LTreeView_User.Model = new MLocalAccountManage(keyWord);
            treeViewInitData();

        }

        /// <summary>
        /// Double-clicking a row takes the same path as the Open button, including the agent-row
        /// check.
        /// </summary>
        private void LTreeView_User_MouseDoubleClick(object s, MouseButtonEventArgs e)
        {
            if (this.LTreeView_User.SelectedItems.Count > 0)
            {
                this.Button_open_Click(this.Button_Open, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Acts only on agent rows, refreshing the token set for the agent's uuid and then
        /// reloading the tree.
        /// </summary>
        private void Button_FreshToken_Click(object sender, RoutedEventArgs e)
        {
            var treeNode = this.LTreeView_User.SelectedItem as Miredor.SoftWare.WPF.Control.ListTreeView.TreeNode;
            if (treeNode == null)
                return;
            var value = treeNode.Tag as RegValue;
            if (value != null && value.UserType == -1)
            {
                ManagerTokenFresh.FreshAgentTokenSet(value.AgentUuid);
                LTreeView_User.Model = new MLocalAccountManage();
                treeViewInitData();
            }
        }


        /// <summary>
        /// 遍历所有节点 展开第一层
        /// </summary>
        private void treeViewInitData()
        {
            // Expands only the top-level nodes that have children, so each agent shows its
            // sub-accounts right after a reload.
            foreach (var item in LTreeView_User.Nodes)
            {
                if (item.HasChildren)
                {
                    item.IsExpanded = true;
                }
            }
        }

    }
}

namespace Miredor.SoftWare.QH360.MyControl.Account
{

    /// <summary>
    /// Tree model for the account list. The root level holds agents and standalone users, and the
    /// second level holds an agent's sub-accounts. Each RegValue's UserType marks its kind: -1 is
    /// an agent, 0 a standalone user and 1 a sub-account.
    /// </summary>
    internal class MLocalAccountManage : ITreeModel
    {
        /// <summary>
        /// An empty filter keeps every row, because Contains with an empty string is always true.
        /// </summary>
        private string _filter;

        public MLocalAccountManage()
        {
            this._filter = "";
        }
        public MLocalAccountManage(string filter)
        {
            this._filter = "";
            this._filter = filter;
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public System.Collections.IEnumerable GetChildren(object parent)
        {
            if (parent == null)
            {
                BAgent agent = new BAgent();
                var lstRow = agent.GetDataRowFromFilter(null, null).ToList();
                //第一层---显示代理账号
                foreach (var row in lstRow)
                {
                    if (!row["AgentName"].ToString().Contains(this._filter))
                    {
                        continue;
                    }

                    // Agent rows take ID 0 and UserType -1. Other handlers use UserType -1 to tell
                    // agent rows from accounts.
                    var value = new RegValue();
                    value.Name = row["AgentName"].ToString();
                    value.ID = 0;
                    value.AgentUuid = row["Agent_uuid"].ToString();
                    value.UserType = -1;
                    value.AgentUser = true;
                    value.LoginDate = row["LoginDate"].ToString();
                    yield return value;
                }


                BUser user = new BUser();
                var agentFilter = "";
                // An empty filter is passed to the query, so the agent-less users are picked out
                // in memory instead. A DBNull Agent_uuid gives an empty string from ToString, so
                // it counts as having no agent.
                var lstRow2 = user.GetDataRowFromFilter(agentFilter, null).ToList();
                var lstRow2Filter = lstRow2.Where(v => string.IsNullOrEmpty(v["Agent_uuid"].ToString())).ToList();
                foreach (var row in lstRow2Filter)
                {
                    if (!row["Name"].ToString().Contains(this._filter))
                    {
                        continue;
                    }

                    var value = new RegValue();
                    value.Name = row["Name"].ToString();
                    // long.Parse throws if the ID column does not hold an integer, which ends the
                    // enumeration.
                    value.ID = long.Parse(row["ID"].ToString());
                    value.AgentUuid = row["Agent_uuid"].ToString();
                    value.UserType = 0;
                    value.AgentUser = false;
                    value.LoginDate = row["LoginDate"].ToString();
                    yield return value;
                }
            }
            else if (parent != null)
            {
                // Uses an exact type match, so anything that is not a RegValue, including a
                // subclass, yields no children.
                if (parent.GetType() != typeof(RegValue))
                {
                    yield break;
                }
                var parentValue = (RegValue)parent;
                BUser user = new BUser();
                // Doubling single quotes keeps the uuid inside the string literal of the filter
                // expression. For example, the uuid ab'c becomes Agent_uuid='ab''c', and a null
                // uuid becomes Agent_uuid=''.
                var agentFilter = string.Format("Agent_uuid='{0}'", (parentValue.AgentUuid ?? string.Empty).Replace("'", "''"));
                var lstRow = user.GetDataRowFromFilter(agentFilter, null).ToList();
                foreach (var row in lstRow)
                {
                    var value = new RegValue();
                    value.Name = row["Name"].ToString();
                    value.ID = long.Parse(row["ID"].ToString());
                    value.AgentUuid = row["Agent_uuid"].ToString();
                    // Sub-accounts get UserType 1, so the Open handler accepts them just like
                    // standalone users.
                    value.UserType = 1;
                    value.AgentUser = false;
                    value.LoginDate = row["LoginDate"].ToString();
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Only agent rows can expand. This method expects a non-null item, because GetType is
        /// called on it directly.
        /// </summary>
        public bool HasChildren(object parent)
        {
            if (parent.GetType() == typeof(RegValue))
            {
                var value = (RegValue)parent;
                if (value.AgentUser)
                    return true;
            }
            return false;

        }
    }
}
