using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Monitors for a mouse clicks outside of the specified application(s) or desktop element(s).
    /// </summary>
    /// <remarks>
    /// Can be used as child of an Application Event Trigger activity, or as a stand-alone activity.
    /// If you use it as an Application Event Trigger child, the checkbox for events by this activity
    /// are the same as those of the parent activity. If you use it as a stand-alone activity, you
    /// must check the events on which to trigger.
    /// </remarks>
    public class MouseTrigger : TriggerActivity
    {
        /// <summary>
        /// Created on start and released on stop, in the same way as the selector triggers'
        /// Monitor.
        /// </summary>
        private Monitor _monitor;

        public MouseTrigger() : base()
        {
            // Asynchronous unless changed in the designer.
            EventMode = EventMode.Asynchronous;
        }

        /// <summary>
        /// Input. Required. The button to use.
        /// </summary>
        [Category("Input")]
        public MouseButton MouseButton { get; set; }

        /// <summary>
        /// Optional. Constrains the scope of the event to specific elements. The default is for all
        /// events raised from the unmodified UI elements to be captured.
        /// </summary>
        [Category("Options")]
        public EventMode EventMode { get; set; }

        /// <summary>
        /// Optional. Constrains the types of keys that can be used with the MouseButton for recording
        /// the event.
        /// </summary>
        [Category("Options")]
        public MonitoringKeyModifiers KeyModifiers { get; set; }

        /// <inheritdoc />
        protected override void StartMonitor(NativeActivityContext context)
        {
            _monitor = new Monitor();

            // register event handlers
            _monitor.Mouse += Monitor_Mouse;

            // No selector, so any click with the chosen button and modifiers fires, wherever it
            // lands.
            _monitor.MonitorClick(MouseButton, KeyModifiers, EventMode);
        }

        private void Monitor_Mouse(EventInfo pEventInfo)
        {
            // The click position is passed as the trigger result, not a target node.
            Event_Trigger(pEventInfo.Position, pEventInfo);
        }

        /// <inheritdoc />
        protected override void StopMonitor(ActivityContext context)
        {
            if (_monitor != null)
            {
                // stop monitoring
                _monitor.StopMonitoring();
                _monitor.Dispose();
                // Cleared so a second stop does nothing.
                _monitor = null;
            }
        }
    }
}
