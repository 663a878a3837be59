/*
 * Produces an ISolutionDefinitionProvider asynchronously, so lookup can await work first.
 */
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Helpers;

public interface ISolutionDefinitionFactory
{
    Task<ISolutionDefinitionProvider> GetProviderAsync(CancellationToken cancellationToken);
}
