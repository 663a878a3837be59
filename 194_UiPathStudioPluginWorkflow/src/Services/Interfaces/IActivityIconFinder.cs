/*
 * Contract for finding a DrawingImage icon for an activity type, with a default icon built lazily
 * on first access of Value.
 */
using System;
using System.Windows.Media;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IActivityIconFinder
    {
        Lazy<DrawingImage> LazyDefaultActivityIcon { get; }

        DrawingImage FindActivityIcon(Type activityType);
    }
}
