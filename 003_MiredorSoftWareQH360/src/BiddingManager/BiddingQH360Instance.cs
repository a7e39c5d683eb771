/*
 * Implements the InterfaceBidding operations against the 360 API: reading the status of a
 * campaign, ad group or keyword, reading a keyword's real-time rank, and changing a keyword's bid.
 * Each working method follows the same path: under the per-account lock from BiddingToken it takes
 * the account's auth header, makes one API call, and if IsAPIAuthHeaderError has refreshed the
 * token it reads the header again and repeats the call once. After the lock is released the Result
 * and returned model are checked; the status methods then parse the model's status string into
 * ModelStatus and map it to an ECompleteStatus. Failures inside these methods are thrown, logged
 * through MyLog and turned into an error status or null, so callers see errors only as return
 * values. The remaining members return null or throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Elrotix.BiddingAd;
using Elrotix.Model.Bidding;
using Elrotix.Common;
using Elrotix.API.QH360.SDK.API;
using Elrotix.API.QH360.SDK.Model;
using Elrotix.API.QH360.SDK.Enum;
using Elrotix.Log;
using System.Runtime.CompilerServices;

namespace Miredor.SoftWare.QH360.BiddingManager
{
    /// <summary>
    /// 360接口出价类
    /// </summary>
    public class BiddingQH360Instance : InterfaceBidding
    {
        #region 通用
        /// <summary>
        /// 获取创意地址列表
        /// </summary>
        /// <param name="accountid">账户ID</param>
        /// <param name="groupid">推广组ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetIdeaUrls(long accountid, long groupid)
        {
            // Returns null for every account and group, so a caller must check for null before
            // using the list.
            return null;
        }

        /// <summary>
        /// 获取账户状态
        /// </summary>
        /// <param name="accountid">账户ID</param>
        /// <param name="campaignid">推广计划ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ECompleteStatus GetVerifyCampaign(long accountid, long campaignid)
        {
            try
            {
                QH360MCampaign model = null;
                APICampaign api = new APICampaign();
                Result result = null;

                // The per-account lock keeps the header read, the request and any token refresh
                // for one account from interleaving with other calls on that account; it is
                // released before the result is checked.
                lock (BiddingToken.GetAccountLock(accountid))
                {
                    api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                    if (api.AuthHeader == null)
                    {
                        // A missing header gives ErrAccountCampaignQH360, unlike the
                        // ErrAccountQH360 returned by the catch for API or parse failures.
                        return ECompleteStatus.ErrAccountCampaignQH360;
                    }

                    result = api.getInfoById(campaignid, out model);
                    // IsAPIAuthHeaderError returns true only after a successful token refresh, and
                    // other API failures throw from inside it into the catch; on true the header
                    // is read again and the call is repeated once, with no further retry.
                    if (IsAPIAuthHeaderError(result, accountid))
                    {
                        api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                        if (api.AuthHeader == null)
                        {
                            return ECompleteStatus.ErrAccountCampaignQH360;
                        }
                        result = api.getInfoById(campaignid, out model);
                    }
                }

                // Checks run in this order: a null model throws first even when Failures is set,
                // then the first failure is reported, and a non-null but empty Failures array gets
                // a generic message. A null Failures with a non-null model passes.
                if (result.Failures != null || model == null)
                {
                    if (model == null)
                    {
                        throw new Exception("返回值为空！");
                    }
                    if (result.Failures.Length >= 1)
                    {
                        throw new Exception(result.Failures[0].ToString());
                    }
                    throw new Exception("获取推广计划出错！");
                }

                // Enum.Parse accepts a member name or a number; a status string matching neither,
                // or a null one, throws and ends in the catch as ErrAccountQH360.
                ModelStatus status = (ModelStatus)Enum.Parse(typeof(ModelStatus), model.status);
                switch (status)
                {
                    case ModelStatus.Effective //已投放(有效)
                        :
                        return ECompleteStatus.Exec;

                    case ModelStatus.PausePut //暂停投放
                        :
                        return ECompleteStatus.NoExecPause;

                    // CampaignPause maps to plain NoExec, while PausePut maps to NoExecPause.
                    case ModelStatus.CampaignPause:
                        return ECompleteStatus.NoExec;

                    default: //审核中、广告组停用

                        return ECompleteStatus.ErrAccountQH360;
                }


            }
            catch (Exception ex)
            {
                // The exception is logged with the campaign id and not rethrown, so callers only
                // see the error status.
                MyLog.QH360BiddingAd.Print.Error("360账户验证出错" + campaignid, ex);
                return ECompleteStatus.ErrAccountQH360;
            }

        }

        /// <summary>
        /// 获取广告组的状态
        /// </summary>
        /// <param name="accountid">账户ID</param>
        /// <param name="adgroupid">广告组ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ECompleteStatus GetVerifyAdGroup(long accountid, long adgroupid, out double price)
        {
            // price stays -1 unless the group is Effective, so -1 on return means no price was
            // read.
            price = -1;
            try
            {
                QH360MGroup model = null;
                Result result = null;
                lock (BiddingToken.GetAccountLock(accountid))
                {
                    APIGroup api = new APIGroup();
                    api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                    if (api.AuthHeader == null)
                    {
                        // A missing header returns the same ErrAdGroupQH360 as any caught failure,
                        // so the caller cannot tell the two apart.
                        return ECompleteStatus.ErrAdGroupQH360;
                    }

                    result = api.getInfoById(adgroupid, out model);
                    // Same single retry after a token refresh as in GetVerifyCampaign.
                    if (IsAPIAuthHeaderError(result, accountid))
                    {
                        api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                        if (api.AuthHeader == null)
                        {
                            return ECompleteStatus.ErrAdGroupQH360;
                        }
                        result = api.getInfoById(adgroupid, out model);
                    }
                }

                // Same check order as in GetVerifyCampaign: null model, then first failure, then
                // generic message.
                if (result.Failures != null || model == null)
                {
                    if (model == null)
                    {
                        throw new Exception("返回值为空！");
                    }
                    if (result.Failures.Length >= 1)
                    {
                        throw new Exception(result.Failures[0].ToString());
                    }
                    throw new Exception("账户验证出错！");
                }


                ModelStatus status = (ModelStatus)Enum.Parse(typeof(ModelStatus), model.status);

                switch (status)
                {
                    // Only Effective yields a price; PausePut and AdGroupPause both give
                    // NoExecPauseGroupQH360 and leave price at -1.
                    case ModelStatus.Effective //已投放(有效)
                        :
                        price = model.price;
                        return ECompleteStatus.Exec;

                    case ModelStatus.PausePut //已暂停
                        :
                        return ECompleteStatus.NoExecPauseGroupQH360;

                    case ModelStatus.AdGroupPause //已暂停
                        :
                        return ECompleteStatus.NoExecPauseGroupQH360;

                    default: //审核中、广告组停用

                        return ECompleteStatus.ErrAdGroupQH360;
                }
            }
            catch (Exception ex)
            {
                // Any caught failure, including an unparsable status, is logged with the group id
                // and returned as ErrAdGroupQH360.
                MyLog.QH360BiddingAd.Print.Error("360验证计划出错" + adgroupid, ex);
                return ECompleteStatus.ErrAdGroupQH360;
            }
        }

        /// <summary>
        /// 获取关键词状态(优先使用账户)
        /// </summary>
        /// <param name="accountid">账户ID</param>
        /// <param name="keywordid">关键词ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ECompleteStatus GetVerifyKeyword(long accountid, long keywordid, out double price, out int status, out int qualityscope)
        {
            // These defaults are what every path except Effective returns: price -1, status 1,
            // quality score 0. For example a Rejected keyword returns NoExecRejectedQH360 with
            // price -1 and status 1.
            price = -1;
            status = 1;
            qualityscope = 0;
            try
            {
                QH360MKeyword model = null;
                Result result = null;
                APIKeyword api = new APIKeyword();
                lock (BiddingToken.GetAccountLock(accountid))
                {
                    api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);

                    if (api.AuthHeader == null)
                    {
                        return ECompleteStatus.ErrKeywordQH360;
                    }

                    result = api.getInfoById(keywordid, out model);
                    if (IsAPIAuthHeaderError(result, accountid))
                    {
                        api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                        if (api.AuthHeader == null)
                        {
                            return ECompleteStatus.ErrKeywordQH360;
                        }
                        result = api.getInfoById(keywordid, out model);
                    }
                }
                if (result.Failures != null || model == null)
                {
                    if (model == null)
                    {
                        throw new Exception("API返回结果实体类为空！");
                    }
                    if (result.Failures.Length >= 1)
                    {
                        throw new Exception(result.Failures[0].ToString());
                    }
                    throw new Exception("账户验证出错！");
                }


                // A status string that is neither a ModelStatus name nor a number throws and
                // returns ErrKeywordQH360 with the defaults still in place.
                ModelStatus state = (ModelStatus)Enum.Parse(typeof(ModelStatus), model.status);

                switch (state)
                {
                    case ModelStatus.Effective //已投放(有效)
                        :

                        price = model.price;
                        // Only here are the out values filled: status 0 marks an effective keyword
                        // and qualityscope takes the model's qualityScore.
                        status = 0;
                        qualityscope = model.qualityScore;
                        return ECompleteStatus.Exec;
                    case ModelStatus.PausePut //暂停投放
                        :
                        return ECompleteStatus.NoExecPauseQH360;

                    case ModelStatus.Rejected //已拒绝
                        :
                        return ECompleteStatus.NoExecRejectedQH360;

                    // PausePut and KeywordPaues both map to NoExecPauseQH360.
                    case ModelStatus.KeywordPaues //已暂停
                        :
                        return ECompleteStatus.NoExecPauseQH360;

                    default: //审核中、广告组停用

                        return ECompleteStatus.ErrKeywordQH360;
                }
            }
            catch (Exception ex)
            {
                MyLog.QH360BiddingAd.Print.Error("360验证关键词出错" + keywordid, ex);
                return ECompleteStatus.ErrKeywordQH360;
            }
        }

        #endregion

        #region 查询排名
        /// <summary>
        /// 本地获取关键词排名
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="ideaurls"></param>
        /// <param name="rivalsurl"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MADPostion GetADPostionSearchEngine(string keyword, List<string> ideaurls, string rivalsurl)
        {
            // Throws for every call; this class gets ranks only through GetADPostionWebManager.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 360网盟官方API获取关键词排名
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="ideaurls"></param>
        /// <param name="rivalsurl"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MADPostion GetADPostionWebManager(long accountid, string keyword, List<string> ideaurls, string rivalsurl, string region)
        {
            try
            {
                MADPostion adpostion = null;
                MRealTimeRank model = null;

                APITool api = new APITool();
                // The wait runs before the lock is taken, so it does not hold up other calls on
                // this account.
                MyTimeManager.SleepQH360BiddingApi();
                // The region argument is turned into the text form passed to realTimeQueryResult.
                string regionstr = BiddingAdRegions.GetRegionText(region);

                // Same per-account lock as the other calls, so the token is read and refreshed
                // one call at a time.
                Result result = null;
                lock (BiddingToken.GetAccountLock(accountid))
                {
                    api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                    if (api.AuthHeader == null)
                    {
                        // Without a header the method returns null, the same value as on a caught
                        // failure.
                        return null;
                    }
                    result = api.realTimeQueryResult(regionstr, keyword, out model);
                    if (IsAPIAuthHeaderError(result, accountid))
                    {
                        api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                        if (api.AuthHeader == null)
                        {
                            return null;
                        }
                        result = api.realTimeQueryResult(regionstr, keyword, out model);
                    }
                }

                if (result.Failures != null || model == null)
                {
                    if (model == null)
                    {
                        throw new Exception("API返回结果实体类为空！");
                    }
                    if (result.Failures.Length >= 1)
                    {
                        throw new Exception(result.Failures[0].ToString());
                    }
                    throw new Exception("API返回结果出错！");
                }

                EPostionType position = EPostionType.NoPostion;
                int  ranking = 0;
                // The left slot wins over the right: left.ranking 2 with right.ranking 5 gives
                // Left, 2; left.ranking 0 with right.ranking 3 gives Right, 3. A missing side or a
                // ranking of 0 or less counts as no position.
                if ((model.left != null) && (model.left.ranking > 0))
                {
                    position = EPostionType.Left;
                    ranking = model.left.ranking;
                }
                else if ((model.right != null) && (model.right.ranking > 0))
                {
                    position = EPostionType.Right;
                    ranking = model.right.ranking;
                }
                else
                {
                    // With NoPostion the Ranking stays 0.
                    position = EPostionType.NoPostion;
                }

                adpostion = new MADPostion();
                adpostion.Keyword = keyword;
                adpostion.Postion = position;
                adpostion.Ranking = ranking;
                return adpostion;
            }
            catch (Exception ex)
            {
                // Any failure, including a non-token API error thrown from IsAPIAuthHeaderError,
                // is logged and turned into null.
                MyLog.QH360BiddingAd.Print.Error("360 API查询排名错误", ex);
                return null;
            }
        }



        /// <summary>
        /// 外部服务查询排名
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="ideaurls"></param>
        /// <param name="rivalsurl"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MADPostion GetADPostionMiredorService(string keyword, List<string> ideaurls, string rivalsurl, string region)
        {
            // Throws for every call, like GetADPostionSearchEngine.
            throw new NotSupportedException();
        }
        #endregion

        #region 出价
        /// <summary>
        /// 360更新关键词出价
        /// 请用此方法时先验证关键词有效性
        /// </summary>
        /// <param name="accountid">账户ID</param>
        /// <param name="keywordid">关键词ID</param>
        /// <param name="price">出价</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ECompleteStatus UpdateKeywodPrice(long accountid, long keywordid, ref double price, ref int status, ref int qualityscope)
        {
            try
            {
                APIKeyword api = new APIKeyword();
                Result result = null;

                lock (BiddingToken.GetAccountLock(accountid))
                {
                    api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                    if (api.AuthHeader == null)
                    {
                        return ECompleteStatus.ErrKeywordQH360;
                    }

                    // The update sends only the price, with the other fields null; its out
                    // argument writes back into keywordid, so after the call keywordid holds
                    // whatever the API wrote, and the retry and the log use that value.
                    result = api.update(keywordid, null, price, null, null, out keywordid);
                    if (IsAPIAuthHeaderError(result, accountid))
                    {
                        api.AuthHeader = BiddingToken.GetAuthHeaderQH360(accountid);
                        if (api.AuthHeader == null)
                        {
                            return ECompleteStatus.ErrKeywordQH360;
                        }
                        result = api.update(keywordid, null, price, null, null, out keywordid);
                    }
                }

                // A null Failures alone counts as success; unlike the status methods there is no
                // model to check.
                if (result.Failures == null)
                {

                    return ECompleteStatus.Exec;
                }

                // A non-null but empty Failures array still ends as an error with a generic
                // message.
                if (result.Failures.Length >= 1)
                {
                    throw new Exception(result.Failures[0].ToString());
                }
                else
                {
                    throw new Exception("online出价失败！");
                }
            }
            catch (Exception ex)
            {
                MyLog.QH360BiddingAd.Print.Error("360修改推广词价格出错" + keywordid, ex);
                // Every failure, including a missing model of failures, is logged with the keyword
                // id and returned as ErrKeywordQH360.
                return ECompleteStatus.ErrKeywordQH360;
            }
        }
        #endregion

        #region 获取出价结果
        /// <summary>
        /// 获取出价结果
        /// </summary>
        /// <param name="adpostion"></param>
        /// <param name="accountid"></param>
        /// <param name="serviceid"></param>
        /// <param name="historyprice"></param>
        /// <param name="keywordstatus"></param>
        /// <param name="qualityscope"></param>
        /// <param name="memorytype"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MResultOpt GetResultOpt(MADPostion adpostion, long accountid, string serviceid, double historyprice, int keywordstatus, int qualityscope, EMemoryType memorytype)
        {
            // Returns null for every input.
            return null;
        }

        /// <summary>
        /// 判断API返回值信息是否是因为令牌而造成的错误
        /// </summary>
        /// <param name="result">API返回结果</param>
        /// <param name="accountid">账户ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAPIAuthHeaderError(Result result, long accountid)
        {
            // A null Failures means no error, so false is returned without touching the token.
            if (result.Failures != null)
            {
                // Only result code 80102 triggers a token refresh through
                // BiddingToken.UpdateAuthHeader; true is returned when the refresh gives a
                // non-null header, telling the caller to read the header again and repeat its
                // call.
                if (result.ResultCode == 80102)
                {
                    //更新token
                    PostHeaders token = BiddingToken.UpdateAuthHeader(accountid);
                    // If the refresh gives null, the method returns false and the caller's own
                    // Failures check reports the error.
                    if (token != null)
                    {
                        return true;
                    }
                }
                else
                {
                    // Every other failure is thrown here, inside the caller's lock and try, so the
                    // caller's catch logs it and returns its error value.
                    if (result.Failures.Length >= 1)
                    {
                        throw new Exception(result.Failures[0].ToString());
                    }
                    else
                    {
                        throw new Exception("未知错误");
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
