/*
 * Renders an integer as a row of icons inside a user control: a star rating, a record-change tag
 * or an error marker, depending on which data property it is told to watch. When the DataContext
 * changes, the control reads the property named by BindingDataName through reflection, converts it
 * to an int and assigns StarValue. The StarValue setter then rebuilds a horizontal StackPanel from
 * scratch and makes that panel the control's Content. BindingDataName must be set before the
 * DataContext arrives, because it selects both the property that is read and the icon scheme that
 * is drawn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Pro.SoftWare.Control
{
    /// <summary>
    /// GridImage.xaml 的交互逻辑
    /// </summary>
    public partial class GridImage : UserControl
    {


        /// <summary>
        /// Pack-URI prefix into this library's src/Resources folder; every icon name below is
        /// appended to it and loaded as a relative Uri.
        /// </summary>
        private string imagePath = "/Miredor.SoftWare.WPF.Control;component/src/Resources/";

        /// <summary>
        /// File names of the four star icons, each appended to imagePath. Yellow, gray and green
        /// fill the leading positions, and default pads the remaining ones.
        /// </summary>
        private const string star_yellow = "icon_star_yellow.png";

        private const string star_gray = "icon_star_gray.png";

        private const string star_default = "icon_star_default.png";

        private const string star_green = "icon_star_green.png";

        /// <summary>
        /// Built once in the constructor and reused for the life of the control. Each rebuild
        /// clears its children rather than replacing the panel.
        /// </summary>
        private StackPanel StackPanl_Image;

        /// <summary>
        /// Backing field for StarValue. It holds the integer last assigned, including codes that
        /// draw nothing.
        /// </summary>
        private int starvalue;
        public GridImage()
        {
            InitializeComponent();
            // The panel is not shown until LoadingStar first runs and assigns it as Content, so
            // until a value arrives the control shows its XAML content.
            StackPanl_Image = new StackPanel();
            StackPanl_Image.Orientation = Orientation.Horizontal;
            // The value is read whenever a DataContext is assigned or inherited, with no binding
            // on StarValue itself.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(UStarImage_DataContextChanged);
        }


        /// <summary>
        /// Setting this redraws every time, even when the new value equals the old one, whether it
        /// comes from the DataContext handler or from direct code.
        /// </summary>
        public int StarValue
        {
            get { return starvalue; }

            set
            {
                starvalue = value;
                LoadingStar(starvalue);
            }
        }

        /// <summary>
        /// Names the DataContext property to read and also picks the drawing scheme. "quality",
        /// "Tag" and "LocalState" each have a scheme, and any other name leaves the panel empty.
        /// </summary>
        public string BindingDataName { get; set; }

        void UStarImage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null contexts are ignored, so clearing the DataContext keeps the icons last drawn. A
            // context whose runtime type is named DynamicClass1 is also skipped.
            if (this.DataContext != null&& this.DataContext.GetType().Name!="DynamicClass1")
            {
                // Looks up a public property by the exact name in BindingDataName. If none exists,
                // val is null and nothing is redrawn.
                var val = this.DataContext.GetType().GetProperty(BindingDataName);

                if (val != null)
                {
                    // The value goes through Convert.ToInt32, so an enum value such as
                    // OnlineType.新增 or the string "12" both work; non-integer text throws here.
                    var starval = val.GetValue(this.DataContext, null);
                    this.StarValue = Convert.ToInt32(starval);
                }
            }
        }
        private void LoadingStar(int star)
        {
            // Clearing first makes each call replace the previous icons instead of appending to
            // them.
            StackPanl_Image.Children.Clear();

            // In the rating scheme, codes 1 to 5 draw that many yellow stars, and every two-digit
            // code draws exactly three icons. Any unlisted value leaves the panel empty. For
            // example, 12 gives yellow, default, default, while 22 gives green, green, default.
            if (BindingDataName == "quality")
            {
                switch (star)
                {
                    case 1:
                        {
                            // Each icon gets its own Image and BitmapImage, because a single Image
                            // element cannot sit in the panel twice.
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            break;
                        }
                    case 2:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta1 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta1);
                            break;
                        }
                    case 3:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta1 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta1);
                            Image sta2 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta2);
                            break;
                        }
                    case 4:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta1 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta1);
                            Image sta2 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta2);
                            Image sta3 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta3);
                            break;
                        }
                    case 5:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta1 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta1);
                            Image sta2 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta2);
                            Image sta3 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta3);
                            Image sta4 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta4);
                            break;
                        }

                    // Codes 11, 12 and 13 share one layout and differ only in the first icon's
                    // colour: gray, yellow or green, followed by two default icons.
                    case 11:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_gray, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta11 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_default, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta11);
                            Image sta12 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_default, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta12);
                            break;
                        }
                    case 12:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta12 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_default, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta12);
                            Image sta13 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_default, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta13);
                            break;
                        }
                    case 13:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_green, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta12 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_default, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta12);
                            Image sta13 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_default, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta13);
                            break;
                        }
                    // Codes 21 and 22 fill two of the three positions, yellow for 21 and green for
                    // 22, and leave the last one default.
                    case 21:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta23 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta23);
                            Image sta24 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_default, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta24);
                            break;
                        }
                    case 22:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_green, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta23 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_green, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta23);
                            Image sta24 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_default, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta24);
                            break;
                        }
                    // Code 30 draws three yellow stars, the same picture as code 3.
                    case 30:
                        {
                            Image sta0 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta0);
                            Image sta31 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta31);
                            Image sta32 = new Image() { Source = new BitmapImage(new Uri(imagePath + star_yellow, UriKind.Relative)) };
                            this.StackPanl_Image.Children.Add(sta32);
                            break;
                        }
                }
            }
            else if (this.BindingDataName == "Tag")
            {
                // The int is cast to OnlineType with no range check. A value that matches none of
                // the three cases below falls to default and draws nothing.
                Elrotix.Model.Enum.BaiduEnum.OnlineType val = (Elrotix.Model.Enum.BaiduEnum.OnlineType)star;

                Image Img_Tag = null;

                switch (val)
                {
                    case Elrotix.Model.Enum.BaiduEnum.OnlineType.新增:
                        Img_Tag = new Image() { Source = new BitmapImage(new Uri(imagePath + "icon_record_add.png", UriKind.Relative)) };
                        break;
                    case Elrotix.Model.Enum.BaiduEnum.OnlineType.删除:
                        Img_Tag = new Image() { Source = new BitmapImage(new Uri(imagePath + "icon_record_delete.png", UriKind.Relative)) };
                        break;
                    case Elrotix.Model.Enum.BaiduEnum.OnlineType.修改:
                        Img_Tag = new Image() { Source = new BitmapImage(new Uri(imagePath + "icon_record_edit.png", UriKind.Relative)) };
                        break;
                    default:
                        break;
                }

                // Only a recognised tag adds an icon. Otherwise the panel stays empty after the
                // clear above.
                if (Img_Tag != null)
                {
                    this.StackPanl_Image.Children.Add(Img_Tag);
                }
            }
            else if (this.BindingDataName == "LocalState")
            {
                Image Img_Tag = null;

                // Zero means no error and draws nothing. Any other value shows one error icon
                // whose tooltip is the message looked up by the code's decimal text, so 7 is
                // looked up as "7".
                if (star != 0)
                {
                    Img_Tag = new Image() { Source = new BitmapImage(new Uri(imagePath + "grid_error.png", UriKind.Relative)) };
                    Img_Tag.ToolTip = Elrotix.Error.ResManager.GetErrorMessage(star.ToString());
                }

                if (Img_Tag != null)
                {
                    this.StackPanl_Image.Children.Add(Img_Tag);
                }
            }

            // Every branch reaches this assignment, so even an empty panel replaces the XAML
            // content. On later calls the same panel is simply reassigned.
            this.Content = StackPanl_Image;
        }
    }

    /// <summary>
    /// Three filter modes declared beside GridImage. With no explicit values, None is 0,
    /// FilterLabel is 1 and FilterText is 2.
    /// </summary>
    public enum FilterType
    {
        None,
        FilterLabel,
        FilterText
    }
}
