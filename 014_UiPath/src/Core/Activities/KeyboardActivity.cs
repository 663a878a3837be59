using System.Activities;
using System.ComponentModel;
using System.Threading;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Base of the activities that type into a target element: the delays around the typing and
    /// between keys, and the typing itself.
    /// </summary>
    public abstract class KeyboardActivity : TargetAsyncActivity
    {
        /// <summary>Milliseconds between two keys.</summary>
        [Category("Options")]
        public InArgument<int> DelayBetweenKeys { get; set; }

        /// <summary>Milliseconds before the element is looked for.</summary>
        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        /// <summary>Milliseconds after the typing.</summary>
        [Category("Common")]
        [DisplayName("DelayAfter")]
        public InArgument<int> DelayMS { get; set; }

        /// <summary>
        /// Types the text into the element: through the element's own API when simulating, as
        /// window messages when asked, else as hardware input; then waits delayAfter ms.
        /// </summary>
        protected void TypeText(UiElement element, string text, int delayBetweenKeys, int delayAfter, bool simulateType, bool sendWindowMessages)
        {
            var method = simulateType ? InputMethod.API
                : sendWindowMessages ? InputMethod.WINDOW_MESSAGES
                : InputMethod.SYNTHESIZE_INPUT;
            element.WriteText(text, method, delayBetweenKeys);
            Thread.Sleep(delayAfter);
        }
    }
}
