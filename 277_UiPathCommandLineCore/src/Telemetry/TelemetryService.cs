/*
 * Sends CLI telemetry through a client built from the assembly's embedded config. Construction
 * writes that config to a random temp file, reads it, builds the client and deletes the file.
 * Events are fire-and-forget with send errors swallowed, while operations are started and returned
 * for the caller to close, for example with Save.
 */
using System;
using System.IO;
using System.Reflection;
using TelemetryClient.Contracts;
using TelemetryClient.Contracts.Model;
using TelemetryClient.Implementations.Configuration;

namespace UiPath.CommandLine.Core.Telemetry
{
    public class TelemetryService : ITelemetryService, IServiceBase
    {
        private const string TagEvent = "Event";

        private readonly string _robotTelemetryContainer = "CLITelemetryContainer";
        internal static readonly string Assembly = typeof(TelemetryService).Assembly.GetName().Name;
        internal ITelemetryClient Client;

        public TelemetryService()
        {
            var reader = new ConfigurationReader();
            // GetRandomFileName only produces a name; the file is created when the resource is
            // appended to it.
            string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                TelemetryHelpers.GetTelemetryEmbeddedResourceFile(tempFile);
                var config = reader.Read(tempFile);
                Client = new TelemetryClientBuilder().WithConfig(config).Build();
            }
            finally
            {
                // Runs even if reading or building fails, and deleting a file that was never
                // created does not throw.
                File.Delete(tempFile);
            }
        }

        /// <summary>
        /// Without a name, the event is named from the payload type, so DeployEvent becomes
        /// Cli.Deploy.
        /// </summary>
        public void TrackEvent<T>(T data, string name = null)
        {
            TrackEventInternal(name ?? GetEventName(data), data, _robotTelemetryContainer);
        }

        public IOperation TrackOperation<T>(T data, string name = null)
        {
            return TrackOperationInternal(name ?? GetOperationName(data), data);
        }

        /// <summary>
        /// Unlike event names, no "Cli." prefix is added and no suffix is removed.
        /// </summary>
        private string GetOperationName<T>(T data)
        {
            return data.GetType().Name;
        }

        private IOperation TrackOperationInternal<T>(string name, T data)
        {
            return Client.StartOperation(new BasicOperation<T>(name, data, _robotTelemetryContainer));
        }

        private string GetEventName<T>(T data)
        {
            return GetEventName(data.GetType().Name);
        }

        private string GetEventName(string typeName)
        {
            return $"Cli.{(typeName.EndsWith(TagEvent) ? typeName.Remove(typeName.Length - TagEvent.Length) : typeName)}";
        }

        /// <summary>
        /// Any exception from sending is discarded, so a failed send does not reach the caller.
        /// </summary>
        private void TrackEventInternal<T>(string name, T data, string container = null)
        {
            try
            {
                SendEventInternal(name, data, container);
            }
            catch
            {
            }
        }

        private void SendEventInternal<T>(string name, T data, string container)
        {
            Client.TrackEvent(new BasicTelemetryEvent<T>(name, data, container));
        }
    }
}
