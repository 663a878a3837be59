/*
 * Provides one shared telemetry service that passes events and operations to a static telemetry
 * client built from a fixed configuration. GetInstance registers the workflow runtime with
 * StudioProxyOutlet and then lazily creates the service under a lock. The configuration sends the
 * default container's events and operations to the studio proxy outlet.
 */
using System;
using System.Activities;
using System.Diagnostics;
using TelemetryClient.Contracts;
using TelemetryClient.Contracts.Model;
using UiPath.TorvaVio.Telemetry.Events;
using TelemetryClientBuilder = TelemetryClient.Implementations.Configuration.TelemetryClientBuilder;
using TelemetryClient.Implementations.Configuration.Model;
using UiPath.Activities.Contracts;

namespace UiPath.TorvaVio.Telemetry
{
    class TelemetryService : ITelemetryService
    {
        public const string CustomUrlReplacement = "custom";
        private const string ApplicationName = "UiPath.IntelligentOCR";

        private const string StudioProxyOutletName = "StudioProxyOutlet";
        private static readonly object s_telemetryServiceLock = new object();

        private static ITelemetryService s_telemetryService;
        
        /// <summary>
        /// The outlet's name and both container defaults use StudioProxyOutletName, and the
        /// container name equals the one the events use. These strings must stay equal for routing
        /// to line up.
        /// </summary>
        private static readonly TelemetryConfiguration s_defaultConfig = new TelemetryConfiguration
        {
            IsEnabled = true,
            ApplicationName = ApplicationName,
            Outlets = new System.Collections.Generic.List<OutletConfiguration> {
                new StudioProxyOutletConfiguration { Name = StudioProxyOutletName }
            },
            Containers = new System.Collections.Generic.List<TelemetryConfigurationContainer> {
                new TelemetryConfigurationContainer { Name = TelemetryConstants.DefaultContainer,
                    DefaultEventOutlet = StudioProxyOutletName, DefaultOperationOutlet = StudioProxyOutletName }
            }
        };

        private TelemetryService()
        {
            // A client already assigned to the static property is kept; only a null one is
            // replaced by a newly built client, which every caller then shares.
            TelemetryClient = TelemetryClient ?? new TelemetryClientBuilder()
                .WithConfig(s_defaultConfig)
                .Build();
        }
        
        public static ITelemetryService GetInstance(ActivityContext context)
        {
            if (s_telemetryService != null)
            {
                return s_telemetryService;
            }

            lock (s_telemetryServiceLock)
            {
                // The runtime is registered first because StudioProxyOutlet reads it in its
                // constructor. Once a non-null runtime is stored, later calls do nothing.
                StudioProxyOutlet.Initialize(context.GetExtension<IWorkflowRuntime>());

                return s_telemetryService ?? (s_telemetryService = new TelemetryService());
            }
        }
        
        internal static ITelemetryClient TelemetryClient { get; set; }

        public void TrackEvent(string eventName)
        {
            TelemetryClient.TrackEvent(new TelemetryEvent(eventName, TelemetryConstants.DefaultContainer));
        }

        public void TrackEvent(TelemetryEvent ev)
        {
            TelemetryClient.TrackEvent(ev);
        }

        public IOperation StartOperation(string operationName)
        {
            return StartOperation(new TelemetryOperation(operationName, TelemetryConstants.DefaultContainer));
        }
        
        public IOperation StartOperation(TelemetryOperation operation)
        {
            return TelemetryClient.StartOperation(operation);
        }

        public static string CleanUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            try
            {
                return new Uri(url).Host.Contains("uipath.com") ? url : CustomUrlReplacement;
            }
            catch (System.UriFormatException)
            {
                return CustomUrlReplacement;
            }
        }
    }
}
