using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Spies for a an onscreen mouse click.
    /// </summary>
    /// <remarks>
    /// Can be used as child of an Application Event Trigger activity, or as a stand-alone activity.
    /// If you use it as an Application Event Trigger child, the checkbox for events by this activity
    /// are the same as those of the parent activity. If you use it as a stand-alone activity, you
    /// must check the events on which to trigger.
    /// </remarks>
    public class ClickTrigger : SelectorTriggerActivity
    {
        /// <summary>
        /// True to capture the click even if it occurs on a child element of the element specified by
        /// the fragment.
        /// </summary>
        [Category("Options")]
        public bool IncludeChildren { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClickTrigger() : base()
        {
            // Defaults to true, so clicks on descendants of the selected element also fire.
            IncludeChildren = true;
        }

        /// <inheritdoc />
        protected override void StartSelectorMonitor(NativeActivityContext context, Selector selector)
        {
            // A fresh monitor on every start. The base StopMonitor disposes it and clears the
            // field.
            Monitor = new Monitor();

            // register event handlers
            Monitor.Mouse += SelectorMonitor_EventTrigger;

            // Click events are routed through the shared handler, which applies BlockEvent for
            // mouse-down events.
            Monitor.MonitorClick(MouseButton, KeyModifiers, EventType, selector, IncludeChildren, ClippingRegion);
        }

        /// <summary>
        /// Button to use for clicking.
        /// </summary>
        [Category("Input")]
        public MouseButton MouseButton { get; set; }

        /// <summary>
        /// Clipping region applied to the target element.
        /// </summary>
        [Category("Input")]
        public Region ClippingRegion { get; set; }

        /// <inheritdoc />
        protected override UiElement GetTarget(Selector selector)
        {
            // The element highlighted at start gets the same clipping region as the monitored
            // area.
            var target = base.GetTarget(selector);
            target.ClippingRegion = ClippingRegion;
            return target;
        }
    }
}
