using System.Windows;

namespace Pro.SoftWare.Control
{
    /// <summary>
    /// Handlers receive a RoutedKeyEventArgs with the sender.
    /// </summary>
    public delegate void RoutedKeyEventHandler(
    object sender, RoutedKeyEventArgs args);
}
