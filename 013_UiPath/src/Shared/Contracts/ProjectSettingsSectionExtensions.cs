/*
 * Shortcut methods that build a Setting, EnumSetting or FlagEnumSetting from plain arguments and
 * append it to a section in one call. Each kind comes in a runtime form and a design-time form.
 */
using System;

namespace UiPath.Shared.Contracts
{
    internal static class ProjectSettingsSectionExtensions
    {
        public static void Add<T>(this ProjectSettingsSection section, string key, string label, T defaultValue, string description = null)
        {
            // The design-time flag stays at its false default here.
            section.Add(new Setting<T>(key, label, defaultValue, description));
        }

        public static void AddDesignTime<T>(this ProjectSettingsSection section, string key, string label, T defaultValue, string description = null)
        {
            // Passes true for isDesignTime, which is the only difference from Add.
            section.Add(new Setting<T>(key, label, defaultValue, description, true));
        }

        public static void AddEnum<T>(
            this ProjectSettingsSection section,
            string key,
            string label,
            T defaultValue,
            Func<T, bool> filter = null,
            bool useLocalized = true,
            string description = null)
            where T : struct
        {
            // The EnumSetting constructor computes the enum names and the display text, and it
            // also throws if T is not an enum.
            section.Add(new EnumSetting<T>(key, label, defaultValue, filter, useLocalized, description));
        }

        public static void AddDesignTimeEnum<T>(
            this ProjectSettingsSection section,
            string key,
            string label,
            T defaultValue,
            Func<T, bool> filter = null,
            bool useLocalized = true,
            string description = null)
            where T : struct
        {
            // Same as AddEnum, but the setting is marked as design-time.
            section.Add(new EnumSetting<T>(key, label, defaultValue, filter, useLocalized, description, true));
        }

        public static void AddFlagEnum<T>(
            this ProjectSettingsSection section,
            string key,
            string label,
            T[] defaultValues,
            Func<T, bool> filter = null,
            bool useLocalized = true,
            string description = null)
            where T : struct
        {
            // defaultValues may be null, which leaves the setting without default names.
            section.Add(new FlagEnumSetting<T>(key, label, defaultValues, filter, useLocalized, description));
        }

        public static void AddDesignTimeFlagEnum<T>(
            this ProjectSettingsSection section,
            string key,
            string label,
            T[] defaultValues,
            Func<T, bool> filter = null,
            bool useLocalized = true,
            string description = null)
            where T : struct
        {
            // Design-time counterpart of AddFlagEnum.
            section.Add(new FlagEnumSetting<T>(key, label, defaultValues, filter, useLocalized, description, true));
        }
    }
}
