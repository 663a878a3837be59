/*
 * A result-less command carrying a solution context and bindings metadata.
 */
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Bindings;

public record BindingOverwritesValidationCommand(ISolutionContext Context, BindingsMetadata Bindings) : ICommand;
