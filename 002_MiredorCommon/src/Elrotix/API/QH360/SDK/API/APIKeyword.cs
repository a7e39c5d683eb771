using System.Collections.Generic;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Model;

namespace Elrotix.API.QH360.SDK.API
{
    /// <summary>
    /// 关键词接口（service: keyword）
    /// </summary>
    public class APIKeyword
    {
        /// <summary>
        /// 请求头
        /// </summary>
        public PostHeaders AuthHeader { get; set; }

        #region 查询
        /// <summary>
        /// 按ID取关键词
        /// </summary>
        public Result getInfoById(long id, out QH360MKeyword model)
        {
            return QhApiGlobal.Post(AuthHeader, "keyword", "getInfoById", new { id }, out model);
        }

        /// <summary>
        /// 取广告组下全部关键词
        /// </summary>
        public Result getListByGroupId(long groupId, out List<QH360MKeyword> models)
        {
            return QhApiGlobal.Post(AuthHeader, "keyword", "getListByGroupId", new { groupId }, out models);
        }
        #endregion

        #region 上传
        /// <summary>
        /// 新增关键词（model.groupId 为所属广告组），返回新ID
        /// </summary>
        public Result add(QH360MKeyword model, out long id)
        {
            return QhApiGlobal.Post(AuthHeader, "keyword", "add", model, out id);
        }

        /// <summary>
        /// 修改关键词。为null的文本参数、小于0的出价不修改；
        /// 改了关键词文本时接口会换一个新ID，由 newId 返回
        /// </summary>
        /// <param name="id">关键词ID</param>
        /// <param name="word">关键词</param>
        /// <param name="price">出价</param>
        /// <param name="url">访问地址</param>
        /// <param name="status">状态</param>
        /// <param name="newId">修改后的关键词ID；失败时仍为原ID</param>
        /// <returns></returns>
        public Result update(long id, string word, double price, string url, string status, out long newId)
        {
            long? returned;
            Result result = QhApiGlobal.Post(AuthHeader, "keyword", "update", new { id, word, price, url, status }, out returned);
            newId = result.Failures == null && returned.HasValue ? returned.Value : id;
            return result;
        }

        /// <summary>
        /// 删除关键词
        /// </summary>
        public Result deleteById(long id)
        {
            object data;
            return QhApiGlobal.Post(AuthHeader, "keyword", "deleteById", new { id }, out data);
        }
        #endregion
    }
}
