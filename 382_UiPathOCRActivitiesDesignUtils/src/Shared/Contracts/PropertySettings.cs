using System;
using System.Activities;

namespace UiPath.Shared.Contracts;

/// <summary>
/// Project settings that the designer reads for the package's activities.
/// </summary>
internal static class PropertySettings
{
    /// <summary>
    /// Builds the contract of a named feature over the design API; set by the package's designer
    /// metadata when the studio hands it the API.
    /// </summary>
    public static Func<string, DesignerContract> ContractRetriever { get; set; }

    /// <summary>
    /// The project's settings of the package that holds the activity (stored under the package's
    /// assembly name); null when the studio has none or doesn't support settings.
    /// </summary>
    public static object GetProjectSettingsAtDesignTime(Activity activity)
    {
        var packageKey = activity.GetType().Assembly.GetName().Name;
        return ContractRetriever?.Invoke("SettingsV1")?
            .TryInvoke(c => c.UnSafe().Settings.TryGetValue(packageKey, out object settings) ? settings : null);
    }
}
