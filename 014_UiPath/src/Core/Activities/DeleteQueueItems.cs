/*
 * Deletes a batch of queue items in one bulk Orchestrator call. ExecuteAsync reads the input and
 * returns early on an empty collection. DeleteQueueItemsAsync sends each item's row version and id
 * as one parameter set.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.Core.Activities.Utilities;
using UiPath.OrchestratorClient.Utilities;
using UiPath.Orchestrator.Client.Models;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core.Activities
{
    public class DeleteQueueItems : Orchestrator.BaseOrchestratorClientActivity
    {
        /// <summary>
        /// Names the configuration key from which the base class takes the service address.
        /// </summary>
        protected override string BaseUriKeyName => "QueuesSvcUrl";

        [Category("Input")]
        [RequiredArgument]
        public InArgument<IEnumerable<QueueItem>> QueueItems { get; set; }

        protected override async Task ExecuteAsync(OrchestratorActivitiesClient orchestratorClient, AsyncCodeActivityContext context, CancellationToken ct)
        {
            // If the argument resolves to null, this throws ArgumentValueNotSetException rather
            // than sending an empty request.
            IEnumerable<QueueItem> queueItems = QueueItems.GetIfNotNullOrEmpty(context, true) ?? throw new ArgumentValueNotSetException(nameof(QueueItems));
            if (!queueItems.Any())
                return;
            await DeleteQueueItemsAsync(orchestratorClient, queueItems, ct);
        }

        internal async Task DeleteQueueItemsAsync(OrchestratorActivitiesClient orchestratorClient, IEnumerable<QueueItem> items, CancellationToken ct)
        {
            // Each item is reduced to its RowVersion and Id, and ToArray walks the input once
            // before the call.
            var parameters = new DeleteBulkParameters(items.Select(item => new LongVersionedEntity(item.RowVersion, item.Id)).ToArray());
            await orchestratorClient.QueueItems.DeleteBulkWithHttpMessagesAsync(parameters, cancellationToken: ct);
        }
    }
}
