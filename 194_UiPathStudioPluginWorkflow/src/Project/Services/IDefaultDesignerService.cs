/*
 * Contract for registering a designer for an activity type with its activity information, and for
 * getting a DesignerAttribute back for a type.
 */
using System.ComponentModel;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public interface IDefaultDesignerService
    {
        void RegisterDesigner(System.Type activityType, ActivityInformation activityInfo);
        DesignerAttribute GetOriginalDesigner(System.Type activityType);
    }
}
