using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Elrotix.Bll;
using Elrotix.Bll.Bidding;
using Elrotix.Common.Extensions;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Miredor.BLL;
using Telerik.Windows.Controls;

namespace Miredor.SoftWare.WPF.Control.QH360.View.Report
{
    /// <summary>
    /// 竞价报告：当前账户各关键词的竞价结果，每次显示时从本地库读取
    /// </summary>
    public class ReportControl : UserControl
    {
        private static readonly string[] Postions = { "无排名", "左侧", "右侧" };
        private ZoomRadGridView DataGrid_Report;
        private RecordCount Record_Count;

        public ReportControl()
        {
            DataGrid_Report = new ZoomRadGridView { IsReadOnly = true };
            string[] names = { "关键词", "Keyword", "竞价模式", "Ways", "当前排名", "CurrentRank", "位置", "Postion", "当前出价", "CurrentPrice", "竞价状态", "Status", "开启/暂停", "Pause" };
            for (int i = 0; i < names.Length; i += 2)
            {
                DataGrid_Report.Columns.Add(new GridViewDataColumn { Header = names[i], DataMemberBinding = new Binding(names[i + 1]) });
            }
            Record_Count = new RecordCount { RecordLabelStr = "竞价报告：共", TotalCountUnitLabelStr = "个关键词" };
            DockPanel root = new DockPanel();
            DockPanel.SetDock(Record_Count, Dock.Top);
            root.Children.Add(Record_Count);
            root.Children.Add(DataGrid_Report);
            this.Content = root;
            this.IsVisibleChanged += (d, e) =>
            {
                if (this.IsVisible)
                {
                    LoadData();
                }
            };
        }

        private void LoadData()
        {
            if (AppGlobal.CurrentUser == null)
            {
                DataGrid_Report.ItemsSource = null;
                return;
            }
            var rows = LocalDB.Query(BBidding.Table(BBidding.BiddingKey), LocalDB.Where(EBidding.AccountID, AppGlobal.CurrentUser.AccountID),
                    new System.Collections.Generic.List<SqlSort> { new SqlSort { ColumnName = EBidding.Keyword.ToString(), Order = Order.ASC } })
                .Select(LocalDB.ToModel<MBidding>)
                .Select(m => new
                {
                    m.Keyword,
                    Ways = m.Ways.GetAttachBinderData(),
                    m.CurrentRank,
                    Postion = Postions[m.CurrentPostion >= 0 && m.CurrentPostion < Postions.Length ? m.CurrentPostion : 0],
                    m.CurrentPrice,
                    Status = m.BiddingStatus.GetAttachBinderData(),
                    Pause = m.BiddingPause.GetAttachBinderData()
                })
                .ToList();
            DataGrid_Report.ItemsSource = rows;
            Record_Count.RecordCountTextStr = rows.Count.ToString();
        }
    }
}
