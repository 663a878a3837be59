/*
 * Pairs each value of an enum with a localized label from the resource file, so enum values can be
 * listed and shown by their translated text. GetAll builds one entry per defined value of the
 * enum, all using the same key pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Agent.Properties;

namespace UiPath.Agent.Models
{
    public class DisplayedEnumEntry<TEnum> where TEnum : Enum
    {
        public TEnum EnumValue { get; }
        public string DisplayedValue { get; }

        public static IEnumerable<DisplayedEnumEntry<TEnum>> GetAll(string resourcesKeyFormat)
        {
            // ToArray builds the list once, so each resource lookup runs once rather than again on
            // every enumeration.
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Select(l => new DisplayedEnumEntry<TEnum>(l, resourcesKeyFormat)).ToArray();
        }

        public DisplayedEnumEntry(TEnum enumValue, string resourcesKeyFormat)
        {
            EnumValue = enumValue;
            // string.Format writes the enum's name into the key, for example "Theme_{0}" with Dark
            // gives "Theme_Dark", and that key is looked up in Resources.
            DisplayedValue = Resources.ResourceManager.GetString(string.Format(resourcesKeyFormat, enumValue));
        }

        public override string ToString()
        {
            return DisplayedValue;
        }
    }
}
