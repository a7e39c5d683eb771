/*
 * Defines the handler signature for routed key events carrying RoutedKeyEventArgs.
 */
using System.Windows;

namespace Miredor.SoftWare.WPF.Control
{
    public delegate void RoutedKeyEventHandler(
    object sender, RoutedKeyEventArgs args);
}
