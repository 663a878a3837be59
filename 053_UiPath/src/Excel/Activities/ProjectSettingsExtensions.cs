using System.Activities;
using System.Reflection;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Contracts;

namespace UiPath.Excel.Activities;

/// <summary>
/// Reads the running project's settings (Excel process, visibility and start options) through the
/// executor that runs the workflow; with no executor, every setting takes its default.
/// </summary>
internal static class ProjectSettingsExtensions
{
    public static T GetSettingOrDefault<T>(this ActivityContext context, string settingKey, T defaultValue)
    {
        var reader = GetSettingsReader(context);
        return reader == null ? defaultValue : reader.GetSettingOrDefault(settingKey, defaultValue);
    }

    /// <summary>
    /// Fills the activity's enum property when the workflow left it empty: from the project setting
    /// that its <see cref="ArgumentSettingAttribute"/> names, else from the attribute's default.
    /// </summary>
    public static void ApplyProjectSettingsToEnumProperty<TEnum>(this ActivityContext context, object activity, string propertyName)
        where TEnum : struct
        => context.ApplyProjectSettingsToEnumProperty<TEnum>(context, activity, propertyName);

    public static void ApplyProjectSettingsToEnumProperty<TEnum>(this ActivityContext context, ActivityContext settingsContext, object activity, string propertyName)
        where TEnum : struct
    {
        var property = activity.GetType().GetProperty(propertyName);
        var setting = property?.GetCustomAttribute<ArgumentSettingAttribute>();
        if (setting == null || property.GetValue(activity) != null)
        {
            return;
        }

        var reader = GetSettingsReader(settingsContext);
        if (reader != null && reader.TryReadProjectSettingEnumValue(ArgumentSettingAttribute.GetSettingsKey(setting.Section, setting.Key), out TEnum value))
        {
            property.SetValue(activity, value);
        }
        else if (setting.DefaultValue != null)
        {
            property.SetValue(activity, setting.DefaultValue);
        }
    }

    private static ISettingsReader GetSettingsReader(ActivityContext context)
    {
        var executor = context.GetExtension<IExecutorRuntime>();
        return executor == null ? null : new RuntimeApiSettingsReader(executor);
    }
}
