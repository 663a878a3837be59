/*
 * Shared base for typing activities. Subclasses supply the text through GetText, and ExecuteAsync
 * finds the target element and types the text into it with the configured delays. A design-time
 * check rejects enabling both SimulateType and SendWindowMessages.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public abstract class BaseTypeInto : KeyboardActivity
    {
        protected abstract string GetText(AsyncCodeActivityContext context);

        [Category("Options")]
        public bool SimulateType { get; set; }

        [Category("Options")]
        public bool SendWindowMessages { get; set; }

        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            if (SimulateType && SendWindowMessages)
                metadata.AddValidationError("Only one of the SimulateType and SendWindowMessages options can be set");

            base.CacheMetadata(metadata);
        }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            string text = GetText(context);
            int delayKeys = DelayBetweenKeys.Get(context);
            // 200 ms before and 300 ms after are passed as fallbacks for delays the user left
            // unset.
            int delayBefore = context.GetValueOrDefault(DelayBefore, 200);
            int delayAfter = context.GetValueOrDefault(DelayMS, 300);

            return this.Target.GetElementAsync(context, cancellationToken, delayBefore)
                .Then<UiElement>((UiElement element) =>
                {
                    // Typing happens in the continuation attached to the element lookup, using
                    // values read from the context beforehand.
                    TypeText(element, text, delayKeys, delayAfter, SimulateType, SendWindowMessages);
                });
        }
        #endregion
    }
}
