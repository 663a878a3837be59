/*
 * Clicks on a piece of text that OCR finds inside a target element, built as a composed workflow
 * rather than custom execution code. GetElementActivity resolves the target into a shared workflow
 * variable. FindOCRText receives that same variable as its Element, and its Target wraps that
 * element. Click then targets whatever the variable holds and applies the mouse, modifier and
 * cursor settings. The child tree is created lazily through the Implementation lambda. Any
 * exception from the three steps is dropped when ContinueOnError is true and rethrown otherwise.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Activities.Validation;
using UiPath.Core;
using UiPath.Vision.OCR;

namespace UiPath.Core.Activities
{
    public sealed class ClickOCRText : OCRElementActivity, IMouseActivity
    {
        [Category("Options")]
        public CursorPosition CursorPosition { get; set; }

        [Category("Input")]
        public ClickType ClickType { get; set; }

        [Category("Input")]
        public MouseButton MouseButton { get; set; }

        [Category("Options")]
        public bool SendWindowMessages { get; set; }

        [Category("Options")]
        public KeyModifiers KeyModifiers { get; set; }

        [Category("Common")]
        [DisplayName("DelayAfter")]
        public InArgument<int> DelayMS { get; set; }

        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // CursorPosition has a public setter, so it can be null after construction; its offset
            // arguments are registered only when an instance is present.
            if (CursorPosition != null)
            {
                CursorPosition.CacheMetadata(metadata);
            }
        }

        public ClickOCRText()
        {
            // The default cursor position is the center of the found text, with offset arguments
            // that have no expression bound.
            CursorPosition = new CursorPosition
            {
                OffsetX = new InArgument<int>(),
                OffsetY = new InArgument<int>(),
                Position = Position.Center
            };

            // The variable and the exception argument are created once per activity instance and
            // captured by the Implementation lambda. The variable is scoped to the Sequence, so
            // all three children see the same element.
            Variable<UiElement> targetElement = new Variable<UiElement>("targetElement");
            DelegateInArgument<Exception> exception = new DelegateInArgument<Exception>("exception");
            // The catch handler is an If with only an Else branch. When ContinueOnError evaluates
            // to true, the exception is discarded and the activity completes normally; otherwise
            // it is rethrown under this activity's DisplayName.
            Implementation = () => new TryCatch
            {
                Try = new Sequence
                {
                    Variables = { targetElement },
                    Activities =
                    {
                        new GetElementActivity {Target = Target,
                            UiElement = targetElement,
                            DelayBefore = new InArgument<int>(ctx => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200)
                        },

                        new FindOCRText
                        {
                            Text = new InArgument<string>(ctx => Text.Get(ctx)),
                            Occurrence = new InArgument<int>(ctx => Occurrence.Get(ctx)),
                            OCREngine = OCREngine,
                            Target = new Target{Element = targetElement, TimeoutMS = new InArgument<int>(ctx => targetElement.Get(ctx).Timeout)},
                            Element = targetElement
                        },

                        new Click
                        {
                            SendWindowMessages = SendWindowMessages,
                            Target = new Target{Element = targetElement},
                            DelayMS = new InArgument<int>(ctx => DelayMS.Expression != null ? DelayMS.Get(ctx) : 300),
                            DelayBefore = new InArgument<int>(0),
                            CursorPosition = CursorPosition,
                            KeyModifiers = KeyModifiers,
                            ClickType = ClickType,
                            MouseButton = MouseButton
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
