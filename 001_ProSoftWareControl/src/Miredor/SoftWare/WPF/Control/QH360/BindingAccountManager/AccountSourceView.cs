/*
 * Keeps one process-wide VirtualData. VMainControl sets its VirtualItemCount to the current
 * account's plan count on each load, and MainControl resets it to 0 when disabled.
 */
namespace Miredor.SoftWare.WPF.Control.QH360.BindingAccountManager
{
    /// <summary>
    /// 当前账户的列表来源
    /// </summary>
    public static class AccountSourceView
    {
        private static readonly VirtualData virtualData = new VirtualData();

        public static VirtualData VirtualData
        {
            get { return virtualData; }
        }
    }

    /// <summary>
    /// 列表的行数
    /// </summary>
    public class VirtualData
    {
        /// <summary>
        /// 当前账户的计划数，推广管理每次载入时更新；没有选择账户时为 0
        /// </summary>
        public int VirtualItemCount { get; internal set; }
    }
}
