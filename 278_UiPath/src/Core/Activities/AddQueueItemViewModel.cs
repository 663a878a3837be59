/*
 * Design-time view model for adding a queue item, built on the shared queues view model.
 * InitializeAsync lets the base initialize first, then hides QueueName and gives the properties a
 * fixed display order. When QueueType changes, UpdateAsync looks up that queue's definition and
 * rebuilds the ItemInformation entries from its specific-data JSON schema, keeping that schema
 * between updates.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.Activities.System.Orchestrator.Helpers;
using UiPath.Activities.System.Properties;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Core.Activities
{
    internal class AddQueueItemViewModel : BaseQueuesViewModel
    {
        public DesignInArgument<DateTime> DueDate { get; set; }
        public DesignProperty<Dictionary<string, InArgument>> ItemInformation { get; set; }
        public DesignInArgument<Dictionary<string, object>> ItemInformationCollection { get; set; }
        public DesignInArgument<DateTime> DeferDate { get; set; }
        public DesignProperty<QueueItemPriority> Priority { get; set; }
        public DesignInArgument<string> Reference { get; set; }

        /// <summary>
        /// Schema last applied to ItemInformation. It is passed back into
        /// UpdateDictionaryItemFromSchema on the next queue type change and replaced by the result,
        /// and it is cleared when no definition is found.
        /// </summary>
        private JsonSchemaSimplified _specificDataJsonSchema;
        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            QueueName.IsVisible = false;
            // Indices start at 1 and follow the order of the assignments below, so FolderPath gets
            // 1 and ContinueOnError gets 10.
            int order = 1;
            FolderPath.OrderIndex = order++;
            QueueType.OrderIndex = order++;
            ItemInformation.OrderIndex = order++;
            DueDate.OrderIndex = order++;
            ItemInformationCollection.OrderIndex = order++;
            DeferDate.OrderIndex = order++;
            Priority.OrderIndex = order++;
            Reference.OrderIndex = order++;
            TimeoutMS.OrderIndex = order++;
            ContinueOnError.OrderIndex = order++;
        }

        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            // The base update runs first, and its result is returned on every path, whether or not
            // the schema lookup finds a definition.
            var baseResult = await base.UpdateAsync(propertyName, value);
            if (propertyName == nameof(QueueType))
            {
                try
                {
                    var queueDef = await GetQueueDefinitionByIdAsync(QueueType);
                    if (queueDef is null)
                    {
                        _specificDataJsonSchema = null;
                        return baseResult;
                    }
                    _specificDataJsonSchema = UpdateDictionaryItemFromSchema(ItemInformation, queueDef?.SpecificDataJsonSchema, _specificDataJsonSchema);
                }
                catch (Exception) { }
            }
            return baseResult;
        }
    }
}
