/*
 * Plain data holders: a label name with an arbitrary tag, and a tree item linked to its parent by
 * ParentuuID.
 */
using System.Windows;
using System.Windows.Controls;
namespace Miredor.SoftWare.QH360.NavigateControl
{
    public class NavigateLabelModel
    {
        public string Name { set; get; }
        public object Tag { set; get; }
    }
    public class ItemModel
    {
        public string ParentuuID { set; get; }
        public string uuID { set; get; }
        public long ID { set; get; }
        public string ItemName { set; get; }
    }
}
