/*
 * Two attached properties are defined here. IsDigitalText limits a TextBox to numeric entry in two
 * layers: KeyDown blocks keys that are not digits or a single decimal point, and TextChanged
 * undoes any insertion after which the whole text no longer parses as a double. MyProperty
 * restyles a TextBlock from the number in its Tag. That happens only when the property value
 * changes, so a later change to Tag has no effect until MyProperty changes again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System;
namespace Pro.SoftWare.Control.Validate
{
    public class AttachedHelper
    {
        /// <summary>
        /// Defaults to false, so a TextBox is unfiltered until the property is set to true.
        /// </summary>
        public static readonly DependencyProperty IsDigitalTextProperty =
        DependencyProperty.RegisterAttached(
            "IsDigitalText", typeof(bool), typeof(AttachedHelper),
            new UIPropertyMetadata(false, OnIsDigitalTextChanged));

        public static bool GetIsDigitalText(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDigitalTextProperty);
        }

        public static void SetIsDigitalText(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDigitalTextProperty, value);
        }
        /// <summary>
        /// Acts only on TextBox targets. The key and text handlers are taken off first, then added
        /// again only when the value becomes true, so false turns the filter off and true never
        /// attaches a second pair.
        /// </summary>
        protected static void OnIsDigitalTextChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = d as TextBox

            ;
            if (tb == null)
            {
                return;
            }
            bool? value = ((System.Boolean)e.NewValue);

            tb.KeyDown -= tb_KeyDown;
            tb.TextChanged -= tb_TextChanged;
            if (!value.Value)
            {
                return;
            }

            tb.KeyDown += new
              KeyEventHandler(tb_KeyDown);
            tb.TextChanged += new
              TextChangedEventHandler(tb_TextChanged);
        }

        //静态方法
        private static void tb_TextChanged(object sender,
        TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Only the first change is inspected; its Offset is where the inserted text begins.
            TextChange[] list = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(list, 0);
            int currentCursorPos = list[0].Offset;
            if (list[0].AddedLength > 0)
            {
                double enteredNumberl = 0;
                // double.TryParse runs on the whole text with the current culture. For example,
                // text "12" with "a" typed at offset 2 becomes "12a", which fails, so 1 character
                // is removed at 2 and the caret is put back at 2. Deletions have no added length
                // and are never checked.
                if (!double.
                 TryParse(tb.Text, out enteredNumberl))
                {
                    tb.Text = tb.Text.Remove(currentCursorPos,
                    list[0].AddedLength);
                    tb.Select(currentCursorPos,
                    0);
                }
            }


        }
        private static void tb_KeyDown(object sender,
        KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            //数字键盘
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal)
            {
                if (tb.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }

                e.Handled = false;

            }
            //D0-D9键盘
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.OemPeriod)
            {
                // Top-row digits and the period pass only when the modifiers are not exactly
                // Shift, so Shift+8 is blocked. A second period is refused the same way as on the
                // numpad.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                {
                    if (tb.Text.Contains(".") && e.Key == Key.OemPeriod)
                    {
                        e.Handled = true;
                        return;
                    }

                    e.Handled = false;
                    return;
                }
                {
                    // Reached only when Shift is the sole modifier, which blocks the shifted
                    // symbols on those keys.
                    e.Handled = true;
                }
            }
            else
            {
                // Every other key is marked handled by this handler.
                e.Handled = true;
            }

        }

        /// <summary>
        /// The boolean value itself is never read; any change of it triggers OnTextStyleChanged,
        /// which works from the TextBlock's Tag.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty =
        DependencyProperty.RegisterAttached(
            "MyProperty", typeof(bool), typeof(AttachedHelper),
            new UIPropertyMetadata(false, OnTextStyleChanged));

        public static bool GetMyProperty(DependencyObject obj)
        {
            return (bool)obj.GetValue(MyPropertyProperty);
        }

        public static void SetMyProperty(DependencyObject obj, bool value)
        {
            obj.SetValue(MyPropertyProperty, value);
        }
        //静态方法
        protected static void OnTextStyleChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            TextBlock block = d as TextBlock;
            if (block == null || block.Tag == null)
            {
                return;
            }
            // Tag must be a string: another type throws InvalidCastException here, and a
            // non-numeric string makes int.Parse throw FormatException.
            string data = (string)block.Tag;
            if (string.IsNullOrEmpty(data) || data == "None")
            {
                return;
            }
            int state = int.Parse(data.ToString());
            //作废
            if (state == 3)
            {
                //块对象的前景色为灰色
                block.Foreground = new SolidColorBrush(Colors.Gray);
                //块对象的文本装饰为删除线
                block.TextDecorations = System.Windows.TextDecorations.Strikethrough;

            }
            else
            {
                //块对象的前景色为深色
                block.Foreground = new SolidColorBrush(Colors.Black);
                //块对象的文本装饰为空
                block.TextDecorations = null;

            }

        }
    }
}
