/*
 * Picks a quality-score icon for a grid cell from two numbers. The bound value gives the score
 * group: 1 to 10 select a numbered image set, and any other number selects a shared x set. The
 * converter parameter picks one of five variants within that group. Both values go through
 * MyConvert.ToInt, and together they name a PNG under GridViewImage in the resource assembly named
 * by the OEM configuration. A variant outside 1 to 5 leaves the result null, and a new BitmapImage
 * is built on every call with nothing cached.
 */
using Elrotix.Common;
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Miredor.SoftWare.QH360.Converter
{
    public class ConverterQualityScope : IValueConverter
    {
        /// <summary>
        /// 转化质量度图片
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value goes to MyConvert.ToInt as its ToString text, so the score is taken
            // from the text form of whatever the binding supplies.
            int src = MyConvert.ToInt(value.ToString());
            // The converter parameter is passed as the object itself and picks the variant, which
            // is the last number in each file name; only 1 to 5 have images.
            int repairnum = MyConvert.ToInt(parameter);

            // The pack path prefix is rebuilt on each call from
            // OEMConfig.ConfigInfo.SystemResources, so for a setting value S the prefix is
            // "/S;component/GridViewImage/", and the icons must be compiled as resources into that
            // assembly.
            string ImagePath = "/" + Elrotix.Common.OEMConfig.ConfigInfo.SystemResources + ";component/GridViewImage/";
            // img starts null and is replaced only inside a matching score and variant branch, so
            // any unmatched variant returns null.
            BitmapImage img = null;
            // Scores 1 to 9 use a two-digit zero-padded group, qhs-01 to qhs-09. For example,
            // value 3 with parameter 2 resolves to the prefix plus qhs-03-2.png.
            switch (src)
            {
                // Score 1 with parameter 5 loads qhs-01-5.png; parameter 0 or 6 matches no branch,
                // and the break leaves img null.
                case 1:
                    if (repairnum == 1)
                    {
                        // Each image is built with UriKind.Relative from the relative pack path
                        // "/assembly;component/GridViewImage/…", resolved against the application.
                        img = new BitmapImage(new Uri(ImagePath + "qhs-01-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-01-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-01-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-01-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-01-5.png", UriKind.Relative));
                    }
                    break;
                // Score 2 follows the same five-variant pattern, so value "2" with parameter 4
                // loads qhs-02-4.png.
                case 2:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-02-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-02-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-02-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-02-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-02-5.png", UriKind.Relative));
                    }
                    break;
                // Every group lists its variants 1 to 5 in the same order, so a sixth variant
                // would need a branch added to every case, the default included.
                case 3:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-03-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-03-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-03-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-03-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-03-5.png", UriKind.Relative));
                    }
                    break;
                // Score 4 with parameter 1 gives qhs-04-1.png, because the group number is the
                // score padded to two digits.
                case 4:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-04-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-04-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-04-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-04-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-04-5.png", UriKind.Relative));
                    }
                    break;
                // Score 5 with parameter 3 gives qhs-05-3.png, and as elsewhere only the branch
                // that matches creates an image.
                case 5:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-05-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-05-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-05-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-05-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-05-5.png", UriKind.Relative));
                    }
                    break;
                // Score 6 maps to the qhs-06 files; parameter 2 here, for example, loads
                // qhs-06-2.png.
                case 6:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-06-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-06-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-06-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-06-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-06-5.png", UriKind.Relative));
                    }
                    break;
                // Score 7 maps to the qhs-07 files; with parameter 5 the result is qhs-07-5.png.
                case 7:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-07-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-07-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-07-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-07-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-07-5.png", UriKind.Relative));
                    }
                    break;
                // Score 8 maps to the qhs-08 files; with parameter 1 the result is qhs-08-1.png.
                case 8:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-08-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-08-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-08-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-08-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-08-5.png", UriKind.Relative));
                    }
                    break;
                // Score 9 is the last two-digit group; with parameter 4 it loads qhs-09-4.png.
                case 9:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-09-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-09-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-09-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-09-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-09-5.png", UriKind.Relative));
                    }
                    break;
                // Score 10 is not written as a plain two-digit 10; a 0 is put in front, giving
                // qhs-010-N. The image file names must keep this form for score 10 to find its
                // images, so value 10 with parameter 3 loads qhs-010-3.png.
                case 10:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-010-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-010-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-010-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-010-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-010-5.png", UriKind.Relative));
                    }
                    break;
                // Any score outside 1 to 10, including 0 and negatives, uses the shared x set; for
                // example, value 15 with parameter 1 loads qhs-x-1.png.
                default:
                    if (repairnum == 1)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-x-1.png", UriKind.Relative));
                    }
                    else if (repairnum == 2)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-x-2.png", UriKind.Relative));
                    }
                    else if (repairnum == 3)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-x-3.png", UriKind.Relative));
                    }
                    else if (repairnum == 4)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-x-4.png", UriKind.Relative));
                    }
                    else if (repairnum == 5)
                    {
                        img = new BitmapImage(new Uri(ImagePath + "qhs-x-5.png", UriKind.Relative));
                    }
                    break;
            }
            // Returns the image built by the matching branch, or null when the parameter selected
            // no variant.
            return img;
        }

        /// <summary>
        /// Icon conversion is one-way, and writing a value back through this converter throws
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
