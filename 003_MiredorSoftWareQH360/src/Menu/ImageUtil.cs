/*
 * Turns an image into a grayscale copy wrapped in an ImageBrush, by converting its pixels to
 * Gray32Float through a FormatConvertedBitmap.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;

namespace Miredor.SoftWare.QH360.Menu
{
    public class ImageUtil
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageBrush GetGrayImage(ImageSource source)
        {
            ImageBrush result = new ImageBrush();
            FormatConvertedBitmap gray = new FormatConvertedBitmap();
            // Source and format must be set between BeginInit and EndInit; the conversion takes
            // effect at EndInit.
            gray.BeginInit();
            gray.Source = source as BitmapSource; // ‘source’是要转灰度的源  
            gray.DestinationFormat = System.Windows.Media.PixelFormats.Gray32Float; //格式要设为灰度格式  
            gray.EndInit();
            result.ImageSource = (ImageSource)gray;
            return result;
        }
    }
}
