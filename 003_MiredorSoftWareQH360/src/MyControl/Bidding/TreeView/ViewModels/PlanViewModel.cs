/*
 * View model for a price-plan node in a bidding tree, sitting under an account node and wrapping a
 * PricePlanModel whose name and Uuid it reads and writes directly. Its group children use the base
 * class's placeholder scheme: AddDummyChild creates the Groups collection and puts in one empty
 * group, and LoadChildren later fills that same collection from one of two data sources chosen by
 * PriceDataType. Setting IsCheckable also sets this node's check state and pushes the flag down to
 * every group already in Groups.
 */
using Elrotix.Bll;
using Elrotix.Bll.Bidding;
using Elrotix.Bll.QH360;
using Elrotix.Model;
using Elrotix.Model.Bidding;
using Elrotix.Model.Enum.Base;
using Elrotix.Model.TreeViewModel;
using Miredor.BLL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Miredor.SoftWare.QH360.MyControl.Bidding.TreeView.ViewModels
{
    public class PlanViewModel : TreeViewItemViewModel
    {
        PricePlanModel plan;
        CheckBoxState _checkState;
        bool _isCheckable;

        GroupViewModel emptyGroup;

        public PlanViewModel(AccountViewModel parent, PricePlanModel plan,TreeDataType type)
            : base(parent, true,type)
        {
            this.plan = plan;
        }

        public string PlanName
        {
            get { return plan.PlanName; }
            set
            {
                plan.PlanName = value;
                base.OnPropertyChanged("PlanName");
            }
        }
        /// <summary>
        /// Turning checking on also marks the plan Selected and turning it off marks it UnSelected;
        /// each group in Groups gets the same flag.
        /// </summary>
        public bool IsCheckable
        {
            get { return _isCheckable; }
            set
            {
                _isCheckable = value;
                if (value)
                {
                    CheckState = CheckBoxState.Selected;
                }
                else
                {
                    CheckState = CheckBoxState.UnSelected;
                }
                foreach (var item in Groups)
                {
                    item.IsCheckable = _isCheckable;
                }
                base.OnPropertyChanged("IsCheckable");
            }
        }
        public CheckBoxState CheckState
        {
            get { return _checkState; }
            set
            {
                _checkState = value;
                base.OnPropertyChanged("CheckState");
            }
        }


        public string Uuid
        {
            get { return plan.Uuid; }
            set { plan.Uuid = value; }
        }

        #region 子项

        private ObservableCollection<GroupViewModel> _groups;
        /// <summary>
        /// BPrice plans load groups using AppData.GetCurrentKey() and the plan itself. QH360Opt
        /// plans load using the local key built here and the plan's Uuid. Any other type adds
        /// nothing. Groups are appended, so Groups must already exist, normally created by
        /// AddDummyChild.
        /// </summary>
        protected override void LoadChildren()
        {

            DBKey dbKey = new DBKey();
            dbKey.Type = DBType.BDBLocal;
            dbKey.Key = AppGlobal.CurrentUser.NetWork.ToString();


            if (PriceDataType == TreeDataType.BPrice)
            {
                foreach (var p in BGroup.GetPriceGroupTree(AppData.GetCurrentKey(), plan))
                {
                    this.Groups.Add(new GroupViewModel(this, p));
                }
            }
            else if(PriceDataType== TreeDataType.QH360Opt)
            {
                foreach (var p in BBidding.GetQH360OptimizationGroupsTree(dbKey, plan.Uuid))
                {
                    this.Groups.Add(new GroupViewModel(this, p));
                }
            }
        }

        /// <summary>
        /// The placeholder is created once and reused, so HasDummyChild and RemoveDummyChild can
        /// find it by comparing against this field.
        /// </summary>
        protected override void AddDummyChild()
        {

            if (emptyGroup == null)
            {
                emptyGroup = new GroupViewModel(this, new PriceGroupModel());
            }
            // Each call replaces Groups with a new collection holding only the placeholder,
            // dropping any groups loaded before.
            this.Groups = new ObservableCollection<GroupViewModel>();
            this.Groups.Add(emptyGroup);
        }

        public override bool HasDummyChild()
        {
            // True only when the placeholder is the sole item, not merely when there is one child.
            return this.Groups.Count == 1 && this.Groups[0] == emptyGroup;
        }

        protected override void RemoveDummyChild()
        {
            this.Groups.Remove(emptyGroup);
        }


        public ObservableCollection<GroupViewModel> Groups
        {
            get { return _groups; }
            set { _groups = value; }
        }

        #endregion

    }
}
