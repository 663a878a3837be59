/*
 * Sets an attribute on a web element by building a child workflow. A TryCatch wraps a Sequence
 * that finds the target into a local variable and then writes Attribute and Value to it. The catch
 * either swallows the error when ContinueOnError is true or rethrows it.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    public class SetWebAttribute : ElementActivity
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Attribute { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Value { get; set; }

        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        [Category("Common")]
        public InArgument<int> DelayAfter { get; set; }
        public SetWebAttribute()
        {
            // Shared by the inner activities: GetElementActivity writes the found element into
            // targetElement, and SetAttribute reads it within the same Sequence.
            var targetElement = new Variable<UiElement>("targetElement");
            var exception = new DelegateInArgument<Exception>("exception");

            Implementation = () => new TryCatch
            {
                Try = new Sequence
                {
                    Variables = { targetElement },
                    Activities =
                    {
                        new GetElementActivity
                        {
                            // DelayBefore defaults to 200 here and DelayAfter to 300 below when
                            // their expressions are unset. A set value, even 0, is used as given.
                            UiElement = targetElement,
                            Target = Target,
                            DelayBefore = new InArgument<int>(ctx => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200)
                        },
                        new SetAttribute<string>
                        {
                            AttributeName = new InArgument<string>(ctx => Attribute.Get(ctx)),
                            AttributeValue = new InArgument<string>(ctx => Value.Get(ctx)),
                            Element = targetElement,
                            DelayAfter = new InArgument<int>(ctx => DelayAfter.Expression != null ? DelayAfter.Get(ctx) : 300),
                        }
                    }
                },
                Catches =
                {
                    new Catch<Exception>
                    {
                        // The caught exception is bound to the exception argument so the Throw
                        // rethrows the same object, labelled with this activity's DisplayName.
                        Action = new ActivityAction<Exception>
                        {
                            Argument = exception,
                            Handler = new If
                            {
                                Condition = new LambdaValue<bool>(context => ContinueOnError.Get(context)),
                                Else = new Throw
                                {
                                    Exception = new LambdaValue<Exception>(context => exception.Get(context)),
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
