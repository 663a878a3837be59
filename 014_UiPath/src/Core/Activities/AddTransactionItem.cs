/*
 * Adds a transaction item, starts processing it at once, and tags later log entries with that
 * transaction. The constructor builds the implementation. An AddAndProcessQueueItem child posts
 * the item and writes the result into the inherited TransactionItem output. An If then either adds
 * the queueName, transactionId and transactionState log fields and logs a start message, or logs
 * that there was no data. Afterwards only transactionState is dropped, so queueName and
 * transactionId stay on later log entries. Any exception removes all three fields and is thrown
 * again.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.ComponentModel;
using System.Collections.Generic;


namespace UiPath.Core.Activities
{
    public class AddTransactionItem : GetQueueItem
    {
        [Category("Input")]
        [DefaultValue(null)]
        public InArgument<string> Reference { get; set; }

        [Category("Input")]
        [RequiredArgument]
        [Browsable(true)]
        public Dictionary<string, InArgument> TransactionInformation { get; set; }

        [Category("Input")]
        [Browsable(false)]
        public InArgument<string> ServiceBaseAddress { get; set; }

        public AddTransactionItem()
        {
            // Starts empty. GetTransactionInfo reads it when the implementation is built and
            // treats null as an empty map.
            TransactionInformation = new Dictionary<string, InArgument>();
            var exception = new DelegateInArgument<Exception>("exception");
            Implementation = () => 
            { 
                var tryCatch = new TryCatch
                {
                    Try = new Sequence
                    {
                        Activities =
                        {
                            new AddAndProcessQueueItem()
                            {
                                // Each input is a lambda that reads this activity's own argument,
                                // so the child sees the values at execution time. TransactionItem
                                // is an ArgumentReference to the argument named TransactionItem,
                                // so the child's output lands directly in this activity's output.
                                QueueType = new InArgument<string>(ctx => QueueType.Get(ctx)),
                                TransactionInformation = GetTransactionInfo(TransactionInformation),
                                TransactionItem = new ArgumentReference<QueueItem>("TransactionItem"),
                                TimeoutMS = new InArgument<int>(ctx=> TimeoutMS.Get(ctx)),
                                Reference = new InArgument<string>(ctx => Reference.Get(ctx))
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
                                            // Reached only with a non-null item, which the
                                            // transactionId entry needs because it reads ItemKey.
                                            // transactionState is set to "Started" here and
                                            // removed again right after the If.
                                            Fields = new System.Collections.Generic.Dictionary<string, InArgument>{
                                                {"queueName", new InArgument<string>(ctx => QueueType.Get(ctx))},
                                                {"transactionId", new InArgument<string>(ctx => TransactionItem.Get(ctx).ItemKey.ToString())},
                                                {"transactionState", new InArgument<string>("Started")}
                                            }
                                        },
                                        new LogMessage
                                        {
                                            IsUserLog = false,
                                            Message = "Transaction Started",
                                            Level = CurentLogLevel.Info
                                        }
                                    }
                                },
                                Else = new LogMessage
                                {
                                    IsUserLog = false,
                                    Message = "No Transaction Data",
                                    Level = CurentLogLevel.Info
                                }
                            },
                            new RemoveLogFields
                            {
                                Fields = new List<InArgument<string>> {"transactionState"}
                            }
                        }
                    },
                    Catches =
                    {
                        new Catch<Exception>
                        {
                            // The caught exception flows through this delegate argument to the
                            // Throw below. The caller therefore still sees the failure once the
                            // log fields have been cleaned up.
                            Action = new ActivityAction<Exception>
                            {
                                Argument = exception,
                                Handler = new Sequence()
                                {
                                    Activities = {
                                        new RemoveLogFields()
                                        {
                                            // On failure all three fields are removed, whereas the
                                            // success path keeps queueName and transactionId. A
                                            // failed start therefore leaves no transaction tags on
                                            // later log entries.
                                            Fields = new List<InArgument<string>>{ "queueName", "transactionId", "transactionState" }
                                        },
                                        new Throw()
                                        {
                                            Exception = new InArgument<Exception>(ctx => exception.Get(ctx)),
                                            DisplayName = DisplayName
                                        }
                                    }
                                }
                            }
                        }
                    }
                };

                return tryCatch;            
            };
        }
        /// <summary>
        /// For each entry, builds an argument that refers by the entry's key to an argument of this
        /// activity, so the inner AddAndProcessQueueItem reads the values bound on the outer one.
        /// For example, entries with keys Id and Amount give two reference arguments named Id and
        /// Amount.
        /// </summary>
        private Dictionary<string, InArgument> GetTransactionInfo(Dictionary<string, InArgument> transactionInformation)
        {
            var result = new Dictionary<string, InArgument>();

            // A null map yields an empty one, so the child then sends no transaction fields.
            if(transactionInformation == null) 
            {
                return result;
            }

            foreach(var ti in transactionInformation)
            {
                // Add throws on a duplicate key, but the source is itself a dictionary, so its
                // keys are already unique.
                result.Add(ti.Key, InArgument.CreateReference(ti.Value, ti.Key));                               
            }

            return result;         
        }
    }
}
