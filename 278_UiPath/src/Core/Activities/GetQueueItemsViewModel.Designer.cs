using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;

namespace UiPath.Core.Activities;

internal class GetQueueItemsViewModel : BaseQueuesViewModel
{
    DataSource<int?> _priorityDataSource;

    public DesignInArgument<int?> Duration { get; set; }
    public DesignInArgument<DateTime?> From { get; set; }
    public DesignInArgument<int?> Priority { get; set; }
    public DesignProperty<QueueItemStates> QueueItemStates { get; set; }
    public DesignInArgument<DateTime?> To { get; set; }
    public DesignProperty<ReferenceFilterStrategy> FilterStrategy { get; set; }
    public DesignInArgument<string> Reference { get; set; }
    public DesignInArgument<int> Skip { get; set; }
    public DesignInArgument<int> Top { get; set; }
    public DesignOutArgument<IEnumerable<QueueItem>> Result { get; set; }

    public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
    {
        await base.InitializeAsync(activityProperties);

        ConfigurePriorityDataSource();
        Priority.DataSource = _priorityDataSource;
        Priority.Widget = new DefaultWidget { Type = "Dropdown", Metadata = new Dictionary<string, string>() };
        _priorityDataSource.Data = [.. System.Enum.GetValues<QueueItemPriority>().Select(p => (int?)p)];

        QueueType.IsVisible = false;
        Duration.Placeholder = UiPath_System_Activities.GetQueueItemsDurationPlaceholder;

        var i = 1;

        FolderPath.OrderIndex = i++;
        QueueName.OrderIndex = i++;
        Duration.OrderIndex = i++;
        From.OrderIndex = i++;
        To.OrderIndex = i++;
        Priority.OrderIndex = i++;
        QueueItemStates.OrderIndex = i++;
        FilterStrategy.OrderIndex = i++;
        Reference.OrderIndex = i++;
        Skip.OrderIndex = i++;
        Top.OrderIndex = i++;
        TimeoutMS.OrderIndex = i++;
        ContinueOnError.OrderIndex = i++;
        Result.OrderIndex = i++;
    }

    private void ConfigurePriorityDataSource()
    {
        _priorityDataSource = DataSourceBuilder<int?>
           .WithId(p => p == null ? "" : ((QueueItemPriority)p).ToString())
           .WithLabel(p => p == null ? "" : ((QueueItemPriority)p).ToString())
           .WithSingleItemConverter(p => ArgumentFactoryHelper.CreateLiteralArgument(p),
                p => p.TryGetInArgumentValue(out var v) ? v : (int?)null)
           .Build();
    }
}
