/*
 * Fetches the next transaction item from a queue without letting a failure stop the workflow. The
 * constructor's implementation runs a GetQueueItem child inside a TryCatch, forwarding this
 * activity's queue name, timeout and display name. The child's TransactionItem is bound to this
 * activity's output by name. Any exception is caught, logged as a non-user Trace message with its
 * full text, and not thrown again.
 */
using System;
using System.ComponentModel;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;

namespace UiPath.Core.Activities
{
    public class GetTransactionItem : Activity
    {
        [Category("Input")]
        public InArgument<string> QueueType { get; set; }

        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        [Category("Output")]
        public OutArgument<QueueItem> TransactionItem { get; set; }

        [Category("Input")]
        [Browsable(false)]
        [DefaultValue(null)]
        public InArgument<string> ServiceBaseAddress { get; set; }

        public GetTransactionItem()
        {
            var exception = new DelegateInArgument<Exception>("exception");
            Implementation = () =>
            {
                var tryCatch = new TryCatch
                {
                	Try = new Sequence
                	{
                    	Activities =
                    	{
                        	new GetQueueItem
                        	{
                            		// Lambdas read this activity's arguments through each
                            		// execution context, and the ArgumentReference makes the child
                            		// write straight into this activity's TransactionItem output.
                            		QueueType = new InArgument<string>(ctx => QueueType.Get(ctx)),
                            		TimeoutMS = new InArgument<int>(ctx => TimeoutMS.Get(ctx)), 
                            		DisplayName = DisplayName,
                            		TransactionItem = new ArgumentReference<QueueItem>("TransactionItem")
                        	}
                    	}
                	},
                	Catches =
                	{
                    	new Catch<Exception>
                    	{
                        	Action = new ActivityAction<Exception>
                        	{
                            		Argument = exception,
                            		Handler = new LogMessage
                            		{
                                		IsUserLog = false,
                                		DisplayName = DisplayName,
                                		Level = CurentLogLevel.Trace,
                                		Message = new InArgument<string>(ctx => exception.Get(ctx).ToString())
                            		}
                        	}
                    	}
                	}
                };

            	return tryCatch;
            };
        }
    }
}
