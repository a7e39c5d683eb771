/*
 * A dialog that reports how many keywords took part in a bid adjustment and how many succeeded or
 * failed. Its buttons close it with a DialogResult of true or false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Miredor.SoftWare.QH360.MyControl.Bidding
{
    /// <summary>
    /// MonitorMessage.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorMessage : Window
    {
        private const string _template = "本次共{0}个词参与调价 成功{1} 失败{2}。";
        public MonitorMessage()
        {
            
            InitializeComponent();
        }

        /// <summary>
        /// Safe to call from a worker thread because the label update is queued on the window's
        /// dispatcher and runs later on the UI thread. Failures are derived as count minus succeed,
        /// so 10 and 7 show 3 failed.
        /// </summary>
        public void SucceedNumber(int count, int succeed)
        {
            #region 修改状态
            this.Dispatcher.BeginInvoke(new Elrotix.Common.MyDelegate(()=> {
                this.Label_meeeage.Content = string.Format(_template,count,succeed,count-succeed);
            }));
            #endregion
        }

        /// <summary>
        /// Every button wired here needs a Tag, since ToString is called on it. A tag other than
        /// the two shown closes the window without setting DialogResult, and setting DialogResult
        /// only works when the window was opened with ShowDialog.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button _Button = (Button)sender;
            switch (_Button.Tag.ToString())
            {
                case "CONTINUE":
                    this.DialogResult = true;
                    break;
                case "GOON":
                    this.DialogResult = false;
                    break;
                default:
                    break;
            }
            this.Close();
        }
    }
}
