/*
 * Carries navigation and search state: the current plan and group as NacigateModel items, the
 * filter type, the search terms and the column tab. ClearLabel and ClearText reset parts of it,
 * and MainMenuArgs maps menu commands to enabled flags.
 */
using System.Collections.Generic;
using Elrotix.Model.Enum.Base;

namespace Elrotix.Model.EventArgs
{
    /// <summary>
    /// 导航项：计划或推广组
    /// </summary>
    public class NacigateModel
    {
        public string uuID { get; set; }

        public string ItemName { get; set; }
    }

    /// <summary>
    /// 导航与搜索的状态
    /// </summary>
    public class NavigateEventArgs : System.EventArgs
    {
        public NavigateEventArgs()
        {
            // Starts with an empty list and an empty string, the same values ClearText restores.
            SearchText = new List<string>();
            SearchTextString = string.Empty;
        }

        public NacigateModel CurrentPlan { get; set; }

        public NacigateModel CurrentGroup { get; set; }

        public BaseEnum.FilterType SearchType { get; set; }

        /// <summary>
        /// 搜索词，每行一个
        /// </summary>
        public List<string> SearchText { get; set; }

        /// <summary>
        /// Kept separately from SearchText; nothing here keeps the two in step.
        /// </summary>
        public string SearchTextString { get; set; }

        /// <summary>
        /// 精确搜索
        /// </summary>
        public bool SearchIsAccurate { get; set; }

        /// <summary>
        /// 搜索的栏目
        /// </summary>
        public KeyValuePair<BaseEnum.FilterLabel, string> SearchTab { get; set; }

        /// <summary>
        /// 清除栏目筛选
        /// </summary>
        public void ClearLabel()
        {
            // A default pair has Key FilterLabel.Keyword and Value null, so a cleared tab reads
            // the same as the Keyword tab with no caption.
            SearchTab = new KeyValuePair<BaseEnum.FilterLabel, string>();
        }

        /// <summary>
        /// 清除搜索词
        /// </summary>
        public void ClearText()
        {
            // Assigns a new list instead of clearing, so a caller still holding the old list keeps
            // its items.
            SearchText = new List<string>();
            SearchTextString = string.Empty;
            SearchIsAccurate = false;
        }
    }

    /// <summary>
    /// 列表选中项改变，通知导航
    /// </summary>
    public delegate void TreeSelectionChangedEventHandler(object sender, NavigateEventArgs args);

    /// <summary>
    /// 主菜单命令
    /// </summary>
    public enum MainMenuState
    {
        Copy,
        Cut,
        Paste,
        Delete,
        Restore
    }

    /// <summary>
    /// 推广管理选中项改变时，各菜单命令是否可用
    /// </summary>
    public class MainMenuArgs : System.EventArgs
    {
        public MainMenuArgs()
        {
            MenuStateList = new Dictionary<MainMenuState, bool>();
        }

        public Dictionary<MainMenuState, bool> MenuStateList { get; private set; }
    }
}
