namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 接口返回的一条错误
    /// </summary>
    public class Failure
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// 错误说明
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 错误码和说明
        /// </summary>
        public override string ToString()
        {
            return code + "：" + message;
        }
    }
}
