using System.Collections.Generic;

namespace Elrotix.API.QH360.Common
{
    /// <summary>
    /// 360接口错误码对照表
    /// </summary>
    public class ErrorTable
    {
        #region 字段
        /// <summary>
        /// 错误码 → 中文说明
        /// </summary>
        private readonly Dictionary<int, string> messages = new Dictionary<int, string>
        {
            { 70001, "账号或密码错误" },
            { 70002, "账号或密码错误" },
            { 80102, "令牌已过期" },
            { 80201, "该激活码不存在" },
        };
        #endregion

        #region 方法
        /// <summary>
        /// 取错误码的说明；不认识的错误码返回带错误码的通用说明
        /// </summary>
        /// <param name="code">错误码</param>
        /// <returns></returns>
        public string GetMessage(int code)
        {
            string message;
            if (messages.TryGetValue(code, out message))
            {
                return message;
            }
            return "接口返回错误，错误码：" + code;
        }
        #endregion
    }
}
