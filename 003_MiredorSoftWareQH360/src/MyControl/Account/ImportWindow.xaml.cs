/*
 * Lets the user pick a comma- or tab-separated file and a promotion network, then hands the parsed
 * rows to ImportOper.ImportSave. On load the window fills the network list and a default import
 * mode, and the browse button fills the path box. Submit checks that the file can be opened and
 * picks an import mode from the checkboxes. It then chooses the column set for the selected
 * network, detects the separator from the first line, reads the header row, and builds and
 * validates a column table before saving. The fields csvHeaders, coulmnsInTableTbe and netType are
 * set during submit and keep the values of the last run.
 */
namespace Miredor.SoftWare.QH360.MyControl.Account
{
    #region using ...

    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media.Effects;
    using System.Windows.Controls;
    using System.Windows;
    using Miredor.SoftWare.WPF.Control;
    using System.Windows.Media.Animation;
    using Microsoft.Win32;
    using System.IO;
    using Elrotix.Model.ImportExport;
    using Miredor.SoftWare.QH360.Common;
    using Elrotix.Model.Enum.Base;
    using Elrotix.Bll.ImportExport;
    using Elrotix.Bll.ImportExport.QH360;
    using Elrotix.Bll.ImportExport.Baidu;
    using Miredor.SoftWare.QH360.ImportExport;
    using Elrotix.Log;
    using LumenWorks.Framework.IO.Csv;
    using Elrotix.Bll.ImportExport.Sogou;
    using Elrotix.Model;

    #endregion

    /// <summary>
    /// QH360ImportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImportWindow : Miredor.SoftWare.WPF.Control.UserWindow.FixedWindow
    {
        public ImportWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Header names read from the chosen file; a null or empty header row stops the import
        /// before any saving.
        /// </summary>
        private string[] csvHeaders;
        /// <summary>
        /// Table built by matching the file's header names against the selected network's column
        /// list; it is used for format validation and then for saving.
        /// </summary>
        private System.Data.DataTable coulmnsInTableTbe;

        /// <summary>
        /// Each item pairs a display name with a DBType. Selecting index 0 makes 360 the default,
        /// so SelectedItem has a value when submit reads it. The add-and-edit mode starts checked.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<NetType> list = new List<NetType>();
            list.Add(new NetType() { Name = "360推广", Work = DBType.QH360 });
            list.Add(new NetType() { Name = "百度推广", Work = DBType.BD });
            list.Add(new NetType() { Name = "搜狗推广", Work = DBType.SG });
            Import_NetWork_ComboBox.ItemsSource = list;
            Import_NetWork_ComboBox.SelectedIndex = 0;
            Import_AddEdit_CheckBox.IsChecked = true;
        }

        /// <summary>
        /// Only one .csv file can be chosen; cancelling the dialog leaves the path box unchanged.
        /// </summary>
        private void Import_FilePath_Button_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            openFileDialog.Multiselect = false;
            openFileDialog.DefaultExt = ".csv";
            openFileDialog.Filter = "CSV文件 (.csv)|*.csv";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = openFileDialog.ShowDialog();

            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                Import_FilePath_TextBox.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Set from the combo selection on each submit and passed to validation and save.
        /// </summary>
        private DBType netType;

        /// <summary>
        /// 导入提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Import_Submit_Command_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = Import_FilePath_TextBox.Text;
                FileStream f;
                try
                {
                    // Opening the file for reading and closing it at once checks only that the
                    // path exists and can be read; any failure, such as a missing file, is shown
                    // to the user and the import stops before any parsing.
                    f = File.OpenRead(path);
                    f.Close();
                }
                catch (Exception ex)
                {
                    MessageDialog.Show(ex.Message, "提示", MessageBoxButton.OK);
                    return;
                }

