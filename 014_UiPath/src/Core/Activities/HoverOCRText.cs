/*
 * Composes a workflow that hovers the mouse over text found by OCR inside a UI element.
 * GetElementActivity resolves Target into a shared variable. FindOCRText overwrites that variable
 * with a copy clipped to the requested text occurrence. Hover then targets the clipped element.
 * Any exception from the three steps is swallowed when ContinueOnError is true and rethrown
 * otherwise.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Linq.Expressions;

namespace UiPath.Core.Activities
{
    public class HoverOCRText : OCRElementActivity, IMouseActivity
    {
        [Category("Options")]
        public bool SendWindowMessages { get; set; }

        [Category("Options")]
        public CursorPosition CursorPosition { get; set; }

        /// <summary>
        /// Default delay after activity is 300 MS
        /// </summary>
        [Category("Common")]
        [DisplayName("DelayAfter")]
        public InArgument<int> DelayMS { get; set; }

        /// <summary>
        /// Default is 200 MS
        /// </summary>
        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if (CursorPosition != null)
            {
                CursorPosition.CacheMetadata(metadata);
            }
        }

        public HoverOCRText()
        {
            // targetElement is shared by all three children: written by the lookup, replaced by
            // the OCR step, and read by Hover. exception receives the caught error for the
            // handler.
            var targetElement = new Variable<UiElement>("targetElement");
            var exception = new DelegateInArgument<Exception>("exception");

            // Defaults to the center of the found text with zero offsets.
            CursorPosition = new CursorPosition() { OffsetX = new InArgument<int>(), OffsetY = new InArgument<int>(), Position = Position.Center };

            // The lambda runs when the runtime builds this activity's tree. Plain properties such
            // as Target, OCREngine, SendWindowMessages and CursorPosition are read then.
            // InArgument values are evaluated on each execution through the ctx lambdas.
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
                                // The 200 ms pre-delay is applied only here; Hover gets
                                // DelayBefore 0 so the wait does not happen twice. The OCR step's
                                // timeout comes from the resolved element's Timeout.
                                Target = Target,
                                UiElement = targetElement,
                                DelayBefore = new InArgument<int>(ctx => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200),
                            },

                            new FindOCRText()
                            {
                                Text = new InArgument<string>(ctx => Text.Get(ctx)),
                                Occurrence = new InArgument<int>(ctx => Occurrence.Get(ctx)),
                                OCREngine = OCREngine,
                                Target = new Target
                                {
                                    Element = targetElement,
                                    TimeoutMS = new InArgument<int>(ctx => targetElement.Get(ctx).Timeout)
                                },
                                Element = targetElement
                            },

                            new Hover()
                            {
                                SendWindowMessages = SendWindowMessages,
                                Target = new Target
                                {
                                    Element = targetElement
                                },
                                DelayMS = new InArgument<int>(ctx => DelayMS.Expression != null ? DelayMS.Get(ctx) : 300),
                                DelayBefore = new InArgument<int>(0),
                                CursorPosition = CursorPosition
                            }
                        }
                    },
                    Catches =
                    {
                        new Catch<Exception>
                        {
                            // The If has no Then branch, so a true ContinueOnError ends the
                            // activity quietly. Otherwise the exception is rethrown under this
                            // activity's DisplayName.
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
