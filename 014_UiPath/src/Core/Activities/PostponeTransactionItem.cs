/*
 * Postpones a queue transaction by wrapping existing activities instead of running code of its
 * own. The body runs SetQueueItemStatus with Postpone status and fills a shared variable. It then
 * adds log fields with the execution time read from that variable and logs an informational
 * message. A Finally block removes the transaction log fields.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    public class PostponeTransactionItem : Activity
    {
        [Category("Input")]
        [DefaultValue(null)]
        public InArgument<DateTime> DeferDate { get; set; }

        [Category("Input")]
        [DefaultValue(null)]
        public InArgument<DateTime> DueDate { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<QueueItem> TransactionItem { get; set; }

        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            // Reported at design and validation time when DeferDate is unbound. DueDate has no
            // such check.
            if (DeferDate == null)
            {
                metadata.AddValidationError("Value for a required activity argument 'Postpone' was not supplied");
            }

            base.CacheMetadata(metadata);
        }

        public PostponeTransactionItem()
        {
            // Written by SetQueueItemStatus and read by AddLogFields. The second reads
            // TransactionExecutionTime, so this order must be kept.
            Variable<SetQueueItemStatusData> setQueueItemData = new Variable<SetQueueItemStatusData>("__setQueueItemData");
            // The Implementation lambda builds the child tree, and each child argument reads the
            // outer argument's value at run time.
            Implementation = () => new TryCatch
            {
                Try = new Sequence
                {
                    Variables = {setQueueItemData},
                    Activities = {
                        new SetQueueItemStatus
                        {
                            DeferDate = new InArgument<DateTime>(ctx => DeferDate.Get(ctx)),
                            DueDate = new InArgument<DateTime>(ctx => DueDate.Get(ctx)),
                            TransactionItem = new InArgument<QueueItem>(ctx => TransactionItem.Get(ctx)),
                            TimeoutMS = new InArgument<int>(ctx => TimeoutMS.Get(ctx)),
                            DisplayName = DisplayName,
                            Status = ProcessingStatus.Postpone,
                            SetQueueItemStatusData = setQueueItemData
                        },
                        new AddLogFields
                        {
                            Fields = new Dictionary<string, InArgument> {
                                { "transactionExecutionTime", new InArgument<double>(ctx => setQueueItemData.Get(ctx).TransactionExecutionTime) },
                                { "transactionState", new InArgument<string>("Postponed") }
                            }
                        },
                        new LogMessage { IsUserLog = false, Message = "Transaction Postponed", Level = CurentLogLevel.Info }
                    }
                },
                Finally = new RemoveLogFields {
                    Fields = new List<InArgument<string>> {
                        "queueName",
                        "transactionId",
                        "transactionExecutionTime",
                        "transactionState"
                    }
                }
            };
        }
    }
}
