namespace UiPath.Solutions.Core.Abstractions.Mediator;

/// <summary>
/// A request whose handler returns a TResponse.
/// </summary>
public interface IRequest<TResponse>
{
}
