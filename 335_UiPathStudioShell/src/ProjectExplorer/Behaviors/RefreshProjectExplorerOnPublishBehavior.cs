/*
 * Refreshes the project explorer each time a publish completes, once Attach has subscribed to the
 * publish events service. The project UI service is resolved through its factory at each event,
 * not when the behavior is constructed.
 */
using System;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ProjectPackager.Publish.Services.Interfaces;

namespace UiPath.Studio.Shell.ProjectExplorer.Behaviors;

public class RefreshProjectExplorerOnPublishBehavior
{
    private readonly Func<IProjectUIService> _projectUiService;
    private readonly IPublishEventsService _publishEventsService;

    public RefreshProjectExplorerOnPublishBehavior(IPublishEventsService publishEventsService,
        Func<IProjectUIService> projectUiService)
    {
        _publishEventsService = publishEventsService;
        _projectUiService = projectUiService;
    }

    public void Attach()
    {
        _publishEventsService.PublishCompleted += OnPublishCompleted;
    }

    private void OnPublishCompleted(object sender, PublishCompletedArgs e)
    {
        _projectUiService().Refresh(null);
    }
}
