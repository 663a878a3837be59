using System;
using Newtonsoft.Json;

namespace UiPath.Shared.Telemetry.Contracts;

/// <summary>
/// What the telemetry of a failed activity run tells of its exception: the type and the result code,
/// not the message.
/// </summary>
internal class ActivityExceptionData
{
    public ActivityExceptionData(Exception exception)
    {
        Exception = exception;
        ExceptionType = exception?.GetType().FullName;
        HResult = exception?.HResult ?? 0;
    }

    [JsonIgnore]
    public Exception Exception { get; }

    public string ExceptionType { get; set; }

    public int HResult { get; set; }
}
