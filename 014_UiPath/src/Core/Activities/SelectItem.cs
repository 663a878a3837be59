/*
 * Selects an item in a UI element by setting the element's "selectedItem" attribute to the Item
 * text. A TryCatch-wrapped sequence first resolves Target into a targetElement variable through
 * GetElementActivity. SetAttribute then writes the attribute on that element. Errors are dropped
 * when ContinueOnError is true and rethrown otherwise.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    public class SelectItem : ElementActivity
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Item { get; set; }

        [Browsable(false)]
        public List<string> Items { get; set; }

        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }
        [Category("Common")]
        public InArgument<int> DelayAfter { get; set; }

        public SelectItem()
        {
            // Scoped to the Sequence. It carries the resolved element from the lookup step to
            // SetAttribute.
            var targetElement = new Variable<UiElement>("targetElement");
            var exception = new DelegateInArgument<Exception>("exception");

            Implementation = () => new TryCatch()
            {
                Try = new Sequence()
                {
                    Variables = { targetElement },
                    Activities = 
                    {
                        new GetElementActivity()
                        {
                            // An unbound DelayBefore becomes 200 ms before the lookup, and an
                            // unbound DelayAfter becomes 300 ms on SetAttribute.
                            UiElement = targetElement,
                            Target = Target,
                            DelayBefore = new InArgument<int>(ctx => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200)
                        },
                        new SetAttribute<string>()
                        {
                            AttributeName = "selectedItem",
                            AttributeValue = new InArgument<string>((ctx) => Item.Get(ctx)),
                            Element = targetElement,
                            DelayAfter = new InArgument<int>((ctx) => DelayAfter.Expression != null ? DelayAfter.Get(ctx) : 300),
                        }
                    }
                },
                Catches =
                {
                    new Catch<Exception>()
                    {
                        // The If has no Then branch. With ContinueOnError true the exception ends
                        // here; otherwise it is rethrown under this activity's display name.
                        Action = new ActivityAction<Exception>()
                        {
                            Argument = exception,
                            Handler = new If()
                            {
                                Condition = new InArgument<bool>((context) => ContinueOnError.Get(context)),
                                Else = new Throw()
                                {
                                    Exception = new InArgument<Exception>((context) => exception.Get(context)),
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
