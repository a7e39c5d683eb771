// Stand-in for the maker's own service (not the real service): the routes under /service/.
// POST /service/{method} with a JSON body, reply { failures } or { data }, computed from
// ServiceState. The licence check always refuses: every user stays a trial user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using ApiServer.QH360;

namespace ApiServer.Service
{
    /// <summary>
    /// 服务端替身的路由：用户授权、令牌、程序更新、问题反馈、帮助页
    /// </summary>
    public static class ServiceRoutes
    {
        private delegate object Handler(ServiceState state, JsonElement body, HttpRequest request);

        private static readonly string[] Kinds = { "BiddingBak", "BiddingAdRelate", "Other" };

        public static void Map(WebApplication app, ServiceState state)
        {
            // 替身不发授权：任何账户都只是试用用户
            Route(app, state, "user/check", (s, body, request) => new
            {
                licensed = false,
                message = "账户" + body.GetProperty("userName").GetString() + "未购买正式版，按试用版使用"
            });
            Route(app, state, "token/set", (s, body, request) =>
            {
                s.Tokens[body.GetProperty("accountId").GetInt64()] = body.Clone();
                return null;
            });

            #region 程序更新
            Route(app, state, "update/check", (s, body, request) => new
            {
                version = s.Latest.Version,
                force = s.Latest.Force,
                downloadUrl = request.Scheme + "://" + request.Host + "/service/update/file/" + Uri.EscapeDataString(s.Latest.File)
            });
            app.MapGet("/service/update/file/{name}", (string name) =>
            {
                lock (state)
                {
                    return name == state.Latest.File
                        ? Results.Bytes(Encoding.UTF8.GetBytes(state.Latest.Content), "application/octet-stream", name)
                        : Results.NotFound();
                }
            });
            #endregion

            // 每份反馈都保存，编号依次加一
            Route(app, state, "feedback/send", (s, body, request) =>
            {
                Report report = body.Deserialize<Report>(QH360State.Json);
                if (!Kinds.Contains(report.Kind))
                {
                    throw new QH360Failure(90002, "问题类型无效：" + report.Kind);
                }
                report.Number = s.Reports.Count + 1;
                report.Time = DateTime.Now;
                report.Files = report.Files ?? new List<LogFile>();
                s.Reports.Add(report);
                return report.Number;
            });

            // 帮助页（SEMConfig.QH360HelpUrl），也作为官网首页（SEMConfig.Miredor360WebUrl）
            Func<IResult> page = () =>
            {
                lock (state)
                {
                    string html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>帮助</title></head><body>"
                        + "<h1>360推广助手帮助（替身服务）</h1><p>账户登录后即可下载、编辑、上传推广数据和设置竞价。</p>"
                        + "<p>最新版本：" + WebUtility.HtmlEncode(state.Latest.Version) + "</p></body></html>";
                    return Results.Content(html, "text/html; charset=utf-8");
                }
            };
            app.MapGet("/service/help", page);
            app.MapGet("/service/", page);
        }

        private static void Route(WebApplication app, ServiceState state, string path, Handler handler)
        {
            app.MapPost("/service/" + path, async (HttpRequest request) =>
            {
                string text;
                using (StreamReader reader = new StreamReader(request.Body))
                {
                    text = await reader.ReadToEndAsync();
                }
                Dictionary<string, object> reply = new Dictionary<string, object>();
                lock (state)
                {
                    try
                    {
                        JsonElement body = JsonSerializer.Deserialize<JsonElement>(string.IsNullOrWhiteSpace(text) ? "{}" : text);
                        reply["data"] = handler(state, body, request);
                    }
                    catch (QH360Failure failure)
                    {
                        reply["failures"] = new[] { new { code = failure.Code, message = failure.Message } };
                    }
                    catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException)
                    {
                        reply["failures"] = new[] { new { code = 90000, message = "请求参数错误：" + e.Message } };
                    }
                }
                return Results.Text(JsonSerializer.Serialize(reply, QH360State.Json), "application/json");
            });
        }
    }
}
