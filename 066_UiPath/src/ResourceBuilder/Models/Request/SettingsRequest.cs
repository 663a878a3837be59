/*
 * Parameterless mediator request answered with a dictionary of objects keyed by string.
 */
using System.Collections.Generic;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Models.Request;

public class SettingsRequest : IRequest<Dictionary<string, object>>
{
}
