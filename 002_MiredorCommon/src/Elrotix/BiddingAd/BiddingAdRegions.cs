/*
 * A fixed table of province-level regions, keyed by the first two digits of the administrative
 * code, is served through two properties. Both properties return the same RegionList instance, so
 * callers share it. RegionList turns the dictionary into RegionItem objects once, when it is
 * built, and looks items up by code with a linear scan.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elrotix.BiddingAd
{
    /// <summary>
    /// 百度、搜狗竞价规则的地域（省级，代码取行政区划代码前两位）
    /// </summary>
    public static class BiddingAdRegions
    {
        /// <summary>
        /// Built once in the static initializer. Each entry maps a two-digit code, such as 44, to
        /// its display name.
        /// </summary>
        private static readonly RegionList provinces = new RegionList(new Dictionary<int, string>
        {
            { 11, "北京" }, { 12, "天津" }, { 13, "河北" }, { 14, "山西" }, { 15, "内蒙古" }, { 21, "辽宁" }, { 22, "吉林" },
            { 23, "黑龙江" }, { 31, "上海" }, { 32, "江苏" }, { 33, "浙江" }, { 34, "安徽" }, { 35, "福建" }, { 36, "江西" },
            { 37, "山东" }, { 41, "河南" }, { 42, "湖北" }, { 43, "湖南" }, { 44, "广东" }, { 45, "广西" }, { 46, "海南" },
            { 50, "重庆" }, { 51, "四川" }, { 52, "贵州" }, { 53, "云南" }, { 54, "西藏" }, { 61, "陕西" }, { 62, "甘肃" },
            { 63, "青海" }, { 64, "宁夏" }, { 65, "新疆" }, { 71, "台湾" }, { 81, "香港" }, { 82, "澳门" }
        });

        public static RegionList Baidu
        {
            get { return provinces; }
        }

        public static RegionList Sogou
        {
            get { return provinces; }
        }
    }

    /// <summary>
    /// 地域列表
    /// </summary>
    public class RegionList
    {
        private readonly List<RegionItem> items;

        public RegionList(IDictionary<int, string> regions)
        {
            // ToList copies the pairs into RegionItem objects right away, so later changes to the
            // dictionary that was passed in do not reach this list.
            items = regions.Select(r => new RegionItem { Code = r.Key, Text = r.Value }).ToList();
        }

        /// <summary>
        /// 按代码取地域；没有时返回空
        /// </summary>
        public RegionItem GetRegionByCode(int code)
        {
            // If two items shared a code, the first would win. An unknown code such as 99 gives
            // null.
            return items.FirstOrDefault(r => r.Code == code);
        }
    }

    /// <summary>
    /// 地域
    /// </summary>
    public class RegionItem
    {
        public int Code { get; set; }

        public string Text { get; set; }
    }
}
