/*
 * Asks for a solution's overwrites, answered with a SolutionOverwritesDto.
 */
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;

public record SolutionOverwritesRequest(ISolutionContext Context) :
    IRequest<SolutionOverwritesDto>;
