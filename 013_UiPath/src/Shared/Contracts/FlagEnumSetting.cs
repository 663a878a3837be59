/*
 * Setting for picking several enum values at once; it stores the allowed names, the default names
 * and a display-text function.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared.Contracts
{
    internal class FlagEnumSetting<T>
        : Setting<T>,
          Contracts.IFlagEnumSetting
        where T : struct
    {
        public FlagEnumSetting(
            string key,
            string label,
            IEnumerable<T> defaultValues,
            Func<T, bool> filter = null,
            bool useLocalized = true,
            string description = null,
            bool isDesignTime = false)
            : base(key, label, default(T), description, isDesignTime)
        {
            Values = EnumHelper.GetValues(filter);
            // Each default is turned into its name, so { A, C } becomes ["A", "C"]; a null
            // argument leaves DefaultValues null.
            DefaultValues = defaultValues?.OfType<Enum>().Select(e => Enum.GetName(typeof(T), e)).ToArray();
            if (useLocalized)
            {
                GetDisplayName = EnumHelper.GetEnumDisplayName<T>;
            }
            else
            {
                GetDisplayName = (s) => s;
            }
        }

        public string[] Values { get; }

        public string[] DefaultValues { get; set; }

        public Func<string, string> GetDisplayName { get; }
    }
}
