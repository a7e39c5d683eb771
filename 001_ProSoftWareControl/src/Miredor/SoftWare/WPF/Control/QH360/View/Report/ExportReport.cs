using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Elrotix.Bll;
using Elrotix.Bll.QH360;
using Elrotix.Model.Enum.Base;
using Elrotix.Model.ImportExport;

namespace Miredor.SoftWare.WPF.Control.QH360.View.Report
{
    /// <summary>
    /// 导出报表对话框：报告级别（关键词级别即细分到关键词）、时段、是否每天一行，和勾选要导出的计划、推广组
    /// </summary>
    public class ExportReport : ReportSet
    {
        private CheckBox CheckBox_ADay;
        /// <summary>
        /// 树上的勾选框和它的状态（推广组汇总到计划和账户，部分勾选为 null）
        /// </summary>
        private List<KeyValuePair<CheckBox, Func<bool?>>> checks = new List<KeyValuePair<CheckBox, Func<bool?>>>();

        public ExportReport()
        {
            this.Title = "导出报表";
            AccountTree = BPlan.GetAccountTree(AppData.GetCurrentKey(), AppData.GetCurrentUser());
            CheckBox_ADay = new CheckBox { Content = "每天一行", Margin = new Thickness(80, 4, 0, 8) };
            Panel_Body.Children.Add(CheckBox_ADay);

            TreeViewItem account = Item(AccountTree.DisplayName, () => Part(AccountTree.CheckState == CheckBoxState.Selected ? 1 : AccountTree.CheckState == CheckBoxState.UnChecked ? 0 : -1, 1), v => AccountTree.IsChecked = v);
            foreach (PlanModel plan in AccountTree.Children)
            {
                TreeViewItem planItem = Item(plan.DisplayName, () => plan.Children.Count == 0 ? plan.IsChecked : Part(plan.Children.Count(g => g.IsChecked), plan.Children.Count), v => plan.IsChecked = v);
                foreach (GroupModel group in plan.Children)
                {
                    planItem.Items.Add(Item(group.DisplayName, () => group.IsChecked, v => group.IsChecked = v));
                }
                account.Items.Add(planItem);
            }
            account.IsExpanded = true;
            TreeView tree = new TreeView { Height = 260 };
            tree.Items.Add(account);
            Panel_Body.Children.Add(tree);
        }

        public AccountModel AccountTree { get; private set; }

        public bool IsExportKeyword
        {
            get { return ReportType == (int)BPromotion.ReportType.关键词; }
        }

        public bool IsExportADay
        {
            get { return CheckBox_ADay.IsChecked == true; }
        }

        public int SelectedReportType
        {
            get { return ReportType; }
        }

        protected override string Check()
        {
            return AccountTree.CheckState == CheckBoxState.UnChecked ? "没有节点被选中" : base.Check();
        }

        /// <summary>
        /// 一个勾选框节点：点击时改实体（计划、账户会带上其下的），再按实体刷新全部勾选框
        /// </summary>
        private TreeViewItem Item(string text, Func<bool?> state, Action<bool> set)
        {
            CheckBox box = new CheckBox { Content = text, IsChecked = state() };
            box.Click += (d, e) =>
            {
                set(box.IsChecked == true);
                foreach (KeyValuePair<CheckBox, Func<bool?>> check in checks)
                {
                    check.Key.IsChecked = check.Value();
                }
            };
            checks.Add(new KeyValuePair<CheckBox, Func<bool?>>(box, state));
            return new TreeViewItem { Header = box };
        }

        private static bool? Part(int count, int all)
        {
            return count == 0 ? false : count == all ? true : (bool?)null;
        }
    }
}
