/*
 * Maps the configured version text onto ProVersionEnum, where 关闭 is 0 and QH360Pro is 1.
 */
using System;
using Miredor.SemPro;

namespace Elrotix.Common
{
    /// <summary>
    /// 版本类型
    /// </summary>
    public enum ProVersionEnum
    {
        关闭,
        QH360Pro
    }

    /// <summary>
    /// 版本设置
    /// </summary>
    public static class ProSystemConfig
    {
        /// <summary>
        /// 设置中的版本类型，不认识的值视为关闭
        /// </summary>
        public static ProVersionEnum ProVersion
        {
            get
            {
                ProVersionEnum version;
                // Enum.TryParse matches names case-sensitively and also accepts numbers, so
                // "QH360Pro" and "1" both give QH360Pro, while null or "qh360pro" give 关闭.
                return Enum.TryParse(SEMConfig.ProVersion, out version) ? version : ProVersionEnum.关闭;
            }
        }
    }
}
