using Elrotix.Model;

namespace Miredor.SoftWare.QH360.Common
{
    /// <summary>
    /// 导入文件的推广平台
    /// </summary>
    public class NetType
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 平台对应的库类型
        /// </summary>
        public DBType Work { get; set; }
    }
}
