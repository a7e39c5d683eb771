// Stand-in for the 360 search-ads API (not the real service): the routes. Each call is
// POST /{service}/{method} with a JSON body and the token in the accessToken header; the
// reply is { failures, quota, data }, computed from QH360State. The quota falls by one a call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace ApiServer.QH360
{
    /// <summary>
    /// 360推广接口替身的路由
    /// </summary>
    public static class QH360Routes
    {
        private delegate object Handler(QH360State state, Account account, JsonElement body);

        public static void Map(WebApplication app, QH360State state)
        {
            #region 账户
            Route(app, state, "account/clientLogin", false, (s, a, body) =>
            {
                string userName = Text(body, "username");
                string password = Text(body, "password");
                Account account = s.Accounts.FirstOrDefault(x => x.UserName == userName && x.Password != null && x.Password == password);
                return Token(s, account ?? throw new QH360Failure(70001, "账号或密码错误"));
            });
            Route(app, state, "account/managerLogin", false, (s, a, body) =>
            {
                string userName = Text(body, "username");
                string password = Text(body, "password");
                Agent agent = s.Agents.FirstOrDefault(x => x.UserName == userName && x.Password == password) ?? throw new QH360Failure(70001, "账号或密码错误");
                return agent.Accounts.Select(id => Token(s, s.Accounts.First(x => x.Uid == id))).ToList();
            });
            // 会话令牌换新令牌：访问令牌过期（/stand-in/expire）后仍可用
            Route(app, state, "account/refreshToken", false, (s, a, body) => Token(s, a ?? throw new QH360Failure(70002, "会话令牌无效")));
            Route(app, state, "account/getInfo", true, (s, a, body) => new { uid = a.Uid, userName = a.UserName, balance = a.Balance, budget = a.Budget });
            #endregion

            #region 推广计划
            Route(app, state, "campaign/getInfoById", true, (s, a, body) => s.CampaignOf(a, Long(body, "id")));
            Route(app, state, "campaign/getList", true, (s, a, body) => s.Campaigns.Where(c => c.AccountId == a.Uid).ToList());
            Route(app, state, "campaign/add", true, (s, a, body) =>
            {
                Campaign model = Model<Campaign>(body);
                model.Status = QH360State.CheckStatus(model.Status, null);
                model.Id = s.NextId();
                model.AccountId = a.Uid;
                s.Campaigns.Add(model);
                return model.Id;
            });
            Route(app, state, "campaign/update", true, (s, a, body) =>
            {
                Campaign model = Model<Campaign>(body);
                Campaign campaign = s.CampaignOf(a, model.Id);
                campaign.Status = QH360State.CheckStatus(model.Status, campaign.Status);
                campaign.Name = model.Name ?? campaign.Name;
                campaign.Budget = model.Budget;
                campaign.Region = model.Region ?? campaign.Region;
                return null;
            });
            Route(app, state, "campaign/deleteById", true, (s, a, body) =>
            {
                Campaign campaign = s.CampaignOf(a, Long(body, "id"));
                foreach (Group group in s.Groups.Where(g => g.CampaignId == campaign.Id).ToList())
                {
                    DeleteGroup(s, group);
                }
                s.Campaigns.Remove(campaign);
                return null;
            });
            #endregion

            #region 广告组
            Route(app, state, "group/getInfoById", true, (s, a, body) => s.GroupOf(a, Long(body, "id")));
            Route(app, state, "group/getListByCampaignId", true, (s, a, body) =>
            {
                Campaign campaign = s.CampaignOf(a, Long(body, "campaignId"));
                return s.Groups.Where(g => g.CampaignId == campaign.Id).ToList();
            });
            Route(app, state, "group/add", true, (s, a, body) =>
            {
                Group model = Model<Group>(body);
                s.CampaignOf(a, model.CampaignId);
                model.Status = QH360State.CheckStatus(model.Status, null);
                model.Id = s.NextId();
                s.Groups.Add(model);
                return model.Id;
            });
            Route(app, state, "group/update", true, (s, a, body) =>
            {
                Group model = Model<Group>(body);
                Group group = s.GroupOf(a, model.Id);
                group.Status = QH360State.CheckStatus(model.Status, group.Status);
                group.Name = model.Name ?? group.Name;
                group.Price = model.Price;
                return null;
            });
            Route(app, state, "group/deleteById", true, (s, a, body) =>
            {
                DeleteGroup(s, s.GroupOf(a, Long(body, "id")));
                return null;
            });
            #endregion

            #region 关键词
            Route(app, state, "keyword/getInfoById", true, (s, a, body) => s.KeywordOf(a, Long(body, "id")));
            Route(app, state, "keyword/getListByGroupId", true, (s, a, body) =>
            {
                Group group = s.GroupOf(a, Long(body, "groupId"));
                return s.Keywords.Where(k => k.GroupId == group.Id).ToList();
            });
            Route(app, state, "keyword/add", true, (s, a, body) =>
            {
                Keyword model = Model<Keyword>(body);
                s.GroupOf(a, model.GroupId);
                if (string.IsNullOrEmpty(model.Word))
                {
                    throw new QH360Failure(90003, "关键词不能为空");
                }
                model.Status = QH360State.CheckStatus(model.Status, null);
                // 新词的质量度由替身给出：按词长，2到10
                model.QualityScore = Math.Clamp(model.Word.Length, 2, 10);
                model.Id = s.NextId();
                s.Keywords.Add(model);
                return model.Id;
            });
            Route(app, state, "keyword/update", true, (s, a, body) =>
            {
                Keyword keyword = s.KeywordOf(a, Long(body, "id"));
                string word = Text(body, "word");
                string url = Text(body, "url");
                double price = body.GetProperty("price").GetDouble();
                keyword.Status = QH360State.CheckStatus(Text(body, "status"), keyword.Status);
                if (price >= 0)
                {
                    keyword.Price = price;
                }
                keyword.Url = url ?? keyword.Url;
                // 改了关键词文本就是另一个词：换新ID
                if (word != null && word != keyword.Word)
                {
                    keyword.Word = word;
                    keyword.Id = s.NextId();
                }
                return keyword.Id;
            });
            Route(app, state, "keyword/deleteById", true, (s, a, body) =>
            {
                s.Keywords.Remove(s.KeywordOf(a, Long(body, "id")));
                return null;
            });
            #endregion

            #region 创意
            Route(app, state, "creative/getListByGroupId", true, (s, a, body) =>
            {
                Group group = s.GroupOf(a, Long(body, "groupId"));
                return s.Creatives.Where(c => c.GroupId == group.Id).ToList();
            });
            Route(app, state, "creative/add", true, (s, a, body) =>
            {
                Creative model = Model<Creative>(body);
                s.GroupOf(a, model.GroupId);
                model.Status = QH360State.CheckStatus(model.Status, null);
                model.Id = s.NextId();
                s.Creatives.Add(model);
                return model.Id;
            });
            Route(app, state, "creative/update", true, (s, a, body) =>
            {
                Creative model = Model<Creative>(body);
                Creative creative = s.CreativeOf(a, model.Id);
                creative.Status = QH360State.CheckStatus(model.Status, creative.Status);
                creative.Title = model.Title ?? creative.Title;
                creative.Description = model.Description ?? creative.Description;
                creative.Url = model.Url ?? creative.Url;
                return null;
            });
            Route(app, state, "creative/deleteById", true, (s, a, body) =>
            {
                s.Creatives.Remove(s.CreativeOf(a, Long(body, "id")));
                return null;
            });
            #endregion

            #region 报表、工具
            Route(app, state, "report/keyword", true, KeywordReport);
            Route(app, state, "tool/realTimeQueryResult", true, (s, a, body) =>
            {
                string word = Text(body, "keyword");
                // 账户里同一个词有多个时取出价最高的
                Keyword keyword = s.KeywordsOf(a).Where(k => k.Word == word).OrderByDescending(k => k.Price).FirstOrDefault();
                int position = keyword == null ? 0 : s.Position(keyword);
                return new
                {
                    left = position > 0 && position <= s.LeftSlots ? new { ranking = position } : null,
                    right = position > s.LeftSlots ? new { ranking = position - s.LeftSlots } : null
                };
            });
            Route(app, state, "tool/activationCode", true, (s, a, body) =>
            {
                throw new QH360Failure(80201, "该激活码不存在");
            });
            #endregion

            // 替身控制：让账户已发出的令牌过期，之后的调用返回 80102
            app.MapPost("/stand-in/expire/{userName}", (string userName) =>
            {
                lock (state)
                {
                    return Results.Json(new { expired = state.ExpireTokens(userName) });
                }
            });
        }

        #region 公共
        private static void Route(WebApplication app, QH360State state, string path, bool authorize, Handler handler)
        {
            app.MapPost("/" + path, async (HttpRequest request) =>
            {
                string text;
                using (StreamReader reader = new StreamReader(request.Body))
                {
                    text = await reader.ReadToEndAsync();
                }
                string json;
                lock (state)
                {
                    state.Quota--;
                    Dictionary<string, object> reply = new Dictionary<string, object>();
                    try
                    {
                        JsonElement body = JsonSerializer.Deserialize<JsonElement>(string.IsNullOrWhiteSpace(text) ? "{}" : text);
                        // 不需授权的调用带上会话令牌的账户（没有时为 null）
                        Account account = authorize ? state.Authorize(request.Headers["accessToken"]) : state.SessionAccount(request.Headers["sessionToken"]);
                        reply["data"] = handler(state, account, body);
                    }
                    catch (QH360Failure failure)
                    {
                        reply["failures"] = new[] { new { code = failure.Code, message = failure.Message } };
                    }
                    catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException || e is ArgumentException)
                    {
                        reply["failures"] = new[] { new { code = 90000, message = "请求参数错误：" + e.Message } };
                    }
                    reply["quota"] = state.Quota;
                    json = JsonSerializer.Serialize(reply, QH360State.Json);
                }
                return Results.Text(json, "application/json");
            });
        }

        /// <summary>
        /// 关键词日报：投放中的词每天一行，展示随名次、质量度和星期变化，点击率即质量度%，消费按出价
        /// </summary>
        private static object KeywordReport(QH360State state, Account account, JsonElement body)
        {
            DateTime start = DateTime.ParseExact(Text(body, "startDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            DateTime end = DateTime.ParseExact(Text(body, "endDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (end < start || (end - start).Days > 90)
            {
                throw new QH360Failure(90003, "日期范围无效");
            }
            List<object> rows = new List<object>();
            for (DateTime day = start; day <= end; day = day.AddDays(1))
            {
                long dayNumber = (day - new DateTime(2000, 1, 1)).Days;
                foreach (Keyword keyword in state.KeywordsOf(account))
                {
                    int position = state.Position(keyword);
                    if (position == 0)
                    {
                        continue;
                    }
                    long views = keyword.QualityScore * 100L * (7 + dayNumber % 7) / (7 * position);
                    long clicks = views * keyword.QualityScore / 100;
                    rows.Add(new { keywordId = keyword.Id, date = day, views, clicks, cost = Math.Round(clicks * keyword.Price, 2) });
                }
            }
            return rows;
        }

        private static object Token(QH360State state, Account account)
        {
            return new
            {
                uid = account.Uid.ToString(),
                userName = account.UserName,
                accessToken = state.IssueToken(account.Uid),
                sessionToken = state.IssueSession(account.Uid)
            };
        }

        private static void DeleteGroup(QH360State state, Group group)
        {
            state.Keywords.RemoveAll(k => k.GroupId == group.Id);
            state.Creatives.RemoveAll(c => c.GroupId == group.Id);
            state.Groups.Remove(group);
        }

        private static long Long(JsonElement body, string name)
        {
            return body.GetProperty(name).GetInt64();
        }

        private static string Text(JsonElement body, string name)
        {
            JsonElement value;
            return body.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }

        private static T Model<T>(JsonElement body)
        {
            return body.Deserialize<T>(QH360State.Json);
        }
        #endregion
    }
}
