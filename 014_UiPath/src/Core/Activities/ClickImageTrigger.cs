using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Spies for clicking a particular image.
    /// </summary>
    /// <remarks>
    /// Can be used as child of an Application Event Trigger activity, or as a stand-alone activity.
    /// If you use it as an Application Event Trigger child, the checkbox for events by this activity
    /// are the same as those of the parent activity. If you use it as a stand-alone activity, you
    /// must check the events on which to trigger.
    /// </remarks>
    public class ClickImageTrigger : SelectorTriggerActivity
    {
        /// <summary>
        /// Properties of the image to be clicked.
        /// </summary>
        [Category("Input")]
        public ImageTarget Image { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClickImageTrigger()
        {
            // A new activity starts with an empty image target to fill in.
            Image = new ImageTarget();
        }

        /// <inheritdoc />
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base validation runs first, so selector errors are reported even when Image is
            // missing.
            base.CacheMetadata(metadata);

            if (Image == null)
            {
                metadata.AddValidationError(new PropertyNotSetException(nameof(Image)));
                // Returning here skips Image.CacheMetadata, which would otherwise run on null.
                return;
            }

            Image.CacheMetadata(metadata);
        }

        /// <inheritdoc />
        protected override void StartSelectorMonitor(NativeActivityContext context, Selector selector)
        {
            // A fresh monitor on every start. The base StopMonitor disposes it and clears the
            // field.
            Monitor = new Monitor();

            // register event handlers
            Monitor.Mouse += SelectorMonitor_EventTrigger;

            // Image and accuracy are resolved from the runtime context on each start, not fixed at
            // design time.
            System.Drawing.Image image = Image.GetRuntimeImage(context);

            double accuracy = Image.Accuracy.Get(context);

            // This class has no IncludeChildren option; this call always passes true after the
            // selector.
            Monitor.MonitorClickOnImage(MouseButton, KeyModifiers, EventType, selector, true, ClippingRegion, image, accuracy);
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
