// Stand-in for the maker's own service (not the real service): the in-memory state. The latest
// version and its file come from the seed's "latestVersion"; tokens and feedback are kept as sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using ApiServer.QH360;

namespace ApiServer.Service
{
    /// <summary>
    /// 发布的最新版本和它的更新包
    /// </summary>
    public class LatestVersion
    {
        public string Version { get; set; }
        public bool Force { get; set; }
        /// <summary>
        /// 更新包文件名和内容（替身的更新包只是一段文本）
        /// </summary>
        public string File { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 一份问题反馈
    /// </summary>
    public class Report
    {
        public long Number { get; set; }
        public DateTime Time { get; set; }
        public string Kind { get; set; }
        public string Text { get; set; }
        public List<LogFile> Files { get; set; }
    }

    public class LogFile
    {
        public string Name { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 服务端替身的全部状态；路由在 lock(state) 下读写
    /// </summary>
    public class ServiceState
    {
        public LatestVersion Latest { get; set; }

        /// <summary>
        /// 账户ID → 最后一次收到的令牌（原样保存）
        /// </summary>
        public Dictionary<long, JsonElement> Tokens { get; } = new Dictionary<long, JsonElement>();

        public List<Report> Reports { get; } = new List<Report>();

        public static ServiceState Load(string seedPath)
        {
            using (JsonDocument seed = JsonDocument.Parse(File.ReadAllText(seedPath)))
            {
                return new ServiceState { Latest = seed.RootElement.GetProperty("latestVersion").Deserialize<LatestVersion>(QH360State.Json) };
            }
        }
    }
}
