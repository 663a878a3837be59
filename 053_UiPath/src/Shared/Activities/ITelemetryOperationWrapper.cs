/*
 * Wraps a telemetry operation: set custom data, then send, with or without an exception.
 */
using System;

namespace UiPath.Shared.Activities
{
    internal interface ITelemetryOperationWrapper
    {
        void SendWithException(Exception ex);
        void Send();
        /// <summary>
        /// Sets custom data without a key; SetCustomDataKey attaches data under a named key.
        /// </summary>
        void SetCustomData(object value);
        void SetCustomDataKey(string key, object value);
    }
}
