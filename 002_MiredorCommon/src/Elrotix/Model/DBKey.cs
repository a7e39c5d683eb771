/*
 * Identifies one database by a DBType and a Key string; both types hold data only, and the enum's
 * order fixes each member's numeric value.
 */
namespace Elrotix.Model
{
    /// <summary>
    /// 数据库类型。账户结构（计划、组、关键词、创意、报告）按账户ID存放；
    /// 竞价数据（竞价、规则、任务、任务日志）全程序一个库。
    /// </summary>
    public enum DBType
    {
        QH360,
        API,
        UserDB,
        Company,
        BDBLocal,
        Bidding,
        BoxBidding,
        BoxID,
        BD,
        SG
    }

    /// <summary>
    /// 数据库标识
    /// </summary>
    public class DBKey
    {
        /// <summary>
        /// 账户ID，或网络名、类型名
        /// </summary>
        public string Key { get; set; }

        public DBType Type { get; set; }
    }
}
