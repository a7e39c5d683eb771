/*
 * Starts the API server from seed.json on a free local port and points SEMConfig at it and at a
 * temporary data folder. The licence, update and feedback calls of MyProServer are then run
 * against it. One fixture serves every test of the Service collection, which runs with
 * parallelization off. Dispose stops the server and restores the two settings it changed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Elrotix.Bll;
using Elrotix.Log;
using Elrotix.Model.Enum.Base;
using Microsoft.AspNetCore.Builder;
using Miredor.BLL;
using Miredor.Model;
using Miredor.SemPro;
using Xunit;
using static Elrotix.API.QH360.SDK.API.APITool;

namespace Miredor.Common.Tests
{
    /// <summary>
    /// The service stand-in on its own port; ServiceBaseUrl and DataPath (a temporary folder) point at it.
    /// The collection runs alone, so no other test sees these static settings change.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        readonly WebApplication app;
        /// <summary>
        /// The old values are read before the constructor changes them and are put back in Dispose.
        /// </summary>
        readonly string oldServiceUrl = SEMConfig.ServiceBaseUrl, oldDataPath = SEMConfig.DataPath;

        public ServiceFixture()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped so the server
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            app = ApiServer.Program.Start(Path.Combine(AppContext.BaseDirectory, "seed.json"), port);
            SEMConfig.ServiceBaseUrl = "http://127.0.0.1:" + port + "/service/";
            SEMConfig.DataPath = Path.Combine(Path.GetTempPath(), "semservice-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            SEMConfig.ServiceBaseUrl = oldServiceUrl;
            SEMConfig.DataPath = oldDataPath;
        }
    }

    [CollectionDefinition("Service", DisableParallelization = true)]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }

    [Collection("Service")]
    public class MyProServerTests
    {
        [Fact]
        public void LicenceCheckLeavesTheUserATrialUser()
        {
            ModelUser user = new ModelUser { AccountID = 1001, UserName = "qh_direct_a", Accountuuid = Guid.NewGuid().ToString() };
            AppData.QH360ClientUserManag.AddUser(user);
            AppGlobal.SetCurrentUser(user);
            // The user is marked Pro before the check, and the service's refusal turns it into
            // ProTry.
            AppData.GetCurrentUser().Use = BaseEnum.UseType.Pro;
            string level = SEMConfig.LogLevel;
            // INFO makes the refusal message reach the log file read below, and finally restores
            // the level even if the check throws.
            SEMConfig.LogLevel = "INFO";
            try
            {
                new MyProServer().BeginUserLoginCheck();
            }
            finally
            {
                SEMConfig.LogLevel = level;
            }
            Assert.Equal(BaseEnum.UseType.ProTry, AppData.GetCurrentUser().Use);
            // the refusal is the service's answer, not a failed call
            Assert.Contains("未购买正式版", File.ReadAllText(Path.Combine(MyLog.LogPath, DateTime.Now.ToString("yyyy-MM-dd") + ".log")));
        }

        [Fact]
        public void UpdateCheckReportsTheSeedVersionAsNewerThanAnOlderOne()
        {
            ToolCheckUpdate info;
            // Null Failures means the call itself succeeded and filled info.
            Assert.Null(new MyProServer().CheckUpdate(out info).Failures);
            Assert.True(MyProServer.HasNewVersion(info.UpateVesion, "1.0.0"));
            // An equal version does not count as newer.
            Assert.False(MyProServer.HasNewVersion(info.UpateVesion, info.UpateVesion));
        }

        [Fact]
        public void FeedbackWithTheLogsGetsAReportNumber()
        {
            // This writes an error so there is a log to send with the feedback.
            MyLog.Bll.Print.Error("反馈测试");
            long number;
            Assert.Null(new MyProServer().SendLog(1, ThriftReportType.Other, "竞价没有执行", out number).Failures);
            Assert.True(number > 0);
        }
    }
}
