/*
 * Holds the signed-in account's name, numeric ID, local uuid and license type as plain data.
 */
using Elrotix.Model.Enum.Base;

namespace Elrotix.Model.LocalData
{
    /// <summary>
    /// 当前账户
    /// </summary>
    public class MUser
    {
        public string Name { get; set; }

        public long AccountID { get; set; }

        public string Useruuid { get; set; }

        /// <summary>
        /// 授权类型，登录检查后设置
        /// </summary>
        public BaseEnum.UseType Use { get; set; }
    }
}
