namespace Miredor.SoftWare.QH360.NavigateControl
{
    /// <summary>
    /// 导航用的固定文字
    /// </summary>
    public static class AppInfo
    {
        /// <summary>
        /// 搜索关键词之间的分隔符
        /// </summary>
        public static string IsNewLine
        {
            get { return ";"; }
        }

        /// <summary>
        /// 未保存的查询视图显示的名称
        /// </summary>
        public static string DefaultFilter
        {
            get { return "自定义筛选"; }
        }
    }
}
