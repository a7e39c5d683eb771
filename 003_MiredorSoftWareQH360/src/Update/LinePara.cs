namespace Miredor.SoftWare.QH360.Update
{
    /// <summary>
    /// 版本更新检测参数
    /// </summary>
    public class LinePara
    {
        /// <summary>
        /// 是否有版本更新
        /// </summary>
        public bool HasUpdate { get; set; }
        /// <summary>
        /// 更新包URL
        /// </summary>
        public string UpdateZipURL { get; set; }
        /// <summary>
        /// 更新说明URL
        /// </summary>
        public string UpdateInfoURL { get; set; }
        /// <summary>
        /// 更新说明文本描述
        /// </summary>
        public string UpdateInfoDesc { get; set; }
        /// <summary>
        /// 帮助URL
        /// </summary>
        public string HelpURL { get; set; }
        /// <summary>
        /// 是否需要强制更新
        /// </summary>
        public bool NeedUpdate { get; set; }
    }
}
