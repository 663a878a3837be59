/*
 * Reads project settings, either as a parsed enum or as a typed value with a fallback.
 */
using System.Activities;

namespace UiPath.Excel.Activities
{
    internal interface ISettingsReader
    {
        /// <summary>
        /// The struct constraint allows enum types; the result comes back through the out
        /// parameter, with a bool that reports success.
        /// </summary>
        bool TryReadProjectSettingEnumValue<TEnum>(string settingKey, out TEnum enumValue) where TEnum : struct;
        T GetSettingOrDefault<T>(string settingKey, T defaultValue);
    }
}
