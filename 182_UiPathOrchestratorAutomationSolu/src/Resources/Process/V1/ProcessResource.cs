/*
 * Declares the Process resource for solutions: a SolutionResource holding a ProcessSpec, tagged
 * with the v1 API version and the Process kind.
 */
using UiPath.Orchestrator.AutomationSolutions.Core.Attributes;
using UiPath.Orchestrator.AutomationSolutions.Core.Enums;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;
using UiPath.Orchestrator.AutomationSolutions.Resources.Processes.V1;

namespace UiPath.Orchestrator.AutomationSolutions.Resources.Process.V1;

[Version("orchestrator.uipath.com/v1")]
[Kind(Kind.Process)]
public class ProcessResource : SolutionResource<ProcessSpec>
{
    public override Kind Kind => Kind.Process;

    /// <summary>
    /// Repeats the string in the Version attribute, so the two must be changed together.
    /// </summary>
    public override string ApiVersion => "orchestrator.uipath.com/v1";
}
