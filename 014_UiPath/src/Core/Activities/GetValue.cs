/*
 * Reads the "text" attribute of a target element into the untyped Value output as a composed
 * workflow. GetElementActivity resolves the element into a shared variable, and
 * GetElementAttribute reads the attribute from that variable. Errors from either step are
 * discarded when ContinueOnError is true and rethrown otherwise.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Core;

namespace UiPath.Core.Activities
{
    public class GetValue : ElementActivity
    {
        [Category("Output")]
        public OutArgument Value { get; set; }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Value is untyped, so it is registered by name as "Value".
            metadata.CacheOutArgument(Value, "Value");
        }

        public GetValue()
        {
            // Both are captured by the Implementation lambda. The variable is scoped to the
            // Sequence, so the attribute reader sees the element the first step stored.
            Variable<UiElement> targetElement = new Variable<UiElement>("targetElement");
            DelegateInArgument<Exception> exception = new DelegateInArgument<Exception>("exception");

            Implementation = () => new TryCatch
            {
                Try = new Sequence
                {
                    Variables = { targetElement },
                    Activities =
                    {
                        new GetElementActivity { UiElement = targetElement, Target = Target},

                        new GetElementAttribute
                        {
                            Attribute = new InArgument<string>("text"), Element = targetElement,
                            Result = Value == null ? (OutArgument)Argument.CreateReference(new OutArgument<object>(), "Value") : (OutArgument)Argument.CreateReference(Value, "Value")
                        },
                    }
                },
                Catches =
                            {
                                new Catch<Exception>
                                {
                                    // The handler has only an Else branch, so a true
                                    // ContinueOnError drops the exception and the activity
                                    // completes. A false one rethrows it under this activity's
                                    // DisplayName.
                                    Action = new ActivityAction<Exception>
                                    {
                                        Argument = exception,
                                        Handler = new If
                                        {
                                            Condition = new InArgument<bool>(context => ContinueOnError.Get(context)),
                                            Else = new Throw
                                            {
                                                Exception = new InArgument<Exception>(context => exception.Get(context)),
                                                DisplayName = DisplayName
                                            }
                                        }
                                    }
                                }
                            }

            };
        }
    }
}
