/*
 * Holds the per-account local settings that BUser.ToModelUser fills from the User table and SetRow
 * writes back, plus an Agent record with the same fields as BAgent's table columns. UseType is
 * stored in the Use column as its int value, so 0 and 1 must keep their numbers for rows already
 * saved.
 */
using System;

namespace Miredor.Model.ConfigDB
{
    /// <summary>
    /// 账户配置的枚举
    /// </summary>
    public static class ConfigDBEnum
    {
        /// <summary>
        /// 代理子账户是否启用
        /// </summary>
        public enum UseType
        {
            NO = 0,
            YES = 1
        }
    }

    /// <summary>
    /// 账户的本地配置
    /// </summary>
    public class ConfigUser
    {
        /// <summary>
        /// 0 直接登录，1 代理子账户
        /// </summary>
        public int UserType { get; set; }

        public DateTime CreateTime { get; set; }

        public int LoginNumber { get; set; }

        public DateTime LoginTime { get; set; }

        /// <summary>
        /// Filled by BUser.ToModelUser from ModelUser.NetWork, so it matches the account's platform
        /// rather than a separate stored value.
        /// </summary>
        public NetWork PlatformType { get; set; }

        public string UserUuid { get; set; }

        public ConfigDBEnum.UseType Use { get; set; }

        public string AgentUuid { get; set; }
    }

    /// <summary>
    /// 代理账户
    /// </summary>
    public class Agent
    {
        public string AgentName { get; set; }

        public DateTime CreateTime { get; set; }

        public int LoginNumber { get; set; }

        public DateTime LoginTime { get; set; }

        /// <summary>
        /// 保存时分配
        /// </summary>
        public string AgentUuid { get; set; }
    }
}
