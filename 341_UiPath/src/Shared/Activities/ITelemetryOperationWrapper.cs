/*
 * A telemetry operation that can carry custom data and is sent either plainly or with an
 * exception.
 */
using System;

namespace UiPath.Shared.Activities;

internal interface ITelemetryOperationWrapper
{
    void SendWithException(Exception ex);
    void Send();
    void SetCustomData(object value);
    void SetCustomDataKey(string key, object value);
}
