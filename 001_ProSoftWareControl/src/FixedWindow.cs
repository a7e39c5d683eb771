/*
 * Wraps a window in a style taken from resources and wires its title bar once it has loaded. The
 * constructor sets the style, so the control template and its named parts exist by the time Loaded
 * runs InitializeEvent. InitializeEvent finds the minimize, maximize and close buttons and the
 * title border inside that template, styles them, and hooks their clicks and dragging. While this
 * window is open it dims its Owner to 0.6, and Closed sets the owner back to 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Miredor.SoftWare.WPF.Control.UserWindow
{
    public class FixedWindow : Window
    {
        #region Properties

        /// <summary>
        /// Defaults to WindowStyle.None; InitializeEvent reads it only to check for ToolWindow.
        /// </summary>
        public static readonly DependencyProperty BaseWindowStyleProperty =
            DependencyProperty.Register("BaseWindowStyle", typeof(WindowStyle), typeof(FixedWindow),
            new PropertyMetadata(WindowStyle.None)
            );

        public WindowStyle BaseWindowStyle
        {
            get { return (WindowStyle)GetValue(BaseWindowStyleProperty); }
            set { SetValue(BaseWindowStyleProperty, value); }
        }

        //定义验证方法
        public bool MyValidateMethod(object value)
        {
            // Accepts any value, including null.
            return true;
        }

        #endregion

        #region Constructor
        public FixedWindow()
        {
            // FindResource throws if "FixedWindowStyle" cannot be resolved, so construction fails
            // when the key is missing.
            this.InitializeStyle();

            // Template parts are looked up on Loaded rather than in the constructor because
            // FindName only finds them after the template has been applied.
            this.Loaded += (d, e) =>
            {
                this.InitializeEvent();
                if (this.Owner != null)
                {
                    this.Owner.Opacity = 0.6;
                }
            };
            // Sets the owner to full opacity rather than restoring a saved value, so an owner that
            // was already partly transparent ends up at 1.
            this.Closed += (d, e) =>
            {
                if (this.Owner != null)
                {
                    this.Owner.Opacity = 1;
                }
            };
        }
        #endregion

        #region private method

        private void InitializeEvent()
        {
            // FindName uses this window as the templated parent; a missing part gives null from
            // the "as" cast, and the next member access throws.
            ControlTemplate template = (ControlTemplate)this.FindResource("FixedWindowControlTemplate");
            Button minBtn = template.FindName("btnMin", this) as Button;
            minBtn.Style = TryFindResource("WindowMinButtonStyle") as Style;
            // The minimize and maximize buttons are collapsed here for every BaseWindowStyle, so
            // only the close button keeps the visibility the template gives it.
            minBtn.Visibility = Visibility.Collapsed;
            minBtn.Click += (d, e) =>
            {
                this.WindowState = WindowState.Minimized;
            };
            Button maxBtn = template.FindName("btnMax", this) as Button;
            maxBtn.Style = TryFindResource("WindowMaxButtonStyle") as Style;
            maxBtn.Visibility = Visibility.Collapsed;
            maxBtn.Click += (d, e) =>
            {
                this.WindowState = this.WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
                // The button style follows the new state: after a click from Normal, the window is
                // Maximized and the button takes "WindowDefaultButtonStyle"; a second click
                // returns to Normal and "WindowMaxButtonStyle".
                maxBtn.Style = this.WindowState == WindowState.Normal ? TryFindResource("WindowMaxButtonStyle") as Style : TryFindResource("WindowDefaultButtonStyle") as Style;
            };
            Button closeBtn = template.FindName("btnClose", this) as Button;
            closeBtn.Style = TryFindResource("WindowCloseButtonStyle") as Style;
            closeBtn.Click += (d, e) =>
            {
                this.Close();
            };
            if (this.BaseWindowStyle == WindowStyle.ToolWindow)
            {
                maxBtn.Visibility = Visibility.Collapsed;
                minBtn.Visibility = Visibility.Collapsed;
            }
            Border border = template.FindName("borderTitle", this) as Border;
            // DragMove is started from MouseMove while the left button is held, so a plain click
            // on the title border does not begin a drag.
            border.MouseMove += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };

        }

        private void InitializeStyle()
        {
            this.Style = (Style)this.FindResource("FixedWindowStyle");
        }
        #endregion
    }
}
