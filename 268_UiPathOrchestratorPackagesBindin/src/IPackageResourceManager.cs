/*
 * Declares one asynchronous operation that stores a package's resources from its package metadata
 * and bindings metadata.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Packages.Bindings
{
    public interface IPackageResourceManager
    {
        Task SetPackageResourcesAsync(UiPackageMetadata packageMetadata, BindingsMetadata bindingsMetadata);
    }
}
