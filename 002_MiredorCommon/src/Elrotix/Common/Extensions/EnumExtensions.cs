/*
 * Gives enum values a display text taken from their Description attribute, and adds a lenient int
 * conversion for any object.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Elrotix.Common.Extensions
{
    /// <summary>
    /// 枚举的显示文字
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// 取成员上的 Description 文字，没有时取成员名
        /// </summary>
        public static string GetAttachBinderData(this Enum value)
        {
            // A value with no matching field, such as (EBiddingStatus)99, has ToString "99" and
            // returns that. EBiddingStatus.LocalPause returns 本地暂停, and a member without the
            // attribute returns its name.
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return value.ToString();
            }
            DescriptionAttribute attribute = field.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }

    /// <summary>
    /// 对象转换
    /// </summary>
    public static class ObjectExtensions
    {
        public static int ToInt(this object value)
        {
            // Same rules as MyConvert.ToInt: null or unparsable input gives 0.
            return MyConvert.ToInt(value);
        }
    }
}
