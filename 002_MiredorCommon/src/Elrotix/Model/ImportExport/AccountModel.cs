/*
 * Builds the checkbox tree for export, from account to plan to group. Setting IsChecked on an
 * account or plan pushes the value down to its current children. CheckState on the account reads
 * the state back up by counting leaves: each group, and each plan that has no groups. Nothing
 * flows upward, so checking a group leaves its plan's flag unchanged, and Parent links are set by
 * whoever fills Children. Every level starts checked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Elrotix.Model.Enum.Base;

namespace Elrotix.Model.ImportExport
{
    /// <summary>
    /// 导入导出的列：CSV 标题与表的列
    /// </summary>
    public class ColumnItem
    {
        /// <summary>
        /// CSV 标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 表的列名
        /// </summary>
        public string ColumnName { get; set; }
    }

    /// <summary>
    /// 导出树的账户。勾选状态由推广组（没有推广组的计划按计划本身）汇总。
    /// </summary>
    public class AccountModel
    {
        private bool isChecked = true;

        public AccountModel()
        {
            Children = new List<PlanModel>();
        }

        public string DisplayName { get; set; }

        public string UUID { get; set; }

        public bool IsSelected { get; set; }

        public bool IsExpanded { get; set; }

        public List<PlanModel> Children { get; private set; }

        /// <summary>
        /// 勾选，同时勾选或取消全部计划
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                // Only plans already in Children are changed; plans added later keep their own
                // default of true.
                foreach (PlanModel plan in Children)
                {
                    plan.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// Computed on each read and never announced; AccountModel has no PropertyChanged event.
        /// </summary>
        public CheckBoxState CheckState
        {
            get
            {
                // Example: plan A has groups g1 checked and g2 unchecked, and plan B has no groups
                // and is checked. That gives all 3 and checkedCount 2, so MIDDLE. No plans gives 0
                // and 0, so UnChecked.
                int all = 0;
                int checkedCount = 0;
                foreach (PlanModel plan in Children)
                {
                    // A plan with groups is counted only through its groups; its own flag is then
                    // ignored.
                    if (plan.Children.Count == 0)
                    {
                        all++;
                        checkedCount += plan.IsChecked ? 1 : 0;
                    }
                    foreach (GroupModel group in plan.Children)
                    {
                        all++;
                        checkedCount += group.IsChecked ? 1 : 0;
                    }
                }
                if (checkedCount == 0)
                {
                    return CheckBoxState.UnChecked;
                }
                return checkedCount == all ? CheckBoxState.Selected : CheckBoxState.MIDDLE;
            }
        }
    }

    /// <summary>
    /// 导出树的计划
    /// </summary>
    public class PlanModel : INotifyPropertyChanged
    {
        private bool isChecked = true;

        public PlanModel()
        {
            Children = new List<GroupModel>();
        }

        public string DisplayName { get; set; }

        public string UUID { get; set; }

        public AccountModel Parent { get; set; }

        public List<GroupModel> Children { get; private set; }

        /// <summary>
        /// 勾选，同时勾选或取消全部推广组
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                foreach (GroupModel group in Children)
                {
                    group.IsChecked = value;
                }
                // Raised after the groups are set, so each group has already raised its own event.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// 导出树的推广组
    /// </summary>
    public class GroupModel : INotifyPropertyChanged
    {
        private bool isChecked;

        public GroupModel()
        {
            // Goes through the setter, but no handler can be attached yet, so only the field
            // changes.
            IsChecked = true;
        }

        public string DisplayName { get; set; }

        public string UUID { get; set; }

        public PlanModel Parent { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
