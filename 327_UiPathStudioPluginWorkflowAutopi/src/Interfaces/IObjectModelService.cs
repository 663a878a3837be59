using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Interfaces;

/// <summary>
/// Gives the project's object definitions that the generation requests send along with the code or workflow to fix.
/// </summary>
public interface IObjectModelService
{
    Task<List<ObjectModelDto>> ExtractObjectDefinitions(CancellationToken ct, bool useTestManagementLibrary = false, bool includeOrchestrationObjects = true);
}
