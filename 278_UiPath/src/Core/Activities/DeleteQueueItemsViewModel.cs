/*
 * Design-time view model for deleting queue items. After the base class initializes, it numbers
 * the folder path, queue items, timeout and continue-on-error properties 1 to 4 so they appear in
 * that order.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    internal class DeleteQueueItemsViewModel : BaseOrchestratorClientActivityViewModel
    {
        public DesignInArgument<IEnumerable<QueueItem>> QueueItems { get; set; }
        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            var index = 1;
            FolderPath.OrderIndex = index++;
            QueueItems.OrderIndex = index++;
            TimeoutMS.OrderIndex = index++;

            ContinueOnError.OrderIndex = index++;
        }
    }
}
