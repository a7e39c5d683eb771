/*
 * A WPF pager control shows the current page and the total page count in two labels, and offers
 * page sizes of 10, 25 or 50 in a combo box. Go, Up and Next clicks each work out a target page
 * and pass it to SelectPageEvent. Only when the host's handler returns true does CurrentPage
 * change and its label refresh. Changing the combo selection passes the new size to SetPageSize.
 * Setting RowCountAll recomputes PageCount from the page size in effect at that moment, so a later
 * size change leaves PageCount as it was.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Elrotix.Common.Extensions;
using Elrotix.Common;

namespace Miredor.SoftWare.QH360.MyControl.Common
{
    /// <summary>
    /// MyPaging.xaml 的交互逻辑
    /// </summary>
    public partial class MyPaging : UserControl
    {


        /// <summary>
        /// 构造函数
        /// </summary>
        public MyPaging()
        {
            InitializeComponent();

            Combox_page.Items.Clear();
            for (int i = 0; i < PageSizeSelect.Length; i++)
                Combox_page.Items.Add(PageSizeSelect[i]);
            // Index 1 selects 25, the second entry of PageSizeSelect, as the starting page size.
            Combox_page.SelectedIndex = 1;
        }

        #region 可设置属性
        /// <summary>
        /// 当前页码
        /// </summary>
        [DefaultValue(1)]
        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = value;
                // Dispatcher.Invoke runs the label update on the label's UI thread and blocks
                // until it finishes, so this setter can also be called from a worker thread.
                Label_page.Dispatcher.Invoke(new MyDelegate(() =>
                    {
                        Label_page.Content = string.Format(pageStringFormat, currentPage);
                    }));
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                pageCount = value;
                Label_PageCount.Content = string.Format(pageCounrStringFormat, pageCount);
            }
        }

        /// <summary>
        /// 当前页面大小
        /// </summary>
        [DefaultValue(10)]
        public int CurrentPageSize
        {
            get
            {
                return (int)Combox_page.SelectedItem;
            }
            set
            {
                // Only a value found in PageSizeSelect changes the selection; any other value
                // leaves the current size as it is.
                foreach (int v in PageSizeSelect)
                    if (v == value)
                        Combox_page.SelectedItem = v;
            }
        }

        /// <summary>
        /// 总数
        /// </summary>
        [DefaultValue(1)]
        public int RowCountAll
        {
            get
            {
                return rowCountAll;
            }
            set
            {
                rowCountAll = value;
                // Integer ceiling division: 51 rows at size 25 gives (51 + 24) / 25 = 3 pages.
                // Zero rows gives 0 pages.
                PageCount = ((rowCountAll + CurrentPageSize - 1) / CurrentPageSize);
            }
        }


        #endregion

        #region 委托事件定义
        public delegate bool SelectPageDelegate(int number);
        /// <summary>
        /// 跳转到某页
        /// </summary>
        public event SelectPageDelegate SelectPageEvent;
        /// <summary>
        /// 设置当前页面大小
        /// </summary>
        public event SelectPageDelegate SetPageSize;
        #endregion

        #region 事件处理
        /// <summary>
        /// 跳转到输入的页码
        /// </summary>
        private void Button_Go_Click(object sender, RoutedEventArgs e)
        {
            int page = 1;
            // If parsing fails, TryParse sets page to 0, and the next check raises it to 1.
            int.TryParse(TextBox_Go.Text.ToString().Trim(), out page);
            if (page < 1)
                page = 1;
            // When PageCount is 0, this clamp turns a page of 1 into 0.
            if (page > PageCount)
                page = PageCount;
            // CurrentPage changes only when a handler exists and accepts the page. With several
            // subscribers, only the last handler's return value counts.
            if (SelectPageEvent != null && SelectPageEvent(page))
                CurrentPage = page;
        }

        /// <summary>
        /// 上一页
        /// </summary>
        private void Button_Up_Click(object sender, RoutedEventArgs e)
        {
            if (SelectPageEvent != null)
            {
                // On the first page this asks for page 1 again instead of going below it.
                int page = CurrentPage <= 1 ? 1 : CurrentPage - 1;
                if (SelectPageEvent(page))
                    CurrentPage = page;
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            if (SelectPageEvent != null)
            {
                // On the last page this asks for PageCount again, so the page never moves past the
                // total.
                int page = CurrentPage >= PageCount ? PageCount : CurrentPage + 1;
                if (SelectPageEvent(page))
                    CurrentPage = page;
            }
        }

        /// <summary>
        /// 页面大小变化
        /// </summary>
        private void Combox_page_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SetPageSize == null)
                return;
            // The handler's boolean result is ignored, and neither PageCount nor CurrentPage is
            // recalculated here.
            SetPageSize(Combox_page.SelectedValue.ToInt());
        }
        #endregion

        #region 各种私有变量定义
        /// <summary>
        /// 总数
        /// </summary>
        private int rowCountAll = 1;
        /// <summary>
        /// 总页数
        /// </summary>
        private int pageCount = 1;
        /// <summary>
        /// 当前页码
        /// </summary>
        private int currentPage = 1;
        /// <summary>
        /// 页数变化格式
        /// </summary>
        private string pageStringFormat = "第{0}页";
        /// <summary>
        /// 共页显示
        /// </summary>
        private string pageCounrStringFormat = "/{0}";
        /// <summary>
        /// 选择框
        /// </summary>
        private int[] PageSizeSelect = new int[] { 10, 25, 50 };
        #endregion
    }
}
