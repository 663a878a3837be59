/*
 * Adds packager options and an async setup step to project setup; in the implementation,
 * SetOptions configures the download service that SetupAsync uses.
 */
using UiPath.RemoteAgent.Packager.Models;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;

namespace UiPath.RemoteAgent.Packager.Services;

public interface IPackagerWebProjectSetupService : IProjectSetupService
{
    void SetOptions(PackagerOptions options);

    Task SetupAsync(IExecutionStartOptions startOptions, CancellationToken cancellationToken = default);
}
