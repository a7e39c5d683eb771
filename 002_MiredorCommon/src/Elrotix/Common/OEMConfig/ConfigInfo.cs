namespace Elrotix.Common.OEMConfig
{
    /// <summary>
    /// 产品名称与资源所在程序集
    /// </summary>
    public static class ConfigInfo
    {
        /// <summary>
        /// 窗口标题
        /// </summary>
        public static string SystemTitle
        {
            get { return "360推广竞价管理"; }
        }

        /// <summary>
        /// 图片等资源所在的程序集名
        /// </summary>
        public static string SystemResources
        {
            get { return "Miredor.SoftWare.QH360"; }
        }
    }
}
