/*
 * Design-time view model for adding a data table of items to a queue: it reuses the base queue
 * lookup, hides the queue-type selector and fixes the display order of its properties.
 */
using System.Activities.Presentation.Model;
using System.Activities.ViewModels.Attributes;
using System.Data;
using System.Threading.Tasks;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Core.Activities
{
    internal class BulkAddQueueItemsViewModel : BaseQueuesViewModel
    {
        public System.Activities.DesignViewModels.DesignInArgument<DataTable> QueueItemsDataTable { get; set; }

        public System.Activities.DesignViewModels.DesignProperty<BulkAddQueueItems.CommitTypeEnum> CommitType { get; set; }

        [IteratorName("Constraints", "currentConstraint")]
        public System.Activities.DesignViewModels.DesignOutArgument<DataTable> Result { get; set; }

        public override async ValueTask InitializeAsync(System.Collections.Generic.IEnumerable<System.Activities.DesignViewModels.DisplayPropertyValue>? activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            // Only QueueName is offered for picking the queue.
            QueueType.IsVisible = false;
            // Counting up from 1 gives FolderPath 1 through Result 7, which is the order the base
            // GetBrowsablePropertiesAsync sorts by.
            int num = 1;
            FolderPath.OrderIndex = num++;
            QueueName.OrderIndex = num++;
            QueueItemsDataTable.OrderIndex = num++;
            CommitType.OrderIndex = num++;
            TimeoutMS.OrderIndex = num++;
            ContinueOnError.OrderIndex = num++;
            Result.OrderIndex = num++;
        }
    }
}
