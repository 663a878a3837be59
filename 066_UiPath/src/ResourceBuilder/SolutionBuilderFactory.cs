/*
 * Creates a solution builder for a path in two steps. It first resolves the registered
 * ISolutionContextFactory from the service provider to open the solution context, then wraps that
 * context and the provider in a SolutionBuilder.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Solutions.Core.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder;

/// <inheritdoc />
public sealed class SolutionBuilderFactory : ISolutionBuilderFactory
{
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionBuilderFactory"/> class.
    /// </summary>
    /// <param name="serviceProvider"></param>
    public SolutionBuilderFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <inheritdoc />
    public async Task<ISolutionBuilder> CreateAsync(string path, bool isReadOnly = false, CancellationToken cancellationToken = default)
    {
        // Null, empty or whitespace paths throw before any service is resolved.
        ArgumentException.ThrowIfNullOrWhiteSpace(path);

        var solution = await _serviceProvider.GetRequiredService<ISolutionContextFactory>().CreateAsync(path, isReadOnly, cancellationToken);
        return new SolutionBuilder(_serviceProvider, solution);
    }
}
