/*
 * Wraps a resource definition stream as a mediator request whose handler replies with a
 * ValidateResourceDefinitionResponse.
 */
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public record ValidateResourceDefinitionRequest(Stream ResourceFile) : IRequest<ValidateResourceDefinitionResponse>;
