/*
 * Builds a window that queues a bid adjustment for a set of keywords in one chosen region. When
 * constructed, it reads the region lists of the given plans and offers only the regions that every
 * region-restricted plan shares. It then disables the Show button if there are no shared regions
 * or too many words are pending. Picking a province fills a city box with that province's level-1
 * children. Show resolves the province or city and hands one task per keyword to
 * BaseSetManager.BiddingSetManager.
 */
using Elrotix.Common;
using Elrotix.Log;
using Miredor.BLL;
using Miredor.SoftWare.WPF.Control;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Elrotix.Bll.QH360;
using Elrotix.Model;
using Elrotix.Model.QH360Data;
using System.Windows.Threading;
using BaseSetManager = Elrotix.BiddingAd.BaseSetManager;
using Miredor.SoftWare.WPF.Control.UserWindow;
using Miredor.SoftWare.QH360.BiddingManager;

namespace Miredor.SoftWare.QH360.MyControl.Bidding
{
    /// <summary>
    /// RankShow.xaml 的交互逻辑
    /// </summary>
    public partial class RankShow : FixedWindow
    {
        /// <summary>
        /// Keyword uuids to adjust. Each one is looked up by uuid when Show is clicked, and the
        /// count is checked against the limit of 100 in LoadData.
        /// </summary>
        List<String> _TargetWords = new List<string>();
        List<String> _PlanUuids = new List<string>();
        /// <summary>
        /// Number of plans that restrict regions, counted once by LoadRegions. A region is offered
        /// only if it appears in exactly this many plans.
        /// </summary>
        int Amount_Plans = 0;
        public RankShow(List<String> _targets, List<String> _Planuuids)
        {
            InitializeComponent();
            _TargetWords = _targets;
            _PlanUuids = _Planuuids;
            // The selection handler is attached before LoadData runs, so the SelectedIndex
            // assignments made during loading already fill the city box.
            this.Loaded += RankShow_Loaded;
            comboBox_region.SelectionChanged += comboBox_region_SelectionChanged;
            LoadData();
        }
        void RankShow_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// The checks run in order, and only the first one that matches writes its reason in red
        /// and disables Show. If none match, Show stays enabled.
        /// </summary>
        private void LoadData()
        {
            LoadRegions();
            // Matches the placeholder entry that LoadRegions adds when no region is common to all
            // plans.
            if (comboBox_region.Items.Count == 1 && comboBox_region.Text == "无共有地域")
            {
                LabTs.Content = "无共有地域";
                LabTs.Foreground = new SolidColorBrush(Colors.Red);
                Button_Show.IsEnabled = false;
            }
            else if (_TargetWords.Count > 100)
            {
                LabTs.Content = "包含大于100的词";
                LabTs.Foreground = new SolidColorBrush(Colors.Red);
                Button_Show.IsEnabled = false;
            }
            else if (BaseSetManager.SetKeywordDictionary.ForzenKeyword != null)
            {
                // Words already frozen in pending tasks count toward the same limit, so 60 new
                // words plus 50 frozen gives 110 and blocks the request.
                int Ts_TargetWrodCnt = _TargetWords.Count + BaseSetManager.SetKeywordDictionary.ForzenKeyword.Count;
                if (Ts_TargetWrodCnt > 100)
                {
                    LabTs.Content = "大于100的词任务过多，请等待";
                    LabTs.Foreground = new SolidColorBrush(Colors.Red);
                    Button_Show.IsEnabled = false;
                }
            }
            // Runs after LoadRegions, so it overrides LoadRegions' choice of index 1 when there
            // are two items.
            comboBox_region.SelectedIndex = 0;
        }
        private void LoadRegions()
        {

            try
            {
                Dictionary<string, int> Ts_TargetWordRegionCnt = new Dictionary<string, int>();
                Elrotix.Model.DBKey _DBkey = new DBKey()
                {
                    Type = DBType.UserDB,
                    Key = AppGlobal.CurrentUser.AccountID.ToString()
                };
                List<MPlan> _Plans = BPlan.GetListRegionByIndex(_DBkey, _PlanUuids.ToArray());
                if (_Plans == null)
                {
                    MyLog.Windows.Print.Error("没有找到需要的计划信息");
                    return;
                }
                List<string> Ts_RegionList;
                foreach (var Ts_Plan in _Plans)
                {
                    // RegionsBackup is read as a JSON list of area codes. A plan whose list
                    // deserializes to null is skipped and not counted.
                    Ts_RegionList = MyJson.Deserialize<List<string>>(Ts_Plan.RegionsBackup);
                    if (Ts_RegionList != null)
                    {
                        // A plan whose only code is the all-regions code puts no limit on regions.
                        // It is therefore left out of both the count and the tally.
                        if (Ts_RegionList.Count == 1)
                        {
                            if (Ts_RegionList[0] == BiddingAdRegions.AllRegions.Areacode)
                            {
                                continue;
                            }
                        }
                        Amount_Plans++;
                        // Tallies how many plans list each area code.
                        foreach (var item in Ts_RegionList)
                        {
                            if (!Ts_TargetWordRegionCnt.ContainsKey(item))
                            {
                                Ts_TargetWordRegionCnt.Add(item, 1);
                            }
                            else
                            {
                                Ts_TargetWordRegionCnt[item]++;
                            }
                        }
                    }
                }
                // When no plan restricts regions, every known region except the all-regions entry
                // is offered. The tally is then empty, so the loop below adds nothing.
                if (Amount_Plans == 0)
                {
                    foreach (var Ts_Region in BiddingAdRegions.ListRegions)
                    {
                        if (Ts_Region.Areacode == BiddingAdRegions.AllRegions.Areacode)
                            continue;
                        comboBox_region.Items.Add(Ts_Region);
                    }
                }
                // Keeps only codes found in every counted plan. For plans listing [A, B] and [B,
                // C], the tally is A:1, B:2, C:1 with Amount_Plans 2, so only B is offered.
                foreach (var key in Ts_TargetWordRegionCnt.Keys)
                {
                    if (Ts_TargetWordRegionCnt[key] == Amount_Plans)
                    {
                        // Codes that GetBiddingRegionsByCode cannot resolve are dropped silently.
                        BiddingRegions _BiddingRegion = BiddingAdRegions.GetBiddingRegionsByCode(key.ToString());
                        if (_BiddingRegion != null)
                        {
                            comboBox_region.Items.Add(_BiddingRegion);
                        }
                    }
                }
                if (comboBox_region.Items.Count <= 0)
                {
                    // The placeholder is a plain string, not a BiddingRegions. The selection
                    // handler therefore hides the city box, and Show rejects it through the failed
                    // cast.
                    comboBox_region.Items.Add("无共有地域");
                    comboBox_region.SelectedIndex = 0;
                    return;
                }
                comboBox_region.SelectedValuePath = "Areacode";
                comboBox_region.DisplayMemberPath = "Areaname";
                // With exactly two items, the second is selected; otherwise the first is.
                if (comboBox_region.Items.Count == 2)
                {
                    comboBox_region.SelectedIndex = 1;
                }
                else
                {
                    comboBox_region.SelectedIndex = 0;
                }
            }
            catch (Exception Ex)
            {
                // On failure, the box keeps whatever items were added before the exception.
                MyLog.Windows.Print.Error("加载词列表发生异常：", Ex);
            }
        }
        private void Button_Show_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (comboBox_region.SelectedItem == null)
                {
                    LabTs.Content = "请选择地域";
                    LabTs.Foreground = new SolidColorBrush(Colors.Red);
                    return;
                }
                BiddingRegions Ts_Region = comboBox_region.SelectedItem as BiddingRegions;
                if (Ts_Region == null)
                {
                    LabTs.Content = "请先选择地域！";
                    LabTs.Foreground = new SolidColorBrush(Colors.Red);
                    return;
                }
                BiddingRegions Ts_CityRegion;
                // The city box is visible only when the province has level-1 children. Its first
                // entry, the CodeAll "unlimited" choice, keeps the province as the target.
                if (ComboBox_City.Visibility == Visibility.Visible)
                {
                    Ts_CityRegion = ComboBox_City.SelectedItem as BiddingRegions;
                    if (Ts_Region == null)
                    {
                        LabTs.Content = "请选择城市！";
                        LabTs.Foreground = new SolidColorBrush(Colors.Red);
                        return;
                    }
                    if (Ts_CityRegion.Areacode != BiddingAdRegions.CodeAll)
                    {
                        Ts_Region = Ts_CityRegion;
                    }
                }
                DBKey _dbkey = new DBKey()
                {
                    Type = DBType.UserDB,
                    Key = AppGlobal.CurrentUser.AccountID.ToString()
                };
                // Queues one task per keyword, and the region is passed by its name rather than
                // its code.
                foreach (var Ts_WordUuid in _TargetWords)
                {
                    MKeyWord _Keyword = BKeyWord.GetListByUuid(_dbkey, Ts_WordUuid);
                    BaseSetManager.BiddingSetManager.SetKeywordTask(new Elrotix.BiddingAd.BaseSetManager.SetKeywordModule()
                    {
                        DBkey = _dbkey,
                        GroupId = _Keyword.GroupID,
                        Keyword = _Keyword.Keyword,
                        KeywordId = _Keyword.KeywordId,
                        Keyworduuid = _Keyword.KeyWorduuid,
                        Region = Ts_Region.Areaname
                    });
                }
                // The window closes only after every task has been queued. An exception leaves it
                // open and shows a retry message.
                this.Close();
            }
            catch (Exception Ex)
            {
                MessageDialog.Show("调价发生异常，请重试！", "");
                MyLog.BiddingAd.Print.Error("批中计划调价指定发生异常：", Ex);
            }
        }
        #region ComboBox
        void comboBox_region_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BiddingRegions _SelectProvince = comboBox_region.SelectedItem as BiddingRegions;
            if (_SelectProvince == null)
            {
                ComboBox_City.Visibility = Visibility.Hidden;
                return;
            }
            // Level-1 regions whose parent is the selected province become the city choices.
            List<BiddingRegions> Ts_RegionList = BiddingAdRegions.ListRegions.FindAll(c => (c.Arealevel == "1" && c.Parentareacode == _SelectProvince.Areacode));
            if (Ts_RegionList.Count > 0)
            {
                // A synthetic entry carrying CodeAll is put first and selected by default, meaning
                // no city restriction.
                Ts_RegionList.Insert(0, new BiddingRegions() { Areacode = BiddingAdRegions.CodeAll, Arealevel = "0", Parentareacode = _SelectProvince.Areacode, Areaname = "不限" });
                ComboBox_City.Visibility = Visibility.Visible;
                ComboBox_City.ItemsSource = Ts_RegionList;
                ComboBox_City.DisplayMemberPath = "Areaname";
                ComboBox_City.SelectedIndex = 0;
            }
            else
            {
                // Hidden rather than Collapsed, so the box keeps its layout space.
                ComboBox_City.Visibility = Visibility.Hidden;
            }
        }
        #endregion
    }
}
