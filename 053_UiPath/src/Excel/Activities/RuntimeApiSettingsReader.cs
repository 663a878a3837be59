/*
 * Exposes the executor runtime's settings through ISettingsReader, so settings logic can run
 * against the runtime. GetSettingOrDefault returns defaultValue whenever the runtime's TryGetValue
 * fails for the key.
 */
using UiPath.Robot.Activities.Api;

namespace UiPath.Excel.Activities;

internal sealed class RuntimeApiSettingsReader : ISettingsReader
{
    private readonly IExecutorRuntime _executorRuntime;

    public RuntimeApiSettingsReader(IExecutorRuntime executorRuntime)
    {
        _executorRuntime = executorRuntime;
    }

    public T GetSettingOrDefault<T>(string settingKey, T defaultValue)
    {
        if (_executorRuntime.Settings.TryGetValue(settingKey, out T result))
        {
            return result;
        }

        return defaultValue;
    }

    /// <summary>
    /// The out value is whatever TryGetValue leaves, so callers should read it only when true is
    /// returned.
    /// </summary>
    public bool TryReadProjectSettingEnumValue<TEnum>(string settingKey, out TEnum enumValue) where TEnum : struct
    {
        return _executorRuntime.Settings.TryGetValue(settingKey, out enumValue);
    }
}
