/*
 * Defines the platform enum and the account model that BUser maps to and from table rows. The
 * QiHu360 and Chinese names are aliases with the same values, so a stored PlatformType is 0, 1 or
 * 2 whichever name was used.
 */
using Miredor.Model.ConfigDB;

namespace Miredor.Model
{
    /// <summary>
    /// 推广平台
    /// </summary>
    public enum NetWork
    {
        QH360,
        BAIDU,
        SOGOU,
        QiHu360 = QH360,
        奇虎 = QH360,
        百度 = BAIDU,
        搜狗 = SOGOU
    }

    /// <summary>
    /// 本地保存的推广账户
    /// </summary>
    public class ModelUser
    {
        public ModelUser()
        {
            // ConfigUser has a private setter, so it is created only here; BUser reads and writes
            // user.ConfigUser without a null check.
            ConfigUser = new ConfigUser();
        }

        public NetWork NetWork { get; set; }

        public long AccountID { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// 加密后的密码，只有直接登录的账户保存
        /// </summary>
        public string Password { get; set; }

        public string AccessToken { get; set; }

        public string SessionToken { get; set; }

        public string Accountuuid { get; set; }

        /// <summary>
        /// 所属代理名
        /// </summary>
        public string Agentname { get; set; }

        /// <summary>
        /// 账户的本地配置
        /// </summary>
        public ConfigUser ConfigUser { get; private set; }
    }
}
