/*
 * Wraps one price group in the bidding tree and keeps its check box in step with the parent plan.
 * The group's name and id are read from and written to the wrapped PriceGroupModel. Setting the
 * group's CheckState recomputes the parent PlanViewModel's CheckState from all of the plan's
 * groups. A uniform state is copied to the parent, and any mix makes the parent MIDDLE.
 */
using Elrotix.Model.Bidding;
using Elrotix.Model.Enum.Base;
using Elrotix.Model.TreeViewModel;

namespace Miredor.SoftWare.QH360.MyControl.Bidding.TreeView.ViewModels
{
    public class GroupViewModel : TreeViewItemViewModel
    {
        private PriceGroupModel _GroupModel;
        private PlanViewModel SectionViewModel;
        private CheckBoxState _CheckState;
        private bool _IsCheckable;
        public GroupViewModel(PlanViewModel parent, PriceGroupModel group)
            : base(parent, true)
        {
            this._GroupModel = group;
            this.SectionViewModel = parent;
            // SectionViewModel must be assigned first, because this setter sets CheckState, and
            // that setter reads SectionViewModel.Groups.
            this.IsCheckable = SectionViewModel.IsCheckable;
        }
        public string GroupName
        {
            get
            {
                return _GroupModel.GroupName;
            }
            set
            {
                _GroupModel.GroupName = value;
                OnPropertyChanged("GroupName");
            }
        }
        public string Uuid
        {
            get { return _GroupModel.Uuid; }
            set { _GroupModel.Uuid = value; }
        }
        /// 工程名称前面显示的复选框，用于选择工程是否可选
        public bool IsCheckable
        {
            get
            {
                return this._IsCheckable;
            }
            set
            {
                _IsCheckable = value;
                // A checkable group starts as NORMAL and a non-checkable one as NONE, so this
                // setter always overwrites the current check state.
                if (value)
                    this.CheckState = CheckBoxState.NORMAL;
                else
                    CheckState = CheckBoxState.NONE;
                OnPropertyChanged("IsCheckable");
            }
        }
        /// 工程选择状态
        public CheckBoxState CheckState
        {
            get { return this._CheckState; }
            set
            {
                this._CheckState = value;
                bool res = true;
                // With no sibling groups, only this group's value is stored: the parent is not
                // updated and no change notification is raised.
                if (this.SectionViewModel.Groups == null || SectionViewModel.Groups.Count == 0)
                    return;
                // Example: the plan has groups A and B, both NORMAL, and A is set to NONE. B
                // differs from NONE, so res becomes false and the parent becomes MIDDLE.
                foreach (var item in this.SectionViewModel.Groups)
                {
                    if (item.CheckState != value)
                    {
                        res = false;
                        break;
                    }
                }
                if (res)
                    this.SectionViewModel.CheckState = value;
                else
                    this.SectionViewModel.CheckState = CheckBoxState.MIDDLE;

                // 通知UI界面，属性值发送变更
                OnPropertyChanged("CheckState");
            }
        }
    }
}
