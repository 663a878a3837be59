/*
 * Enum-valued setting that works out the allowed enum names ahead of time, along with a function
 * that maps a name to its display text for a selector editor.
 */
using System;

namespace UiPath.Shared.Contracts
{
    internal class EnumSetting<T>
        : Setting<T>,
          Contracts.IEnumSetting
        where T : struct
    {
        public EnumSetting(
            string key,
            string label,
            T defaultValue,
            Func<T, bool> filter = null,
            bool useLocalized = true,
            string description = null,
            bool isDesignTime = false)
            : base(key, label, defaultValue, description, isDesignTime)
        {
            // A null filter keeps every name of T.
            Values = EnumHelper.GetValues(filter);
            if (useLocalized)
            {
                GetDisplayName = EnumHelper.GetEnumDisplayName<T>;
            }
            else
            {
                // Without localization, the display text is the raw enum name itself.
                GetDisplayName = (s) => s;
            }
        }

        public string[] Values { get; }

        public Func<string, string> GetDisplayName { get; }
    }
}
