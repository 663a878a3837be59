/*
 * Fetches one page of items from a named queue, filtered by optional criteria, as QueueItem
 * objects. ExecuteAsync reads the arguments and caps the page size. GetItemsAsync resolves the
 * queue name to its definition id and builds one OData clause per criterion. It joins the
 * non-empty clauses with "and", sends a single request, and converts each result, tagging it with
 * the queried queue name.
 */
using System;
using System.Linq;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Utilities;
using UiPath.OrchestratorClient.Utilities;

namespace UiPath.Core.Activities
{
    public class GetQueueItems : Orchestrator.BaseOrchestratorClientActivity<IEnumerable<QueueItem>>
    {
        public override string BaseUriKeyName => "QueuesSvcUrl";

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> QueueName { get; set; }

        [Category("Reference")]
        public InArgument<string> Reference { get; set; }

        [Category("Reference")]
        public ReferenceFilterStrategy FilterStrategy { get; set; }

        [Category("Options")]
        public QueueItemStates QueueItemStates { get; set; }

        [Category("Options")]
        public InArgument<DateTime?> From { get; set; }

        [Category("Options")]
        public InArgument<DateTime?> To { get; set; }

        [Category("Options")]
        public InArgument<int?> Priority { get; set; }

        [Category("Options")]
        public InArgument<int?> Duration { get; set; }

        [Category("Pagination")]
        public InArgument<int> Top { get; set; }

        [Category("Pagination")]
        public InArgument<int> Skip { get; set; }

        protected override async Task<IEnumerable<QueueItem>> ExecuteAsync(OrchestratorActivitiesClient orchestratorClient, AsyncCodeActivityContext context, CancellationToken ct)
        {
            string queueName = QueueName.GetIfNotNullOrEmpty(context, false) ?? throw new ArgumentValueNotSetException(nameof(QueueName));
            string reference = Reference.Get(context);
            // FilterStrategy and QueueItemStates are plain properties, not arguments, so they are
            // read without the context.
            var referenceFilterStrategy = FilterStrategy;
            var states = QueueItemStates;
            var from = From.Get(context);
            var to = To.Get(context);
            var priority = Priority.Get(context);
            var duration = Duration.Get(context);
            // Top falls back to 100 when not given and is then clamped, so 250 becomes 100 while
            // 20 stays 20.
            var top = Math.Min(context.GetValueOrDefault(Top, 100), 100);
            var skip = Skip.Get(context);
            return await GetItemsAsync(orchestratorClient, queueName, reference, referenceFilterStrategy, states, 
                from, to, priority, duration, top, skip, ct);
        }

        /// <summary>
        /// Takes any UiPathWebApi, so it can be called directly with a client and already-resolved
        /// values.
        /// </summary>
        internal async Task<IEnumerable<QueueItem>> GetItemsAsync(UiPathWebApi orchestratorClient, string queueName, string reference, 
            ReferenceFilterStrategy referenceFilterStrategy, QueueItemStates states, DateTime? from, DateTime? to, 
            int? priority, int? duration, int? top, int? skip, CancellationToken ct)
        {
            // The filter matches on the definition id, so the name must be looked up first.
            var queueDefId = await orchestratorClient.GetQueueDefinitionIdByName(queueName, ct);
            var queueFilter = $"QueueDefinitionId eq {queueDefId}";
            var statesFilter = string.Empty;
            var statusArray = QueueItemStatesToOrchestratorStatusArray(states);
            // If no state flags are set, the state clause is left out and items of all states
            // match.
            if (statusArray.Any())
            {
                // Each selected status becomes (Status eq 'N'), with N its integer value. They are
                // joined with "or" and wrapped in parentheses so the alternatives stay grouped
                // once combined with "and".
                statesFilter = string.Join(" or ", statusArray.Select(status => string.Format("(Status eq '{0}')", (int)status)));
                statesFilter = $"({statesFilter})";
            }
            // Both date bounds are inclusive: ge for From and le for To.
            var fromFilter = from.HasValue ? "CreationTime ge " + from.Value.ToOrchestratorTimestamp() : "";
            var toFilter = to.HasValue ? "CreationTime le " + to.Value.ToOrchestratorTimestamp() : "";
            var priorityFilter = priority.HasValue ? "Priority eq '" + priority.Value + "'" : "";
            // Matches only items whose previous attempts took strictly more seconds than Duration.
            var durationFilter = duration.HasValue ? $"SecondsInPreviousAttempts gt {duration.Value}" : "";
            var referenceFilter = "";
            // A null, empty or whitespace-only reference adds no clause, whatever the strategy.
            if (!string.IsNullOrWhiteSpace(reference))
            {
                // OData escapes a quote inside a string literal by doubling it, so O'Neil becomes
                // O''Neil.
                var escapedReference = reference.Replace("'", "''");
                switch (referenceFilterStrategy)
                {
                    case ReferenceFilterStrategy.StartsWith:
                        referenceFilter = $"startswith(Reference,'{escapedReference}')";
                        break;
                    case ReferenceFilterStrategy.Equals:
                        referenceFilter = $"Reference eq '{escapedReference}'";
                        break;
                    // Any other strategy value adds no reference clause.
                    default:
                        referenceFilter = "";
                        break;
                }
            }

            var filters = new[]
            {
                queueFilter,
                statesFilter,
                fromFilter,
                toFilter,
                priorityFilter,
                durationFilter,
                referenceFilter
            };

            // Empty clauses are dropped. queueFilter is always present, so the result reads like
            // "QueueDefinitionId eq 7 and Priority eq '2'".
            var values = string.Join(" and ", filters.Where(str => !string.IsNullOrWhiteSpace(str)));

            // The built string fills the filter position, and top and skip page the result. Only
            // this one page is returned.
            var queueItemDtos = (await orchestratorClient.QueueItems.GetQueueItemsWithHttpMessagesAsync(null, values, null, null,
                    top, skip, cancellationToken: ct)).Body.Value;

            var queueItems = new List<QueueItem>();
            foreach (var dto in queueItemDtos)
            {
                // Cancellation is checked before each conversion, so a large page can be abandoned
                // midway.
                ct.ThrowIfCancellationRequested();
                var queueItem = dto.ToQueueItem();
                // Each item is given the queue name that was queried.
                queueItem.QueueName = queueName;
                queueItems.Add(queueItem);
            }

            return queueItems;
        }

        /// <summary>
        /// Maps the flags value to status values. Because HasFlag is used, a combined value such as
        /// New|Failed yields both statuses.
        /// </summary>
        private IEnumerable<QueueItemStatus> QueueItemStatesToOrchestratorStatusArray(QueueItemStates statesFlags)
        {
            // Only these seven flags are mapped; any other bit in the value contributes nothing.
            var queryStates = new Dictionary<QueueItemStates, QueueItemStatus>
            {
                { QueueItemStates.New, QueueItemStatus.New },
                { QueueItemStates.InProgress, QueueItemStatus.InProgress },
                { QueueItemStates.Failed, QueueItemStatus.Failed},
                { QueueItemStates.Successful, QueueItemStatus.Successful},
                { QueueItemStates.Abandoned, QueueItemStatus.Abandoned},
                { QueueItemStates.Retried, QueueItemStatus.Retried},
                { QueueItemStates.Deleted, QueueItemStatus.Deleted},
            };

            return queryStates.Where(p => statesFlags.HasFlag(p.Key))
                .Select(p => p.Value)
                .ToArray();
        }
    }
}
