using System;
using TelemetryClient.Contracts.Model;
using UiPath.Service.Api;
using UiPath.Studio.Analytics.Contracts;

namespace UiPath.Studio.Analytics.Helpers
{
    /// <summary>
    /// An operation that is sent when its scope ends.
    /// </summary>
    public sealed class TelemetryOperationScope<TOperation> : IDisposable where TOperation : TelemetryOperation
    {
        private readonly ITelemetryProviderExtended _telemetryProvider;
        private bool _disposed;

        public TelemetryOperationScope(ITelemetryProviderExtended telemetryProvider, TOperation telemetryOperation)
        {
            _telemetryProvider = telemetryProvider;
            TelemetryOperation = telemetryOperation;
        }

        public TOperation TelemetryOperation { get; }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _telemetryProvider?.TrackEvent(TelemetryOperation);
        }
    }

    public static class TelemetryProviderExtensions
    {
        public static TelemetryOperationScope<TelemetryOperation> CreateTelemetryOperationScope(this ITelemetryProviderExtended telemetryProvider, string name)
            => new TelemetryOperationScope<TelemetryOperation>(telemetryProvider, new TelemetryOperation(name, TelemetryHelpers.StudioContainerName));

        /// <summary>The operation is created with its name as its only constructor argument.</summary>
        public static TelemetryOperationScope<TOperation> CreateTelemetryOperationScope<TOperation>(this ITelemetryProviderExtended telemetryProvider, string name)
            where TOperation : TelemetryOperation
            => new TelemetryOperationScope<TOperation>(telemetryProvider, (TOperation)Activator.CreateInstance(typeof(TOperation), name));

        /// <summary>As above for a provider that may not track operations: then the scope tracks nothing.</summary>
        public static TelemetryOperationScope<TelemetryOperation> CreateTelemetryOperationScope(this ITelemetryProvider telemetryProvider, string name)
            => CreateTelemetryOperationScope(telemetryProvider as ITelemetryProviderExtended, name);

        /// <summary>An operation of the type (named by the type when no name is given); see the overload above.</summary>
        public static TelemetryOperationScope<TOperation> CreateTelemetryOperationScope<TOperation>(this ITelemetryProvider telemetryProvider, string name = null)
            where TOperation : TelemetryOperation
            => CreateTelemetryOperationScope<TOperation>(telemetryProvider as ITelemetryProviderExtended, name);
    }
}
