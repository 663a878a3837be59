/*
 * Builds the request body for adding a transaction item and starting it at once. Everything else,
 * including the start-transaction path, parsing the response into TransactionItem and clearing it
 * on error, comes from GetItemContent. The body carries the queue name, robot key, evaluated
 * transaction fields and reference, and QueueEngine builds it.
 */
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Collections.Generic;

namespace UiPath.Core.Activities
{
    internal class AddAndProcessQueueItem : GetItemContent
    {
        [Category("Input")]
        public InArgument<string> Reference { get; set; }

        [RequiredArgument]
        public Dictionary<string, InArgument> TransactionInformation { get; set; }

 		protected override Newtonsoft.Json.Linq.JObject CreateMessageContent(NativeActivityContext context, string robotKey)
        {
            string queueType = QueueType.Get(context);

            var transactionValues = new Dictionary<string, object>();
            var reference = Reference.Get(context);

            foreach(var key in TransactionInformation.Keys)
            {
                // Each field is evaluated in the current context, so the body carries runtime
                // values keyed by the names given in the designer.
                transactionValues[key] = TransactionInformation[key].Get(context);
            }

            return QueueEngine.BuildAddTransactionItemContent(queueType, robotKey, transactionValues, reference);
        }
    }
}
