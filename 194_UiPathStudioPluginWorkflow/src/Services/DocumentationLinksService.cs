using System;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Opens the help link of an activity: the one its type information gives (a library workflow's
    /// help link). An activity without one has no help link, and opening it does nothing.
    /// </summary>
    internal sealed class DocumentationLinksService : IDocumentationLinksService
    {
        private readonly Func<IActivityLoaderService> _activityLoaderServiceFactory;
        private readonly IUrlService _urlService;

        public DocumentationLinksService(Func<IActivityLoaderService> activityLoaderServiceFactory, IUrlService urlService)
        {
            _activityLoaderServiceFactory = activityLoaderServiceFactory;
            _urlService = urlService;
        }

        public bool HasHelpLink(Type activityType) => !string.IsNullOrWhiteSpace(GetHelpLink(activityType));

        public bool HasHelpLink(ActivityModel activityModel) => HasHelpLink(activityModel?.Type);

        public void OpenHelpLink(Type activityType)
        {
            var helpLink = GetHelpLink(activityType);
            if (!string.IsNullOrWhiteSpace(helpLink))
            {
                _urlService.OpenDocumentation(helpLink);
            }
        }

        public void OpenHelpLink(ActivityModel activityModel) => OpenHelpLink(activityModel?.Type);

        private string GetHelpLink(Type activityType) =>
            activityType == null ? null : _activityLoaderServiceFactory()?.GetActivityTypeInformation(activityType)?.HelpLink;
    }
}
