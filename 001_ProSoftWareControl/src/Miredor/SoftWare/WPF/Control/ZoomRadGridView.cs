namespace Miredor.SoftWare.WPF.Control
{
    /// <summary>
    /// 表格控件（竞价监控）：ProGridView 的默认设置和快捷键事件
    /// </summary>
    public class ZoomRadGridView : ProGridView
    {
    }
}
