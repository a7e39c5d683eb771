// Stand-in for Telerik's grid columns, not Telerik's code: DataGrid template columns with the
// Telerik-named members the program uses.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Column showing its CellTemplate; Header comes from DataGridColumn.
    /// </summary>
    public class GridViewColumn : DataGridTemplateColumn
    {
    }

    /// <summary>
    /// Column showing the value of DataMemberBinding as text, unless a CellTemplate is given.
    /// </summary>
    public class GridViewDataColumn : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (CellTemplate != null || DataMemberBinding == null)
            {
                return base.GenerateElement(cell, dataItem);
            }
            TextBlock text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, DataMemberBinding);
            return text;
        }
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
    }
}
