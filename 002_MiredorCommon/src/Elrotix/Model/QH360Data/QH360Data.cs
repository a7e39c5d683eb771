/*
 * Column enums name the columns of the local plan, group, keyword and creative tables. Each entity
 * class below has a property of the same name for each enum member, except EGroup.isdelete, which
 * MGroup lacks. AppGlobal passes such an enum and its entity together to LocalDB.GetTable.
 */
namespace Elrotix.Model.QH360Data
{
    #region 列
    /// <summary>
    /// 推广计划表的列
    /// </summary>
    public enum EPlan
    {
        /// <summary>
        /// Local row key, separate from the numeric PlanId.
        /// </summary>
        Planuuid,
        AccountId,
        /// <summary>
        /// Groups, keywords and creatives refer to their plan through PlanId, not Planuuid.
        /// </summary>
        PlanId,
        PlanName_EN,
        Budget,
        /// <summary>
        /// 投放地域代码列表（JSON）
        /// </summary>
        RegionsBackup,
        Status,
        /// <summary>
        /// Stored as an int; the OnlineType enums in QH360Enum and BaiduEnum share the values 1 to
        /// 3.
        /// </summary>
        OnlineType
    }

    /// <summary>
    /// 推广组表的列
    /// </summary>
    public enum EGroup
    {
        Groupuuid,
        PlanId,
        GroupId,
        GroupName_CN,
        Price,
        Status,
        OnlineType,
        /// <summary>
        /// 已标记删除：由 OnlineType 计算
        /// </summary>
        isdelete
    }

    /// <summary>
    /// 关键词表的列
    /// </summary>
    public enum EKeyWord
    {
        KeyWorduuid,
        PlanId,
        /// <summary>
        /// Spelled GroupID here and in MKeyWord, but GroupId in the group and creative tables; use
        /// each spelling as it stands.
        /// </summary>
        GroupID,
        KeywordId,
        Keyword,
        Price,
        PriceBackup,
        /// <summary>
        /// Holds a QH360Enum.ColumnState, as the MKeyWord property shows.
        /// </summary>
        PriceTag,
        MatchType,
        Url,
        Status,
        QualityScore,
        OnlineType,
        /// <summary>
        /// Impressions and clicks are whole counts held as long in MKeyWord, while cost is a
        /// double.
        /// </summary>
        ImpressionData,
        ClickData,
        CostData
    }

    /// <summary>
    /// 创意表的列
    /// </summary>
    public enum ECreative
    {
        Creativeuuid,
        PlanId,
        GroupId,
        CreativeId,
        Title,
        Description1,
        Description2,
        DisplayUrl,
        DestinationUrl,
        Status,
        OnlineType
    }
    #endregion

    #region 实体
    /// <summary>
    /// 推广计划
    /// </summary>
    public class MPlan
    {
        public string Planuuid { get; set; }
        public long AccountId { get; set; }
        public long PlanId { get; set; }
        public string PlanName_EN { get; set; }
        public double Budget { get; set; }
        public string RegionsBackup { get; set; }
        public string Status { get; set; }
        public int OnlineType { get; set; }
    }

    /// <summary>
    /// 推广组
    /// </summary>
    public class MGroup
    {
        public string Groupuuid { get; set; }
        public long PlanId { get; set; }
        /// <summary>
        /// GroupId is the numeric ID; PlanId ties the group to its plan.
        /// </summary>
        public long GroupId { get; set; }
        public string GroupName_CN { get; set; }
        public double Price { get; set; }
        public string Status { get; set; }
        public int OnlineType { get; set; }
    }

    /// <summary>
    /// 关键词
    /// </summary>
    public class MKeyWord
    {
        public string KeyWorduuid { get; set; }
        public long PlanId { get; set; }
        public long GroupID { get; set; }
        public long KeywordId { get; set; }
        public string Keyword { get; set; }
        public double Price { get; set; }
        /// <summary>
        /// 线上价格
        /// </summary>
        public double PriceBackup { get; set; }
        /// <summary>
        /// Typed as the ColumnState enum, while every OnlineType field is a plain int.
        /// </summary>
        public Elrotix.Model.Enum.QH360Enum.ColumnState PriceTag { get; set; }
        public string MatchType { get; set; }
        public string Url { get; set; }
        public string Status { get; set; }
        public int QualityScore { get; set; }
        public int OnlineType { get; set; }
        public long ImpressionData { get; set; }
        public long ClickData { get; set; }
        public double CostData { get; set; }
    }

    /// <summary>
    /// 创意
    /// </summary>
    public class MCreative
    {
        public string Creativeuuid { get; set; }
        public long PlanId { get; set; }
        public long GroupId { get; set; }
        /// <summary>
        /// Numeric ID; PlanId and GroupId place the creative under its group.
        /// </summary>
        public long CreativeId { get; set; }
        public string Title { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string DisplayUrl { get; set; }
        public string DestinationUrl { get; set; }
        public string Status { get; set; }
        public int OnlineType { get; set; }
    }
    #endregion
}
