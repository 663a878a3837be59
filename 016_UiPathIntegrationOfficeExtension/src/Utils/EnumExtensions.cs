/*
 * Returns display text for an enum value: the first DescriptionAttribute on its field, or the
 * value's name when there is none.
 */
using System;
using System.ComponentModel;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum enumValue)
        {
            var fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
            // LocalizedDescriptionAttribute derives from DescriptionAttribute, so it is found
            // here, and its overridden Description is what gets returned.
            var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes == null || attributes.Length == 0)
            {
                return enumValue.ToString();
            }

            return attributes[0].Description;
        }
    }
}
