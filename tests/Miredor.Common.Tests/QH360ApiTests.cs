/*
 * Integration tests that start a local API server from seed data on a loopback port and call the
 * SDK account and keyword clients against it over HTTP. The class fixture starts the server once
 * for the test class, sets SEMConfig to its address and logs in a direct account whose headers
 * tests can reuse; disposing it stops the server. The tests cover direct and agent login, the
 * wrong-password code and its message, reading back a keyword price update, and the quota event
 * raised on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Elrotix.API.QH360.Common;
using Elrotix.API.QH360.SDK.API;
using Elrotix.API.QH360.SDK.Common;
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
            // Binding to port 0 lets the OS pick a free port; the listener is stopped right away
            // so the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            app = ApiServer.Program.Start(Path.Combine(AppContext.BaseDirectory, "seed.json"), port);
            // This assignment comes before the Login call below.
            SEMConfig.ApiBaseUrl = "http://127.0.0.1:" + port;
            HeaderA = Login("qh_direct_a", "pass_a");
        }

        public PostHeaders Login(string userName, string password)
        {
            LoginToken token;
            // A failed login fails the fixture through this assertion instead of returning headers
            // with missing tokens.
            Assert.Null(new APIAccount().clientLogin(userName, password, out token).Failures);
            return new PostHeaders { apiKey = "key", appId = "app", accessToken = token.accessToken, sessionToken = token.sessionToken };
        }

        public void Dispose()
        {
            // Dispose is synchronous, so it blocks until the server has stopped.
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
            // This test builds its own header, adding a secret id, then copies the returned tokens
            // into it before calling getInfo.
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
            // managerLogin gives one token per sub-account, in order, with string uids, while
            // getInfo reports uid as a long.
            Assert.Equal(new[] { "2001", "2002" }, tokens.Select(t => t.uid));
            Assert.Equal("qh_sub_2", tokens[1].userName);
            MAccountInfo info;
            // Only the access token is set, and the assertion expects the uid of that sub-account.
            new APIAccount { AuthHeader = new PostHeaders { accessToken = tokens[1].accessToken } }.getInfo(out info);
            Assert.Equal(2002L, info.uid);
        }

        [Fact]
        public void WrongPasswordAnswers70001()
        {
            LoginToken token;
            Result result = new APIAccount().clientLogin("qh_direct_a", "wrong", out token);
            // The same code is the ResultCode, which is the key for the message lookup below; the
            // out token is null on failure.
            Assert.Equal(70001, result.Failures[0].code);
            Assert.Null(token);
            Assert.Equal("账号或密码错误", ResHeaderError.Errors.GetMessage(result.ResultCode));
            List<LoginToken> tokens;
            Assert.Equal(70001, new APIAccount().managerLogin("qh_agent", "wrong", out tokens).ResultCode);
        }

        [Fact]
        public void KeywordPriceUpdateIsReadBack()
        {
            APIKeyword api = new APIKeyword { AuthHeader = server.HeaderA };
            long newId;
            // The nulls are the arguments left unset; the read-back word shows it was not changed,
            // and the returned id is the keyword's own id.
            Assert.Null(api.update(10006, null, 3.25, null, null, out newId).Failures);
            Assert.Equal(10006L, newId);
            QH360MKeyword keyword;
            api.getInfoById(newId, out keyword);
            Assert.Equal(3.25, keyword.price);
            Assert.Equal("鲜花预订", keyword.word);
        }

        [Fact]
        public void QuotaEventCarriesTheFallingQuota()
        {
            // The handler records only events raised on this test's thread, so calls from tests
            // running on other threads are ignored; the sender carries the quota as a boxed long.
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
                // Removing the handler in finally keeps it off the static event even if a call
                // throws.
                QhApiGlobal.ResultQuotaChanged -= handler;
            }
            Assert.Equal(2, quotas.Count);
            // Each call lowers the quota by one, so a first value of 500 must be followed by 499.
            Assert.Equal(quotas[0] - 1, quotas[1]);
        }
    }
}
