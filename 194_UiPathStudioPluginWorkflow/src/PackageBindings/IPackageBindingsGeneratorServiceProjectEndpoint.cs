/*
 * IPC endpoint contract, including the shared handshake, that generates package bindings models
 * for the whole project, for the active document, or for a document at a path. The project-wide
 * call returns a dictionary keyed by string, with each value being a sequence of bindings models.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings.Models;

namespace UiPath.Studio.Plugin.Workflow.PackageBindings
{
    public interface IPackageBindingsGeneratorServiceProjectEndpoint : IIpcHandshake
    {
        Task<Dictionary<string, IEnumerable<PackageBindingsJsonModel>>> GenerateProjectPackageBindingsAsync();

        Task<IEnumerable<PackageBindingsJsonModel>> GenerateActiveDocumentPackageBindingsAsync();

        Task<IEnumerable<PackageBindingsJsonModel>> GeneratePackageBindingsForDocumentAsync(string path);
    }
}
