/*
 * Exit-confirmation dialog that shows the saved exit preference when it loads. On submit it
 * reports exit or minimize through Result and State, and it saves the choice as the default when
 * the "don't warn again" box is ticked.
 */
using System.Windows;
using Elrotix.Model.Enum.Base;
using Miredor.SoftWare.WPF.Control.UserWindow;

namespace Miredor.SoftWare.QH360.MyControl.Option
{
    /// <summary>
    /// ExitMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ExitMessage : FixedWindow
    {

        public MessageBoxResult Result;
        public WindowState State;
        public ExitMessage()
        {
            // Cancel is the default, so closing the window any way other than choosing exit yields
            // Cancel.
            Result = MessageBoxResult.Cancel;
            InitializeComponent();
        }

        private void Command_Submit_Click(object sender, RoutedEventArgs e)
        {
            // Only a ticked box persists the choice; ExitType is left unchanged if neither radio
            // button is checked.
            if (CheckBox_NextWarning.IsChecked == true)
            {
                SettingOption.ConfigInfo.ExitWarning = false;
                if (RadioButton_Exit.IsChecked == true)
                {
                    SettingOption.ConfigInfo.ExitType = BaseEnum.ExitType.ExitApp;
                }
                else if (RadioButton_Min.IsChecked == true)
                {
                    SettingOption.ConfigInfo.ExitType = BaseEnum.ExitType.MinApp;
                }

                SettingOption.WriteConfig(SettingOption.ConfigInfo);
            }

            // State is set only for minimize; otherwise it keeps its default value,
            // WindowState.Normal.
            if (RadioButton_Min.IsChecked == true)
            {
                Result = MessageBoxResult.Cancel;
                State = WindowState.Minimized;
            }
            else if (RadioButton_Exit.IsChecked==true)
            {
                Result = MessageBoxResult.OK;
            }

            Close();
        }

        private void Command_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            Close();
        }

        private void FixedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox_NextWarning.IsChecked = !SettingOption.ConfigInfo.ExitWarning;
            // Any saved type other than ExitApp selects the minimize option.
            if (SettingOption.ConfigInfo.ExitType == BaseEnum.ExitType.ExitApp)
            {
                RadioButton_Exit.IsChecked = true;
            }
            else
            {
                RadioButton_Min.IsChecked = true;
            }
        }


    }
}
