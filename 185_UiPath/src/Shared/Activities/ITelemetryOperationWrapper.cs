/*
 * Declares an operation wrapper that takes custom data, either as a whole or by key, and sends
 * with or without an exception, plus an interface that exposes such a wrapper.
 */
using System;

namespace UiPath.Shared.Activities
{
    internal interface ITelemetryOperationWrapper
    {
        void SendWithException(Exception ex);

        void Send();

        void SetCustomData(object value);

        void SetCustomDataKey(string key, object value);
    }

    internal interface IWithTelemetryOperation
    {
        ITelemetryOperationWrapper GetTelemetryOperation();
    }
}
