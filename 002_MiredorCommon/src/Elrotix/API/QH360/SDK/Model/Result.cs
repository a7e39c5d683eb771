/*
 * Holds the failures from one API reply. ResultCode is the code of the first failure, or 0 when
 * there are none.
 */
namespace Elrotix.API.QH360.SDK.Model
{
    /// <summary>
    /// 接口调用结果
    /// </summary>
    public class Result
    {
        /// <summary>
        /// 错误列表；成功时为null
        /// </summary>
        public Failure[] Failures { get; set; }

        /// <summary>
        /// 第一条错误的错误码；成功时为0
        /// </summary>
        public int ResultCode
        {
            get
            {
                // Null and empty arrays both count as success.
                if (Failures == null || Failures.Length == 0)
                {
                    return 0;
                }
                return Failures[0].code;
            }
        }
    }
}
