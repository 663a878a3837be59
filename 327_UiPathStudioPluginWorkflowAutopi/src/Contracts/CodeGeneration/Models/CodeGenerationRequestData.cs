/*
 * Carries the inputs of a code generation request, such as the current code, the insertion point,
 * type definitions, variables and the user's request. It also tells the base request type which
 * online service URL to send them to.
 */
using Newtonsoft.Json;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeGeneration.Models;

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
    /// Turns the code generation URL from the connection settings into a full service URL through
    /// GetServiceUrl.
    /// </summary>
    public override string GetEndpointUrl(IOnlineServicesConnectionSettings settingsService)
    {
        return settingsService.GetServiceUrl(settingsService.OnlineServicesUrls.CodeGenerationUrl);
    }

    public struct InsertionLocation
    {
        /// <summary>
        /// Explicit parameterless constructor, so Line and Column stay 0, the same as
        /// default(InsertionLocation).
        /// </summary>
        public InsertionLocation() { }

        public InsertionLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; init; }
        public int Column { get; init; }
    }
}
