/*
 * Sets the "text" attribute of a UI element through a composed workflow. GetElementActivity
 * resolves Target into a variable after a pre-delay, then SetAttribute writes Text to it followed
 * by a post-delay. Errors from either step are swallowed when ContinueOnError is true and rethrown
 * otherwise.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Linq.Expressions;

namespace UiPath.Core.Activities
{
    public class SetValue : ElementActivity
    {
        /// <summary>
        /// Input the text that will replace the value attribute of the UiElement
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        /// <summary>
        /// Default is 200 MS
        /// </summary>
        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        /// <summary>
        /// Default is 300 MS
        /// </summary>
        [Category("Common")]
        public InArgument<int> DelayAfter { get; set; }

        public SetValue()
        {
            // The variable carries the resolved element from the lookup step to SetAttribute.
            var targetElement = new Variable<UiElement>("targetElement");
            var exception = new DelegateInArgument<Exception>("exception");

            // Built when the runtime constructs the tree. Delay and text arguments are evaluated
            // on each run through their ctx lambdas.
            Implementation = () =>
            {
                return new TryCatch
                {
                    Try = new Sequence
                    {
                        Variables = { targetElement },
                        Activities =
                        {
                            new GetElementActivity()
                            {
                                // DelayBefore defaults to 200 ms here and DelayAfter to 300 ms in
                                // SetAttribute. A default applies only when the argument has no
                                // expression.
                                UiElement = targetElement,
                                Target = Target,
                                DelayBefore = new InArgument<int>(ctx => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200),
                            },

                            new SetAttribute<string>()
                            {
                                AttributeName = new InArgument<string>("text"),
                                AttributeValue = new InArgument<string>(ctx => Text.Get(ctx)),
                                Element = targetElement,
                                DelayAfter = new InArgument<int>(ctx => DelayAfter.Expression != null ? DelayAfter.Get(ctx) : 300),
                            }
                        }
                    },
                    Catches =
                    {
                        new Catch<Exception>
                        {
                            // With ContinueOnError true the If has no Then branch, so the error is
                            // dropped. Otherwise it is rethrown under this activity's DisplayName.
                            Action = new ActivityAction<Exception>()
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
            };
        }
    }
}
