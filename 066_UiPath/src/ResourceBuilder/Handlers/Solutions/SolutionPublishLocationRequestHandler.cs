using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

/// <summary>
/// Handler for retrieving publish locations from the Automation Solutions service.
/// </summary>
public class SolutionPublishLocationRequestHandler : IRequestHandler<SolutionPublishLocationRequest, IEnumerable<PublishLocationDto>>
{
    private readonly IAutomationSolutionsClientProxy _clientProxy;
    private readonly ILogger<SolutionPublishLocationRequestHandler> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="SolutionPublishLocationRequestHandler"/> class.
    /// </summary>
    /// <param name="clientProxy">The automation solutions client proxy.</param>
    /// <param name="logger">The logger instance.</param>
    public SolutionPublishLocationRequestHandler(
        IAutomationSolutionsClientProxy clientProxy,
        ILogger<SolutionPublishLocationRequestHandler> logger)
    {
        _clientProxy = clientProxy;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<PublishLocationDto>> HandleAsync(SolutionPublishLocationRequest request,
        CancellationToken cancellationToken = default)
    {
        // The only job here is to log failures; every exception is rethrown unchanged.
        try
        {
            return await _clientProxy.PackagesGetPublishLocationsAsync(cancellationToken);
        }
        catch (Exception error)
        {
            _logger.LogError(error, "An unexpected error occurred while retrieving publish locations from Automation Solutions service.");
            // Rethrown with throw; so the original stack trace is kept for the caller.
            throw;
        }
    }
}
