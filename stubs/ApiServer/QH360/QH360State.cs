// Stand-in for the 360 search-ads API (not the real service): the in-memory state, loaded
// from the seed file, and the rules every answer is computed from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace ApiServer.QH360
{
    /// <summary>
    /// 一条接口错误：由路由写入返回的 failures
    /// </summary>
    public class QH360Failure : Exception
    {
        public int Code { get; private set; }

        public QH360Failure(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    public class Account
    {
        public long Uid { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// 代理的子账户没有密码，只能经代理登录
        /// </summary>
        public string Password { get; set; }
        public double Balance { get; set; }
        public double Budget { get; set; }
    }

    public class Agent
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public List<long> Accounts { get; set; }
    }

    public class Campaign
    {
        public long Id { get; set; }
        public long AccountId { get; set; }
        public string Name { get; set; }
        public double Budget { get; set; }
        public List<string> Region { get; set; }
        public string Status { get; set; }
    }

    public class Group
    {
        public long Id { get; set; }
        public long CampaignId { get; set; }
        public string Name { get; set; }
        public double Price { get; set; }
        public string Status { get; set; }
    }

    public class Keyword
    {
        public long Id { get; set; }
        public long GroupId { get; set; }
        public string Word { get; set; }
        public double Price { get; set; }
        public string Url { get; set; }
        public string MatchType { get; set; }
        public int QualityScore { get; set; }
        public string Status { get; set; }
    }

    public class Creative
    {
        public long Id { get; set; }
        public long GroupId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// 替身的全部状态；路由在 lock(state) 下读写
    /// </summary>
    public class QH360State
    {
        #region 种子数据
        public long Quota { get; set; }
        /// <summary>
        /// 左侧展示位个数，其后是右侧
        /// </summary>
        public int LeftSlots { get; set; }
        public int RightSlots { get; set; }
        public List<Account> Accounts { get; set; }
        public List<Agent> Agents { get; set; }
        public List<Campaign> Campaigns { get; set; }
        public List<Group> Groups { get; set; }
        public List<Keyword> Keywords { get; set; }
        public List<Creative> Creatives { get; set; }
        /// <summary>
        /// 竞争对手在每个搜索词上的出价
        /// </summary>
        public Dictionary<string, List<double>> Competitors { get; set; }
        #endregion

        #region 运行状态
        /// <summary>
        /// 访问令牌 → 账户ID；过期的令牌值为 -1
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, long> Tokens { get; } = new Dictionary<string, long>();

        /// <summary>
        /// 会话令牌 → 账户ID；令牌过期不影响会话
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, long> Sessions { get; } = new Dictionary<string, long>();

        private long lastId;

        public static readonly string[] StatusNames = { "Effective", "PausePut", "CampaignPause", "AdGroupPause", "Rejected", "KeywordPaues" };

        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
        };
        #endregion

        public static QH360State Load(string seedPath)
        {
            QH360State state = JsonSerializer.Deserialize<QH360State>(File.ReadAllText(seedPath), Json);
            state.lastId = new[] { state.Campaigns.Max(c => c.Id), state.Groups.Max(g => g.Id), state.Keywords.Max(k => k.Id), state.Creatives.Max(c => c.Id) }.Max();
            return state;
        }

        public long NextId()
        {
            return ++lastId;
        }

        #region 令牌
        public string IssueToken(long uid)
        {
            string token = Guid.NewGuid().ToString("N");
            Tokens[token] = uid;
            return token;
        }

        public string IssueSession(long uid)
        {
            string session = Guid.NewGuid().ToString("N");
            Sessions[session] = uid;
            return session;
        }

        /// <summary>
        /// 会话令牌对应的账户；没有时为 null
        /// </summary>
        public Account SessionAccount(string sessionToken)
        {
            long uid;
            return !string.IsNullOrEmpty(sessionToken) && Sessions.TryGetValue(sessionToken, out uid) ? Accounts.First(a => a.Uid == uid) : null;
        }

        /// <summary>
        /// 令牌对应的账户；缺少、未知或已过期的令牌一律 80102
        /// </summary>
        public Account Authorize(string accessToken)
        {
            long uid;
            if (string.IsNullOrEmpty(accessToken) || !Tokens.TryGetValue(accessToken, out uid) || uid < 0)
            {
                throw new QH360Failure(80102, "令牌已过期");
            }
            return Accounts.First(a => a.Uid == uid);
        }

        /// <summary>
        /// 让一个账户已发出的全部令牌过期，返回过期的个数
        /// </summary>
        public int ExpireTokens(string userName)
        {
            Account account = Accounts.FirstOrDefault(a => a.UserName == userName);
            List<string> tokens = Tokens.Where(t => account != null && t.Value == account.Uid).Select(t => t.Key).ToList();
            foreach (string token in tokens)
            {
                Tokens[token] = -1;
            }
            return tokens.Count;
        }
        #endregion

        #region 归属
        public Campaign CampaignOf(Account account, long id)
        {
            return Campaigns.FirstOrDefault(c => c.Id == id && c.AccountId == account.Uid) ?? throw NotFound("推广计划", id);
        }

        public Group GroupOf(Account account, long id)
        {
            Group group = Groups.FirstOrDefault(g => g.Id == id) ?? throw NotFound("广告组", id);
            CampaignOf(account, group.CampaignId);
            return group;
        }

        public Keyword KeywordOf(Account account, long id)
        {
            Keyword keyword = Keywords.FirstOrDefault(k => k.Id == id) ?? throw NotFound("关键词", id);
            GroupOf(account, keyword.GroupId);
            return keyword;
        }

        public Creative CreativeOf(Account account, long id)
        {
            Creative creative = Creatives.FirstOrDefault(c => c.Id == id) ?? throw NotFound("创意", id);
            GroupOf(account, creative.GroupId);
            return creative;
        }

        public IEnumerable<Keyword> KeywordsOf(Account account)
        {
            HashSet<long> campaigns = Campaigns.Where(c => c.AccountId == account.Uid).Select(c => c.Id).ToHashSet();
            HashSet<long> groups = Groups.Where(g => campaigns.Contains(g.CampaignId)).Select(g => g.Id).ToHashSet();
            return Keywords.Where(k => groups.Contains(k.GroupId)).OrderBy(k => k.Id);
        }

        private static QH360Failure NotFound(string what, long id)
        {
            return new QH360Failure(90001, what + "不存在：" + id);
        }

        /// <summary>
        /// 校验状态文本；null 保留原状态
        /// </summary>
        public static string CheckStatus(string status, string current)
        {
            if (status == null)
            {
                return current ?? "Effective";
            }
            if (!StatusNames.Contains(status))
            {
                throw new QH360Failure(90002, "状态无效：" + status);
            }
            return status;
        }
        #endregion

        #region 排名与报表
        /// <summary>
        /// 关键词、所属广告组、所属推广计划都有效时才投放
        /// </summary>
        public bool Serving(Keyword keyword)
        {
            Group group = Groups.First(g => g.Id == keyword.GroupId);
            Campaign campaign = Campaigns.First(c => c.Id == group.CampaignId);
            return keyword.Status == "Effective" && group.Status == "Effective" && campaign.Status == "Effective";
        }

        /// <summary>
        /// 名次：出价不低于本词出价的竞争对手排在前面；不投放时为0
        /// </summary>
        public int Position(Keyword keyword)
        {
            if (!Serving(keyword))
            {
                return 0;
            }
            List<double> bids;
            int ahead = Competitors.TryGetValue(keyword.Word, out bids) ? bids.Count(b => b >= keyword.Price) : 0;
            int position = ahead + 1;
            return position <= LeftSlots + RightSlots ? position : 0;
        }
        #endregion
    }
}
