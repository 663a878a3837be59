/*
 * Builds a check-box activity as a workflow tree that finds the target element, works out the
 * wanted checked state and writes it to the element's "checked" attribute, all inside a TryCatch.
 * For Check or Uncheck the state comes straight from Action. For Toggle the current "checked"
 * attribute is read and negated. A failure anywhere in the sequence is swallowed when
 * ContinueOnError evaluates true and rethrown otherwise.
 */
using System.ComponentModel;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Activity for checking/unchecking/toggling an element.
    /// </summary>
    public class Check : ElementActivity
    {
        /// <summary>
        /// The action to execute. Options are: Check to check, Uncheck to uncheck, Toggle to toggle.
        /// </summary>
        [Category("Options")]
        public CheckType Action { get; set; }

        /// <summary>
        /// How much to wait before performing the action (in milliseconds)
        /// <para>The default is 200 milliseconds.</para>
        /// </summary>
        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        /// <summary>
        /// How much to wait after the click action (in milliseconds).
        /// <para>The default is 300 milliseconds.</para>
        /// </summary>
        [Category("Common")]
        public InArgument<int> DelayAfter { get; set; }

        /// <summary>
        /// Activity constructor.
        /// </summary>
        public Check() : base()
        {
            // Both variables are declared on the Try sequence, so GetElementActivity, the toggle
            // branch and SetAttribute all share them within one execution.
            Variable<UiElement> targetElement = new Variable<UiElement>("targetElement");
            // Holds the state to write: true for Check, false for Uncheck, and the inverse of the
            // current attribute for Toggle.
            Variable<bool> check = new Variable<bool>();
            var exception = new DelegateInArgument<System.Exception>("exception");

            // The lambdas inside this delegate read Action, DelayBefore and DelayAfter from this
            // instance when they are evaluated, not when the constructor runs.
            this.Implementation = () =>
            {
                TryCatch errorHandler = new TryCatch();
                errorHandler.Try = new Sequence()
                {
                    Variables = { targetElement, check },
                    Activities =
                    {
                        new GetElementActivity()
                        {
                            // The element found here is what both the attribute read and the
                            // attribute write act on. An unset DelayBefore falls back to 200 ms,
                            // while an explicit 0 gives no delay.
                            UiElement = targetElement,
                            Target = this.Target,
                            DelayBefore = new InArgument<int>((ctx) => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200)
                        },
                        new If()
                        {
                            Condition = new InArgument<bool>((ctx) => Action != CheckType.Toggle),
                            Then = new Assign<bool>()
                            {
                                To = check,
                                Value = new InArgument<bool>((ctx) => Action == CheckType.Check),
                            },
                            Else = new Sequence()
                            {
                                Activities =
                                {
                                    new GetElementAttribute()
                                    {
                                        // For Toggle, the current value is read into check and
                                        // then inverted, so a checked box (true) becomes false and
                                        // is written back as unchecked.
                                        Attribute = "checked",
                                        Element = targetElement,
                                        Result = new OutArgument<bool>(check),
                                    },
                                    new Assign<bool>()
                                    {
                                        To = check,
                                        Value = new InArgument<bool>((ctx) => !check.Get(ctx)),
                                    },
                                },
                            },
                        },
                        new SetAttribute<bool>()
                        {
                            AttributeName = "checked",
                            AttributeValue = new InArgument<bool>(check),
                            Element = targetElement,
                            DelayAfter = new InArgument<int>((ctx) => DelayAfter.Expression != null ? DelayAfter.Get(ctx) : 300),
                        },
                    },
                };
                // Unless ContinueOnError is true, the exception is rethrown by a Throw that
                // carries this activity's DisplayName. When it is true, the failure ends the
                // activity quietly.
                errorHandler.Catches.Add(new Catch<System.Exception>
                {
                    Action =
                        new ActivityAction<System.Exception>
                        {
                            Argument = exception,
                            Handler = new If
                            {
                                Condition = new InArgument<bool>(context => ContinueOnError.Get(context)),
                                Else = new Throw()
                                {
                                    Exception = new InArgument<System.Exception>(context => exception.Get(context)),
                                    DisplayName = DisplayName
                                }
                            }
                        }
                });

                return errorHandler;
            };
        }
    }
}
