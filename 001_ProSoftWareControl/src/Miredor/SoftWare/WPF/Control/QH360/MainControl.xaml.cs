/*
 * Code-behind for the promotion-management view. The constructor builds the components, then hands
 * the control to a new VMainControl, which attaches to the grid and filter events and does all
 * listing. GridRow wraps a DataRow so the grid can bind cells by column name and read the row's
 * mark and quality.
 */
using System.Data;
using System.Windows.Controls;
using Elrotix.Common;
using Miredor.SoftWare.WPF.Control.QH360.BindingAccountManager;

namespace Miredor.SoftWare.WPF.Control.QH360
{
    /// <summary>
    /// 推广管理界面：检索条件、记录数和列表；逻辑在 VMainControl
    /// </summary>
    public partial class MainControl : UserControl
    {
        private readonly VMainControl vMainControl;

        public MainControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because VMainControl subscribes to DataGrid_Main and
            // Record_Filter at construction.
            vMainControl = new VMainControl(this);
        }

        public VMainControl VMainControl
        {
            get { return vMainControl; }
        }

        /// <summary>
        /// 没有可用账户时：清空列表并禁用
        /// </summary>
        public void DisableEverything()
        {
            DataGrid_Main.ItemsSource = null;
            // Cleared together with the grid, so no plan count is left from the previous account.
            AccountSourceView.VirtualData.VirtualItemCount = 0;
            this.IsEnabled = false;
        }

        public void EnableEverything()
        {
            this.IsEnabled = true;
        }
    }

    /// <summary>
    /// 表格的一行：按列名取值（绑定路径 [列名]）。GridImage 按属性名读取 Tag（行的修改标记 OnlineType：
    /// 1 新增、2 修改、3 删除，删除的行可据此显示删除线）和 quality（质量度的星级）。
    /// </summary>
    public class GridRow
    {
        public GridRow(DataRow row)
        {
            Row = row;
        }

        public DataRow Row { get; private set; }

        public object this[string column]
        {
            // A name that is not a column of the row's table makes the DataRow indexer throw.
            get { return Row[column]; }
        }

        public int Tag
        {
            get { return MyConvert.ToInt(Row["OnlineType"]); }
        }

        /// <summary>
        /// Tag 的文字，名称列 TextBlock 的 Tag（AttachedHelper 按字符串读取）
        /// </summary>
        public string TagText
        {
            get { return Tag.ToString(); }
        }

        /// <summary>
        /// 质量度 1～10 折合为 1～5 颗星
        /// </summary>
        public int quality
        {
            // Rounds up into stars: a score of 7 gives (7+1)/2 = 4, 10 gives 5, and 1 gives 1.
            // Tables without a QualityScore column give 0.
            get { return Row.Table.Columns.Contains("QualityScore") ? (MyConvert.ToInt(Row["QualityScore"]) + 1) / 2 : 0; }
        }
    }
}
