/*
 * Loads bidding regions from a JSON resource string read through App.rm and keeps them in static
 * caches for the whole process. It also offers lookups between region code and region name.
 * ListRegions deserializes the list on first access and then returns the same instance. AllRegions
 * picks the entry whose code is "-1" from that list. Each lookup throws on a null or empty
 * argument, returns the first match in JSON order, and returns an empty string or null when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elrotix.Common;

namespace Miredor.SoftWare.QH360.BiddingManager
{
    public class BiddingAdRegions
    {
        #region 属性
        /// <summary>
        /// Same value as the literal that _AllRegions searches for.
        /// </summary>
        public const string CodeAll = "-1";

        private static BiddingRegions m_AllRegions;
        /// <summary>
        /// 所属区域数据源
        /// </summary>
        public static BiddingRegions AllRegions
        {
            get
            {
                // If the list has no "-1" entry, the cache stays null, so the search runs again on
                // every later access.
                if (m_AllRegions == null)
                {
                    m_AllRegions = _AllRegions;
                }
                return m_AllRegions;
            }
        }

        private static List<BiddingRegions> m_ListRegions;
        /// <summary>
        /// 所属区域数据源
        /// </summary>
        public static List<BiddingRegions> ListRegions
        {
            get
            {
                // After the first load, every caller gets the same list instance, so changes made
                // through it are seen by all callers.
                if (m_ListRegions == null)
                {
                    m_ListRegions = _AllRegionss;
                }
                return m_ListRegions;
            }
        }

        private static List<BiddingRegions> _AllRegionss
        {
            get
            {
                // Each read of this property reads the resource and deserializes it again; only
                // ListRegions keeps the result.
                string strJson = App.rm.GetString("5001");
                return new List<BiddingRegions>(MyJson.Deserialize<BiddingRegions[]>(strJson));
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 获取所属区域名称
        /// </summary>
        /// <param name="Code">所属区域代码</param>
        public static string GetRegionText(string Code)
        {
            if (string.IsNullOrEmpty(Code))
            {
                throw new Exception("请先指定所属区域代码。");
            }
            // The == comparison is ordinal and case-sensitive. If two entries share code "11", the
            // one earlier in the JSON wins.
            List<BiddingRegions> regions = ListRegions.FindAll(region => region.Areacode == Code);
            // An empty string here means the code was not found.
            if (regions == null || regions.Count <= 0)
            {
                return string.Empty;
            }
            return regions[0].Areaname;
        }
        
        /// <summary>
        /// 获取区域代码
        /// </summary>
        /// <param name="AreaName">区域名称</param>
        public static string GetRegionCode(string AreaName)
        {
            if (string.IsNullOrEmpty(AreaName))
            {
                throw new Exception("请先指定区域名称。");
            }
            List<BiddingRegions> regions = ListRegions.FindAll(region => region.Areaname == AreaName);
            if (regions == null || regions.Count <= 0)
            {
                return string.Empty;
            }
            return regions[0].Areacode;
        }

        /// <summary>
        /// 根据区域代码获取BiddingRegions类的实例。
        /// </summary>
        /// <param name="Code">所属区域代码</param>
        /// <returns></returns>
        public static BiddingRegions GetBiddingRegionsByCode(string Code)
        {
            if (string.IsNullOrEmpty(Code))
            {
                throw new Exception("请先指定区域代码。");
            }
            List<BiddingRegions> regions = ListRegions.FindAll(region => region.Areacode == Code);
            // Unlike GetRegionText, a missing code yields null, so callers must check before using
            // the result.
            if (regions == null || regions.Count <= 0)
            {
                return null;
            }
            return regions[0];
        }

        /// <summary>
        /// 根据区域名称获取BiddingRegions类的实例。
        /// </summary>
        /// <param name="AreaName">区域名称</param>
        /// <returns></returns>
        public static BiddingRegions GetBiddingRegionsByName(string AreaName)
        {
            if (string.IsNullOrEmpty(AreaName))
            {
                throw new Exception("请先指定区域代码。");
            }
            List<BiddingRegions> regions = ListRegions.FindAll(region => region.Areaname == AreaName);
            if (regions == null || regions.Count <= 0)
            {
                return null;
            }
            return regions[0];
        }


        #endregion

        #region 私有方法

        private static BiddingRegions _AllRegions
        {
            get
            {
                // Reading ListRegions here triggers the first load if it has not happened yet.
                List<BiddingRegions> regions = ListRegions.FindAll(b => b.Areacode == "-1");
                if (regions == null || regions.Count <= 0)
                {
                    return null;
                }
                return regions[0];
            }
        }

        #endregion
    }
}
