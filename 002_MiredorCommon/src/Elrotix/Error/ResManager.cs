/*
 * Turns an error-code string into display text, passing numeric codes to ResHeaderError.Errors.
 */
using Elrotix.API.QH360.Common;

namespace Elrotix.Error
{
    /// <summary>
    /// 错误信息资源
    /// </summary>
    public static class ResManager
    {
        /// <summary>
        /// 取错误码的说明（表格里出错行的提示）
        /// </summary>
        /// <param name="code">错误码文本</param>
        /// <returns></returns>
        public static string GetErrorMessage(string code)
        {
            int value;
            // Text that is not an integer, including null, is returned unchanged, so a ready-made
            // message passes through; " 12" still parses as 12.
            if (!int.TryParse(code, out value))
            {
                return code;
            }
            return ResHeaderError.Errors.GetMessage(value);
        }
    }
}
