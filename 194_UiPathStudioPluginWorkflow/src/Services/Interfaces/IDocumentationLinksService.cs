/*
 * Contract to open or check a help link, with overloads taking either an activity type or an
 * activity model.
 */
using System;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IDocumentationLinksService
    {
        void OpenHelpLink(Type activityType);

        void OpenHelpLink(ActivityModel activityModel);

        bool HasHelpLink(Type activityType);

        bool HasHelpLink(ActivityModel activityModel);

    }
}
