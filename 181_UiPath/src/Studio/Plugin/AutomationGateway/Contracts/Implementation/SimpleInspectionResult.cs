/*
 * Settable implementations of the inspection result contracts: a duration, plus a typed Result in
 * the generic form.
 */
namespace UiPath.Studio.Plugin.AutomationGateway.Contracts.Implementation
{
    public class SimpleInspectionResult : IInspectionResult
    {
        public long Duration { get; set; }
    }

    public class SimpleInspectionResult<T> : SimpleInspectionResult, IInspectionResult<T>
    {
        public T Result { get; set; }
    }
}
