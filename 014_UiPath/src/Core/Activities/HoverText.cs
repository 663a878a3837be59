/*
 * Moves the mouse over text found inside a target element, built as a composed workflow.
 * GetElementActivity resolves the target into a shared variable. FindText searches for the given
 * occurrence of Text and receives that same variable as its UiElement. Hover then targets whatever
 * the variable holds, at the configured cursor position. Errors are dropped when ContinueOnError
 * is true and rethrown otherwise.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Core;

namespace UiPath.Core.Activities
{
    public class HoverText : ElementActivity, IMouseActivity
    {
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<int> Occurrence { get; set; }

        [Category("Options")]
        public bool SendWindowMessages { get; set; }

        [Category("Options")]
        public bool FormattedText { get; set; }

        [Category("Options")]
        public CursorPosition CursorPosition { get; set; }

        [Category("Common")]
        [DisplayName("DelayAfter")]
        public InArgument<int> DelayMS { get; set; }


        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // CursorPosition has a public setter and can be null; its offset arguments are
            // registered only when it exists.
            if (CursorPosition != null)
            {
                CursorPosition.CacheMetadata(metadata);
            }
        }

        public HoverText()
        {
            Variable<UiElement> targetElement = new Variable<UiElement>("targetElement");
            DelegateInArgument<Exception> exception = new DelegateInArgument<Exception>("exception");
            // The default cursor position is the center of the found text, with offset arguments
            // that have no expression bound.
            CursorPosition = new CursorPosition
            {
                OffsetX = new InArgument<int>(),
                OffsetY = new InArgument<int>(),
                Position = Position.Center
            };
            // Occurrence starts as the literal 0, so the required argument already holds a value
            // when no occurrence is chosen.
            Occurrence = new InArgument<int>(0);

            Implementation = () => new TryCatch
            {
                Try = new Sequence
                {
                    Variables = { targetElement },
                    Activities =
                    {
                        new GetElementActivity { Target = Target,
                            UiElement = targetElement,
                            DelayBefore = new InArgument<int>(ctx => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200)
                        },

                        new FindText
                        {
                            FormattedText = FormattedText,
                            Text = new InArgument<string>(ctx => Text.Get(ctx)),
                            Occurrence = new InArgument<int>(ctx => Occurrence.Get(ctx)),
                            Target = new Target{Element = targetElement},
                            UiElement = targetElement
                        },

                        new Hover
                        {
                            SendWindowMessages = SendWindowMessages,
                            Target = new Target{Element = targetElement},
                            DelayBefore = new InArgument<int>(0),
                            DelayMS = new InArgument<int>(ctx => DelayMS.Expression != null ? DelayMS.Get(ctx) : 300),
                            CursorPosition = CursorPosition,
                        }
                    }
                },
                Catches =
                            {
                                new Catch<Exception>
                                {
                                    // The handler has only an Else branch. When ContinueOnError is
                                    // true the exception is discarded; otherwise it is rethrown
                                    // under this activity's DisplayName.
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
