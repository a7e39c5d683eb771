/*
 * Base view model for lazily filled tree nodes. A node built with lazyLoadChildren holds one
 * shared placeholder child so the tree shows an expander. The first IsExpanded set removes the
 * placeholder and calls LoadChildren, which subclasses override to add real children. Expanding a
 * node also expands every ancestor, and a child takes its parent's TreeDataType unless it is given
 * one. AccountViewModel is a root that loads nothing lazily.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Elrotix.Model.TreeViewModel
{
    /// <summary>
    /// 树的数据来源
    /// </summary>
    public enum TreeDataType
    {
        /// <summary>
        /// 账户结构
        /// </summary>
        BPrice,
        /// <summary>
        /// 竞价数据
        /// </summary>
        QH360Opt
    }

    /// <summary>
    /// 树节点的视图模型，子项在第一次展开时加载
    /// </summary>
    public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        #region 字段
        /// <summary>
        /// One placeholder shared by all nodes and compared by reference; it is built with the
        /// private constructor, so its own Children is null.
        /// </summary>
        static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        readonly ObservableCollection<TreeViewItemViewModel> _children;
        readonly TreeViewItemViewModel _parent;
        readonly TreeDataType _priceDataType;

        bool _isExpanded;
        bool _isSelected;
        #endregion

        #region 构造
        /// <summary>
        /// Takes the parent's data type; a root node gets BPrice.
        /// </summary>
        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
            : this(parent, lazyLoadChildren, parent == null ? TreeDataType.BPrice : parent.PriceDataType)
        {
        }

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren, TreeDataType type)
        {
            _parent = parent;
            _priceDataType = type;
            _children = new ObservableCollection<TreeViewItemViewModel>();
            if (lazyLoadChildren)
            {
                AddDummyChild();
            }
        }

        private TreeViewItemViewModel()
        {
        }
        #endregion

        #region 属性
        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        public TreeDataType PriceDataType
        {
            get { return _priceDataType; }
        }

        /// <summary>
        /// 展开时加载子项，并展开父节点
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
                // Runs even if the value did not change; collapsing leaves the ancestors expanded.
                if (_isExpanded && _parent != null)
                {
                    _parent.IsExpanded = true;
                }
                // Checked on every set, including false, so collapsing a node that was never
                // opened still loads it.
                if (HasDummyChild())
                {
                    RemoveDummyChild();
                    // The placeholder goes first so LoadChildren starts from an empty list; if
                    // LoadChildren adds nothing, the node has no children left.
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        #endregion

        #region 子项
        public virtual bool HasDummyChild()
        {
            // True only while the placeholder is the sole child. If other children are added
            // beside the placeholder, it stays and LoadChildren is never called.
            return Children.Count == 1 && Children[0] == DummyChild;
        }

        protected virtual void AddDummyChild()
        {
            Children.Add(DummyChild);
        }

        protected virtual void RemoveDummyChild()
        {
            Children.Remove(DummyChild);
        }

        /// <summary>
        /// 加载子项，由子类实现
        /// </summary>
        protected virtual void LoadChildren()
        {
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    /// <summary>
    /// 账户节点，计划节点的父项
    /// </summary>
    public class AccountViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Root node: no parent, no placeholder, and an explicit data type for the tree below it.
        /// </summary>
        public AccountViewModel(TreeDataType type)
            : base(null, false, type)
        {
        }
    }
}
