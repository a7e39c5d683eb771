namespace Elrotix.Model.Enum
{
    /// <summary>
    /// 360推广枚举
    /// </summary>
    public static class QH360Enum
    {
        /// <summary>
        /// 列的本地修改标记
        /// </summary>
        public enum ColumnState
        {
            /// <summary>
            /// 未修改
            /// </summary>
            Not = 0,
            /// <summary>
            /// 本地已修改，待上传
            /// </summary>
            Edit = 1
        }

        /// <summary>
        /// 行的本地修改标记，与BaiduEnum.OnlineType取值相同
        /// </summary>
        public enum OnlineType
        {
            /// <summary>
            /// 与线上一致
            /// </summary>
            Note = 0,
            新增 = 1,
            修改 = 2,
            /// <summary>
            /// 作废（删除线显示）
            /// </summary>
            删除 = 3
        }
    }
}
