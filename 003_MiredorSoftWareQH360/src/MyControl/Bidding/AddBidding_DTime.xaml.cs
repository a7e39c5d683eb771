/*
 * Edits a bidding schedule held in an MBiddingTimeRange: a date range, weekday flags and hour
 * flags. SetDateTimeRange must be called first; it stores the inputs and, depending on the once
 * flag, builds either one start-hour picker or one row of start/end hour pickers per run of set
 * hours. Weekday flags are written straight into TimeRange.Weeks as checkboxes are clicked, while
 * hour flags are only rebuilt from the rows when GetDateTimeRange runs. ValidDateFormat reads the
 * same rows and throws on bad input without changing TimeRange. Rows can be added and removed at
 * run time, and the add button derives the new row's hours from the rows already shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Elrotix.Model.Bidding;


namespace Miredor.SoftWare.QH360.MyControl.Bidding
{
    /// <summary>
    /// AddBidding_DTime.xaml 的交互逻辑
    /// </summary>
    public partial class AddBidding_DTime : UserControl
    {
        /// <summary>
        /// End hour given to the next row made by the add button; starts at 24 and is set to the
        /// end of the last row built while loading.
        /// </summary>
        private int IndexOfEditTime;
        /// <summary>
        /// Start hour for the next added row, recomputed by GetTimeMaxEnd on each add click.
        /// </summary>
        private int show_h1;

        /// <summary>
        /// True selects the one-time layout: no end date, no weekdays, and a single start-hour
        /// picker.
        /// </summary>
        public bool Once { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public MBiddingTimeRange TimeRange { get; set; }

        public AddBidding_DTime()
        {
            IndexOfEditTime = 24;
            InitializeComponent();
        }

        /// <summary>
        /// The end picker shows the day before dtime2. Properties are set before the loaders run
        /// because both loaders read StartDate, EndDate and TimeRange.
        /// </summary>
        public void SetDateTimeRange(DateTime dtime1, DateTime dtime2, MBiddingTimeRange range, bool once)
        {
            this.StartDate = dtime1;
            this.EndDate = dtime2.AddDays(-1);
            this.TimeRange = range;
            this.Once = once;

            if (once)
            {
                Label_EndDateLabel.Visibility = Visibility.Hidden;
                DatePicker_EndDate.Visibility = Visibility.Hidden;
                StackPanel_weeks.Visibility = Visibility.Collapsed;
                LoadingOnceTimeRange();
                this.Label_StartDate.Content = "开始日期";
                this.Label_StartTime.Content = "开始时间";

            }
            else
            {
                Label_EndDateLabel.Visibility = Visibility.Visible;
                DatePicker_EndDate.Visibility = Visibility.Visible;
                StackPanel_weeks.Visibility = Visibility.Visible;
                LoadingTimeRange();
                this.Label_StartDate.Content = "开始日期";
                this.Label_StartTime.Content = "出价时间";
            }
        }


        /// <summary>
        /// Keeps only the lowest hour flagged 1 and shows it in one picker; with no flagged hour,
        /// start stays -1, which matches no item, so the picker opens with nothing selected.
        /// </summary>
        public void LoadingOnceTimeRange()
        {
            // Changing the start picker can fire its handler, which in one-time mode may move
            // EndDate to seven days after StartDate before the end picker is set from it.
            this.DatePicker_StartDate.SelectedDate = StartDate;
            this.DatePicker_EndDate.SelectedDate = EndDate;
            if (TimeRange == null)
            {
                // A missing range is replaced by a fresh one so the loops below can read its
                // arrays.
                TimeRange = new MBiddingTimeRange();
            }
            this.StackPanel_hours.Children.Clear();
            int start = -1;

            for (int i = 0; i < TimeRange.Hours.Length; i++)
            {
                int j = TimeRange.Hours[i];
                if (j == 1 && start == -1)
                {
                    start = i;
                }
            }
            this.AddTimeRange_Once(start);

        }


        public void LoadingTimeRange()
        {
            this.DatePicker_StartDate.SelectedDate = StartDate;
            this.DatePicker_EndDate.SelectedDate = EndDate;
            if (TimeRange == null)
            {
                TimeRange = new MBiddingTimeRange();
            }
            // Each weekday checkbox carries its index into Weeks in its Tag; the box is checked
            // exactly when that flag is 1.
            foreach (var item in StackPanel_weeks.Children)
            {
                if (typeof(CheckBox) == item.GetType())
                {
                    CheckBox c = (CheckBox)item;
                    int index = Convert.ToInt32(c.Tag);
                    if (TimeRange.Weeks[index] == 1)
                    {
                        c.IsChecked = true;
                    }
                    else
                    {
                        c.IsChecked = false;
                    }
                }
            }


            this.StackPanel_hours.Children.Clear();
            #region 时钟

            int start = -1;
            int end = -1;
            // Each run of consecutive 1 flags becomes one row whose end is the index of the first
            // 0 after it, so ends are exclusive. With 1s at 8–11 and from 20 to the last index of
            // a 24-long array, rows 8–12 and 20–24 are built. If no flag is 1, no row is added.
            for (int i = 0; i < TimeRange.Hours.Length; i++)
            {
                int j = TimeRange.Hours[i];
                if (j == 1)
                {
                    if (start == -1)
                    {
                        //开始小时
                        start = i;
                        end = -1;
                    }
                }
                else
                {
                    if (start != -1 && j == 0)
                    {
                        //结束小时
                        end = i;
                        // Remembering each row's end leaves IndexOfEditTime at the end of the last
                        // row built.
                        this.IndexOfEditTime = end;
                        this.AddTimeRange(start, end);
                        start = -1;
                        continue;
                    }

                }

            }
            // A run that reaches the array's end has no closing 0, so it is closed here with end
            // 24.
            if (start != -1 && end == -1)
            {
                end = 24;
                this.IndexOfEditTime = end;
                this.AddTimeRange(start, end);
            }

            #endregion


        }

        /// <summary>
        /// Writes the weekday flag immediately, using the same Tag index as LoadingTimeRange.
        /// </summary>
        private void CheckBoxClick(object b, RoutedEventArgs e)
        {
            CheckBox z = (CheckBox)b;
            int index = Convert.ToInt32(z.Tag);
            if ((bool)z.IsChecked)
            {
                TimeRange.Weeks[index] = 1;
            }
            else
            {
                TimeRange.Weeks[index] = 0;
            }
        }


        ///<summary>    
        /// 追加时间段</summary>    
        private void AddTimeRange(int h1, int h2)
        {
            StackPanel p = NewRow(h1, h2);
            
            this.StackPanel_hours.Children.Add(p);
        }

        /// <summary>
        /// The start list offers 0–23 and the end list 1–24, so a row can span the whole day as
        /// 0–24.
        /// </summary>
        private StackPanel NewRow(int h1, int h2)
        {
            StackPanel p = new StackPanel();
            p.Margin = new Thickness(0,5,0,0);
            p.Orientation = Orientation.Horizontal;

            #region 小时1

            ComboBox cb1 = new ComboBox();
            cb1.Width = 60;
            cb1.VerticalAlignment = VerticalAlignment.Center;


            #endregion

            #region 小时2
            ComboBox cb2 = new ComboBox();
            cb2.Width = 60;
            cb2.VerticalAlignment = VerticalAlignment.Center;

            #endregion

            for (int i = 0; i <= 24; i++)
            {
                if (i != 24)
                {
                    cb1.Items.Add(new MTimeRange { Hour = i });
                }
                if (i != 0)
                {
                    cb2.Items.Add(new MTimeRange { Hour = i });
                }
            }

            // A new MTimeRange selects the listed item with the same Hour because MTimeRange
            // equality compares Hour only.
            cb1.SelectedItem = new MTimeRange { Hour = h1 };
            cb2.SelectedItem = new MTimeRange { Hour = h2 };

            Label label_split = new Label();
            label_split.Content = "---";
            label_split.VerticalAlignment = VerticalAlignment.Center;

            //添加删除按钮.

            Button delButton = new Button();
            delButton.Style = null;    
            delButton.Content = "";
            delButton.Style = this.TryFindResource("Button_Delete") as Style;
            // The row is stored in the delete button's Tag so the click handler knows which row to
            // remove.
            delButton.Tag = p;
            delButton.Click += new RoutedEventHandler(delButton_Onclick);


            //添加新增按钮.

            Button addButton = new Button();
            addButton.Style = null;         
            addButton.Content = "";
            addButton.Style = this.TryFindResource("Button_Add") as Style;
            addButton.Click += new RoutedEventHandler(addButton_Onclick);

            p.Children.Add(cb1);
            p.Children.Add(label_split);
            p.Children.Add(cb2);
            p.Children.Add(delButton);
            p.Children.Add(addButton);
            return p;
        }

        private void AddTimeRange_Once(int h1)
        {
            StackPanel p = new StackPanel();
            p.Margin = new Thickness(0, 5, 0, 0);
            p.Orientation = Orientation.Horizontal;

            #region 小时1

            ComboBox cb1 = new ComboBox();
            cb1.Width = 60;
            cb1.VerticalAlignment = VerticalAlignment.Center;


            #endregion

            for (int i = 0; i < 24; i++)
            {
                cb1.Items.Add(new MTimeRange { Hour = i });
            }

            cb1.SelectedItem = new MTimeRange { Hour = h1 };


            p.Children.Add(cb1);

            this.StackPanel_hours.Children.Add(p);

        }


        /// <summary>
        /// Example: after loading a single row 8–12, IndexOfEditTime is 12; GetTimeMaxEnd returns
        /// 12 and, since 12 is not below it, resets IndexOfEditTime to 24, so the new row is 12–24.
        /// </summary>
        private void addButton_Onclick(object sender, RoutedEventArgs e)
        {
            show_h1 = GetTimeMaxEnd();
            //进行新增时段操作.
            AddTimeRange(show_h1, IndexOfEditTime);
        }

        private void delButton_Onclick(object sender, RoutedEventArgs e)
        {
            // The last remaining row is kept, so at least one row always stays shown.
            if (StackPanel_hours.Children.Count == 1)
            {
                return;
            }
            Button b = (Button)sender;
            StackPanel parent = (StackPanel)b.Tag;
            StackPanel_hours.Children.Remove(parent);
            

        }

        /// <summary>
        /// Reads the first two combo boxes of each row as start and end and returns the largest
        /// end; an end of 24 wraps the result to 0. When IndexOfEditTime is not past the result, it
        /// is reset to 24 so the new row still ends after it starts. With rows 8–12 and 12–24 the
        /// result reaches 24, wraps to 0, and the next row is 0–24.
        /// </summary>
        private int GetTimeMaxEnd()
        {
            show_h1 = 0;
            foreach (var item in StackPanel_hours.Children)
            {
                if (typeof(StackPanel) == item.GetType())
                {
                    StackPanel p = (StackPanel)item;
                    int h1 = -1;
                    int h2 = -1;
                    foreach (var item1 in p.Children)
                    {
                        if (typeof(ComboBox) == item1.GetType())
                        {
                            ComboBox c = (ComboBox)item1;
                            MTimeRange time = (MTimeRange)c.SelectedItem;
                            if (h1 == -1)
                            {
                                h1 = time.Hour;
                                continue;
                            }
                            if (h2 == -1)
                            {
                                h2 = time.Hour;
                                break;
                            }

                        }


                    }

                    // show_h1 starts from 0 on each click and only grows across rows here, so a
                    // later start can never come before an earlier end of the rows now shown.
                    if (show_h1 < h2)
                    {
                        show_h1 = h2;
                    }

                    if (show_h1 >= 24)
                    {
                        show_h1 = 0;
                    }
                    if (IndexOfEditTime <= show_h1)
                    {
                        IndexOfEditTime = 24;
                    }

                }

            }

            return show_h1;
        }


        public void GetDateTimeRange()
        {
            // All hour flags are cleared first, so an hour stays set only if some row still covers
            // it.
            for (int i = 0; i < TimeRange.Hours.Length; i++)
            {
                TimeRange.Hours[i] = 0;
            }

            
            #region 一天内

            #region 一天内，看到一天

            // One-time mode clears every weekday flag and sets only the hour chosen in the first
            // combo box of the first row.
            if (this.Once)
            {
                for (int i = 0; i < TimeRange.Weeks.Length; i++)
                {
                    TimeRange.Weeks[i] = 0;
                }

                foreach (var item in StackPanel_hours.Children)
                {
                    if (typeof(StackPanel) == item.GetType())
                    {
                        StackPanel p = (StackPanel)item;
                        foreach (var item1 in p.Children)
                        {
                            if (typeof(ComboBox) == item1.GetType())
                            {
                                ComboBox c = (ComboBox)item1;
                                MTimeRange time = (MTimeRange)c.SelectedItem;
                                TimeRange.Hours[time.Hour] = 1;
                                break;
                            }
                        }
                        break;
                    }
                }
                
                return;
            }

            #endregion

            foreach (var item in StackPanel_hours.Children)
            {
                if (typeof(StackPanel) == item.GetType())
                {
                    StackPanel p = (StackPanel)item;
                    int h1 = -1;
                    int h2 = -1;
                    foreach (var item1 in p.Children)
                    {
                        if (typeof(ComboBox) == item1.GetType())
                        {
                            ComboBox c = (ComboBox)item1;
                            MTimeRange time = (MTimeRange)c.SelectedItem;
                            if (h1 == -1)
                            {
                                h1 = time.Hour;

                            }
                            else
                            {
                                h2 = time.Hour;
                            }
                            
                        }
                    }

                    // Marks the half-open span [start, end): a row 8–12 sets hours 8, 9, 10 and
                    // 11, and a row whose end is not after its start marks nothing.
                    for (int j = h1; j < h2; j++)
                    {
                        TimeRange.Hours[j] = 1;
                    }

                }

            }

            #endregion
        }
       

        private void DatePicker_StartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DatePicker_StartDate.SelectedDate != null)
            {
                // Formatting with a midnight time and parsing back drops the time of day from
                // StartDate.
                this.StartDate = DateTime.Parse(DatePicker_StartDate.SelectedDate.Value.ToString("yyyy-MM-dd 00:00:00"));
            }
            // In one-time mode EndDate follows the start date at seven days later, but only once
            // the end picker holds a date.
            if (Once)
            {
                if (DatePicker_EndDate.SelectedDate != null)
                {
                    this.EndDate = this.StartDate.AddDays(7);
                }
            }
        }

        private void DatePicker_EndDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DatePicker_EndDate.SelectedDate != null)
            {
                this.EndDate = DatePicker_EndDate.SelectedDate.Value;
            }
        }


        /// <summary>
        /// Throws an Exception whose message describes the first problem found; one-time mode skips
        /// all checks.
        /// </summary>
        public void ValidDateFormat()
        {
            if (Once)
            {
                //看到一天
                return;
            }

            bool haveChecked = false;
            foreach (var item in StackPanel_weeks.Children)
            {
                if (typeof(CheckBox) == item.GetType())
                {
                    CheckBox c = (CheckBox)item;
                    if ((bool)c.IsChecked)
                    {
                        haveChecked = true;
                        break;
                    }
                }
            }
            if (!haveChecked)
            {
                throw new Exception("至少包含一天！");
            }
            #region 时间

            #region 开始时间必须小于结束时间
            // Only the date parts are compared, so equal start and end days pass.
            if (DateTime.Compare(this.EndDate.Date, this.StartDate.Date) < 0)
            {
                throw new Exception("开始时间必须小于等于结束时间！");
            }

            #endregion
            foreach (var item in StackPanel_hours.Children)
            {
                if (typeof(StackPanel) == item.GetType())
                {
                    StackPanel p = (StackPanel)item;
                    int h1 = -1;
                    int h2 = -1;
                    foreach (var item1 in p.Children)
                    {
                        if (typeof(ComboBox) == item1.GetType())
                        {
                            ComboBox c = (ComboBox)item1;
                            MTimeRange time = (MTimeRange)c.SelectedItem;
                            if (h1 == -1)
                            {
                                h1 = time.Hour;
                                continue;
                            }
                            if (h2 == -1)
                            {
                                h2 = time.Hour;
                                break;
                            }
                        }
                    }

                    // Each row needs its start hour strictly before its end hour, matching the
                    // half-open span GetDateTimeRange writes.
                    if (h1 >= h2)
                    {
                        throw new Exception("时间结束需大于时间开始！");
                    }

                }

            }

            #endregion

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both calendars start their display at the current date when the control loads.
            this.DatePicker_StartDate.DisplayDateStart = DateTime.Now;
            this.DatePicker_EndDate.DisplayDateStart = DateTime.Now;
        }
        /// <summary>
        /// Item type for the hour combo boxes; equality by Hour lets code select an item using a
        /// new instance.
        /// </summary>
        public class MTimeRange
        {
            public int Hour { get; set; }

            public override string ToString()
            {
                // The combo boxes show this text; for example, Hour 8 shows as 8时.
                return Hour + "时";
            }

            //ComboBox选中项匹配所需重写
            public override int GetHashCode()
            {
                return Hour;
            }
            public override bool Equals(object obj)
            {
                // Two instances are equal when their hash codes, that is their Hour values, match.
                return this.GetHashCode() == obj.GetHashCode();
            }



        }
    }
}
