using System.Activities;
using System.ComponentModel;
using Newtonsoft.Json.Linq;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Reports the progress of a transaction that is being processed (a free text) to the server's queue service.
    /// The route is not in the sources: it follows the operation's name, beside the set-status route.
    /// </summary>
    public class SetTransactionProgress : BaseQueueActivity
    {
        const string ODataSetTransactionProgressPath = "/odata/QueueItems({0})/UiPathODataSvc.SetTransactionProgress";

        [RequiredArgument]
        [Category("Input")]
        public InArgument<QueueItem> TransactionItem { get; set; }

        [Category("Input")]
        public InArgument<string> Progress { get; set; }

        protected override System.IAsyncResult BeginExecute(NativeActivityContext context, System.AsyncCallback callback, object state)
        {
            ODataPath = string.Format(ODataSetTransactionProgressPath, TransactionItem.Get(context).Id);
            return base.BeginExecute(context, callback, state);
        }

        protected override JObject CreateMessageContent(NativeActivityContext context, string robotId)
        {
            return new JObject { ["progress"] = Progress.Get(context) };
        }

        protected override void ProcessResponse(NativeActivityContext context, string responseContent)
        {
        }

        protected override void OnError(NativeActivityContext context)
        {
        }
    }
}
