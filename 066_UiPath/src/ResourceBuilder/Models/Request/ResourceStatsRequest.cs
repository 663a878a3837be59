/*
 * Mediator request carrying a solution context, answered with a list of ResourceStats.
 */
using System.Collections.Generic;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Models.Request;

public record ResourceStatsRequest(ISolutionContext Context) : IRequest<List<ResourceStats>>;
