/*
 * Inspection results carry a duration, and the generic variant adds a typed result value.
 */
namespace UiPath.Studio.Plugin.AutomationGateway.Contracts
{
    public interface IInspectionResult
    {
        long Duration { get; set; }
    }

    public interface IInspectionResult<T> : IInspectionResult
    {
        T Result { get; set; }
    }
}
