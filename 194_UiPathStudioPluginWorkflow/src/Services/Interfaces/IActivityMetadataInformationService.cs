/*
 * Contract that reads the display name, description and category path of an activity type, each as
 * a string.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IActivityMetadataInformationService
    {
        string GetDisplayName(Type activityType);

        string GetDescription(Type activityType);

        string GetCategoryPath(Type activityType);
    }
}
