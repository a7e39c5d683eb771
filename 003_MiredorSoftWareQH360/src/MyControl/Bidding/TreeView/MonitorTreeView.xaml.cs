/*
 * Builds the plan and group tree for the bidding pages. Loading creates an account root of the
 * configured PriceDataType and adds each non-deleted plan of the current account as a
 * PlanViewModel, with the id as a string and the name from PlanName_EN. It binds the root's
 * children as ItemsSource, so the account node itself is never shown. SelectedItem narrows the
 * base selection to a TreeViewItemViewModel and gives null for anything else.
 */
using System.Linq;
using Elrotix.Bll;
using Elrotix.Bll.QH360;
using Elrotix.Model.Bidding;
using Elrotix.Model.Enum;
using Elrotix.Model.QH360Data;
using Elrotix.Model.TreeViewModel;
using Miredor.SoftWare.QH360.MyControl.Bidding.TreeView.ViewModels;

namespace Miredor.SoftWare.QH360.MyControl.Bidding.TreeView
{
    /// <summary>
    /// 竞价界面左侧的计划、推广组树
    /// </summary>
    public partial class MonitorTreeView : System.Windows.Controls.TreeView
    {
        public MonitorTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 推广组的来源：QH360Opt 为有竞价的推广组（竞价监控），BPrice 为账户的全部推广组（竞价优化）
        /// </summary>
        public TreeDataType PriceDataType { get; set; } = TreeDataType.QH360Opt;

        /// <summary>
        /// 选中的计划或推广组
        /// </summary>
        public new TreeViewItemViewModel SelectedItem
        {
            get { return base.SelectedItem as TreeViewItemViewModel; }
        }

        /// <summary>
        /// 载入当前账户未删除的计划，推广组在展开时载入
        /// </summary>
        public void Loading()
        {
            AccountViewModel account = new AccountViewModel(PriceDataType);
            foreach (MPlan plan in BPlan.GetListAll(AppData.GetCurrentKey(), EPlan.PlanName_EN).Where(p => p.OnlineType != (int)QH360Enum.OnlineType.删除))
            {
                account.Children.Add(new PlanViewModel(account, new PricePlanModel { PlanName = plan.PlanName_EN, Uuid = plan.PlanId.ToString() }, PriceDataType));
            }
            ItemsSource = account.Children;
        }
    }
}
