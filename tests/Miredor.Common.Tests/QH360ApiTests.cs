using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Elrotix.API.QH360.Common;
using Elrotix.API.QH360.SDK.API;
using Elrotix.API.QH360.SDK.Common;
using Elrotix.API.QH360.SDK.Enum;
using Elrotix.API.QH360.SDK.Model;
using Microsoft.AspNetCore.Builder;
using Miredor.SemPro;
using Xunit;

namespace Miredor.Common.Tests
{
    /// <summary>
    /// The 360 API stand-in on a free loopback port, seeded from its seed.json; SEMConfig points at it.
    /// </summary>
    public class QH360ServerFixture : IDisposable
    {
        readonly WebApplication app;

        public PostHeaders HeaderA { get; private set; }

        public QH360ServerFixture()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            app = ApiServer.Program.Start(Path.Combine(AppContext.BaseDirectory, "seed.json"), port);
            SEMConfig.ApiBaseUrl = "http://127.0.0.1:" + port;
            HeaderA = Login("qh_direct_a", "pass_a");
        }

        public PostHeaders Login(string userName, string password)
        {
            LoginToken token;
            Assert.Null(new APIAccount().clientLogin(userName, password, out token).Failures);
            return new PostHeaders { apiKey = "key", appId = "app", accessToken = token.accessToken, sessionToken = token.sessionToken };
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    public class QH360ApiTests : IClassFixture<QH360ServerFixture>
    {
        readonly QH360ServerFixture server;

        public QH360ApiTests(QH360ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void DirectLoginThenGetInfoGivesTheAccountId()
        {
            APIAccount account = new APIAccount { AuthHeader = new PostHeaders { apiKey = "key", apiSecretID = "secret", appId = "app" } };
            LoginToken token;
            Assert.Null(account.clientLogin("qh_direct_a", "pass_a", out token).Failures);
            account.AuthHeader.accessToken = token.accessToken;
            account.AuthHeader.sessionToken = token.sessionToken;
            MAccountInfo info;
            Assert.Equal(0, account.getInfo(out info).ResultCode);
            Assert.Equal(1001L, info.uid);
        }

        [Fact]
        public void AgentLoginListsItsSubAccountsWithTheirTokens()
        {
            List<LoginToken> tokens;
            Assert.Null(new APIAccount().managerLogin("qh_agent", "pass_agent", out tokens).Failures);
            Assert.Equal(new[] { "2001", "2002" }, tokens.Select(t => t.uid));
            Assert.Equal("qh_sub_2", tokens[1].userName);
            MAccountInfo info;
            new APIAccount { AuthHeader = new PostHeaders { accessToken = tokens[1].accessToken } }.getInfo(out info);
            Assert.Equal(2002L, info.uid);
        }

        [Fact]
        public void WrongPasswordAnswers70001()
        {
            LoginToken token;
            Result result = new APIAccount().clientLogin("qh_direct_a", "wrong", out token);
            Assert.Equal(70001, result.Failures[0].code);
            Assert.Null(token);
            Assert.Equal("账号或密码错误", ResHeaderError.Errors.GetMessage(result.ResultCode));
            List<LoginToken> tokens;
            Assert.Equal(70001, new APIAccount().managerLogin("qh_agent", "wrong", out tokens).ResultCode);
        }

        [Theory]
        [InlineData("campaign", 11, ModelStatus.Effective)]
        [InlineData("campaign", 12, ModelStatus.PausePut)]
        [InlineData("campaign", 13, ModelStatus.CampaignPause)]
        [InlineData("group", 101, ModelStatus.Effective)]
        [InlineData("group", 102, ModelStatus.PausePut)]
        [InlineData("group", 103, ModelStatus.AdGroupPause)]
        [InlineData("keyword", 10001, ModelStatus.Effective)]
        [InlineData("keyword", 10002, ModelStatus.PausePut)]
        [InlineData("keyword", 10003, ModelStatus.Rejected)]
        [InlineData("keyword", 10004, ModelStatus.KeywordPaues)]
        public void ReadsEachStatusTheBiddingMaps(string kind, long id, ModelStatus expected)
        {
            string status;
            if (kind == "campaign")
            {
                QH360MCampaign campaign;
                new APICampaign { AuthHeader = server.HeaderA }.getInfoById(id, out campaign);
                status = campaign.status;
            }
            else if (kind == "group")
            {
                QH360MGroup group;
                new APIGroup { AuthHeader = server.HeaderA }.getInfoById(id, out group);
                Assert.True(group.price > 0);
                status = group.status;
            }
            else
            {
                QH360MKeyword keyword;
                new APIKeyword { AuthHeader = server.HeaderA }.getInfoById(id, out keyword);
                Assert.True(keyword.price > 0 && keyword.qualityScore > 0);
                status = keyword.status;
            }
            Assert.Equal(expected, (ModelStatus)Enum.Parse(typeof(ModelStatus), status));
        }

        [Fact]
        public void KeywordPriceUpdateIsReadBack()
        {
            APIKeyword api = new APIKeyword { AuthHeader = server.HeaderA };
            long newId;
            Assert.Null(api.update(10006, null, 3.25, null, null, out newId).Failures);
            Assert.Equal(10006L, newId);
            QH360MKeyword keyword;
            api.getInfoById(newId, out keyword);
            Assert.Equal(3.25, keyword.price);
            Assert.Equal("鲜花预订", keyword.word);
        }

        [Fact]
        public void RealTimeRankMovesAsThePricePassesCompetitors()
        {
            // Seeded competitors on 同城送花 bid 4.0, 3.2, 2.8, 2.2, 1.9, ...; 3 places left, 5 right.
            APIKeyword keywords = new APIKeyword { AuthHeader = server.HeaderA };
            APITool tool = new APITool { AuthHeader = server.HeaderA };
            Func<double, MRealTimeRank> rankAt = price =>
            {
                long id;
                MRealTimeRank rank;
                keywords.update(10005, null, price, null, null, out id);
                Assert.Null(tool.realTimeQueryResult("北京", "同城送花", out rank).Failures);
                return rank;
            };
            Assert.Equal(3, rankAt(1.5).right.ranking);
            Assert.Equal(1, rankAt(2.5).right.ranking);
            MRealTimeRank top = rankAt(3.0);
            Assert.Equal(3, top.left.ranking);
            Assert.Null(top.right);
            MRealTimeRank none = rankAt(0.5);
            Assert.Null(none.left);
            Assert.Null(none.right);
        }

        [Fact]
        public void ExpiredTokenAnswers80102UntilANewLogin()
        {
            PostHeaders header = server.Login("qh_direct_b", "pass_b");
            using (HttpClient client = new HttpClient())
            {
                client.Send(new HttpRequestMessage(HttpMethod.Post, SEMConfig.ApiBaseUrl + "/stand-in/expire/qh_direct_b")).EnsureSuccessStatusCode();
            }
            MAccountInfo info;
            Assert.Equal(80102, new APIAccount { AuthHeader = header }.getInfo(out info).ResultCode);
            Assert.Null(info);
            new APIAccount { AuthHeader = server.Login("qh_direct_b", "pass_b") }.getInfo(out info);
            Assert.Equal(1002L, info.uid);
        }

        [Fact]
        public void ActivationCodeIsRefusedWith80201()
        {
            DateTime expireTime;
            Result result = new APITool { AuthHeader = server.HeaderA }.activationCode("QH-0000-TEST", out expireTime);
            Assert.Equal(80201, result.ResultCode);
            Assert.Equal(DateTime.MinValue, expireTime);
        }

        [Fact]
        public void QuotaEventCarriesTheFallingQuota()
        {
            int thread = Environment.CurrentManagedThreadId;
            List<long> quotas = new List<long>();
            EventHandler handler = (sender, e) =>
            {
                if (Environment.CurrentManagedThreadId == thread)
                {
                    quotas.Add((long)sender);
                }
            };
            QhApiGlobal.ResultQuotaChanged += handler;
            try
            {
                MAccountInfo info;
                APIAccount account = new APIAccount { AuthHeader = server.HeaderA };
                account.getInfo(out info);
                account.getInfo(out info);
            }
            finally
            {
                QhApiGlobal.ResultQuotaChanged -= handler;
            }
            Assert.Equal(2, quotas.Count);
            Assert.Equal(quotas[0] - 1, quotas[1]);
        }
    }
}
