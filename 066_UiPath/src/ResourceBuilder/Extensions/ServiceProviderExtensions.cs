/*
 * Minimal mediator dispatch: each call resolves the matching request or command handler from the
 * service provider, then awaits its HandleAsync with the given token. GetRequiredService throws
 * when no handler is registered for the exact generic types. The response-returning overloads need
 * explicit type arguments, since TResponse cannot be inferred from the arguments.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Extensions;

public static class ServiceProviderExtensions
{
    public static async Task<TResponse> SendRequestAsync<TRequest, TResponse>(
        this IServiceProvider serviceProvider, TRequest request, CancellationToken cancellationToken = default)
        where TRequest : IRequest<TResponse>
    {
        var handler = serviceProvider.GetRequiredService<IRequestHandler<TRequest, TResponse>>();
        return await handler.HandleAsync(request, cancellationToken);
    }

    public static async Task<TResponse> SendCommandAsync<TCommand, TResponse>(
        this IServiceProvider serviceProvider, TCommand request, CancellationToken cancellationToken = default)
        where TCommand : ICommand<TResponse>
    {
        var handler = serviceProvider.GetRequiredService<ICommandHandler<TCommand, TResponse>>();
        return await handler.HandleAsync(request, cancellationToken);
    }
    
    public static async Task SendCommandAsync<TCommand>(
        this IServiceProvider serviceProvider, TCommand request, CancellationToken cancellationToken = default)
        where TCommand : ICommand
    {
        var handler = serviceProvider.GetRequiredService<ICommandHandler<TCommand>>();
        await handler.HandleAsync(request, cancellationToken);
    }

}
