using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Monitors for keypresses.
    /// </summary>
    /// <remarks>
    /// Can be used as child of an Application Event Trigger activity, or as a stand-alone activity.
    /// If you use it as an Application Event Trigger child, the checkbox for events by this activity
    /// are the same as those of the parent activity. If you use it as a stand-alone activity, you must
    /// check the events on which to trigger.
    /// </remarks>
    public class KeyPressTrigger : SelectorTriggerActivity
    {
        /// <summary>
        /// Required. The key to monitor.
        /// </summary>
        [RequiredArgument]
        [Category("Input")]
        public string Key { get; set; }

        /// <summary>
        /// Includes child elements when capturing a key press.
        /// </summary>
        [Category("Options")]
        public bool IncludeChildren { get; set; }

        /// <inheritdoc />
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // A modifier alone is enough. Only an empty Key together with no modifiers is
            // rejected.
            if (string.IsNullOrEmpty(Key) && KeyModifiers == KeyModifiers.None)
            {
                metadata.AddValidationError("A Key or KeyModifier must be used.");
            }
        }

        /// <inheritdoc />
        public KeyPressTrigger() : base()
        {
            // Defaults to true, so key presses in descendants of the selected element also fire.
            IncludeChildren = true;
        }

        /// <inheritdoc />
        protected override void StartSelectorMonitor(NativeActivityContext context, Selector selector)
        {
            // A fresh monitor on every start. Keyboard events go to the same shared handler as
            // mouse triggers.
            Monitor = new Monitor();

            // register event handlers
            Monitor.Keyboard += SelectorMonitor_EventTrigger;

            // Key may be null or empty here when only modifiers are set.
            Monitor.MonitorHotkey(Key, this.KeyModifiers, EventType, selector, IncludeChildren);
        }
    }
}
