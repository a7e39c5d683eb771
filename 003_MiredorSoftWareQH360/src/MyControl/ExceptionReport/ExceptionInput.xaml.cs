/*
 * A modal dialog that asks for a time span and a problem type before an exception report is sent.
 * On load, both combo boxes are filled, each with a prompt entry at index 0. Send returns true
 * only when neither box is on its prompt; otherwise it shows an error marker beside each box still
 * on the prompt. Picking a real entry hides that marker again. Cancel returns false.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Base = Elrotix.Model.Enum.Base;
using Elrotix.Common;
using Miredor.SoftWare.WPF.Control.UserWindow;

namespace Miredor.SoftWare.QH360.MyControl.ExceptionReport
{
    /// <summary>
    /// ExceptionInput.xaml 的交互逻辑
    /// </summary>
    public partial class ExceptionInput : FixedWindow
    {
        public ExceptionInput()
        {
            InitializeComponent();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            // This flag is set when any check fails. Both checks always run, so both markers can
            // appear at once.
            bool Ts_Validate = false;
            if (ComboBox_Time.SelectedIndex == 0)
            {
                ComboBox_Time_Error.Visibility = Visibility.Visible;
                Ts_Validate = true;
            }
            if (ComboBox_Type.SelectedIndex == 0)
            {
                ComboBox_Type_Error.Visibility = Visibility.Visible;
                Ts_Validate = true;
            }
            if (Ts_Validate)
            {
                return;
            }
            // Reaching this line means neither box is on index 0, so a true result always comes
            // with real selections.
            this.DialogResult = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Index 0 is the prompt entry, which Send refuses. The keys 1 to 4 stand for the four
            // time spans.
            List<KeyValue> _timelist = new List<KeyValue>();
            _timelist.Add(new KeyValue() { Key = 0, Value = "请选择" });
            _timelist.Add(new KeyValue() { Key = 1, Value = "近一天" });
            _timelist.Add(new KeyValue() { Key = 2, Value = "近三天" });
            _timelist.Add(new KeyValue() { Key = 3, Value = "近一个月" });
            _timelist.Add(new KeyValue() { Key = 4, Value = "近三个月" });
            this.ComboBox_Time.ItemsSource = _timelist;
            this.ComboBox_Time.DisplayMemberPath = "Value";
            this.ComboBox_Time.SelectedValuePath = "Key";
            if (ComboBox_Time.Items.Count > 0)
            {
                ComboBox_Time.SelectedIndex = 0;
            }

            List<KeyValue> _typelist = new List<KeyValue>();
            // The prompt entry's key is never the selection when the dialog returns true, because
            // Send rejects index 0.
            _typelist.Add(new KeyValue() { Key = Base.ThriftReportType.BiddingBak, Value = "请选择" });
            _typelist.Add(new KeyValue() { Key = Base.ThriftReportType.BiddingAdRelate, Value = "ID关联问题" });
            _typelist.Add(new KeyValue() { Key = Base.ThriftReportType.Other, Value = "其他问题" });
            this.ComboBox_Type.ItemsSource = _typelist;
            this.ComboBox_Type.DisplayMemberPath = "Value";
            this.ComboBox_Type.SelectedValuePath = "Key";
            if (ComboBox_Type.Items.Count > 0)
            {
                ComboBox_Type.SelectedIndex = 0;
            }
        }

        private void ComboBox_Time_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This only hides the marker. Going back to the prompt does not show it again until
            // Send is clicked.
            if (ComboBox_Time.SelectedIndex > 0)
            {
                ComboBox_Time_Error.Visibility = Visibility.Hidden;
            }
        }

        private void ComboBox_Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ComboBox_Type.SelectedIndex > 0)
            {
                ComboBox_Type_Error.Visibility = Visibility.Hidden;
            }
        }
    }
}
