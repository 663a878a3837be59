using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Core.Activities;

internal class GetQueueItemViewModel : BaseQueuesViewModel
{
    public DesignOutArgument<QueueItem> TransactionItem { get; set; }
    public DesignProperty<ReferenceFilterStrategy> FilterStrategy { get; set; }
    public DesignInArgument<string> Reference { get; set; }

    public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
    {
        await base.InitializeAsync(activityProperties);

        QueueName.IsVisible = false;

        var i = 1;
        
        FolderPath.OrderIndex = i++;
        QueueType.OrderIndex = i++;
        FilterStrategy.OrderIndex = i++;
        Reference.OrderIndex = i++;
        TimeoutMS.OrderIndex = i++;
        ContinueOnError.OrderIndex = i++;
        TransactionItem.OrderIndex = i++;
    }
}
