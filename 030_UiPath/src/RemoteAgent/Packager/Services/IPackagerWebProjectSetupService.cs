using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteDebugging.Agent.Services;

namespace UiPath.RemoteAgent.Packager.Services;

/// <summary>
/// Project setup that must receive PackagerOptions through SetOptions before SetupAsync is called.
/// </summary>
public interface IPackagerWebProjectSetupService : IProjectSetupService
{
    void SetOptions(PackagerOptions options);
}
