/*
 * Edits a list of query conditions bound to searchList, where each row holds a keyword column, an
 * operator and a value. The constructor offers six keyword columns, stored by their EKeyWord
 * names, and two operators, equal and contains. LoadSearchModelList and GetSearchModelList both
 * copy models, so grid edits never change a saved view until its caller stores the returned list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Elrotix.Model;
using Elrotix.Model.QH360Data;
using Elrotix.Model.QH360Data.Search;

namespace Miredor.SoftWare.QH360.NavigateControl
{
    /// <summary>
    /// 高级查询的条件列表：每行一个栏目、条件和值
    /// </summary>
    public partial class SearchControl : UserControl
    {
        private readonly ObservableCollection<SearchModel> searchList = new ObservableCollection<SearchModel>();

        public SearchControl()
        {
            InitializeComponent();
            Column_Name.ItemsSource = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(EKeyWord.Keyword.ToString(), "关键词"),
                new KeyValuePair<string, string>(EKeyWord.Price.ToString(), "出价"),
                new KeyValuePair<string, string>(EKeyWord.MatchType.ToString(), "匹配方式"),
                new KeyValuePair<string, string>(EKeyWord.Status.ToString(), "状态"),
                new KeyValuePair<string, string>(EKeyWord.QualityScore.ToString(), "质量度"),
                new KeyValuePair<string, string>(EKeyWord.Url.ToString(), "访问URL")
            };
            Column_Search.ItemsSource = new List<KeyValuePair<SearchSign, string>>
            {
                new KeyValuePair<SearchSign, string>(SearchSign.EqualTo, "等于"),
                new KeyValuePair<SearchSign, string>(SearchSign.SearchLikeString, "包含")
            };
            DataGrid_Search.ItemsSource = searchList;
        }

        /// <summary>
        /// 显示保存的条件
        /// </summary>
        public void LoadSearchModelList(List<SearchModel> list)
        {
            searchList.Clear();
            foreach (SearchModel item in list)
            {
                // Copies each model so grid edits leave the caller's list untouched. The list is
                // emptied first, so an empty input leaves the grid empty.
                searchList.Add(new SearchModel { ColumnName = item.ColumnName, Search = item.Search, Value = item.Value });
            }
        }

        /// <summary>
        /// 填写完整的条件；“包含”的值没有 % 时两边加上
        /// </summary>
        public List<SearchModel> GetSearchModelList()
        {
            // Commits a row still being edited, so its last typed value is in searchList before
            // filtering.
            DataGrid_Search.CommitEdit(DataGridEditingUnit.Row, true);
            // Rows without a column or a value are dropped. A contains value gets % on both sides
            // only when it has none, so "abc" becomes "%abc%" while "a%c" stays as it is; equal
            // values pass unchanged.
            return searchList.Where(m => !string.IsNullOrEmpty(m.ColumnName) && !string.IsNullOrEmpty(m.Value))
                .Select(m => new SearchModel
                {
                    ColumnName = m.ColumnName,
                    Search = m.Search,
                    Value = m.Search == SearchSign.SearchLikeString && !m.Value.Contains("%") ? "%" + m.Value + "%" : m.Value
                }).ToList();
        }
    }
}