                // The checkboxes are tested in order: add-and-edit, then add, then edit, and the
                // first checked one wins. If none is checked the type stays None and is still
                // passed to the save.
                BaseEnum.ImportType type = BaseEnum.ImportType.None;
                if (Import_AddEdit_CheckBox.IsChecked.Value)
                {
                    type = BaseEnum.ImportType.Keyword;
                }
                else if (Import_Add_CheckBox.IsChecked.Value)
                {
                    type = BaseEnum.ImportType.Add;
                }
                else if (Import_Edit_CheckBox.IsChecked.Value)
                {
                    type = BaseEnum.ImportType.Edit;
                }


                // colItems is always the 360 column list, whatever network is chosen; only
                // rAllcolItems, which maps the header row, follows the selection.
                List<ColumnItem> colItems = null;
                List<ColumnItem> rAllcolItems = null;

                colItems = QH360ImportColumnsAdapter.ImportAllColumns;

                NetType netType = (NetType)(Import_NetWork_ComboBox.SelectedItem);
                
                this.netType = netType.Work;
                // There is no default case, so a DBType outside these three leaves rAllcolItems
                // null.
                switch (this.netType)
                {
                    case DBType.BD:
                       rAllcolItems = BaiduImportColumnsAdapter.ImportAllColumns;
                        break;
                    case DBType.SG:
                        rAllcolItems = SogouImportColumnsAdapter.ImportAllColumns;
                        break;
                    case DBType.QH360:
                        rAllcolItems = QH360ImportColumnsAdapter.ImportAllColumns;
                        break;

                }

                // Only the first line decides the separator: a first line "Keyword\tBid" switches
                // to tab, while "Keyword,Bid" keeps comma. An empty file returns a null line and
                // keeps comma.
                char SeparatorChar = ',';//分割符
                using (StreamReader stream = new StreamReader(path, Encoding.GetEncoding("gb2312")))
                {
                    string headline = stream.ReadLine();
                    if (headline != null && headline.IndexOf('\t') != -1)
                    {
                        SeparatorChar = '\t'; 
                    }
                } 
                  
                // A second reader reopens the file so the CSV reader starts at the beginning and
                // takes the first line as the header row.
                using (StreamReader stream = new StreamReader(path, Encoding.GetEncoding("gb2312")))
                using (CsvReader reader = new CsvReader(stream, true, SeparatorChar))//CSV中有标题
                {
                    reader.DefaultParseErrorAction = ParseErrorAction.AdvanceToNextLine;
                    reader.ParseError += new EventHandler<ParseErrorEventArgs>(reader_ParseError);
                    csvHeaders = reader.GetFieldHeaders();
                    if (csvHeaders == null || csvHeaders.Length == 0)
                    {
                        MessageDialog.Show("Excel表必须有表头", "提示", MessageBoxButton.OK);
                        return;
                    }
                    List<string> CSVHeadersList = new List<string>();
                    CSVHeadersList.AddRange(csvHeaders);
                    coulmnsInTableTbe = ColumnItemsForTable.CreateTableByCSVColumnName(CSVHeadersList, rAllcolItems);
                    // The header-derived table is checked against the chosen network, and a
                    // mismatch names the account type that was selected.
                    if (!ImportAdapter.ValidateFileFormat(this.netType, coulmnsInTableTbe))
                    {
                        MessageDialog.Show("请检查数据源格式是否正确，并选择正确的账户类型。当前账户类型：" + netType.Name, "提示", MessageBoxButton.OK);
                        return;
                    }
                    // The reader is positioned after the header row, so ImportSave sees only data
                    // rows.
                    ImportOper.ImportSave(reader, coulmnsInTableTbe, colItems, this.netType, type, this);
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading, mapping or saving ends the import, is shown to the
                // user and is logged.
                MessageDialog.Show("导入出错，原因【" + ex.Message, "提示");
                MyLog.Bll.Print.Error("导入", ex);
            }

        }

        /// <summary>
        /// Logs each CSV parse error and sets the reader's action for that error to RaiseEvent.
        /// </summary>
        void reader_ParseError(object sender, ParseErrorEventArgs e)
        {
            MyLog.Bll.Print.Error("CSV解析", e.Error);
            e.Action = ParseErrorAction.RaiseEvent;
        }

        private void Import_Cancel_Command_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window without importing anything.
            this.Close();
        }
    }
}
