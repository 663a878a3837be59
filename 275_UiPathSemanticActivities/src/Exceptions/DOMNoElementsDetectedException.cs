/*
 * Signals that no page elements were found, and records in Step which detection step came up
 * empty.
 */
namespace UiPath.Semantic.Activities.Exceptions
{
    internal class DOMNoElementsDetectedException : SemaException
    {
        public DOMNoElementsDetectedException(DOMNoElementsDetectedStep step, string message)
            : base(message)
        {
            this.Step = step;
        }

        public DOMNoElementsDetectedStep Step { get; }

        /// <summary>
        /// Factory methods pair each step with a default message, which callers may replace with
        /// their own text.
        /// </summary>
        public static DOMNoElementsDetectedException JsScript(string message = "JSScript ::: No elements detected")
        {
            return new DOMNoElementsDetectedException(DOMNoElementsDetectedStep.JsScript, message);
        }

        public static DOMNoElementsDetectedException MultiFind(string message = "MultiFind ::: No elements detected")
        {
            return new DOMNoElementsDetectedException(DOMNoElementsDetectedStep.MultiFind, message);
        }
    }
}
