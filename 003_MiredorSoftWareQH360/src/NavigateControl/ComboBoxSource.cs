/*
 * Builds combo items for every FilterLabel value, each paired with the text that
 * GetAttachBinderData returns for it.
 */
using System;
using System.Collections.Generic;
using Elrotix.Common.Extensions;
using Elrotix.Model.Enum.Base;

namespace Miredor.SoftWare.QH360.NavigateControl
{
    /// <summary>
    /// 下拉框的数据源
    /// </summary>
    public static class ComboBoxSource
    {
        /// <summary>
        /// 搜索栏目：栏目和它的显示文字（目前只有简体中文）
        /// </summary>
        /// <param name="languageName">界面语言</param>
        /// <returns></returns>
        public static List<KeyValuePair<BaseEnum.FilterLabel, string>> LoadQH360FilterDataSource(string languageName)
        {
            List<KeyValuePair<BaseEnum.FilterLabel, string>> list = new List<KeyValuePair<BaseEnum.FilterLabel, string>>();
            // Enum.GetValues lists the values sorted by their numbers, so the combo follows that
            // order.
            foreach (BaseEnum.FilterLabel label in Enum.GetValues(typeof(BaseEnum.FilterLabel)))
            {
                list.Add(new KeyValuePair<BaseEnum.FilterLabel, string>(label, label.GetAttachBinderData()));
            }
            return list;
        }
    }
}
