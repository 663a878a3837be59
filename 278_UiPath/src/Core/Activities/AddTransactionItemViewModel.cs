/*
 * Design-time view model for adding a transaction item, built on the shared queues view model:
 * after base initialization it hides QueueName and sets a fixed display order for the remaining
 * properties.
 */
using System.Activities;
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;

namespace UiPath.Core.Activities
{
    internal class AddTransactionItemViewModel : BaseQueuesViewModel
    {
        public DesignOutArgument<QueueItem> TransactionItem { get; set; }
        public DesignInArgument<string> Reference { get; set; }
        public DesignProperty<Dictionary<string, InArgument>> TransactionInformation { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            QueueName.IsVisible = false;
            // Order follows the assignments: FolderPath 1, QueueType 2, TransactionItem 3,
            // Reference 4, TransactionInformation 5, TimeoutMS 6, ContinueOnError 7.
            int order = 1;
            FolderPath.OrderIndex = order++;
            QueueType.OrderIndex = order++;
            TransactionItem.OrderIndex = order++;
            Reference.OrderIndex = order++;
            TransactionInformation.OrderIndex = order++;
            TimeoutMS.OrderIndex = order++;
            ContinueOnError.OrderIndex = order++;
        }
    }
}
