/*
 * Fetches the next item from a queue and opens a transaction logging scope around it.
 * GetItemContent writes its result straight into this activity's TransactionItem. When an item
 * came back, queueName, transactionId and transactionState are added as log fields and
 * "Transaction Started" is logged; otherwise "No Transaction Data" is logged. transactionState is
 * removed right away, while queueName and transactionId stay on later log messages until
 * SetTransactionStatus removes them in its Finally block. On any exception, all three fields are
 * removed and the exception is rethrown.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    public class GetQueueItem : Activity
    {
        [Category("Input")]
        public InArgument<string> QueueType { get; set; }

        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        [Category("Output")]
        public OutArgument<QueueItem> TransactionItem { get; set; }

        /// <summary>
        /// Reports QueueType as missing at design time, using the name QueueName in the message.
        /// Only a null argument is caught, so a bound expression that yields an empty string
        /// passes.
        /// </summary>
        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            if (QueueType == null)
            {
                metadata.AddValidationError(string.Format(Properties.Resources.EmptyRequiredArgumentErrorMessage, "QueueName"));
            }

            base.CacheMetadata(metadata);
        }

        public GetQueueItem()
        {
            DelegateInArgument<Exception> exception = new DelegateInArgument<Exception>("exception");

            Implementation = () => new TryCatch
            {
                Try = new Sequence
                {
                    Activities =
                    {
                        new GetItemContent
                        {
                            // Arguments are forwarded through lambdas, so the child evaluates them
                            // in this activity's context at run time. The ArgumentReference binds
                            // by name to this activity's own TransactionItem, so the child's
                            // output is both the value returned to the caller and the value the If
                            // below tests.
                            QueueType = new InArgument<string>(ctx => QueueType.Get(ctx)),
                            TimeoutMS = new InArgument<int>(ctx => TimeoutMS.Get(ctx)),
                            TransactionItem = new ArgumentReference<QueueItem>("TransactionItem")
                        },
                        new If
                        {
                            Condition = new InArgument<bool>(ctx => TransactionItem.Get(ctx) != null),
                            Then = new Sequence
                            {
                                Activities =
                                {
                                    new AddLogFields
                                    {
                                        // transactionId comes from ItemKey, which is only
                                        // dereferenced inside this branch, where the item is known
                                        // to be non-null.
                                        Fields = new Dictionary<string, InArgument>
                                        {
                                            {"queueName", new InArgument<string>(ctx => QueueType.Get(ctx)) },
                                            {"transactionId", new InArgument<string>(ctx => TransactionItem.Get(ctx).ItemKey.ToString()) },
                                            {"transactionState", new InArgument<string>("Started") },
                                        }
                                    },
                                    new LogMessage{ IsUserLog = false, Message = "Transaction Started", Level = CurentLogLevel.Info}
                                }
                            },
                            Else = new LogMessage{ IsUserLog = false, Message = "No Transaction Data", Level = CurentLogLevel.Info}
                        },
                        new RemoveLogFields
                        {
                            Fields = new List<InArgument<string>>{"transactionState"}
                        }
                    }
                },
                Catches =
                {
                    new Catch<Exception>
                    {
                        // Clears every field this activity may have added, so a failed fetch
                        // leaves no transaction fields on later log messages. It then rethrows the
                        // caught exception under this activity's display name.
                        Action = new ActivityAction<Exception>
                        {
                            Argument = exception,
                            Handler = new Sequence
                            {
                                Activities =
                                {
                                    new RemoveLogFields
                                    {
                                        Fields = new List<InArgument<string>>{"queueName", "transactionId", "transactionState"}
                                    },
                                    new Throw
                                    {
                                        Exception = exception,
                                        DisplayName = this.DisplayName
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
