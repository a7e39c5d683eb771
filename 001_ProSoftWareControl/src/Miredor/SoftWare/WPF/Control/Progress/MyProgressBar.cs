using System.Windows.Controls;

namespace Miredor.SoftWare.WPF.Control.Progress
{
    /// <summary>
    /// 进度条
    /// </summary>
    public class MyProgressBar : ProgressBar
    {
    }
}
