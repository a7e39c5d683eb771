using System.Collections.Generic;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.API
{
    /// <summary>
    /// 推广计划接口（service: campaign）
    /// </summary>
    public class APICampaign
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public PostHeaders AuthHeader { get; set; }

        #region 查询
        /// <summary>
        /// 按ID取推广计划
        /// </summary>
        public Result getInfoById(long id, out QH360MCampaign model)
        {
            return QhApiGlobal.Post(AuthHeader, "campaign", "getInfoById", new { id }, out model);
        }

        /// <summary>
        /// 取账户下全部推广计划
        /// </summary>
        public Result getList(out List<QH360MCampaign> models)
        {
            return QhApiGlobal.Post(AuthHeader, "campaign", "getList", null, out models);
        }
        #endregion

        #region 上传
        /// <summary>
        /// 新增推广计划，返回新ID
        /// </summary>
        public Result add(QH360MCampaign model, out long id)
        {
            return QhApiGlobal.Post(AuthHeader, "campaign", "add", model, out id);
        }

        /// <summary>
        /// 修改推广计划：名称、预算、地域、状态按 model 写入
        /// </summary>
        public Result update(QH360MCampaign model)
        {
            object data;
            return QhApiGlobal.Post(AuthHeader, "campaign", "update", model, out data);
        }

        /// <summary>
        /// 删除推广计划及其下的广告组、关键词、创意
        /// </summary>
        public Result deleteById(long id)
        {
            object data;
            return QhApiGlobal.Post(AuthHeader, "campaign", "deleteById", new { id }, out data);
        }
        #endregion
    }
}
