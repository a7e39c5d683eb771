/*
 * Settings dialog that copies the language, exit behaviour, exit warning, auto-run and font
 * warning from SettingOption.ConfigInfo into its controls and, on submit, writes them back and
 * saves them with WriteConfig. Window_Loaded fills the language list before calling InitConfig,
 * because selecting the configured language needs the items in place.
 */
using System;
using System.Collections.Generic;
using Elrotix.Model.Enum.Base;

namespace Miredor.SoftWare.QH360.MyControl.Option
{
    /// <summary>
    /// 系统设置
    /// </summary>
    public partial class SystemOption : Miredor.SoftWare.WPF.Control.UserWindow.FixedWindow
    {

        public SystemOption()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public void InitConfig()
        {
            ComboBox_Language.SelectedValue = SettingOption.ConfigInfo.Language;
            // Any ExitType other than Minisize checks the Exit button, so exactly one exit option
            // is shown as selected.
            if (SettingOption.ConfigInfo.ExitType == BaseEnum.ExitType.Exit)
            {
                RadioButton_Exit.IsChecked = true;
            }
            else if(SettingOption.ConfigInfo.ExitType == BaseEnum.ExitType.Minisize)
            {
                RadioButton_Min.IsChecked = true;
            }
            else
            {
                RadioButton_Exit.IsChecked = true;
            }
            CheckBox_Warning.IsChecked = SettingOption.ConfigInfo.ExitWarning;
            // The auto-run box reflects the current auto-run link state rather than a value stored
            // in the config.
            CheckBox_AutoRun.IsChecked = LinkManager.Link.IsAutoRun();
            CheckBox_FontWarning.IsChecked = SettingOption.ConfigInfo.FontWarning;
        }

        private void Command_Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Command_Submit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The cast relies on a language being selected, which Window_Loaded ensures with
            // SelectedIndex 0.
            SettingOption.ConfigInfo.Language = (BaseEnum.Language)ComboBox_Language.SelectedValue;
            if (RadioButton_Exit.IsChecked.Value)
            {
                SettingOption.ConfigInfo.ExitType = BaseEnum.ExitType.Exit;
            }
            else if (RadioButton_Min.IsChecked.Value)
            {
                SettingOption.ConfigInfo.ExitType = BaseEnum.ExitType.Minisize;
            }
            // Auto-run is created or removed at once, independent of the config write below.
            LinkManager.Link.CreateAutoRun(CheckBox_AutoRun.IsChecked.Value);
            SettingOption.ConfigInfo.ExitWarning = CheckBox_Warning.IsChecked.Value;
            SettingOption.ConfigInfo.FontWarning = CheckBox_FontWarning.IsChecked.Value;
            // This assignment decides the saved exit type: Minisize when the minimize button is
            // checked, Exit otherwise, including when IsChecked is null.
            SettingOption.ConfigInfo.ExitType = Convert.ToBoolean(RadioButton_Min.IsChecked) ? BaseEnum.ExitType.Minisize : BaseEnum.ExitType.Exit;
            SettingOption.WriteConfig(SettingOption.ConfigInfo);
            Close();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            #region init item
            List<KeyValuePair<BaseEnum.Language, string>> ListLanguage = new List<KeyValuePair<BaseEnum.Language, string>>();
            // The list holds a single language, paired with its name for display.
            KeyValuePair<BaseEnum.Language, string> LanguageItem = new KeyValuePair<BaseEnum.Language, string>(BaseEnum.Language.简体中文, BaseEnum.Language.简体中文.ToString());
            ListLanguage.Add(LanguageItem);
            ComboBox_Language.ItemsSource = ListLanguage;
            ComboBox_Language.DisplayMemberPath = "Value";
            ComboBox_Language.SelectedValuePath = "Key";
            #endregion
            InitConfig();
            // Forces the only item to be selected, whatever InitConfig picked from the config.
            ComboBox_Language.SelectedIndex = 0;
        }
    }
}
