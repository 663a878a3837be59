using System.Collections.Generic;
using TelemetryClient.Contracts.Model;

namespace UiPath.Shared.Telemetry.Contracts;

/// <summary>
/// The telemetry of one activity run: the activity's type and package, how it ended, and the custom
/// data the activity set.
/// </summary>
internal class ExecutionOperation : TelemetryOperation, IActivityTelemetryData
{
    public ExecutionOperation(string name, string activityType, string activityPackage, string activityPackageVersion)
        : base(name, activityPackage)
    {
        ActivityType = activityType;
        ActivityPackage = activityPackage;
        ActivityPackageVersion = activityPackageVersion;
    }

    public string ActivityType { get; }

    public string ActivityPackage { get; }

    public string ActivityPackageVersion { get; }

    public bool Success { get; set; }

    /// <summary>The activity's own data: a whole object, or a dictionary of keyed values.</summary>
    public object CustomData { get; set; }

    /// <summary>Set when the run failed.</summary>
    public ActivityExceptionData ExceptionData { get; set; }

    public void SetCustomDataKey(string key, object value)
    {
        if (!(CustomData is IDictionary<string, object> data))
        {
            CustomData = data = new Dictionary<string, object>();
        }

        data[key] = value;
    }
}
