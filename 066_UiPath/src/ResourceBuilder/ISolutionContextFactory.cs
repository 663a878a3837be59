/*
 * Declares asynchronous creation of a solution context for a path, optionally read-only.
 */
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder;


public interface ISolutionContextFactory
{
    Task<ISolutionContext> CreateAsync(string path, bool isReadOnly = false, CancellationToken cancellationToken = default);
}
