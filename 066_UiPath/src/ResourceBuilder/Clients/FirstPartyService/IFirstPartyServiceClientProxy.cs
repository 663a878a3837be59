/*
 * Declares exporting project resources into one FpsSolutionResources, either from many identifiers
 * or from a single one.
 */
using UiPath.ResourceBuilder.Models.Internal;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

public interface IFirstPartyServiceClientProxy
{
    Task<FpsSolutionResources> ExportResourcesAsync(IEnumerable<ProjectResourceIdentifier> projectResourceIdentifiers, CancellationToken cancellationToken = default);

    Task<FpsSolutionResources> ExportResourcesAsync(ProjectResourceIdentifier projectResourceIdentifier, CancellationToken cancellationToken = default);
}
