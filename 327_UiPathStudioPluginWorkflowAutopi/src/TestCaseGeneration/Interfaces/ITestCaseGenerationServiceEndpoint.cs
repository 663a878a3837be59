/*
 * Declares the two IPC endpoints for Autopilot test case generation. The project-side endpoint
 * takes part in the IPC handshake and reports availability asynchronously. The shell-side endpoint
 * reports availability synchronously and also accepts a response for an activity location.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Autopilot.TestCaseGeneration.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.TestCaseGeneration.Interfaces;

public interface ITestCaseGenerationServiceProjectEndpoint : IIpcHandshake
{
    Task<Void> GenerateAsync(AutopilotTestCaseGenerationOptions request, CancellationToken cancellationToken = default);
        
    Task<bool> IsAvailable { get; }
}

public interface ITestCaseGenerationServiceShellEndpoint
{
    Task<Void> GenerateAsync(AutopilotTestCaseGenerationOptions request, CancellationToken cancellationToken = default);
        
    Task<Void> AcceptResponse(string response, ActivityGlobalLocation location);

    bool IsAvailable { get; }
}
