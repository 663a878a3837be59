/*
 * Designer view model for setting a queue transaction's status, built on the shared queue view
 * model. Initialization hides the queue name and fixes the on-screen order of the properties. Each
 * update runs the base handling first. Only when the queue type changes does it then load that
 * queue's definition and rebuild the Output and Analytics dictionaries from the definition's
 * output and analytics JSON schemas. The two schema fields carry the last applied schema from one
 * update to the next.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UiPath.Activities.System.Orchestrator.Helpers;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Core.Activities
{
    internal class SetTransactionStatusViewModel : BaseQueuesViewModel
    {
        /// <summary>
        /// Last schema applied to Output, passed back in on the next queue type change; null when
        /// the selected queue has no definition.
        /// </summary>
        private JsonSchemaSimplified? _outputDataJsonSchema;
        private JsonSchemaSimplified? _analyticsDataJsonSchema;

        public DesignInArgument<QueueItem> TransactionItem { get; set; }

        public DesignProperty<ProcessingStatus> Status { get; set; }

        public DesignProperty<Dictionary<string, InArgument>> Analytics { get; set; }

        public DesignProperty<Dictionary<string, InArgument>> Output { get; set; }

        public DesignInArgument<string> Details { get; set; }

        public DesignProperty<ErrorType> ErrorType { get; set; }

        public DesignInArgument<string> Reason { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            QueueName.IsVisible = false;

            // Indexes run from 1 to 11 in the listed order, so FolderPath comes first and
            // ContinueOnError last; a new property is placed by putting its line where it should
            // appear.
            var i = 1;
            FolderPath.OrderIndex = i++;
            TransactionItem.OrderIndex = i++;
            Status.OrderIndex = i++;
            QueueType.OrderIndex = i++;
            Analytics.OrderIndex = i++;
            Output.OrderIndex = i++;
            Details.OrderIndex = i++;
            ErrorType.OrderIndex = i++;
            Reason.OrderIndex = i++;
            TimeoutMS.OrderIndex = i++;
            ContinueOnError.OrderIndex = i++;
        }

        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            // Base handling runs first, so QueueType already holds the new value when the
            // definition is looked up below.
            var result = await base.UpdateAsync(propertyName, value);

            if (propertyName == nameof(QueueType))
            {
                try
                {
                    var queueDefinition = await GetQueueDefinitionByIdAsync(QueueType);
                    // With no definition, both cached schemas are dropped while Output and
                    // Analytics keep their current entries.
                    if (queueDefinition == null)
                    {
                        _outputDataJsonSchema = null;
                        _analyticsDataJsonSchema = null;
                        return result;
                    }
                    // Each call gets the dictionary, the new schema and the previously applied
                    // one, and its return value becomes the cache for the next change.
                    _outputDataJsonSchema = UpdateDictionaryItemFromSchema(Output, queueDefinition?.OutputDataJsonSchema, _outputDataJsonSchema);
                    _analyticsDataJsonSchema = UpdateDictionaryItemFromSchema(Analytics, queueDefinition?.AnalyticsDataJsonSchema, _analyticsDataJsonSchema);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }
    }
}
