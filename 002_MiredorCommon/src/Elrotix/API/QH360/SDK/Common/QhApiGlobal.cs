/*
 * Sends JSON POST requests to the promotion API and unpacks the common reply of failures, quota
 * and data. The first Post builds the address from the configured base URL, the service and the
 * method, then hands off to the second. The second serializes the body, copies the non-empty
 * header fields, sends the request synchronously, parses the reply and raises ResultQuotaChanged
 * when the reply has a numeric quota. Failures and data exclude each other: a non-empty failures
 * array means data is not read. Every call shares the static client and serializer options.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Elrotix.API.QH360.SDK.Model;
using Miredor.SemPro;

namespace Elrotix.API.QH360.SDK.Common
{
    /// <summary>
    /// 360推广接口的公共部分：发送请求、读取返回、通知剩余配额
    /// </summary>
    public static class QhApiGlobal
    {
        #region 字段
        /// <summary>
        /// One client with a 30-second timeout serves every call. A timeout surfaces as an
        /// exception from Send, not as a Result.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Case-insensitive matching lets reply fields bind to model properties whatever their
        /// letter case. The same options serialize request bodies.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };
        #endregion

        #region 事件
        /// <summary>
        /// 每次接口返回后触发，sender 为剩余配额（long）
        /// </summary>
        public static event EventHandler ResultQuotaChanged;
        #endregion

        #region 方法
        /// <summary>
        /// 以JSON正文POST到 {ApiBaseUrl}/{service}/{method}，请求头带上 PostHeaders 各字段；
        /// 返回 { failures, quota, data }：failures 写入 Result，data 写入 model。
        /// 网络错误时抛出异常。
        /// </summary>
        /// <param name="header">请求头</param>
        /// <param name="service">服务名</param>
        /// <param name="method">方法名</param>
        /// <param name="body">请求正文</param>
        /// <param name="model">返回数据；出错时为默认值</param>
        /// <returns></returns>
        internal static Result Post<T>(PostHeaders header, string service, string method, object body, out T model)
        {
            // TrimEnd prevents a doubled slash. A base of "X/" with service "tool" and method
            // "activationCode" gives "X/tool/activationCode".
            return Post(SEMConfig.ApiBaseUrl.TrimEnd('/') + "/" + service + "/" + method, header, body, out model);
        }

        /// <summary>
        /// POST JSON 到 url，读回 { failures, quota, data }；回复带配额时通知剩余配额
        /// </summary>
        internal static Result Post<T>(string url, PostHeaders header, object body, out T model)
        {
            // Set first so that model stays at default(T), for example null for DateTime?, when
            // the reply has failures or no data.
            model = default(T);
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                // A null body is sent as the empty JSON object {} rather than as null.
                request.Content = new StringContent(JsonSerializer.Serialize(body ?? new object(), Options), Encoding.UTF8, "application/json");
                // With a null header, the request carries only its content headers.
                if (header != null)
                {
                    AddHeader(request, "apiKey", header.apiKey);
                    AddHeader(request, "apiSecretID", header.apiSecretID);
                    AddHeader(request, "appId", header.appId);
                    AddHeader(request, "accessToken", header.accessToken);
                    AddHeader(request, "sessionToken", header.sessionToken);
                }
                // The synchronous Send blocks the calling thread until the reply arrives or the
                // timeout expires.
                using (HttpResponseMessage response = Client.Send(request))
                {
                    // A non-success HTTP status throws here, so a Result only describes replies
                    // that the server accepted at the HTTP level.
                    response.EnsureSuccessStatusCode();
                    Result result = new Result();
                    // -1 means the reply had no quota. The event is raised only for values of 0 or
                    // more.
                    long quota = -1;
                    using (Stream stream = response.Content.ReadAsStream())
                    using (JsonDocument document = JsonDocument.Parse(stream))
                    {
                        JsonElement root = document.RootElement;
                        JsonElement item;
                        // An empty failures array counts as success and falls through to reading
                        // data.
                        if (root.TryGetProperty("failures", out item) && item.ValueKind == JsonValueKind.Array && item.GetArrayLength() > 0)
                        {
                            result.Failures = item.Deserialize<Failure[]>(Options);
                        }
                        else if (root.TryGetProperty("data", out item) && item.ValueKind != JsonValueKind.Null)
                        {
                            // A data value of JSON null skips this branch and leaves model at its
                            // default.
                            model = item.Deserialize<T>(Options);
                        }
                        // Quota is read whether or not the call failed.
                        if (root.TryGetProperty("quota", out item) && item.ValueKind == JsonValueKind.Number)
                        {
                            quota = item.GetInt64();
                        }
                    }
                    // 读完返回后在调用线程上通知剩余配额
                    EventHandler handler = ResultQuotaChanged;
                    // Copying the handler first keeps the null check and the call on the same
                    // delegate. The quota is passed as the boxed sender, and the event args are
                    // empty.
                    if (quota >= 0 && handler != null)
                    {
                        handler(quota, EventArgs.Empty);
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Null or empty values are skipped, so tokens that are not yet set are never sent as empty
        /// headers.
        /// </summary>
        private static void AddHeader(HttpRequestMessage request, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                request.Headers.TryAddWithoutValidation(name, value);
            }
        }
        #endregion
    }
}
