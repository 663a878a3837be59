/*
 * Carries a duration alone, or a duration plus a typed result in the sealed generic subclass.
 */
namespace UiPath.Studio.Plugin.AutomationGateway.Contracts
{
    public class InspectionResult
    {
        public long Duration { get; set; }
    }

    public sealed class InspectionResult<T> : InspectionResult
    {
        public T Result { get; set; }
    }
}
