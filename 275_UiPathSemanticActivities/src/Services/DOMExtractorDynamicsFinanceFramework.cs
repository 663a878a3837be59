/*
 * Provides a Dynamics Finance extractor that reports ControlsAndAnchors support but leaves the
 * cache as it is: UpdateElementsAsync completes at once without reading or changing any element,
 * and table extraction throws NotSupportedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;

using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services;

internal class DOMExtractorDynamicsFinanceFramework : IDOMExtractorFramework
{
    private readonly IServerConfigurationService _serverConfigurationService;

    public DOMExtractorDynamicsFinanceFramework(IServerConfigurationService serverConfigurationService)
    {
        _serverConfigurationService = serverConfigurationService;
    }

    public DOMExtractorFrameworkFeatures GetFeatures() => DOMExtractorFrameworkFeatures.ControlsAndAnchors;

    /// <summary>
    /// Returns an already completed task, so awaiting callers continue at once and every element
    /// keeps whatever type it had before this framework ran.
    /// </summary>
    public Task UpdateElementsAsync(DOMCache cache, CancellationToken token)
    {
        return Task.CompletedTask;
    }

    public Task ExtractTablesAsync(DOMCache cache, bool isSource, CancellationToken token)
    {
        throw new NotSupportedException();
    }
}
