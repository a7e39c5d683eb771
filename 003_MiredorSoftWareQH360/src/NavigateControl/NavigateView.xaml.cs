/*
 * Dialog that edits a set of query conditions held in SearchControl; LoadViewList switches it to
 * editing an existing ViewList. On OK with save ticked, a name is required, the name and
 * conditions are written into the view, and AppData.SaveViewList persists the list. OK closes with
 * true whether or not anything was saved, and cancel closes with false.
 */
using System.Windows;
using Elrotix.Bll;
using Elrotix.Model.QH360Data.Search;
using Miredor.SoftWare.WPF.Control;
using Miredor.SoftWare.WPF.Control.UserWindow;

namespace Miredor.SoftWare.QH360.NavigateControl
{
    /// <summary>
    /// NavigateView.xaml 的交互逻辑：编辑查询条件，勾选保存时存为视图
    /// </summary>
    public partial class NavigateView : FixedWindow
    {
        /// <summary>
        /// 正在修改的视图，新增时为空
        /// </summary>
        private ViewList editView;

        public NavigateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 修改已保存的视图
        /// </summary>
        public void LoadViewList(ViewList viewList)
        {
            editView = viewList;
            TextBox_ViewName.Text = viewList.ViewName;
            // Loading a saved view ticks save, so OK writes the changes back into that same
            // ViewList unless the box is cleared.
            Checkbox_Save.IsChecked = true;
            SearchControl.LoadSearchModelList(viewList.View);
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            string name = TextBox_ViewName.Text.Trim();
            if (Checkbox_Save.IsChecked == true)
            {
                if (string.IsNullOrEmpty(name))
                {
                    MessageDialog.Show("请输入视图名称", "提示", MessageBoxButton.OK);
                    return;
                }
                if (editView == null)
                {
                    editView = new ViewList();
                    // A new view joins the shared list only on its first save, and editView then
                    // refers to it.
                    AppData.GetViewList().Add(editView);
                }
                editView.ViewName = name;
                editView.View = SearchControl.GetSearchModelList();
                AppData.SaveViewList();
            }
            DialogResult = true;
            Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
