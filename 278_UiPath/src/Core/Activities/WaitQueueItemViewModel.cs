/*
 * Design-time view model for waiting on a queue item. It extends the shared queue view model with
 * polling, reference filtering and a QueueItem output. After base initialization it hides the
 * inherited QueueType and sets the designer order.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    internal class WaitQueueItemViewModel : BaseQueuesViewModel
    {
        public DesignInArgument<int> PollTimeMS { get; set; }

        public DesignProperty<ReferenceFilterStrategy> FilterStrategy { get; set; }

        public DesignInArgument<string> Reference { get; set; }

        public DesignOutArgument<QueueItem> Result { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            QueueType.IsVisible = false;

            // Post-increment numbers the properties in listed order, so FolderPath gets 1 and
            // Result gets 8.
            var order = 1;
            FolderPath.OrderIndex = order++;
            QueueName.OrderIndex = order++;
            PollTimeMS.OrderIndex = order++;
            FilterStrategy.OrderIndex = order++;
            Reference.OrderIndex = order++;
            TimeoutMS.OrderIndex = order++;
            ContinueOnError.OrderIndex = order++;
            Result.OrderIndex = order++;
        }
    }
}
