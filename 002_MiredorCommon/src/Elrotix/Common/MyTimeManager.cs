/*
 * Spaces out calls to the 360 bidding API: callers invoke SleepQH360BiddingApi before each call.
 * One lock and the last-pass tick keep consecutive passes at least 200 ms apart across all
 * threads.
 */
using System;
using System.Threading;

namespace Elrotix.Common
{
    /// <summary>
    /// 接口调用节流
    /// </summary>
    public static class MyTimeManager
    {
        #region 字段
        /// <summary>
        /// 两次360竞价接口调用之间的最短间隔（毫秒）
        /// </summary>
        private const long QH360BiddingApiInterval = 200;

        private static readonly object qh360Lock = new object();

        /// <summary>
        /// Starts far in the past so the first call never waits; halving long.MinValue keeps the
        /// wait subtraction from overflowing.
        /// </summary>
        private static long qh360LastCall = long.MinValue / 2;
        #endregion

        #region 方法
        /// <summary>
        /// 360竞价接口节流：距上次调用不足最短间隔时等待；多线程依次通过
        /// </summary>
        public static void SleepQH360BiddingApi()
        {
            // The lock is held while sleeping, so waiting threads queue and each gets its own 200
            // ms slot.
            lock (qh360Lock)
            {
                // Example: a last pass at tick 10000 and now at 10050 give a wait of 150, so the
                // caller sleeps 150 ms; at 10300 the wait is negative and no sleep happens. The
                // wait never exceeds 200, so the int cast is lossless.
                long wait = qh360LastCall + QH360BiddingApiInterval - Environment.TickCount64;
                if (wait > 0)
                {
                    Thread.Sleep((int)wait);
                }
                // The time is taken after sleeping, so the interval is measured from when the
                // previous caller was let through.
                qh360LastCall = Environment.TickCount64;
            }
        }
        #endregion
    }
}
