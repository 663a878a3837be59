/*
 * Ends a queue transaction by reporting the item's final status to the server and closing the
 * transaction logging scope. SetTransactionStatus is the public activity. Its implementation runs
 * the internal SetQueueItemStatus, which sends the status message to a path built from the item's
 * Id. On response, SetQueueItemStatus updates the local QueueItem and returns timing and priority
 * data through a workflow variable. That data feeds log fields describing the outcome, and
 * "Transaction Ended" is logged. The Finally block removes these fields, plus the queueName and
 * transactionId fields that GetQueueItem left open, whether or not the update succeeded.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;
using UiPath.Core;
using UiPath.Core.Activities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Overrides the BaseQueueActivity steps that set the request path, build the message body and
    /// handle the response.
    /// </summary>
    class SetQueueItemStatus : BaseQueueActivity
    {
        [RequiredArgument]
        public InArgument<QueueItem> TransactionItem { get; set; }

        public InArgument<DateTime> DeferDate { get; set; }

        public InArgument<DateTime> DueDate { get; set; }

        public Dictionary<string, InArgument> Output { get; set; }

        public InArgument<string> Reason { get; set; }

        [DefaultValue(null)]
        public InArgument<string> Details { get; set; }

        public ErrorType ErrorType { get; set; }

        [DefaultValue(null)]
        public InArgument<string> AssociatedFilePath { get; set; }

        public ProcessingStatus Status { get; set; } = ProcessingStatus.Successful;

        /// <summary>
        /// Only assigned when the item carries a StartTransactionTime; otherwise it is left
        /// untouched.
        /// </summary>
        public OutArgument<SetQueueItemStatusData> SetQueueItemStatusData { get; set; } // Should point to a variable

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            // The OData path template is filled with the item's Id, so TransactionItem must be
            // non-null before the request starts.
            ODataPath = string.Format(UiPath.Core.Activities.Properties.Resources.ODataSetTransactionStatusPath, TransactionItem.Get(context).Id);
            return base.BeginExecute(context, callback, state);
        }

        protected override Newtonsoft.Json.Linq.JObject CreateMessageContent(NativeActivityContext context, string robotId)
        {
            DateTime deferDate = DeferDate.Get(context);
            DateTime dueDate = DueDate.Get(context);

            // Each Output entry is evaluated in the current context into a plain value. A null
            // Output dictionary sends an empty dictionary, not null.
            Dictionary<string, object> output = new Dictionary<string, object>();

            if (Output != null)
            {
                foreach (string intKey in Output.Keys)
                {
                    output[intKey] = Output[intKey].Get(context);
                }
            }

            var reason = Reason.Get(context);
            var details = Details.Get(context);
            var associatedFilePath = AssociatedFilePath.Get(context);

            // Status and ErrorType are design-time properties; every other value was evaluated
            // from arguments above.
            return QueueEngine.BuildSetQueueItemStatus(deferDate, dueDate, output, Status, reason, details, ErrorType, associatedFilePath);
        }

        protected override void ProcessResponse(NativeActivityContext context, string content)
        {
            QueueItem queueItem = TransactionItem.Get(context);
            // The cast keeps the underlying enum value, so each ProcessingStatus member maps to
            // the QueueItemStatus member with the same number.
            queueItem.Status = (QueueItemStatus)Status;
            var executorContext = context.GetExtension<Dictionary<string, object>>();

            if (queueItem.StartTransactionTime!= null)
            {
                // Subtraction binds tighter than ??, so this reads as (Now - start) ?? zero, and
                // with start known to be non-null the fallback is not reached. For example, an
                // item started 90 seconds ago gives 90.0.
                double transactionRunTime = (DateTime.Now - queueItem.StartTransactionTime ?? new TimeSpan()).TotalSeconds;
                SetQueueItemStatusData setQueueItemData = new SetQueueItemStatusData()
                {
                    TransactionExecutionTime = transactionRunTime,
                    Priority = queueItem.Priority.ToString(),
                    ReviewStatus = queueItem.ReviewStatus
                };

                SetQueueItemStatusData.Set(context, setQueueItemData);
            }
        }

        protected override void OnError(NativeActivityContext context)
        {
        }
    }

    public class SetTransactionStatus : Activity
    {
        #region Properties

        /// <summary>
        /// The transaction associated with the job
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<QueueItem> TransactionItem { get; set; }

        /// <summary>
        /// The transaction status
        /// </summary>
        [Category("Input")]
        public ProcessingStatus Status { get; set; } = ProcessingStatus.Successful;

        /// <summary>
        /// Dictionary object that contains custom output information
        /// </summary>
        [Category("Input")]
        [Browsable(true)]
        public Dictionary<string, InArgument> Output { get; set; } = new Dictionary<string, InArgument>();

        /// <summary>
        /// The transaction error reason
        /// </summary>
        [Category("Transaction Error")]
        public InArgument<string> Reason { get; set; }

        /// <summary>
        /// The details of the transaction error
        /// </summary>
        [Category("Transaction Error")]
        [DefaultValue(null)]
        public InArgument<string> Details { get; set; }

        /// <summary>
        /// The transaction error type
        /// </summary>
        [Category("Transaction Error")]
        public ErrorType ErrorType { get; set; }

        /// <summary>
        /// An optional file path that can be passed as an attachment to the transaction
        /// </summary>
        [Category("Transaction Error")]
        [DefaultValue(null)]
        public InArgument<string> AssociatedFilePath { get; set; }
        #endregion
        /// <summary>
        /// Timeout in miliseconds
        /// </summary>
        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        [Category("Input")]
        [Browsable(false)]
        public InArgument<string> ServiceBaseAddress { get; set; }

        public SetTransactionStatus()
        {
            DelegateInArgument<Exception> exception = new DelegateInArgument<Exception>("exception");

            Variable<SetQueueItemStatusData> setQueueItemData = new Variable<SetQueueItemStatusData>("__setQueueItemData");


            // processingExceptionType is computed once from Status and ErrorType, while
            // processingExceptionReason is computed on each run from Reason. Both are null unless
            // Status is Failed. The Finally block clears every field, including GetQueueItem's,
            // even when the update throws.
            Implementation = () => new TryCatch
            {
                Try = new Sequence
                {
                    Variables = { setQueueItemData },
                    Activities =
                    {
                        new SetQueueItemStatus
                        {
                            // Status and ErrorType are plain properties copied into the child as
                            // they stand. The InArguments are wrapped in lambdas so they are
                            // evaluated in this activity's context at run time.
                            AssociatedFilePath  = new InArgument<string>(ctx => AssociatedFilePath.Get(ctx)),
                            Details = new InArgument<string>(ctx => Details.Get(ctx)),
                            ErrorType = this.ErrorType,
                            Reason = new InArgument<string>(ctx => Reason.Get(ctx)),
                            Status = this.Status,
                            TimeoutMS = new InArgument<int>(ctx => TimeoutMS.Get(ctx)),
                            TransactionItem = new InArgument<QueueItem>(ctx => TransactionItem.Get(ctx)),
                            Output = GetTransactionInfo(Output),
                            SetQueueItemStatusData = setQueueItemData
                        },
                        new AddLogFields
                        {
                            Fields = new Dictionary<string, InArgument>
                            {
                                {"transactionStatus", new InArgument<string>(Status.ToString()) },
                                {"transactionExecutionTime", new InArgument<double>(ctx => setQueueItemData.Get(ctx).TransactionExecutionTime) },
                                {"transactionState", new InArgument<string>("Ended") },
                                {"processingExceptionType", new InArgument<string>(GetProcessingExceptionString()) },
                                {"processingExceptionReason", new InArgument<string>(ctx => GetProcessingExceptionReason(Reason.Get(ctx))) },
                                {"queueItemPriority", new InArgument<string>(ctx => setQueueItemData.Get(ctx).Priority) },
                                {"queueItemReviewStatus", new InArgument<string>(ctx => setQueueItemData.Get(ctx).ReviewStatus) }
                            }
                        },
                        new LogMessage{ IsUserLog = false, Message = "Transaction Ended", Level = CurentLogLevel.Info}
                    }
                },
                Catches =
                {
                    new Catch<Exception>
                    {
                        // Rethrows the caught exception unchanged under this activity's display
                        // name; the Finally block still clears the log fields afterwards.
                        Action = new ActivityAction<Exception>
                        {
                            Argument = exception,
                            Handler = new Sequence
                            {
                                Activities =
                                {
                                    new Throw
                                    {
                                        Exception = new InArgument<Exception>(ctx => exception.Get(ctx)),
                                        DisplayName = DisplayName
                                    }
                                }
                            }
                        }
                    }
                },
                Finally = new RemoveLogFields
                {
                    Fields = new List<InArgument<string>>{ "queueName", "transactionId","transactionStatus", "transactionExecutionTime", "transactionState", "processingExceptionType", "processingExceptionReason", "queueItemPriority", "queueItemReviewStatus"}
                }
            };
        }

        /// <summary>
        /// Rebuilds Output as reference arguments. Each entry becomes an InArgument.CreateReference
        /// to the outer argument under the same key, so the child reads the value bound on this
        /// activity instead of reusing the InArgument object itself. A null dictionary gives an
        /// empty one, and keys stay unique because they come from a dictionary.
        /// </summary>
        Dictionary<string, InArgument> GetTransactionInfo(Dictionary<string, InArgument> transactionInformation)
        {
            Dictionary<string, InArgument> kvpToRetun = new Dictionary<string, InArgument>();

            if(transactionInformation == null)
            {
                return kvpToRetun;
            }

            foreach (var item in transactionInformation)
            {
                kvpToRetun.Add(item.Key, InArgument.CreateReference(item.Value, item.Key));
            }
            return kvpToRetun;
        }

        /// <summary>
        /// Only Failed produces a value. ErrorType.Application gives "ApplicationException", every
        /// other ErrorType gives "BusinessException", and any other Status gives null.
        /// </summary>
        string GetProcessingExceptionString()
        {
            if (this.Status == ProcessingStatus.Failed)
            {
                return (this.ErrorType == ErrorType.Application) ? "ApplicationException" : "BusinessException";
            }
            return null;
        }

        /// <summary>
        /// Passes Reason through only for Failed, so successful transactions log no reason.
        /// </summary>
        string GetProcessingExceptionReason(string reason)
        {
            if (this.Status == ProcessingStatus.Failed)
            {
                return reason;
            }
            return null;
        }

        /// <summary>
        /// Design-time rules for Failed: a Reason argument must be bound and Output must be empty.
        /// For example, Status Failed with Reason set and one Output entry yields only the Output
        /// error.
        /// </summary>
        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            if (this.Status == ProcessingStatus.Failed)
            {
                if (Reason == null)
                {
                    metadata.AddValidationError("TransactionError Reason must be set when Status is Failed");
                }

                if (Output.Count != 0)
                {
                    metadata.AddValidationError("Output can not be set when Status is Failed");
                }

            }

            base.CacheMetadata(metadata);
        }
    }
}
