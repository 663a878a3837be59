using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Handlers.Resources
{
    /// <summary>
    /// Command for synchronizing resource configuration based on overwrite existing in debug settings file.
    /// </summary>
    /// <param name="Context">The solution context.</param>
    /// <param name="ResourceKey">The resource key.</param>
    public record SyncResourceConfigurationBasedOnOverwriteCommand(ISolutionContext Context, string ResourceKey) : ICommand<ResourceConfiguration>;
}
