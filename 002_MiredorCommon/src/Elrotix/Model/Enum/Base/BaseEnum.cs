using System.ComponentModel;

namespace Elrotix.Model.Enum.Base
{
    /// <summary>
    /// 界面与设置用的枚举
    /// </summary>
    public static class BaseEnum
    {
        /// <summary>
        /// 关闭主窗口时的动作
        /// </summary>
        public enum ExitType
        {
            Exit,
            Minisize,
            ExitApp = Exit,
            MinApp = Minisize
        }

        /// <summary>
        /// 搜索的栏目
        /// </summary>
        public enum FilterLabel
        {
            [Description("关键词")]
            Keyword,
            [Description("创意")]
            Creative,
            [Description("推广组")]
            Group,
            [Description("推广计划")]
            Plan
        }

        /// <summary>
        /// 导航的筛选类型
        /// </summary>
        public enum FilterType
        {
            None,
            Account,
            Plan,
            Group,
            Search
        }

        /// <summary>
        /// 导航状态与当前界面（导航栏的 qd… 是三个界面的另一个名字）
        /// </summary>
        public enum NacigateState
        {
            NotVisible,
            qdPlanInfo,
            Loaded,
            Selected,
            推广管理,
            竞价优化,
            竞价监控,
            qdOverview = 推广管理,
            qdList = 竞价优化,
            qdGroupList = 竞价监控
        }

        /// <summary>
        /// 用户授权类型
        /// </summary>
        public enum UseType
        {
            /// <summary>
            /// 试用
            /// </summary>
            ProTry,
            /// <summary>
            /// 正式
            /// </summary>
            Pro
        }

        /// <summary>
        /// 界面语言
        /// </summary>
        public enum Language
        {
            简体中文
        }

        /// <summary>
        /// 导入方式
        /// </summary>
        public enum ImportType
        {
            None,
            /// <summary>
            /// 新增和修改
            /// </summary>
            Keyword,
            /// <summary>
            /// 只新增
            /// </summary>
            Add,
            /// <summary>
            /// 只修改
            /// </summary>
            Edit
        }
    }

    /// <summary>
    /// 勾选状态
    /// </summary>
    public enum CheckBoxState
    {
        NONE,
        NORMAL,
        MIDDLE,
        UnSelected = NONE,
        UnChecked = NONE,
        Selected = NORMAL
    }

    /// <summary>
    /// 问题反馈的类型
    /// </summary>
    public enum ThriftReportType
    {
        /// <summary>
        /// 竞价备份
        /// </summary>
        BiddingBak,
        /// <summary>
        /// ID关联问题
        /// </summary>
        BiddingAdRelate,
        /// <summary>
        /// 其他问题
        /// </summary>
        Other
    }
}
