/*
 * Holds the request sent to the code-generation service: the existing code, a line and column for
 * inserting code, surrounding context and the user's request, with the endpoint taken from the
 * connection settings.
 */
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Models;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeGeneration.Models;

public class CodeGenerationRequestData : AutopilotRequest
{
    public string Code { get; set; }
    public InsertionLocation Location { get; set; }
    public string TypeDefinitions { get; set; }
    public string Variables { get; set; }
    public string UserRequest { get; set; }
    public string MethodName { get; set; }
    public string ClassName { get; set; }
    public List<ObjectModelDto> Objects { get; set; }
    public string CodeCompletionType { get; set; }
    public bool UseRefinedGoal { get; set; }
    public string TargetFramework { get; set; }
    /// <summary>
    /// Passes the configured code-generation URL through GetServiceUrl, so the request follows
    /// whichever online services the settings point to.
    /// </summary>
    public override string GetEndpointUrl(IOnlineServicesConnectionSettings settingsService) =>
        settingsService.GetServiceUrl(settingsService.OnlineServicesUrls.CodeGenerationUrl);

    public struct InsertionLocation
    {
        public InsertionLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        /// <summary>
        /// Leaves Line and Column at zero; init accessors allow setting them only in an object
        /// initializer.
        /// </summary>
        public InsertionLocation()
        {
        }

        public int Line { get; init; }
        public int Column { get; init; }
    }
}
