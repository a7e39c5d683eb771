/*
 * Groups four filter parts (FilterLabel, FilterText, FilterView and FilterReport) into one control
 * and gives callers a single surface for them. Each FilterContext and Visibility property passes
 * straight through to the matching child, and this control stores none of these values itself.
 * Each private ConditionCloseEvent handler raises the matching public close event, so a caller can
 * subscribe here instead of reaching into the children.
 */
using System.Windows;
using System.Windows.Controls;

namespace Miredor.SoftWare.WPF.Control
{
    /// <summary>
    /// 检索条件控件
    /// </summary>
    public partial class RecordFilterControl : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public RecordFilterControl()
        {
            // Must run before any property below is used, because the named children are only
            // assigned while the markup loads; before that they are null and a property access
            // would throw.
            InitializeComponent();
        }
        /// <summary>
        /// 数据库过滤 关闭事件
        /// </summary>
        public event RoutedEventHandler FilterLabelCloseEvent;
        /// <summary>
        /// 文本过滤关闭事件
        /// </summary>
        public event RoutedEventHandler FilterTextCloseEvent;
        /// <summary>
        /// 视图过滤关闭事件
        /// </summary>
        public event RoutedEventHandler FilterViewCloseEvent;
        /// <summary>
        /// 报表过滤关闭事件
        /// </summary>
        public event RoutedEventHandler FilterReportCloseEvent;
        /// <summary>
        /// 数据库过滤上下文
        /// </summary>
        public string FilterLabelContext
        {
            // Reads the child's current value, so a change the child makes to its own
            // FilterContext shows up here.
            get { return FilterLabel.FilterContext; }
            set { FilterLabel.FilterContext = value; }
        }
        /// <summary>
        /// 文本过滤上下文
        /// </summary>
        public string FilterTextContext
        {
            // Same pass-through as the database filter, aimed at the text filter child.
            get { return FilterText.FilterContext; }
            set { FilterText.FilterContext = value; }
        }
        /// <summary>
        /// 视图过滤上下文
        /// </summary>
        public string FilterViewContext
        {
            get { return FilterView.FilterContext; }
            set { FilterView.FilterContext = value; }
        }
        /// <summary>
        /// 报表过滤上下文
        /// </summary>
        public string FilterReportContext
        {
            get { return FilterReport.FilterContext; }
            set { FilterReport.FilterContext = value; }
        }
        /// <summary>
        /// 数据库是否显示
        /// </summary>
        public Visibility FilterLabelVisibility
        {
            // Hidden keeps the child's layout space, while Collapsed removes it and lets the other
            // filters move up.
            get { return FilterLabel.Visibility; }
            set { FilterLabel.Visibility = value; }
        }
        /// <summary>
        /// 文本是否显示
        /// </summary>
        public Visibility FilterTextVisibility
        {
            get { return FilterText.Visibility; }
            set { FilterText.Visibility = value; }
        }
        /// <summary>
        /// 视图是否显示
        /// </summary>
        public Visibility FilterViewVisibility
        {
            get { return FilterView.Visibility; }
            set { FilterView.Visibility = value; }
        }
        /// <summary>
        /// 报表是否显示
        /// </summary>
        public Visibility FilterReportVisibility
        {
            get { return FilterReport.Visibility; }
            set { FilterReport.Visibility = value; }
        }
        /// <summary>
        /// 数据库关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterLabel_ConditionCloseEvent(object sender, RoutedEventArgs e)
        {
            // With no subscribers the event is null, and calling it would throw; in that case the
            // close is silently dropped.
            if (FilterLabelCloseEvent != null)
            {
                // Passes on the sender and args it received unchanged, so subscribers see the
                // original sender rather than this control.
                FilterLabelCloseEvent(sender, e);
            }
        }
        /// <summary>
        /// 文本关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterText_ConditionCloseEvent(object sender, RoutedEventArgs e)
        {
            // Same null guard and forwarding as the database close, for the text filter.
            if (FilterTextCloseEvent != null)
            {
                FilterTextCloseEvent(sender, e);
            }
        }
        /// <summary>
        /// 视图关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterView_ConditionCloseEvent(object sender, RoutedEventArgs e)
        {
            // View close follows the same pattern: nothing happens without a subscriber.
            if (FilterViewCloseEvent != null)
            {
                FilterViewCloseEvent(sender, e);
            }
        }
        /// <summary>
        /// 报表关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterReport_ConditionCloseEvent(object sender, RoutedEventArgs e)
        {
            // Report close is forwarded the same way, with sender and args unchanged.
            if (FilterReportCloseEvent != null)
            {
                FilterReportCloseEvent(sender, e);
            }
        }
    }
}
