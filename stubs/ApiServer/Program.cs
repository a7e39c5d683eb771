// Stand-in for the 360 search-ads API and the maker's own service (not the real services). Listens on 127.0.0.1 only;
// state lives in memory, seeded from a JSON file.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ApiServer.QH360;
using ApiServer.Service;

namespace ApiServer
{
    /// <summary>
    /// 替身服务入口：ApiServer [--seed seed.json] [--port 5360]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string seedPath = Path.Combine(AppContext.BaseDirectory, "seed.json");
            int port = 5360;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--seed")
                {
                    seedPath = args[i + 1];
                }
                else if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
            }
            WebApplication app = Start(seedPath, port);
            Console.WriteLine("360 API and service stand-in on http://127.0.0.1:" + port + "/ seeded from " + seedPath);
            app.WaitForShutdown();
        }

        /// <summary>
        /// 读种子文件，在 127.0.0.1:port 上启动，返回已在运行的服务（测试用完后 StopAsync）
        /// </summary>
        public static WebApplication Start(string seedPath, int port)
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                Args = new string[0],
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            // 360推广接口，和服务端（授权、令牌、更新、反馈）
            QH360Routes.Map(app, QH360State.Load(seedPath));
            ServiceRoutes.Map(app, ServiceState.Load(seedPath));
            app.Start();
            return app;
        }
    }
}
