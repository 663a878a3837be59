/*
 * Carries a solution context, the key of one resource and the property values to write to it; the
 * handler returns the resulting configuration.
 */
using System.Collections.Generic;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record UpdateResourceConfigurationCommand(ISolutionContext Context, string ResourceKey)
    : ICommand<ResourceConfiguration>
{
    public List<ConfigurationProperty> Properties { get; set; } = [];
}
