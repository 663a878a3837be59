/*
 * Converts between Orchestrator queue DTOs and the library's queue types.
 * GetQueueDefinitionIdByName resolves a queue name to its definition Id through a filtered query.
 * ToQueueItem builds a QueueItem using the status, priority and processing-exception mappers below
 * and parses the item's JSON SpecificData. Missing DTO values get defaults: New status, Low
 * priority, zero counters and an empty Guid.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Core;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;
using Microsoft.Rest;
using UiPath.Core.Activities.Properties;

namespace UiPath.OrchestratorClient.Utilities
{
    public static class QueueExtensionMethods
    {
        /// <summary>
        ///     Gets a QueueDefinition Id based on the queue name
        /// </summary>
        public static async Task<long> GetQueueDefinitionIdByName(this UiPathWebApi orchestratorClient, string queueName, CancellationToken ct)
        {
            //Get the queue.
            if (string.IsNullOrWhiteSpace(queueName))
                throw new ArgumentException(nameof(queueName));

            // The filter doubles single quotes to escape the OData literal, and only Id and Name
            // are selected.
            var queueDevResponse = await orchestratorClient.QueueDefinitions.GetQueueDefinitionsWithHttpMessagesAsync(null, 
                $"Name eq '{queueName.Replace("'", "''")}'", "Id, Name", null, null, null, null, null, ct);

            // First throws InvalidOperationException when no name matches, ignoring case, so the
            // check below only handles a matched definition with no Id.
            var queueDef = queueDevResponse.Body.Value.First(q => string.Equals(q.Name, queueName, StringComparison.OrdinalIgnoreCase));
            if (queueDef?.Id != null)
                return queueDef.Id.Value;

            throw new ArgumentException(string.Format(Resources.InvalidResultFor, nameof(queueName)));
        }
        


        /// <summary>
        ///     Returns the decsription of the dto that can be read by all the application
        /// </summary>
        public static QueueItem ToQueueItem(this QueueItemDto itemDto)
        {
            // AssignedTo is always null. LastProcessingOn keeps StartProcessing as text, while
            // StartTransactionTime keeps the same moment as a value.
            var item = new QueueItem()
            {
                 AssignedTo = null,
                 Status = (itemDto.Status != null) ? itemDto.Status.Value.ToQueueItemStatus() : QueueItemStatus.New,
                 LastProcessingOn = itemDto.StartProcessing?.ToString(),
                 RetryNo = itemDto.RetryNumber ?? 0,
                 Id = itemDto.Id,
                 ItemKey = itemDto.Key ?? Guid.Empty,
                 QueueDefinitionId = itemDto.QueueDefinitionId ?? 0,
                 Reference = itemDto.Reference,
                 RowVersion = itemDto.RowVersion,
                 ProcessingException = itemDto.ProcessingException?.ToQueueItemProcessingException(),
                 Priority = itemDto.Priority?.ToQueueItemPriority() ?? QueueItemPriority.Low,
                 StartTransactionTime = itemDto?.StartProcessing,
                 ReviewStatus = itemDto.ReviewStatus?.ToString(),
                 Progress = itemDto.Progress
            };

            try
            {
                // SpecificData must be a JSON object of objects, and only the "DynamicProperties"
                // entry is kept. For example, {"DynamicProperties":{"a":1}} yields SpecificContent
                // with key "a". Null or malformed data, or a missing key, throws, and the catch
                // below leaves SpecificContent unset.
                var dynValueDic = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, Object>>>(itemDto.SpecificData);
                item.SpecificContent = dynValueDic["DynamicProperties"];


            }
            catch (Exception)
            {
                //specific content needs to be dynamic, as a standard type does not exist
            }

            return item;
        }

        /// <summary>
        ///     Maps an Orchestrator priority to a QueueItemPriority
        /// </summary>
        public static QueueItemPriority ToQueueItemPriority(this QueueItemDtoPriority priority)
        {
            // Maps each priority to the same-named value; any unlisted value becomes Low.
            switch (priority)
            {
                case QueueItemDtoPriority.High:
                    return QueueItemPriority.High;
                case QueueItemDtoPriority.Normal:
                    return QueueItemPriority.Normal;
                case QueueItemDtoPriority.Low:
                    return QueueItemPriority.Low;
                default:
                    return QueueItemPriority.Low;
            }
        }

        /// <summary>
        ///     Maps Orchestrator QueueItem prcoessing exceptions to their library counter part
        /// </summary>
        public static ProcessingException ToQueueItemProcessingException(this ProcessingExceptionDto exception)
        {
            return new ProcessingException
            {
                Reason = exception.Reason,
                Details = exception.Details,
                Type = (exception.Type == ProcessingExceptionDtoType.ApplicationException) ? ProcessingExceptionType.ApplicationError : ProcessingExceptionType.BusinessError,
                AssociatedImageFilePath = exception.AssociatedImageFilePath,
                Id = exception.Id ?? 0
            };
        }


        /// <summary>
        ///     Maps an orchestrator Queue Item status to its library counter part
        /// </summary>
        public static QueueItemStatus ToQueueItemStatus(this QueueItemDtoStatus status)
        {
            // Maps each status to the same-named value; any unlisted value becomes New.
            switch (status)
            {
                case QueueItemDtoStatus.Abandoned:
                    return QueueItemStatus.Abandoned;
                case QueueItemDtoStatus.Deferred:
                    return QueueItemStatus.Deferred;
                case QueueItemDtoStatus.Failed:
                    return QueueItemStatus.Failed;
                case QueueItemDtoStatus.InProgress:
                    return QueueItemStatus.InProgress;
                case QueueItemDtoStatus.New:
                    return QueueItemStatus.New;
                case QueueItemDtoStatus.Retried:
                    return QueueItemStatus.Retried;
                case QueueItemDtoStatus.Successful:
                    return QueueItemStatus.Successful;
                default:
                    return QueueItemStatus.New;
            }
        }
    }
}
