/*
 * One row of the bidding monitor list, copying task and bidding fields into a single bindable
 * object. Only IsChecked, BiddingPause and BiddingStatus raise PropertyChanged, and they raise it
 * on every set, even when the value is the same. The other properties are plain and give bound
 * views no notice when they change.
 */
using System.ComponentModel;

namespace Elrotix.Model.Bidding
{
    /// <summary>
    /// 竞价监控列表的一行：任务与它的竞价
    /// </summary>
    public class MTaskAll : INotifyPropertyChanged
    {
        private bool isChecked;
        private EBiddingPause biddingPause;
        private EBiddingStatus biddingStatus;

        /// <summary>
        /// 勾选，与列表的选中同步
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                // Raised without comparing to the old value, so repeated sets still notify.
                OnPropertyChanged("IsChecked");
            }
        }

        public string Taskuuid { get; set; }

        public string Biddinguuid { get; set; }

        public string ServiceId { get; set; }

        public long CampaignId { get; set; }

        public long GroupId { get; set; }

        public long KeywordId { get; set; }

        public string Keyword { get; set; }

        public EBiddingWays Ways { get; set; }

        /// <summary>
        /// 竞价线程运行后更新
        /// </summary>
        public EBiddingPause BiddingPause
        {
            get { return biddingPause; }
            set
            {
                biddingPause = value;
                OnPropertyChanged("BiddingPause");
            }
        }

        public EBiddingStatus BiddingStatus
        {
            get { return biddingStatus; }
            set
            {
                biddingStatus = value;
                OnPropertyChanged("BiddingStatus");
            }
        }

        /// <summary>
        /// Plain auto-property: changes to rank, position and price raise no event.
        /// </summary>
        public int CurrentPostion { get; set; }

        public int CurrentRank { get; set; }

        public double CurrentPrice { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                // The name string must match the property name for bindings to react.
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
