/*
 * Gives a RadGridView preset defaults and passes Ctrl+A, Ctrl+C, Ctrl+X, Ctrl+V and Ctrl+Delete on
 * to subscribers. For each gesture, the constructor looks up a command resource; when one is
 * found, a KeyBinding maps the keys to that command and a CommandBinding on this grid sends its
 * execution to a handler. The handler builds a RoutedKeyEventArgs that carries the same gesture
 * and calls the RoutedKeyEvent delegate directly. The event is a plain delegate field, so
 * subscribers are called in order with no tree routing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Miredor.SoftWare.WPF.Control
{
    /// <summary>
    /// Carries only the key gesture; neither constructor here sets RoutedEvent or Source.
    /// </summary>
    public class RoutedKeyEventArgs : RoutedEventArgs
    {
        //声明一个变量接收按组合按键
        private KeyGesture _Gesture;

        //定义属性，以便在这个类和类外都要用到这个属性
        public KeyGesture Gesture
        {
            get
            {
                return this._Gesture;
            }
            set
            {
                this._Gesture = value;
            }

        }

        //构造函数
        public RoutedKeyEventArgs()
            : base()
        { }
        /// <summary>
        /// The Executed handlers below use the parameterless constructor and then set Gesture
        /// instead.
        /// </summary>
        public RoutedKeyEventArgs(KeyGesture key)
            : base()
        {
            this._Gesture = key;
        }
    }


    public class ProGridView : RadGridView
    {
        #region 自定义路由事件

        //声明一个自定义的路由事件处理程序
        private RoutedKeyEventHandler _routedkeyevent;

        //自定义路由事件Event的增加和去除
        public event RoutedKeyEventHandler RoutedKeyEvent
        {
            add
            {
                _routedkeyevent += value;
            }
            remove
            {
                _routedkeyevent -= value;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ProGridView()
        {
            // Runs before the grid has a parent, so TryFindResource can only reach this element's
            // own resources, application resources and themes. A key that cannot be found there
            // leaves its gesture unbound.
            InitKeyEvent();
            

            // These defaults are set in the constructor, so attributes written on an instance in
            // XAML are applied afterwards and override them.
            this.IsSynchronizedWithCurrentItem = false;
            this.ScrollMode = Telerik.Windows.Controls.GridView.ScrollUpdateMode.RealTime;
            this.RowIndicatorVisibility = Visibility.Collapsed;
            this.ShowGroupPanel = false;
            this.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            this.RowHeight = 30;
            this.AutoGenerateColumns = false;
            this.CanUserInsertRows = false;
            this.FontWeight = System.Windows.FontWeights.Normal;
        }

        private void InitKeyEvent()
        {
            // Each resource is cast with "as RoutedUICommand", so a resource of any other type
            // gives null and that gesture is skipped.
            RoutedCommand lc_Plus = TryFindResource("CtrlA") as RoutedUICommand;
            RoutedCommand lc_CtrlC = TryFindResource("CtrlC") as RoutedUICommand;
            RoutedCommand lc_CtrlX = TryFindResource("CtrlX") as RoutedUICommand;
            RoutedCommand lc_CtrlV = TryFindResource("CtrlV") as RoutedUICommand;
            RoutedCommand lc_CtrlDelete = TryFindResource("Delete") as RoutedUICommand;

            if (lc_Plus != null)
            {
                KeyBinding lc_testkey = new KeyBinding();
                lc_testkey.Key = Key.A;
                lc_testkey.Modifiers = ModifierKeys.Control;
                // KeyBinding matches on Gesture; Key and Modifiers are set to the same values, so
                // they agree with it.
                lc_testkey.Gesture = new KeyGesture(Key.A, ModifierKeys.Control);
                lc_testkey.Command = lc_Plus;

                // The CommandBinding has to sit on this grid for the command raised by the
                // KeyBinding to reach the Executed handler.
                CommandBinding ltest_cd = new CommandBinding();
                ltest_cd.Command = lc_Plus;
                ltest_cd.CanExecute += new CanExecuteRoutedEventHandler(CommandBinding_CanExecute);
                ltest_cd.Executed += new ExecutedRoutedEventHandler(CtrlA_Executed);

                this.InputBindings.Add(lc_testkey);
                this.CommandBindings.Add(ltest_cd);
            }


            if (lc_CtrlC != null)
            {
                KeyBinding ltest_ck = new KeyBinding();
                ltest_ck.Key = Key.C;
                ltest_ck.Modifiers = ModifierKeys.Control;
                ltest_ck.Gesture = new KeyGesture(Key.C, ModifierKeys.Control);
                ltest_ck.Command = lc_CtrlC;

                CommandBinding ltest_cd = new CommandBinding();
                ltest_cd.Command = lc_CtrlC;
                ltest_cd.CanExecute += new CanExecuteRoutedEventHandler(CommandBinding_CanExecute);
                ltest_cd.Executed += new ExecutedRoutedEventHandler(CtrlC_Executed);

                this.InputBindings.Add(ltest_ck);
                this.CommandBindings.Add(ltest_cd);
            }

            if (lc_CtrlX != null)
            {
                KeyBinding ltest_ck = new KeyBinding();
                ltest_ck.Key = Key.X;
                ltest_ck.Modifiers = ModifierKeys.Control;
                ltest_ck.Gesture = new KeyGesture(Key.X, ModifierKeys.Control);
                ltest_ck.Command = lc_CtrlX;

                CommandBinding ltest_cd = new CommandBinding();
                ltest_cd.Command = lc_CtrlX;
                ltest_cd.CanExecute += new CanExecuteRoutedEventHandler(CommandBinding_CanExecute);
                ltest_cd.Executed += new ExecutedRoutedEventHandler(CtrlX_Executed);

                this.InputBindings.Add(ltest_ck);
                this.CommandBindings.Add(ltest_cd);
            }

            if (lc_CtrlV != null)
            {
                KeyBinding ltest_ck = new KeyBinding();
                ltest_ck.Key = Key.V;
                ltest_ck.Modifiers = ModifierKeys.Control;
                ltest_ck.Gesture = new KeyGesture(Key.V, ModifierKeys.Control);
                ltest_ck.Command = lc_CtrlV;

                CommandBinding ltest_cd = new CommandBinding();
                ltest_cd.Command = lc_CtrlV;
                ltest_cd.CanExecute += new CanExecuteRoutedEventHandler(CommandBinding_CanExecute);
                ltest_cd.Executed += new ExecutedRoutedEventHandler(CtrlV_Executed);

                this.InputBindings.Add(ltest_ck);
                this.CommandBindings.Add(ltest_cd);
            }

            if (lc_CtrlDelete != null)
            {
                KeyBinding ltest_ck = new KeyBinding();
                ltest_ck.Key = Key.Delete;
                // The "Delete" resource is bound to Ctrl+Delete, not plain Delete.
                ltest_ck.Modifiers = ModifierKeys.Control;
                ltest_ck.Gesture = new KeyGesture(Key.Delete, ModifierKeys.Control);
                ltest_ck.Command = lc_CtrlDelete;

                CommandBinding ltest_cd = new CommandBinding();
                ltest_cd.Command = lc_CtrlDelete;
                ltest_cd.CanExecute += new CanExecuteRoutedEventHandler(CommandBinding_CanExecute);
                ltest_cd.Executed += new ExecutedRoutedEventHandler(Delete_Executed);

                this.InputBindings.Add(ltest_ck);
                this.CommandBindings.Add(ltest_cd);
            }

        }
        #endregion

        #region 复制粘贴功能方法
        /// <summary>
        /// 复制,粘贴的方法起初在HdataTable中定义的，但是，我们在运行过程中发现想让所有控件都可以使用
        /// 刷选框，这时，需要在所有控件中都调用这组键我们要在DataGrid中书写这组方法，是写一次，所有控
        /// 价都可以用到筛选框的功能
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reporting true for every command keeps all bound gestures enabled at all times.
            e.CanExecute = true;
        }


        private void CtrlA_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Sender is the element that holds the CommandBinding, here the grid. The
            // ExecutedRoutedEventArgs is not passed on; subscribers get only the gesture.
            if (_routedkeyevent!=null)
            {
                RoutedKeyEventArgs lrke = new RoutedKeyEventArgs();
                lrke.Gesture = new KeyGesture(Key.A, ModifierKeys.Control);
                _routedkeyevent(sender, lrke);
            }
        }


        private void CtrlC_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_routedkeyevent != null)
            {
                RoutedKeyEventArgs lrke = new RoutedKeyEventArgs();
                lrke.Gesture = new KeyGesture(Key.C, ModifierKeys.Control);
                _routedkeyevent(sender, lrke);
            }
        }

        private void CtrlX_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_routedkeyevent != null)
            {
                RoutedKeyEventArgs lrke = new RoutedKeyEventArgs();
                lrke.Gesture = new KeyGesture(Key.X, ModifierKeys.Control);
                _routedkeyevent(sender, lrke);
            }
        }

        private void CtrlV_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_routedkeyevent != null)
            {
                RoutedKeyEventArgs lrke = new RoutedKeyEventArgs();
                lrke.Gesture = new KeyGesture(Key.V, ModifierKeys.Control);
                _routedkeyevent(sender, lrke);
            }
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_routedkeyevent != null)
            {
                RoutedKeyEventArgs lrke = new RoutedKeyEventArgs();
                // The gesture reported is Ctrl+Delete, the same gesture the key binding uses.
                lrke.Gesture = new KeyGesture(Key.Delete, ModifierKeys.Control);
                _routedkeyevent(sender, lrke);
            }
        }
        #endregion
    }
}
