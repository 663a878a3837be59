/*
 * A request over a solution context and bindings metadata, answered with a dictionary of string
 * dictionaries.
 */
using System.Collections.Generic;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Bindings;

public record BindingOverwritesRequest(ISolutionContext Context, BindingsMetadata Bindings) :
    IRequest<Dictionary<string, Dictionary<string, string>>>;
