/*
 * Checks the server for a newer build and takes the user through prompting, downloading and
 * installing it. The three entry points each fetch the reply through GetToolCheckUpdate
 * (GetLineConfig reshapes it into a config). Each applies its own filter: a new version for
 * MiredorCheckUpdate, a new version at startup or any reply from the menu for CheckUpdate, and a
 * forced update after login for NeedUpdate. Each then hands a form factory and the download URL to
 * ShowUpdate. ShowUpdate runs on the WPF dispatcher, shows the prompt and sets LineConfig.FileName
 * from the URL. It then shows the download dialog and, if the user chooses to install, starts the
 * package from LineConfig.UpdateFilePath and exits the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.Log;
using Miredor.SemPro;
using Miredor.SoftWare.QH360.Models.Model;
using Miredor.SoftWare.WPF.Control;
using static Elrotix.API.QH360.SDK.API.APITool;

namespace Miredor.SoftWare.QH360.Update
{
    /// <summary>
    /// 检查更新：向服务端读取最新版本，有新版本时提示，确认后下载更新包并安装
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// 本地版本（程序集版本的前三段）
        /// </summary>
        private static string LocalVersion
        {
            get { return typeof(UpdateManager).Assembly.GetName().Version.ToString(3); }
        }

        #region 检查
        /// <summary>
        /// 启动时的检查：只在有新版本时提示，强制更新时不能取消
        /// </summary>
        /// <param name="startup">是否启动时检查</param>
        public static void MiredorCheckUpdate(bool startup)
        {
            config line = GetLineConfig();
            // HasUpdate already holds the version comparison made in GetLineConfig, so startup
            // does not decide whether the prompt appears; it is only passed on to the form.
            if (line == null || !line.HasUpdate)
            {
                return;
            }
            ShowUpdate(() => new UpdateForm(line, LocalVersion, startup), line.UpdateZipURL);
        }

        /// <summary>
        /// 检查更新；startup 为 false（菜单）时没有新版本或检查失败也提示
        /// </summary>
        /// <param name="startup">是否启动时检查</param>
        public static void CheckUpdate(bool startup)
        {
            ToolCheckUpdate tool = GetToolCheckUpdate();
            // Null covers both a thrown exception and a reply with failures, so the menu path
            // shows the same network message for either.
            if (tool == null)
            {
                if (!startup)
                {
                    MessageDialog.Show(Application.Current.MainWindow, "检查更新失败，请检查网络");
                }
                return;
            }
            // Only the startup path filters on version; a menu check opens the form even when the
            // server version is not newer.
            if (startup && !LineConfig.hasNewVersion(tool, LocalVersion))
            {
                return;
            }
            ShowUpdate(() => new UpdateForm(tool, LocalVersion), tool.DownLoadUrl);
        }

        /// <summary>
        /// 登录后的检查（后台线程）：只在必须更新时提示
        /// </summary>
        public static void NeedUpdate()
        {
            // The request runs on a pool thread so the caller is not held up; Dispatcher.Invoke
            // inside ShowUpdate then blocks this pool thread until the dialogs close.
            ThreadPool.QueueUserWorkItem(state =>
            {
                config line = GetLineConfig();
                if (line != null && LineConfig.needUpdate(line, LocalVersion))
                {
                    ShowUpdate(() => new UpdateForm(line, LocalVersion, true), line.UpdateZipURL);
                }
            });
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 服务端发布的最新版本；网络或服务出错时为空
        /// </summary>
        private static ToolCheckUpdate GetToolCheckUpdate()
        {
            try
            {
                ToolCheckUpdate tool;
                Result result = new MyProServer().CheckUpdate(out tool);
                // Any non-null Failures, even an empty collection, discards the reply.
                return result.Failures == null ? tool : null;
            }
            catch (Exception ex)
            {
                MyLog.Windows.Print.Error("检查更新失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 最新版本转为线上配置
        /// </summary>
        private static config GetLineConfig()
        {
            ToolCheckUpdate tool = GetToolCheckUpdate();
            if (tool == null)
            {
                return null;
            }
            // NeedUpdate carries the raw force flag; LineConfig.needUpdate combines it with the
            // version check.
            return new config
            {
                VersionCode = tool.UpateVesion,
                HasUpdate = LineConfig.hasNewVersion(tool, LocalVersion),
                NeedUpdate = tool.IsForceUpdate,
                UpdateZipURL = tool.DownLoadUrl
            };
        }

        /// <summary>
        /// 在界面线程显示更新提示；选择更新时下载更新包，下载完成选择安装时运行安装包并退出
        /// </summary>
        private static void ShowUpdate(Func<UpdateForm> create, string url)
        {
            // Invoke runs the whole flow synchronously on the UI thread, which WPF requires for
            // creating and showing these windows when the caller is a pool thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                UpdateForm form = create();
                ShowDialog(form);
                if (!form.IsUpdate)
                {
                    return;
                }
                Uri uri;
                // Only an absolute URL whose path ends in a file name replaces FileName; a path of
                // /pkg/Setup_2.4.1.exe gives Setup_2.4.1.exe, while a bare host or a relative URL
                // leaves the value from the default or an earlier check.
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && Path.GetFileName(uri.LocalPath).Length > 0)
                {
                    LineConfig.FileName = Path.GetFileName(uri.LocalPath);
                }
                UpdateProgress progress = new UpdateProgress(url);
                ShowDialog(progress);
                if (!progress.Install)
                {
                    return;
                }
                try
                {
                    // UpdateFilePath is built from the FileName set above, so that assignment must
                    // come before this line.
                    Process.Start(new ProcessStartInfo(LineConfig.UpdateFilePath) { UseShellExecute = true });
                    // Exit is reached only when Process.Start returned without throwing, so a
                    // failed launch leaves the application running and shows the path instead.
                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    MyLog.Windows.Print.Error("运行更新包失败", ex);
                    MessageDialog.Show(Application.Current.MainWindow, "更新包无法运行：" + LineConfig.UpdateFilePath);
                }
            });
        }

        /// <summary>
        /// 主窗体已显示时作为父窗口（启动时的检查可能早于主窗体显示）
        /// </summary>
        private static void ShowDialog(Window window)
        {
            Window main = Application.Current.MainWindow;
            // main != window keeps a window from being made its own owner, and IsVisible skips a
            // main window that exists but has not been shown yet.
            if (main != null && main != window && main.IsVisible)
            {
                window.Owner = main;
            }
            window.ShowDialog();
        }
        #endregion
    }
}
