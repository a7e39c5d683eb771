using System.Collections.Generic;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.API
{
    /// <summary>
    /// 创意接口（service: creative）
    /// </summary>
    public class APICreative
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public PostHeaders AuthHeader { get; set; }

        #region 查询
        /// <summary>
        /// 取广告组下全部创意
        /// </summary>
        public Result getListByGroupId(long groupId, out List<QH360MCreative> models)
        {
            return QhApiGlobal.Post(AuthHeader, "creative", "getListByGroupId", new { groupId }, out models);
        }
        #endregion

        #region 上传
        /// <summary>
        /// 新增创意（model.groupId 为所属广告组），返回新ID
        /// </summary>
        public Result add(QH360MCreative model, out long id)
        {
            return QhApiGlobal.Post(AuthHeader, "creative", "add", model, out id);
        }

        /// <summary>
        /// 修改创意：标题、描述、地址、状态按 model 写入
        /// </summary>
        public Result update(QH360MCreative model)
        {
            object data;
            return QhApiGlobal.Post(AuthHeader, "creative", "update", model, out data);
        }

        /// <summary>
        /// 删除创意
        /// </summary>
        public Result deleteById(long id)
        {
            object data;
            return QhApiGlobal.Post(AuthHeader, "creative", "deleteById", new { id }, out data);
        }
        #endregion
    }
}
