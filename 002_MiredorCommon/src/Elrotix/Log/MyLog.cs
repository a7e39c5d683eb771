/*
 * Writes leveled log lines to a daily file. Each category object (Bll, Windows and so on) holds a
 * MyLogPrint tagged with its name, and its Info and Error calls funnel into MyLog.Write. Write
 * filters by the configured level, formats one entry and appends it under one process-wide lock,
 * so lines from different threads don't interleave.
 */
using System;
using System.IO;
using Miredor.SemPro;

namespace Elrotix.Log
{
    /// <summary>
    /// 日志：每天一个文件，放在数据目录的 log 下；低于设置级别的不写
    /// </summary>
    public static class MyLog
    {
        #region 分类
        public static readonly MyLogParent Bll = new MyLogParent("Bll");

        public static readonly MyLogParent BiddingAd = new MyLogParent("BiddingAd");

        public static readonly MyLogParent QH360BiddingAd = new MyLogParent("QH360BiddingAd");

        public static readonly MyLogParent Windows = new MyLogParent("Windows");

        public static readonly MyLogParent WindowQH360 = new MyLogParent("WindowQH360");
        #endregion

        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Array order sets severity: a message's index is compared with the configured level's
        /// index.
        /// </summary>
        private static readonly string[] Levels = { "DEBUG", "INFO", "WARN", "ERROR" };

        /// <summary>
        /// 日志目录
        /// </summary>
        public static string LogPath
        {
            get { return Path.Combine(SEMConfig.DataPath, "log"); }
        }

        internal static void Write(string area, string level, object message, Exception exception)
        {
            // Example: with LogLevel "warn" the threshold index is 2, so INFO (1) is dropped and
            // ERROR (3) is kept. A null or unrecognised setting gives -1 and lets every level
            // through.
            if (Array.IndexOf(Levels, level) < Array.IndexOf(Levels, (SEMConfig.LogLevel ?? "").ToUpperInvariant()))
            {
                return;
            }
            DateTime now = DateTime.Now;
            // Each entry is timestamp, level, area, message and a newline, followed by the
            // exception's ToString and another newline when one is given.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] [{2}] {3}{4}{5}", now, level, area, message,
                Environment.NewLine, exception == null ? string.Empty : exception + Environment.NewLine);
            lock (SyncRoot)
            {
                // Only IOException is caught; other exceptions, such as denied access, reach the
                // caller.
                try
                {
                    // The directory is created on every write, so removing the log folder while
                    // running doesn't stop logging; the file name is the local date.
                    Directory.CreateDirectory(LogPath);
                    File.AppendAllText(Path.Combine(LogPath, now.ToString("yyyy-MM-dd") + ".log"), line);
                }
                catch (IOException)
                {
                    // 日志写不进去时不影响调用方
                }
            }
        }
    }

    /// <summary>
    /// 一个分类的日志
    /// </summary>
    public class MyLogParent
    {
        public MyLogParent(string name)
        {
            // Each category's printer is created once, here, and reached through Print.
            Print = new MyLogPrint(name);
        }

        public MyLogPrint Print { get; private set; }
    }

    /// <summary>
    /// 写日志
    /// </summary>
    public class MyLogPrint
    {
        /// <summary>
        /// Category name written in brackets in every line.
        /// </summary>
        private readonly string area;

        public MyLogPrint(string area)
        {
            this.area = area;
        }

        public void Info(object message)
        {
            MyLog.Write(area, "INFO", message, null);
        }

        public void Error(object message)
        {
            MyLog.Write(area, "ERROR", message, null);
        }

        public void Error(object message, Exception exception)
        {
            MyLog.Write(area, "ERROR", message, exception);
        }
    }
}
