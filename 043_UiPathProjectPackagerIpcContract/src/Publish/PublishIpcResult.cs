/*
 * Publish outcome with a success flag, the packages, and an error message that defaults to null.
 */
using System.Collections.Generic;

namespace UiPath.ProjectPackager.IpcContracts.Publish;

public record PublishIpcResult(
    bool Succeeded,
    List<Common.IpcNugetPackage> Packages,
    string? ErrorMessage = null)
{
}
