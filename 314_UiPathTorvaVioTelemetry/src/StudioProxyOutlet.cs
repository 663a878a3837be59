/*
 * Forwards serialized telemetry to a proxy object taken from the workflow runtime. Initialize
 * stores the runtime statically; the constructor then finds the runtime's TelemetryProxy property
 * by reflection and reads the proxy once. Export serializes each operation or event with one
 * shared serializer and calls Send dynamically, tracing any failure as a warning.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using TelemetryClient.Contracts;
using TelemetryClient.Contracts.Outlets;
using TelemetryClient.Implementations.Serialization;
using UiPath.Activities.Contracts;

namespace UiPath.TorvaVio.Telemetry
{
    class StudioProxyOutlet : IOutlet
    {
        private static readonly TelemetrySerializer s_telemetrySerializer = new TelemetrySerializer();

        private static readonly object s_workflowRuntimeLock = new object();

        private static IWorkflowRuntime s_workflowRuntime = null;

        /// <summary>
        /// This uses a double-checked lock: the first non-null runtime is kept and later calls
        /// return early, while a null argument leaves the slot open for a later call.
        /// </summary>
        public static void Initialize(IWorkflowRuntime workflowRuntime)
        {
            if (s_workflowRuntime != null)
            {
                return;
            }
            lock (s_workflowRuntimeLock)
            {
                if (s_workflowRuntime != null)
                {
                    return;
                }
                s_workflowRuntime = workflowRuntime;
            }
        }

        private readonly PropertyInfo s_telemetryProxyProp;
        private readonly dynamic s_studioProxy;

        public StudioProxyOutlet(StudioProxyOutletConfiguration c)
        {
            // If IWorkflowRuntime has no public instance TelemetryProxy property, the lookup
            // yields null and Export does nothing.
            s_telemetryProxyProp = typeof(IWorkflowRuntime).GetProperty("TelemetryProxy", BindingFlags.Instance | BindingFlags.Public);
            if (s_telemetryProxyProp != null)
            {
                s_studioProxy = s_telemetryProxyProp.GetValue(s_workflowRuntime);
            }
        }

        public string Name => "StudioProxyOutlet";

        public Outlet<IOperation> PushOperation => Export;
        public Outlet<IEvent> PushEvent => Export;

        public void Export(ITelemetry telemetry)
        {
            if (s_telemetryProxyProp == null)
            {
                return;
            }

            // This throw sits outside the try, so unlike a send failure it reaches the caller.
            if (s_workflowRuntime == null)
            {
                throw new NotSupportedException("Cannot use studio telemetry proxy outlet without initializing WorkflowRuntime");
            }

            try
            {
                string serialized = s_telemetrySerializer.Serialize(telemetry);
                s_studioProxy.Send(serialized);
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Failed to send telemetry data. Error is {0}", e.ToString());
            }
        }
    }
}
