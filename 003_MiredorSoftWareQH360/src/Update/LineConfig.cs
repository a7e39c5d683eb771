/*
 * Compares the server's published version with the local one, in two overloads for the two reply
 * shapes, decides whether an update is mandatory, and builds the path for the downloaded package.
 * FileName is shared static state: UpdateManager overwrites it from the download URL before
 * installing, and UpdateFilePath reads it on every access.
 */
using System.IO;
using Miredor.SemPro;
using Miredor.SoftWare.QH360.Models.Model;
using static Elrotix.API.QH360.SDK.API.APITool;

namespace Miredor.SoftWare.QH360.Update
{
    /// <summary>
    /// 版本比较和更新包的存放位置
    /// </summary>
    public static class LineConfig
    {
        /// <summary>
        /// 线上版本是否比本地新
        /// </summary>
        public static bool hasNewVersion(config config, string localVersion)
        {
            return MyProServer.HasNewVersion(config.VersionCode, localVersion);
        }

        /// <summary>
        /// 服务端发布的版本是否比本地新
        /// </summary>
        public static bool hasNewVersion(ToolCheckUpdate config, string localVersion)
        {
            return MyProServer.HasNewVersion(config.UpateVesion, localVersion);
        }

        /// <summary>
        /// 是否必须更新：有新版本且线上要求强制更新
        /// </summary>
        public static bool needUpdate(config config, string localVersion)
        {
            // The && short-circuits, so the version comparison runs only when the server flags a
            // forced update.
            return config.NeedUpdate && hasNewVersion(config, localVersion);
        }

        /// <summary>
        /// 更新包的文件名，下载前取下载地址的最后一段
        /// </summary>
        public static string FileName { get; set; } = "Miredor.SoftWare.QH360.Setup.exe";

        /// <summary>
        /// 下载的更新包，放在数据目录的 Update 下
        /// </summary>
        public static string UpdateFilePath
        {
            get
            {
                string folder = Path.Combine(SEMConfig.DataPath, "Update");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, FileName);
            }
        }
    }
}
