/*
 * Looks up the activity behind a designer ModelItem by its item type, through the activity loader
 * service of the item's editing context, and returns that activity's tooltip text for one-way WPF
 * binding.
 */
using System;
using System.Activities.Presentation.Model;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Data;
using UiPath.Studio.Plugin.Workflow.Autopilot.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Workflow.ProjectActivities.Processor.Models;

namespace UiPath.Studio.Plugin.Workflow.Converters;

public class AccessibilityHelpTextConverter: IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var modelItem = value as ModelItem;

        // A value that is not a ModelItem short-circuits this chain to null, and the converter
        // then returns an empty string.
        var activityLoader = modelItem?.GetEditingContext()
            .Services
            .GetService<IActivityLoaderService>();
        if (activityLoader == null) return string.Empty;

        var activityModelTask = Task.Run(() => activityLoader.SearchForActivityModel(new SearchActivityCriteria(modelItem.ItemType)));
        // Blocks the calling thread until the search finishes; a missing model or tooltip gives an
        // empty string.
        return activityModelTask.Result?.ToolTip ?? string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
