/*
 * Reports whether OCR finds a text inside a UI element, returning a bool result instead of an
 * exception. The target is resolved into a workflow variable. FindOCRText then searches that
 * element for the given occurrence of Text, using the OCR function supplied in OCREngine and
 * taking its timeout from the element's own Timeout. Result is set to true before the search and
 * is only changed to false by the catch-all handler, so any exception during target resolution or
 * the search yields false.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;

namespace UiPath.Core.Activities
{
    public class OCRTextExists : ElementActivityWithResult<bool>, ITargetActivity
    {
        /// <summary>
        /// Text
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        /// <summary>
        /// The occurance number
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<int> Occurrence { get; set; }

        /// <summary>
        /// The OCR engine to use
        /// </summary>
        [Browsable(false)]
        public ActivityFunc<System.Drawing.Image, IEnumerable<KeyValuePair<Rectangle, string>>> OCREngine { get; set; }

        /// <summary>
        /// Rejects the activity at design time when no OCR handler is plugged in, because the
        /// search step receives this function unchanged.
        /// </summary>
        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            if (OCREngine.Handler == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("OCREngine"));
            }
            base.CacheMetadata(metadata);
        }

        public OCRTextExists()
        {
            // Defaults are 3000 ms to find the target and the first occurrence of the text.
            this.Target.TimeoutMS = new InArgument<int>(3000);
            this.Occurrence = new InArgument<int>(1);

            Variable<UiElement> targetElement = new Variable<UiElement>("targetElement");
            DelegateInArgument<Exception> exception = new DelegateInArgument<Exception>("exception");

            this.Implementation = () => new TryCatch
            {
                Try = new Sequence
                {
                    Variables = { targetElement },
                    Activities =
                    {
                        new Assign<bool>
                        {
                            // Set up front so that a run reaching the end without throwing keeps
                            // true.
                            To = new OutArgument<bool>(ctx => Result.Get(ctx)),
                            Value = true
                        },
                        new GetElementActivity
                        {
                            Target = this.Target,
                            UiElement = targetElement
                        },
                        new FindOCRText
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
                        }
                    },
                },
                Catches =
                {
                    new Catch<Exception>
                    {
                        // Swallows every exception, including a failure to find the target within
                        // the 3000 ms default, and reports it as false.
                        Action = new ActivityAction<Exception>
                        {
                            Argument = exception,
                            Handler = new Assign<bool>
                            {
                                To = new OutArgument<bool>(ctx => Result.Get(ctx)),
                                Value = false
                            }
                        }
                    }
                }
            };
        }
    }
}
