/*
 * Runs a login for a 360 account from a two-tab window, where one tab is for a direct client
 * account and the other for an agent account. The click handler checks the input on the UI thread
 * and then starts a BackgroundWorker that runs Login, which signs in through the SDK with the app
 * credentials from the token config. Login then picks a login token, resolves the numeric account
 * ID and registers the result with the client user manager. For an agent, it also registers an
 * Agent record and every sub-account, and it starts token sync for each stored user. Login sets
 * _isLoginSeccess only at the very end, and the completed handler reads it to decide whether to
 * close the window with DialogResult true.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using Elrotix.API.QH360.SDK.API;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Bll;
using Elrotix.Common;
using Elrotix.Log;
using Miredor.BLL.ConfigDB;
using Miredor.Model;
using Miredor.Model.ConfigDB;
using Miredor.SemPro.Token;
using Miredor.SoftWare.WPF.Control;
using Miredor.SoftWare.WPF.Control.UserWindow;
using Encryptor = Elrotix.Common.Encryptor;

#endregion

namespace Miredor.SoftWare.QH360.MyControl.Account
{
	public partial class LoginWindow : FixedWindow
	{
		/// <summary>
		/// Runs Login off the UI thread; progress reports are used only as a signal to swap the
		/// login buttons for the wait buttons.
		/// </summary>
		private BackgroundWorker _backgroundWorker;

		/// <summary>
		/// Set from the active tab's boxes by Button_login_Click before the worker starts, and read
		/// by Login on the worker thread.
		/// </summary>
		private string _username;
		private string _password;
		private string _tempUrl;
		/// <summary>
		/// Set to true only as the last step of a successful Login; nothing in this class resets
		/// it.
		/// </summary>
		private bool _isLoginSeccess;
		private CookieCollection _cookieCollection = new CookieCollection();
		/// <summary>
		/// False while the client tab is selected and true for the agent tab; it decides which
		/// boxes are read and whether managerLogin or clientLogin is called.
		/// </summary>
		private bool _isAgentUser;
		
		/// <summary>
		/// When true, the click handler rejects names already stored, and an agent login takes the
		/// first sub-account; when false, the agent login searches for the sub-account whose uid
		/// matches UserValue.ID.
		/// </summary>
		public bool IsAddNew;
		public RegValue UserValue;

		ModelUser _user360;

		/// <summary>
		/// Wires the worker handlers before any click can start it, and shows only the login
		/// buttons at first.
		/// </summary>
		public LoginWindow()
		{
			this._backgroundWorker = new BackgroundWorker();
			this.InitializeComponent();
			this._backgroundWorker.ProgressChanged += backgroundWorker_ProgressChanged;
			this._backgroundWorker.DoWork += backgroundWorker_DoWork;
			this._backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
			this._backgroundWorker.WorkerSupportsCancellation = true;
			this._backgroundWorker.WorkerReportsProgress = true;
			Button_Wait.Visibility = Visibility.Hidden;
			Button_login.Visibility = Visibility.Visible;
			Button_Wait_Agent.Visibility = Visibility.Hidden;
			Button_login_Agent.Visibility = Visibility.Visible;
			this.tabUserLogin.SelectionChanged += TabUserLogin_SelectionChanged;
		}

		private void TabUserLogin_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (this.tabUser.IsSelected)
			{
				this._isAgentUser = false;
			}
			else
			{
				this._isAgentUser = true;
			}
			// For an existing agent-type account, switching tabs refills the client name box with
			// its name and locks it.
			if (UserValue != null && UserValue.UserType == 1)
			{
				TextBox_Username.Text = UserValue.Name;
				TextBox_Username.IsReadOnly = true;
			}
		}


		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			Login();
		}


		/// <summary>
		/// Raised by ReportProgress(0) at the start of Login and handled on the UI thread, because
		/// the worker was created there.
		/// </summary>
		private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Button_login.Visibility = Visibility.Hidden;
			Button_Wait.Visibility = Visibility.Visible;
			Button_Wait.IsEnabled = false;
			Button_login_Agent.Visibility = Visibility.Hidden;
			Button_Wait_Agent.Visibility = Visibility.Visible;
			Button_Wait_Agent.IsEnabled = false;
		}

		/// <summary>
		/// Restores the buttons after every run, failed or not; the window closes only when Login
		/// reached its final step.
		/// </summary>
		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			Button_login.IsEnabled = true;
			Button_Wait.Visibility = Visibility.Hidden;
			Button_login.Visibility = Visibility.Visible;
			Button_login_Agent.IsEnabled = true;
			Button_Wait_Agent.Visibility = Visibility.Hidden;
			Button_login_Agent.Visibility = Visibility.Visible;
			if (this._isLoginSeccess)
			{
				Grid_Login.Visibility = Visibility.Hidden;
				DialogResult = true;
				this.Close();
			}
		}

		private void Login()
		{
			try
			{
				// Swaps the buttons before any network call is made.
				this._backgroundWorker.ReportProgress(0);
				ModelUser user360 = new ModelUser();
				string appKey = Elrotix.Bll.AppData.TokenConfig.AppKey;
				string appSecretID = Elrotix.Bll.AppData.TokenConfig.AppSecretID;
				string appId = Elrotix.Bll.AppData.TokenConfig.AppId;
				string AccessToken = string.Empty;
				string sessionToken = string.Empty;
				long QHUserId = 0;

				APIAccount account = new APIAccount();

				account.AuthHeader = new PostHeaders
				{
					apiKey = appKey,
					apiSecretID = appSecretID,
					appId = appId
				};
				Result result = null;
				List<LoginToken> QHUserLoginList = null;
				Elrotix.API.QH360.SDK.Model.LoginToken loginToken = null;
				// An agent login returns a list of sub-account tokens, while a client login
				// returns a single token.
				if (_isAgentUser)
				{
					result = account.managerLogin(_username, _password, out QHUserLoginList);
				}
				else
				{
					result = account.clientLogin(_username, _password, out loginToken);
				}
				// A non-null Failures counts as a failure even when it is empty; resultNo then
				// stays 0 and the default message is shown.
				if (result.Failures != null)
				{
					var Failures = result.Failures;
					long resultNo = 0;
					
					if (Failures != null && Failures.Length > 0)
					{
						// Only the first failure code chooses the message.
						resultNo = Failures[0].code;
					}
					string errorMsg = string.Empty;
					switch (resultNo)
					{ 
						case 70001:
							errorMsg = "账号或密码错误";
							break;
						case 70002:
							errorMsg = "账号small或密码错误";
							// The worker thread cannot touch controls, so clearing and refocusing
							// the password box is posted to the dispatcher.
							App.Current.Dispatcher.BeginInvoke(new MyDelegate(delegate()
							{
								TextBox_Password.Password = string.Empty;
								TextBox_Password.Focus();
							}), null);
							break;
						default:
							errorMsg = "账号或密码错误";
							break;
					
					
					}

					MessageDialog.Show(errorMsg, "登录失败", MessageBoxButton.OK);
					return;
				}
				if (_isAgentUser)
				{
					if (QHUserLoginList == null || QHUserLoginList.Count <= 0)
					{
						string error = "代理下没有子账户";
						MessageDialog.Show(error, "登录失败", MessageBoxButton.OK);
						return;
					}
					if (IsAddNew)
					{
						//新增账户
						loginToken = QHUserLoginList[0];
						
					}
					else
					{
						// Compares the uid string with the text form of UserValue.ID, so an ID of
						// 12345 matches a uid of "12345".
						loginToken = QHUserLoginList.FirstOrDefault(p => p.uid.Equals(UserValue.ID.ToString()));
					}
					if (loginToken == null)
					{
						string error = "账户没找到";
						MessageDialog.Show(error, "登录失败", MessageBoxButton.OK);
						return;
					}
					// A uid that is not numeric throws here, and the general handler below shows
					// that exception's message.
					QHUserId = long.Parse(loginToken.uid);
					AccessToken = loginToken.accessToken;
					sessionToken = loginToken.sessionToken;
					user360.ConfigUser.UserType = 1;
					user360.UserName = loginToken.userName;
				}
				else
				{
					if (loginToken == null)
					{
						MessageDialog.Show("账户没找到", "登录失败", MessageBoxButton.OK);
						return;
					}
					AccessToken = loginToken.accessToken;
					sessionToken = loginToken.sessionToken;
					// Attaches the client tokens so that getInfo is authenticated; the account ID
					// comes from that info, not from the token.
					account.AuthHeader.accessToken = AccessToken;
					account.AuthHeader.sessionToken = sessionToken;
					MAccountInfo mInfo = null;
					account.getInfo(out mInfo);
					// Missing info and a uid of 0 both leave the ID at 0, which is rejected below.
					if (mInfo == null || mInfo.uid == 0)
					{
						QHUserId = 0;
					}
					else
					{
						QHUserId = mInfo.uid;
					}
					user360.ConfigUser.UserType = 0;
					user360.UserName = _username;
					// Only client accounts keep a password, stored with MyEncryption; InitUserInfo
					// reverses it with MyDecryption to prefill the box.
					user360.Password = Elrotix.Common.Encryptor.MyEncryption(_password);
				}
				if (QHUserId == 0)
				{
					MessageDialog.Show("360接口出错，没有找到ID", "登录失败", MessageBoxButton.OK);
					return;
				}
				user360.AccountID = QHUserId;
				user360.AccessToken = AccessToken;
				user360.SessionToken = sessionToken;

				// Each login gets a fresh GUID, and UserUuid mirrors it.
				user360.Accountuuid = MyTools.NewGuid();
				user360.NetWork = NetWork.QiHu360;
				user360.ConfigUser.CreateTime = DateTime.Now;
				user360.ConfigUser.LoginNumber = 0;
				user360.ConfigUser.LoginTime = DateTime.Now;
				user360.ConfigUser.PlatformType = NetWork.QiHu360;
				user360.ConfigUser.UserUuid = user360.Accountuuid;
				user360.ConfigUser.Use = ConfigDBEnum.UseType.YES;
				if (_isAgentUser)
				{
					// AddAgentUser takes the agent by ref, and its AgentUuid is read after the
					// call to link user360 and every sub-account to it.
					Agent agent = new Agent();
					agent.AgentName = _username;
					agent.CreateTime = DateTime.Now;
					agent.LoginNumber = 0;
					agent.LoginTime = DateTime.Now;
					AppData.QH360ClientUserManag.AddAgentUser(ref agent);
					user360.ConfigUser.AgentUuid = agent.AgentUuid;
					user360.Agentname = _username;
					// Every sub-account is stored as its own ModelUser, but only the one whose ID
					// matches the chosen token is marked in use. In this path user360 is not
					// passed to AddUser.
					foreach (LoginToken temp in QHUserLoginList)
					{
						ModelUser temp_User = new ModelUser();
						long accountId = long.Parse(temp.uid);
						temp_User.Accountuuid = MyTools.NewGuid();
						temp_User.NetWork = NetWork.QiHu360;
						temp_User.ConfigUser.CreateTime = DateTime.Now;
						temp_User.ConfigUser.LoginNumber = 0;
						temp_User.ConfigUser.LoginTime = DateTime.Now;
						temp_User.ConfigUser.PlatformType = NetWork.QiHu360;
						temp_User.ConfigUser.UserUuid = temp_User.Accountuuid;
						temp_User.AccountID = accountId;
						temp_User.UserName = temp.userName;
						temp_User.AccessToken = temp.accessToken;
						temp_User.SessionToken = temp.sessionToken;
						temp_User.ConfigUser.UserType = 1;
						temp_User.ConfigUser.AgentUuid = agent.AgentUuid;
						temp_User.Agentname = _username;
						if(user360.AccountID==accountId)
						{
							temp_User.ConfigUser.Use = ConfigDBEnum.UseType.YES;
						}else
						{
							temp_User.ConfigUser.Use = ConfigDBEnum.UseType.NO;
						}
						AppData.QH360ClientUserManag.AddUser(temp_User);
						// Starts token sync for each stored user with the app key and secret.
						QH360TokenManager.AsyncSetProSeverAccessToken(temp_User, appKey, appSecretID);
					}
				}
				else
				{
					AppData.QH360ClientUserManag.AddUser(user360);
					QH360TokenManager.AsyncSetProSeverAccessToken(user360, appKey, appSecretID);
				}
				// Always receives user360, even in the agent path, where the stored copy is the
				// matching sub-account object.
				AppData.QH360ClientUserManag.setFirst(user360);
				this._isLoginSeccess = true;
			}
			catch (WebException we)
			{
				// Both handlers log the error and leave _isLoginSeccess false, so the window stays
				// open for another try.
				MyLog.Windows.Print.Error("登录异常--", we);
				MessageDialog.Show("登录异常，可能是网络出错", "登录失败", MessageBoxButton.OK);
			}
			catch (Exception ex)
			{
				MyLog.Windows.Print.Error(ex);
				MessageDialog.Show(ex.Message, "登录失败", MessageBoxButton.OK);
			}
		}

		public ModelUser User360
		{

			get { return _user360; }
			set { _user360 = value; }
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			string account = string.Empty;
		}

		private void Button_login_Click(object sender, RoutedEventArgs e)
		{
			// Guards against starting the worker twice, because pressing Enter in the password box
			// calls this handler directly.
			if (!this.Button_login.IsEnabled)
			{
				return;
			}
			if (_isAgentUser)
			{
				// Removes ASCII spaces and ideographic full-width spaces anywhere in the name, not
				// only at the ends, so "ab c" becomes "abc".
				this._username = this.TextBox_Username_Agent.Text.Replace(" ", "").Replace("　", "").Trim();
				this._password = this.TextBox_Password_Agent.Password;
			}
			else
			{
				this._username = this.TextBox_Username.Text.Replace(" ", "").Replace("　", "").Trim();
				this._password = this.TextBox_Password.Password;
			}
			if (string.IsNullOrEmpty(this._username))
			{
				MessageDialog.Show("账户名能为空.", "登录出错", MessageBoxButton.OK);
				if (_isAgentUser)
				{
					this.TextBox_Username_Agent.Focus();
				}
				else
				{
					this.TextBox_Username.Focus();
				}
				return;
			}
			if (string.IsNullOrEmpty(this._password))
			{
				MessageDialog.Show("密码不能为空.", "登录出错", MessageBoxButton.OK);
				if (_isAgentUser)
				{
					this.TextBox_Password_Agent.Focus();
				}
				else
				{
					this.TextBox_Password.Focus();
				}
				return;
			}
			// Single quotes are doubled to keep the filter expression valid, so a name such as
			// O'Neil is matched as O''Neil.
			if (IsAddNew)
			{
				bool isFind = false;
				if (_isAgentUser)
				{
					BAgent bllAgent = new BAgent();
					var s = string.Format("AgentName='{0}'", this._username.Replace("'", "''"));
					var dataRows = bllAgent.GetDataRowFromFilter(s).ToList();
					if (dataRows != null && dataRows.Count > 0)
					{
						isFind = true;
						TextBox_Username_Agent.Focus();
					}
				}
				else
				{
					BUser bllUser = new BUser();
					string filter = string.Format("Name='{0}'", this._username.Replace("'", "''"));
					var dataRow = bllUser.GetDataRowFromFilter(filter, "");
					if (dataRow != null && dataRow.Length > 0)
					{
						isFind = true;
						TextBox_Username.Focus();
					}
				}
				
				if (isFind)
				{
					MessageDialog.Show("该用户已添加过", "警告", MessageBoxButton.OK);
					return;
				}
			}
			// Disabled here and re-enabled in the completed handler, so repeated clicks are
			// ignored while a login runs.
			this.Button_login.IsEnabled = false;
			this._backgroundWorker.RunWorkerAsync();
		}

		private void TextBox_Password_KeyUp(object sender, KeyEventArgs e)
		{
			// Pressing Enter in the password box submits as if the button were clicked, passing
			// null event args.
			if (e.Key == Key.Return)
			{
				this.Button_login.Focus();
				this.Button_login_Click(this.Button_login, null);
			}
		}

		private void TextBox_Username_KeyUp(object sender, KeyEventArgs e)
		{
			// Pressing Enter moves focus to the password box of the active tab.
			if (e.Key == Key.Return)
			{
				if (_isAgentUser)
				{
					this.TextBox_Password_Agent.Focus();
				}
				else
				{
					this.TextBox_Password.Focus();
				}
			}
		}

		/// <summary>
		/// Prefills the window for re-login of an existing account. Type 0 locks the client tab and
		/// name, and restores the password from the in-memory user with the same AccountID. Any
		/// other type opens the agent tab and looks up the agent name by its uuid.
		/// </summary>
		public void InitUserInfo(RegValue userValue)
		{
			if (userValue.UserType == 0)
			{
				this.tabUser.IsSelected = true;
				this.tabAgent.IsEnabled = false;
				this.TextBox_Username.Text = userValue.Name;
				this.TextBox_Username.IsReadOnly = true;
				ModelUser user = Miredor.BLL.AppGlobal.CurrentUserList.FirstOrDefault(b => b.AccountID.Equals(userValue.ID));
				if (user != null)
				{
					this.TextBox_Password.Password = Encryptor.MyDecryption(user.Password);
				}
			}
			else
			{
				this.tabAgent.IsEnabled = true;
				this.tabAgent.IsSelected = true;
				string agentName = "";
				string agentUuid = userValue.AgentUuid;
				BAgent bllAgent = new BAgent();
				var s = string.Format("Agent_uuid='{0}'", agentUuid);
				var dataRows = bllAgent.GetDataRowFromFilter(s).ToList();
				// When no row matches, the agent name box is set to empty.
				if (dataRows != null && dataRows.Count > 0)
				{
					agentName = dataRows[0]["AgentName"].ToString();
				}
                this.TextBox_Username_Agent.Text = agentName;
			}
			
		}
	}
}
