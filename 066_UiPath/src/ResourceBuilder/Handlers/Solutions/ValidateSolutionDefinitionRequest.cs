/*
 * Mediator request that carries a solution definition stream and expects a
 * ValidateSolutionDefinitionResponse in return.
 */
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public record ValidateSolutionDefinitionRequest(Stream SolutionFile) : IRequest<ValidateSolutionDefinitionResponse>;
