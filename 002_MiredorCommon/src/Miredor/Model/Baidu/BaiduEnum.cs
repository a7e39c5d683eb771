/*
 * Names the columns of Baidu plan and ad group tables; ad group rows carry their owning PLANID
 * alongside their ADGROUPID.
 */
namespace Miredor.Model.Baidu
{
    /// <summary>
    /// 百度推广表的列
    /// </summary>
    public static class BaiduEnum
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
