/*
 * Declares asynchronous creation of a solution builder for a path, not read-only by default.
 */
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder;


public interface ISolutionBuilderFactory
{
    Task<ISolutionBuilder> CreateAsync(string path, bool isReadOnly = false, CancellationToken cancellationToken = default);
}
