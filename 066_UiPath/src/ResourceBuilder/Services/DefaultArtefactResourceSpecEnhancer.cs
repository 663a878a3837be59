/*
 * Supplies a do-nothing implementation of the resource spec enhancer, which leaves the spec and
 * the property metadata unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services;

/// <summary>
/// Default no-op enhancer.
/// </summary>
public class DefaultArtefactResourceSpecEnhancer : IArtifactResourceSpecEnhancer
{
    /// <inheritdoc />
    public Task EnhanceSpecAsync(ISolutionContext context, ResourceDefinition resource, Dictionary<string, ResourcePropertyMetadata> propertiesMetadata, Dictionary<string, object> spec, CancellationToken cancellationToken = default)
    {
        // Completes at once without reading any argument, and the cancellation token is ignored.
        return Task.CompletedTask;
    }
}
