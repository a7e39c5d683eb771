/*
 * Names the columns of Sogou plan and ad group tables; ad group rows carry their owning PLANID
 * alongside their ADGROUPID.
 */
namespace Miredor.Model.Sogou
{
    /// <summary>
    /// 搜狗推广表的列
    /// </summary>
    public static class SogouEnum
    {
        public enum PlanColumnsEnum
        {
            PLANID,
            PLANNAME_CN
        }

        public enum GroupColumnsEnum
        {
            PLANID,
            ADGROUPID,
            ADGROUPNAME_CN
        }
    }
}
