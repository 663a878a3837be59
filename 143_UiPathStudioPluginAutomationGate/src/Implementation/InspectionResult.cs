/*
 * Each result contract gets two implementations, one deriving from MarshalByRefObject and one
 * plain, and each generic subclass adds the typed Result to its non-generic base.
 */
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

namespace UiPath.Studio.Plugin.AutomationGateway.Contracts.Implementation
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets callers in another application domain get a proxy
    /// instead of a copy.
    /// </summary>
    public class MarshallableInspectionResult : global::System.MarshalByRefObject, IInspectionResult
    {
        public long Duration { get; set; }
    }

    public class SimpleInspectionResult : IInspectionResult
    {
        public long Duration { get; set; }
    }

    public class MarshallableInspectionResult<T> : MarshallableInspectionResult, IInspectionResult<T>
    {
        public T Result { get; set; }
    }

    public class SimpleInspectionResult<T> : SimpleInspectionResult, IInspectionResult<T>
    {
        public T Result { get; set; }
    }
}
