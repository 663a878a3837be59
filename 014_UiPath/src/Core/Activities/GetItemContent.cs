/*
 * Supplies a queue activity with the start-transaction OData path and a request body built from
 * the queue name and robot key. Its handlers turn the response into the TransactionItem output or
 * clear that output on error. Subclasses such as AddAndProcessQueueItem replace only the body and
 * keep this response handling.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Core.Activities
{                                
    internal class GetItemContent : BaseQueueActivity
    {
        [Category("Input")]
        public InArgument<string> QueueType { get; set; }

        [Category("Output")]
        public OutArgument<QueueItem> TransactionItem { get; set; }

		public GetItemContent()
        {
            this.ODataPath = Properties.Resources.ODataStartTransactionPath;
        }

		protected override JObject CreateMessageContent(NativeActivityContext context, string robotKey)
        {
            return QueueEngine.BuildGetTransactionItemContent(QueueType.Get(context), robotKey);
        }

        protected override void ProcessResponse(NativeActivityContext context, string content)
        {
            var queueItem = QueueEngine.GetQueueItem(QueueType.Get(context), content);

            if(queueItem != null)
            {
                // The item is stamped with the local time when the response is handled. A null
                // result is passed on unstamped, and AddTransactionItem tests for it.
                queueItem.StartTransactionTime = DateTime.Now;
            }

            TransactionItem.Set(context, queueItem);
        }             

        protected override void OnError(NativeActivityContext context)
        {
            // Setting the output to null on error lets callers see a failed start the same way as
            // a null item from the service.
            TransactionItem.Set(context, null);
        }
    }
}
