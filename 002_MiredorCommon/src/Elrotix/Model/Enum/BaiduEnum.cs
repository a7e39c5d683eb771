namespace Elrotix.Model.Enum
{
    /// <summary>
    /// 百度推广枚举
    /// </summary>
    public static class BaiduEnum
    {
        /// <summary>
        /// 本地修改标记，与QH360Enum.OnlineType取值相同
        /// </summary>
        public enum OnlineType
        {
            新增 = 1,
            修改 = 2,
            删除 = 3
        }
    }
}
