namespace Elrotix.API.QH360.Common
{
    /// <summary>
    /// 360接口返回错误的说明
    /// </summary>
    public static class ResHeaderError
    {
        /// <summary>
        /// 错误码对照表
        /// </summary>
        public static ErrorTable Errors { get; } = new ErrorTable();
    }
}
