/*
 * Downloads an update file to LineConfig.UpdateFilePath in a window that shows progress and lets
 * the user install, retry or close. DownloadFile resets the buttons and starts a background thread
 * running ThreadCall, which calls DownloadFileUseAsyncState and then updates the window through
 * the dispatcher. That method chains asynchronous 1024-byte reads through DownReadCallBack, which
 * writes each chunk to the file and signals the events the download thread waits on. Isnet is
 * shared by the thread and the callback and decides whether the download counts as a success.
 * Install reports whether the window was closed through the install button.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Elrotix.Common;
using Miredor.SoftWare.WPF.Control.UserWindow;

namespace Miredor.SoftWare.QH360.Update
{
    /// <summary>
    /// UpdateProgress.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateProgress : FixedWindow
    {
        private string DownloadUrl = "";
        private Boolean Isnet = true;
        private string ProgressLabelText = "";
        private AsyncState MyState;
        private Thread MyThread;
        /// <summary>
        /// True only after the install button closed the window; DownloadFile resets it to false.
        /// </summary>
        public Boolean Install { set; get; }
        public UpdateProgress()
        {
            DownloadUrl = "";
            Isnet = true;
            ProgressLabelText = "";
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor sets the download URL; the parameterless one leaves it empty.
        /// </summary>
        public UpdateProgress(string url)
        {
            DownloadUrl = "";
            Isnet = true;
            ProgressLabelText = "";
            DownloadUrl = url;
            InitializeComponent();
            label_DownloadHeader.Content = Elrotix.Common.OEMConfig.ConfigInfo.SystemTitle + "自动升级";
            DownloadHeader.Background = TryFindResource("UpdateHead") as ImageBrush;

        }


        #region 下载文件


        private void DownloadFile(object sender, RoutedEventArgs e)
        {
            Isnet = true;
            Install = false;
            ProgressLabel.Content = "正在下载...";
            ProgressLabelText = ProgressLabel.Content.ToString();
            ReTryButton.Visibility = Visibility.Hidden;
            CloseButton.Visibility = Visibility.Hidden;
            // The install button stays visible but disabled until ThreadCall enables it after a
            // successful download.
            InstallButton.Visibility = Visibility.Visible;

            InstallButton.IsEnabled = false;
            ProgressBox.Text += "开始更新...\r\n来源地址：" + DownloadUrl + "\r\n";
            DownloadHeader.Background = TryFindResource("UpdateHead_Installing") as ImageBrush;

            MyThread = new Thread(new ParameterizedThreadStart(ThreadCall));
            // 后台线程：关闭程序时不必等下载结束
            MyThread.IsBackground = true;
            MyThread.Start("");
        }


        private void ThreadCall(object obj)
        {
            var path = LineConfig.UpdateFilePath;
            // Runs on the background thread, so every control change below goes through
            // Dispatcher.Invoke.
            if (DownloadFileUseAsyncState(DownloadUrl, path))
            {
                InstallButton.Dispatcher.Invoke(new MyDelegate(delegate
                                                               {
                                                                   InstallButton.IsEnabled = true;
                                                                   ProgressBox.Text += "....下载完成....\r\n";
                                                               }));
            }
            else
            {
                // On failure the install button is hidden and the retry and close buttons are
                // shown; retry calls DownloadFile again.
                ProgressLabel.Dispatcher.Invoke(new MyDelegate(delegate
                                                               {
                                                                   ProgressLabel.Content = "下载失败！";
                                                                   ProgressBox.Text += "....下载失败....\r\n";
                                                                   DownloadHeader.Background = TryFindResource("UpdateHead_Fail") as ImageBrush;
                                                                   InstallButton.Visibility = Visibility.Hidden;
                                                                   ReTryButton.Visibility = Visibility.Visible;
                                                                   CloseButton.Visibility = Visibility.Visible;
                                                               }));
            }
        }



        private bool DownloadFileUseAsyncState(string downloadUrl, string filePath)
        {
            try
            {
                var myReq = (HttpWebRequest)HttpWebRequest.Create(downloadUrl);

                // GetResponse blocks this thread until the response arrives; only the body is read
                // asynchronously.
                var result = (HttpWebResponse)myReq.GetResponse();
                long totalBytes = result.ContentLength;
                Progress.Dispatcher.Invoke(new MyDelegate(delegate
                {
                    // The bar's maximum is the Content-Length, so Value counts bytes written.
                    Progress.Maximum = Convert.ToInt32(totalBytes);
                    Progress.Value = 0;
                }));
                using (var stream = result.GetResponseStream())
                {

                    using (var fileStream = new FileStream(filePath, FileMode.Create))
                    {
                        MyState = new AsyncState();
                        MyState.FileStream = fileStream;
                        MyState.HttpStream = stream;
                        MyState.BufferSize = 1024;
                        MyState.Buffer = new byte[MyState.BufferSize];
                        MyState.CompleteHandle = new AutoResetEvent(false);
                        MyState.ReadHandle = new AutoResetEvent(false);
                        // The first read starts here, and each callback starts the next one until
                        // the stream returns zero bytes.
                        MyState.HttpStream.BeginRead(MyState.Buffer, 0, MyState.BufferSize, new AsyncCallback(DownReadCallBack), MyState);
                        // 每读到一块 ReadHandle 发一次信号，两分钟没有信号就算断网
                        int signaled;
                        // WaitAny returns 1 for a read and loops again, returns 0 once reading has
                        // ended, or returns WaitHandle.WaitTimeout when the timeout passes.
                        while ((signaled = WaitHandle.WaitAny(new WaitHandle[] { MyState.CompleteHandle, MyState.ReadHandle }, new TimeSpan(0, 2, 0))) == 1) { }
                        // 读取回调出错时 Isnet 已置为 false
                        Isnet = Isnet && signaled == 0;
                    }
                }
                myReq.Abort();
                // Success requires Isnet to still be true and the file to be present at the target
                // path.
                if (Isnet && File.Exists(filePath))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            return false;
        }

        private void DownReadCallBack(IAsyncResult ar)
        {
            try
            {
                var state = ar.AsyncState as AsyncState;
                // EndRead returns the number of bytes received, or 0 at the end of the stream.
                int readCn = state.HttpStream.EndRead(ar);
                // ReadHandle is set before writing, so the waiting thread's timeout restarts on
                // every received chunk.
                state.ReadHandle.Set();
                if (readCn > 0)
                {
                    state.FileStream.Write(state.Buffer, 0, readCn);
                    Progress.Dispatcher.Invoke(new MyDelegate(delegate
                    {
                        Progress.Value += readCn;
                        if (Progress.Value == Progress.Maximum)
                        {
                            state.ReadHandle.Set();
                        }
                        // The percentage is bytes so far times 100 divided by the total, so 512 of
                        // 2048 bytes shows 25%.
                        ProgressLabel.Content = ProgressLabelText + Convert.ToInt32((Progress.Value*100)/Progress.Maximum) + "%";
                    }));
                }
                if (readCn == 0)
                {
                    state.CompleteHandle.Set();
                }
                else
                {


                    // The buffer is cleared before the next read; only the first readCn bytes of
                    // it were written.
                    Array.Clear(state.Buffer, 0, state.BufferSize);
                    // 已缓冲的读取会同步完成、当场调用回调：放到线程池里开始，回调就不会一层套一层
                    ThreadPool.QueueUserWorkItem(o => state.HttpStream.BeginRead(state.Buffer, 0, state.BufferSize, new AsyncCallback(DownReadCallBack), state));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // 读取或写入出错（如窗口关闭后写入已关闭的文件）：下载失败，不再等待
                Isnet = false;
                ((AsyncState)ar.AsyncState).CompleteHandle.Set();
            }
        }

        #endregion

        /// <summary>
        /// Records the install choice and closes the window; the window itself does not run the
        /// installer.
        /// </summary>
        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            Install = true;
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ReTryButton_Click(object sender, RoutedEventArgs e)
        {
            DownloadFile(sender, e);
        }

        /// <summary>
        /// Flushes and closes the file if it is still writable; a download still running then fails
        /// through the callback's error path.
        /// </summary>
        private void FixedWindow_Closed(object sender, EventArgs e)
        {
            if (MyState != null && MyState.FileStream != null && MyState.FileStream.CanWrite)
            {
                MyState.FileStream.Flush();
                MyState.FileStream.Close();
                MyState.FileStream.Dispose();
            }
        }
    }
}
