/*
 * Parameterless mediator request answered with a sequence of PublishLocationDto items.
 */
using System.Collections.Generic;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Models.Request;

public record SolutionPublishLocationRequest : IRequest<IEnumerable<PublishLocationDto>>;
