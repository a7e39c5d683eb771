using System.Collections.Generic;
using Elrotix.Model.Bidding;

namespace Elrotix.BiddingAd
{
    /// <summary>
    /// 竞价引擎使用的推广平台接口：验证状态、查询排名、修改出价
    /// </summary>
    public interface InterfaceBidding
    {
        #region 通用
        /// <summary>
        /// 获取创意地址列表
        /// </summary>
        List<string> GetIdeaUrls(long accountid, long groupid);

        /// <summary>
        /// 验证推广计划：有效时返回 Exec
        /// </summary>
        ECompleteStatus GetVerifyCampaign(long accountid, long campaignid);

        /// <summary>
        /// 验证推广组：有效时返回 Exec 与推广组出价，否则出价为 -1
        /// </summary>
        ECompleteStatus GetVerifyAdGroup(long accountid, long adgroupid, out double price);

        /// <summary>
        /// 验证关键词：有效时返回 Exec、关键词出价、状态 0 与质量度
        /// </summary>
        ECompleteStatus GetVerifyKeyword(long accountid, long keywordid, out double price, out int status, out int qualityscope);
        #endregion

        #region 查询排名
        /// <summary>
        /// 本地查询排名
        /// </summary>
        MADPostion GetADPostionSearchEngine(string keyword, List<string> ideaurls, string rivalsurl);

        /// <summary>
        /// 推广平台接口查询排名（region 为地域代码）；失败时返回空
        /// </summary>
        MADPostion GetADPostionWebManager(long accountid, string keyword, List<string> ideaurls, string rivalsurl, string region);

        /// <summary>
        /// 外部服务查询排名
        /// </summary>
        MADPostion GetADPostionMiredorService(string keyword, List<string> ideaurls, string rivalsurl, string region);
        #endregion

        #region 出价
        /// <summary>
        /// 修改关键词出价：成功时返回 Exec
        /// </summary>
        ECompleteStatus UpdateKeywodPrice(long accountid, long keywordid, ref double price, ref int status, ref int qualityscope);

        /// <summary>
        /// 获取出价结果
        /// </summary>
        MResultOpt GetResultOpt(MADPostion adpostion, long accountid, string serviceid, double historyprice, int keywordstatus, int qualityscope, EMemoryType memorytype);
        #endregion
    }
}
