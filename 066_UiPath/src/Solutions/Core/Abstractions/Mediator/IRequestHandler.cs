/*
 * Asynchronous handler contract; the constraint makes each request type fix its response type.
 */
namespace UiPath.Solutions.Core.Abstractions.Mediator;

public interface IRequestHandler<TRequest, TResponse>
    where TRequest : IRequest<TResponse>
{
    Task<TResponse> HandleAsync(TRequest request, CancellationToken cancellationToken = default);
}
