using System.Collections.Generic;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.API
{
    /// <summary>
    /// 广告组接口（service: group）
    /// </summary>
    public class APIGroup
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public PostHeaders AuthHeader { get; set; }

        #region 查询
        /// <summary>
        /// 按ID取广告组
        /// </summary>
        public Result getInfoById(long id, out QH360MGroup model)
        {
            return QhApiGlobal.Post(AuthHeader, "group", "getInfoById", new { id }, out model);
        }

        /// <summary>
        /// 取推广计划下全部广告组
        /// </summary>
        public Result getListByCampaignId(long campaignId, out List<QH360MGroup> models)
        {
            return QhApiGlobal.Post(AuthHeader, "group", "getListByCampaignId", new { campaignId }, out models);
        }
        #endregion

        #region 上传
        /// <summary>
        /// 新增广告组（model.campaignId 为所属推广计划），返回新ID
        /// </summary>
        public Result add(QH360MGroup model, out long id)
        {
            return QhApiGlobal.Post(AuthHeader, "group", "add", model, out id);
        }

        /// <summary>
        /// 修改广告组：名称、出价、状态按 model 写入
        /// </summary>
        public Result update(QH360MGroup model)
        {
            object data;
            return QhApiGlobal.Post(AuthHeader, "group", "update", model, out data);
        }

        /// <summary>
        /// 删除广告组及其下的关键词、创意
        /// </summary>
        public Result deleteById(long id)
        {
            object data;
            return QhApiGlobal.Post(AuthHeader, "group", "deleteById", new { id }, out data);
        }
        #endregion
    }
}
