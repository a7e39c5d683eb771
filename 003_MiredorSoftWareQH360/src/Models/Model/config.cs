using Miredor.SoftWare.QH360.Update;

namespace Miredor.SoftWare.QH360.Models.Model
{
    /// <summary>
    /// 程序更新的线上配置：最新版本号，以及更新包地址、是否强制更新（LinePara）
    /// </summary>
    public class config : LinePara
    {
        /// <summary>
        /// 最新版本号
        /// </summary>
        public string VersionCode { get; set; }
    }
}
