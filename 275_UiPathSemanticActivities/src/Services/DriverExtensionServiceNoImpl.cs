/*
 * Reports every extension type as not installed, returning an already completed task without
 * checking anything.
 */
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services;

internal class DriverExtensionServiceNoImpl : IDriverExtensionService
{
    public Task<ExtensionInstallationStatus> GetExtensionInstallationStatusAsync(ExtensionType type) => Task.FromResult(ExtensionInstallationStatus.NotInstalled);
}
