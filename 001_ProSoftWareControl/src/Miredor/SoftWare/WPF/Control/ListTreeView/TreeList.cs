/*
 * Shows a hierarchy as a flat ListView. The rows collection holds the visible nodes in display
 * order, with each expanded node followed by its visible descendants. Setting Model builds the
 * top-level TreeNodes through CreateNodes, and each TreeNode reads its own children later through
 * the same method. When a node's IsExpanded changes, it calls ShowChildren or HideChildren on its
 * owning list, which insert or remove rows. Indentation comes from each node's Level when a row
 * container is prepared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Miredor.SoftWare.WPF.Control.ListTreeView
{
    /// <summary>
    /// 树形列表的数据模型
    /// </summary>
    public interface ITreeModel
    {
        /// <summary>
        /// 子节点数据，parent 为 null 时返回第一层
        /// </summary>
        IEnumerable GetChildren(object parent);

        /// <summary>
        /// Queried once per node, as the node is created, and stored as the node's HasChildren. A
        /// node whose value was false never expands.
        /// </summary>
        bool HasChildren(object parent);
    }

    /// <summary>
    /// 树形列表：列表的每一行是一个节点，展开的节点下面显示它的子节点
    /// </summary>
    public class TreeList : ListView
    {
        private ITreeModel model;
        /// <summary>
        /// Top-level nodes. Setting Model replaces the whole list, so the expanded state of old
        /// nodes is lost.
        /// </summary>
        private List<TreeNode> nodes = new List<TreeNode>();
        /// <summary>
        /// Bound as ItemsSource, so every Insert and RemoveAt here shows in the list at once.
        /// </summary>
        private ObservableCollection<TreeNode> rows = new ObservableCollection<TreeNode>();

        public TreeList()
        {
            // The rows shown, in order: each expanded node is followed by its visible descendants.
            this.ItemsSource = rows;
        }

        /// <summary>
        /// 数据模型，设置后重新加载第一层（全部折叠）
        /// </summary>
        public ITreeModel Model
        {
            get { return model; }
            set
            {
                model = value;
                // A null parent asks the model for the first level. With no model the list is
                // empty, so the rows are simply cleared.
                nodes = CreateNodes(null, 0);
                rows.Clear();
                foreach (TreeNode node in nodes)
                {
                    rows.Add(node);
                }
            }
        }

        /// <summary>
        /// 第一层节点
        /// </summary>
        public IEnumerable<TreeNode> Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// Indents each row by its level; the row itself is the TreeNode template of the theme.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Each level indents by 16 units. A Level 2 node gets a left padding of 32.
            base.PrepareContainerForItemOverride(element, item);
            ((ListViewItem)element).Padding = new Thickness(((TreeNode)item).Level * 16, 0, 0, 0);
        }

        /// <summary>
        /// Builds one node per child that the model returns for parent, all at the given level.
        /// Without a model the result is an empty list.
        /// </summary>
        internal List<TreeNode> CreateNodes(object parent, int level)
        {
            List<TreeNode> list = new List<TreeNode>();
            if (model != null)
            {
                foreach (object tag in model.GetChildren(parent))
                {
                    list.Add(new TreeNode(this, tag, level, model.HasChildren(tag)));
                }
            }
            return list;
        }

        internal void ShowChildren(TreeNode node)
        {
            // A node inside a collapsed parent has no row; its children appear when the parent opens.
            int index = rows.IndexOf(node);
            if (index >= 0)
            {
                // Children start at the row directly below the node.
                InsertChildren(node, index + 1);
            }
        }

        /// <summary>
        /// Inserts the children recursively and returns the index after the last inserted row, so
        /// the caller continues from there. Descendants that were left expanded reappear too.
        /// Example: a node at row 3 with children A and B, where A is expanded with one child,
        /// inserts A at 4, A's child at 5 and B at 6, then returns 7.
        /// </summary>
        private int InsertChildren(TreeNode node, int index)
        {
            foreach (TreeNode child in node.Children)
            {
                rows.Insert(index++, child);
                if (child.IsExpanded)
                {
                    index = InsertChildren(child, index);
                }
            }
            return index;
        }

        internal void HideChildren(TreeNode node)
        {
            int index = rows.IndexOf(node);
            if (index < 0)
            {
                return;
            }
            // A node's visible descendants are contiguous and have a higher Level, so removal
            // stops at the first row of the same or a lower level. Children keep their own
            // IsExpanded, so reopening the node restores them.
            while (index + 1 < rows.Count && rows[index + 1].Level > node.Level)
            {
                rows.RemoveAt(index + 1);
            }
        }
    }

    /// <summary>
    /// 树形列表的节点
    /// </summary>
    public class TreeNode : INotifyPropertyChanged
    {
        private TreeList tree;
        /// <summary>
        /// Stays null until first read; see Children.
        /// </summary>
        private List<TreeNode> children;
        private bool isExpanded;

        internal TreeNode(TreeList tree, object tag, int level, bool hasChildren)
        {
            this.tree = tree;
            this.Tag = tag;
            this.Level = level;
            this.HasChildren = hasChildren;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 节点数据（模型返回的对象）
        /// </summary>
        public object Tag { get; private set; }

        /// <summary>
        /// 层级，第一层为 0
        /// </summary>
        public int Level { get; private set; }

        public bool HasChildren { get; private set; }

        /// <summary>
        /// 是否展开；没有子节点的节点不能展开
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // Ignores unchanged values and leaf nodes, and raises no notification for them.
                if (value == isExpanded || !HasChildren)
                {
                    return;
                }
                isExpanded = value;
                if (isExpanded)
                {
                    tree.ShowChildren(this);
                }
                else
                {
                    tree.HideChildren(this);
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsExpanded"));
                }
            }
        }

        /// <summary>
        /// Read from the model the first time the node opens, then kept.
        /// </summary>
        internal List<TreeNode> Children
        {
            get
            {
                // An empty child list is cached as well, so the model is not asked for this node
                // again.
                if (children == null)
                {
                    children = tree.CreateNodes(Tag, Level + 1);
                }
                return children;
            }
        }
    }
}
