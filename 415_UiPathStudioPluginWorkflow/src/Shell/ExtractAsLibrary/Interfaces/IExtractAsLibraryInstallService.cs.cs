/*
 * Installs the published library package by name and version, returning success and the resulting
 * package description.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces
{
    internal interface IExtractAsLibraryInstallService
    {
        Task<(bool isExtracted, ProjectPackage updatedPackage)> InstallLibraryPackage(string packageName, string packageVersion);
    }
}
