/*
 * Thin adapters for the import and export screens that forward to the library's AccountImport and
 * AccountExport with the current account key from AppData. ImportSave shows the ImportResult text
 * in a dialog after the import finishes.
 */
namespace Miredor.SoftWare.QH360.ImportExport
{
    #region using ...

    using System.Collections.Generic;
    using System.Data;
    using System.Windows;
    using Elrotix.Bll;
    using Elrotix.Bll.ImportExport;
    using Elrotix.Model;
    using Elrotix.Model.Enum.Base;
    using Elrotix.Model.ImportExport;
    using LumenWorks.Framework.IO.Csv;
    using Miredor.Model;
    using Miredor.SoftWare.WPF.Control;

    #endregion

    /// <summary>
    /// 导入文件的检查
    /// </summary>
    public static class ImportAdapter
    {
        /// <summary>
        /// 文件的标题是否属于所选平台
        /// </summary>
        public static bool ValidateFileFormat(DBType netType, DataTable table)
        {
            // Forwards the platform and table unchanged; the decision belongs to
            // AccountImport.ValidateFileFormat.
            return AccountImport.ValidateFileFormat(netType, table);
        }
    }

    /// <summary>
    /// 导入到当前账户
    /// </summary>
    public static class ImportOper
    {
        /// <summary>
        /// 把 reader 的行导入当前账户的账户结构，并显示结果（导入的条数与未导入的行）
        /// </summary>
        public static void ImportSave(CsvReader reader, DataTable table, List<ColumnItem> columns, DBType netType, BaseEnum.ImportType type, Window owner)
        {
            // Imports into the account chosen by AppData.GetCurrentKey at call time, so the
            // current account must be set before this runs.
            ImportResult result = AccountImport.Import(AppData.GetCurrentKey(), reader, table, columns, type);
            // The dialog shows the ImportResult's own text, which carries the imported count and
            // the rows not imported.
            MessageDialog.Show(result.ToString(), "导入", MessageBoxButton.OK);
        }
    }

    /// <summary>
    /// 导出当前账户
    /// </summary>
    public static class ExportAdapter
    {
        /// <summary>
        /// 导出树中勾选的计划和推广组（含关键词）为表，列为 columns；各平台的列都取自当前账户的账户结构
        /// </summary>
        public static DataTable ExportForTable(List<ColumnItem> columns, AccountModel account, NetWork network)
        {
            // Columns come from the current account's structure via AppData.GetCurrentKey, for
            // whichever platform is selected.
            return AccountExport.ExportForTable(AppData.GetCurrentKey(), columns, account);
        }
    }
}
