/*
 * Makes text boxes hosted in this popup able to take typing by activating the native window that
 * hosts them when they are about to get keyboard focus. The static constructor registers one class
 * handler for every HdtPopup instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Miredor.SoftWare.WPF.Control
{
    /// <summary>
    /// 下拉框之 popup
    /// </summary>
    public class HdtPopup : Popup
    {

        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        public static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SetActiveWindow")]
        extern static IntPtr SetActiveWindow(IntPtr hWnd);

        static HdtPopup()
        {
            // Passing true makes the handler run even when the focus event has already been marked
            // handled.
            EventManager.RegisterClassHandler(
                    typeof(HdtPopup),
                    UIElement.PreviewGotKeyboardFocusEvent,
                    new KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus),
                    true);
        }

        private static void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textbox = e.NewFocus as TextBoxBase;
            if (textbox != null)
            {
                // Popup content sits in its own HwndSource; activating that handle lets keystrokes
                // reach the text box. Focus moving to anything other than a TextBoxBase, or to an
                // element without an HwndSource, is ignored.
                var source = PresentationSource.FromVisual(textbox) as HwndSource;
                if (source != null)
                {
                    SetActiveWindow(source.Handle);
                }
            }
        }
    }
}
