/*
 * Stores a week-and-hour mask and finds the first allowed hour at or after a given time inside a
 * date window; an array holding no 1 leaves that dimension unrestricted.
 */
using System;

namespace Elrotix.Model.Bidding
{
    /// <summary>
    /// 出价的星期与时段。Hours 按小时 0-23，Weeks 按星期一至星期日；1 为选中。
    /// 全部未选时不限制。
    /// </summary>
    public class MBiddingTimeRange
    {
        public MBiddingTimeRange()
        {
            Hours = new int[24];
            Weeks = new int[7];
        }

        public int[] Hours { get; set; }

        public int[] Weeks { get; set; }

        /// <summary>
        /// 取 time 起第一个可出价的时间，须在开始日期与结束日期（不含）之间；没有则返回空
        /// </summary>
        public DateTime? GetBeginTime(DateTime startDate, DateTime endDate, DateTime time)
        {
            DateTime current = time < startDate ? startDate : time;
            while (current < endDate)
            {
                // DayOfWeek 以星期日为 0，Weeks 以星期一为 0
                int week = ((int)current.DayOfWeek + 6) % 7;
                if (IsOpen(Weeks, week) && IsOpen(Hours, current.Hour))
                {
                    return current;
                }
                // Steps to the top of the next hour, e.g. 10:37 becomes 11:00, so the loop checks
                // each hour once until endDate.
                current = current.Date.AddHours(current.Hour + 1);
            }
            return null;
        }

        private static bool IsOpen(int[] values, int index)
        {
            // Hours must keep 24 entries and Weeks 7, or the indexing here fails.
            return Array.IndexOf(values, 1) < 0 || values[index] == 1;
        }
    }
}
