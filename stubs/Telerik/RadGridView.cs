// Stand-in for Telerik's RadGridView, not Telerik's code: a control holding WPF's DataGrid, with
// the few Telerik-named members the program uses.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Grid shown by an inner DataGrid. It holds the DataGrid rather than deriving from it, so
    /// Columns, SelectionMode, SelectedItems and SelectionChanged keep Telerik's types without
    /// hiding DataGrid members of the same name (XAML sets two of them).
    /// </summary>
    public class RadGridView : ContentControl
    {
        private readonly DataGrid grid = new DataGrid();
        private readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();

        public RadGridView()
        {
            // Keyboard focus goes to the DataGrid; its key presses bubble up to this control's
            // input bindings.
            Focusable = false;
            Content = grid;
            // The DataGrid shows whatever the column collection holds, in the same order.
            columns.CollectionChanged += (d, e) =>
            {
                grid.Columns.Clear();
                foreach (GridViewColumn column in columns)
                {
                    grid.Columns.Add(column);
                }
            };
            grid.SelectionChanged += (d, e) =>
            {
                foreach (object item in e.RemovedItems)
                {
                    selectedItems.Remove(item);
                }
                foreach (object item in e.AddedItems)
                {
                    selectedItems.Add(item);
                }
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangeEventArgs());
                }
            };
        }

        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        public GridViewColumnCollection Columns
        {
            get { return columns; }
        }

        public object ItemsSource
        {
            get { return grid.ItemsSource; }
            set { grid.ItemsSource = (IEnumerable)value; }
        }

        public IList Items
        {
            get { return grid.Items; }
        }

        public ObservableCollection<object> SelectedItems
        {
            get { return selectedItems; }
        }

        public object SelectedItem
        {
            get { return grid.SelectedItem; }
            set { grid.SelectedItem = value; }
        }

        public object CurrentItem
        {
            get { return grid.CurrentItem; }
        }

        public void SelectAll()
        {
            grid.SelectAll();
        }

        public SelectionMode SelectionMode
        {
            get { return grid.SelectionMode == DataGridSelectionMode.Single ? SelectionMode.Single : SelectionMode.Extended; }
            set { grid.SelectionMode = value == SelectionMode.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended; }
        }

        public bool IsReadOnly
        {
            get { return grid.IsReadOnly; }
            set { grid.IsReadOnly = value; }
        }

        public bool AutoGenerateColumns
        {
            get { return grid.AutoGenerateColumns; }
            set { grid.AutoGenerateColumns = value; }
        }

        public bool? IsSynchronizedWithCurrentItem
        {
            get { return grid.IsSynchronizedWithCurrentItem; }
            set { grid.IsSynchronizedWithCurrentItem = value; }
        }

        public double RowHeight
        {
            get { return grid.RowHeight; }
            set { grid.RowHeight = value; }
        }

        /// <summary>
        /// The DataGrid's new-item row.
        /// </summary>
        public bool CanUserInsertRows
        {
            get { return grid.CanUserAddRows; }
            set { grid.CanUserAddRows = value; }
        }

        /// <summary>
        /// The DataGrid's row headers.
        /// </summary>
        public Visibility RowIndicatorVisibility
        {
            get { return grid.HeadersVisibility.HasFlag(DataGridHeadersVisibility.Row) ? Visibility.Visible : Visibility.Collapsed; }
            set { grid.HeadersVisibility = value == Visibility.Visible ? DataGridHeadersVisibility.All : DataGridHeadersVisibility.Column; }
        }

        /// <summary>
        /// Kept only: the stand-in has no group panel.
        /// </summary>
        public bool ShowGroupPanel { get; set; }

        /// <summary>
        /// Kept only: the DataGrid always scrolls in real time.
        /// </summary>
        public GridView.ScrollUpdateMode ScrollMode { get; set; }
    }

    /// <summary>
    /// Event data of RadGridView.SelectionChanged; the new selection is read from SelectedItems.
    /// </summary>
    public class SelectionChangeEventArgs : RoutedEventArgs
    {
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public enum ScrollUpdateMode
    {
        RealTime
    }
}
