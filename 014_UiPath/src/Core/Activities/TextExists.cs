/*
 * Reports whether text appears in a UI element. Result is first set to true, the element is found
 * through the configured Target, and FindText searches it for Text at the given Occurrence. Any
 * exception from finding or searching is caught and sets Result to false. Result therefore stays
 * true only when both steps finish without throwing. The defaults are a 3000 ms target timeout and
 * occurrence 1.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Linq.Expressions;

namespace UiPath.Core.Activities
{
    public class TextExists : ElementActivityWithResult<bool>
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<int> Occurrence { get; set; }

        [Category("Options")]
        public bool FormattedText { get; set; }

        public TextExists()
            : base()
        {
            // Target is inherited, and only its default timeout is set here.
            Target.TimeoutMS = new InArgument<int>(3000);
            Occurrence = new InArgument<int>(1);

            // Shared between GetElementActivity, which fills it, and FindText, which searches the
            // found element.
            var targetElement = new Variable<UiElement>("targetElement");
            var exception = new DelegateInArgument<Exception>("exception");

            Implementation = () => new TryCatch()
            {
                Variables =
                {
                    targetElement
                },
                Try = new Sequence()
                {
                    Activities =
                    {
                        new Assign<bool>()
                        {
                            // Result is set to true before the search. If a later step throws, the
                            // catch overwrites it with false.
                            To = new OutArgument<bool>(ctx => Result.Get(ctx)),
                            Value = true,
                        },
                        new GetElementActivity()
                        {
                            Target = Target,
                            UiElement = targetElement,
                        },
                        new FindText()
                        {
                            FormattedText = FormattedText,
                            Text = new InArgument<string>(ctx => Text.Get(ctx)),
                            Occurrence = new InArgument<int>(ctx => Occurrence.Get(ctx)),
                            Target = new Target()
                            {
                                Element = targetElement,
                                TimeoutMS = new InArgument<int>(ctx => targetElement.Get(ctx).Timeout)
                            }
                        }
                    }
                },
                Catches =
                {
                    new Catch<Exception>()
                    {
                        // Catches every Exception type. For example, an element not found within
                        // the 3000 ms timeout also yields false.
                        Action = new ActivityAction<Exception>()
                        {
                            Argument = exception,
                            Handler = new Assign<bool>()
                            {
                            To = new OutArgument<bool>(ctx => Result.Get(ctx)),
                            Value = false,
                            }
                        }
                    }
                }
            };
        }
    }
}
