/*
 * Sends one new item to a queue and reads nothing back. The constructor sets the add-queue-item
 * OData path on the BaseQueueActivity base. CreateMessageContent evaluates the queue name,
 * reference, dates, priority and item fields and passes them to QueueEngine to build the JSON
 * body. ProcessResponse and OnError are empty, so neither the response body nor an error produces
 * any output.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Core.Activities
{                     	
    public class AddQueueItem : BaseQueueActivity
    {
        [Category("Input")]
        [DefaultValue(null)]
        public InArgument<string> Reference { get; set; }

        [Category("Input")]
        public InArgument<string> QueueType { get; set; }

        [Category("Input")]
        [Browsable(true)]
        [RequiredArgument]
        public Dictionary<string, InArgument> ItemInformation { get; set; }

        [Category("Input")]
        public QueueItemPriority Priority {get; set;}

        [Category("Input")]
        [DefaultValue(null)]
        public InArgument<DateTime> DeferDate { get; set; }

        [Category("Input")]
        [DefaultValue(null)]
        public InArgument<DateTime> DueDate { get; set; }

        [Browsable(false)]
        [Category("Input")]
        public InArgument<string> ServiceBaseAddress { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Only an unbound argument is rejected here; one that evaluates to an empty name is
            // not caught at design time. The message reports it under the label QueueName, not the
            // property name QueueType.
            if(QueueType == null)
            {
                metadata.AddValidationError(String.Format(Properties.Resources.EmptyRequiredArgumentErrorMessage,"QueueName"));
            }

            base.CacheMetadata(metadata);
        }

        public AddQueueItem()
        {
            // The dictionary starts empty so entries can be added in the designer. Priority
            // defaults to Normal when it is left unset.
            ItemInformation = new Dictionary<string, InArgument>();            
            this.ODataPath = Properties.Resources.ODataAddQueueItemPath;
            this.Priority = QueueItemPriority.Normal;
        }

        protected override JObject CreateMessageContent(NativeActivityContext context, string robotKey)
        {
            string queueType = QueueType.Get(context);

            var deferDate = DeferDate.Get(context);
            var dueDate = DueDate.Get(context);

            // The enum member's name is sent as text, so QueueItemPriority.Normal becomes
            // "Normal". Enum.GetName gives null for a value that has no named member.
            string priority = Enum.GetName(typeof(QueueItemPriority), Priority);
            var itemInformation = new Dictionary<string, object>();
            var reference = Reference.Get(context);

            // Each dynamic field is evaluated at execution time, and the body is keyed by the
            // designer names, in dictionary order.
            foreach(var key in ItemInformation.Keys)
            {
                itemInformation[key] = ItemInformation[key].Get(context);
            }

            return QueueEngine.BuildAddQueueItemContent(queueType, priority, itemInformation, reference, deferDate, dueDate);
        }

        protected override void ProcessResponse(NativeActivityContext context, string responseContent)
        {
            // not querying the response content 
        }

        protected override void OnError(NativeActivityContext context)
        {
            // no output
        }
    }
}
