namespace UiPath.Studio.Plugin.Workflow.Common.Services
{
    /// <summary>
    /// Tells the user about problems met while a run is debugged.
    /// </summary>
    public interface IExecutionMessagingService
    {
        /// <summary>A breakpoint's condition could not be evaluated; the run pauses at it.</summary>
        void ShowConditionError(string condition, string error);
    }
}
