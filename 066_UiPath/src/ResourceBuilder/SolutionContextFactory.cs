using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder;

/// <inheritdoc />
public sealed class SolutionContextFactory : ISolutionContextFactory
{
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionContextFactory"/> class.
    /// </summary>
    /// <param name="serviceProvider">Service provider used to resolve the solution definition factory.</param>
    public SolutionContextFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <inheritdoc />
    public async Task<ISolutionContext> CreateAsync(string path, bool isReadOnly = false, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);

        // The definition factory is resolved per call, so each context gets the provider the
        // factory returns at that time.
        var definitionFactory = _serviceProvider.GetRequiredService<ISolutionDefinitionFactory>();
        var definitionProvider = await definitionFactory.GetProviderAsync(cancellationToken);

        // The context only stores the provider; nothing is read until it is loaded.
        return new SolutionContext(path, isReadOnly, definitionProvider);
    }
}
