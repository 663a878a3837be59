using System;
using System.Activities;
using System.ComponentModel;
namespace UiPath.Core.Activities
{
    /// <summary>
    /// Trigger activity that fires on any mouse or keyboard input
    /// </summary>
    public class SystemTrigger : UiPath.Core.Activities.TriggerActivity
    {
        /// <summary>
        /// Input Type
        /// </summary>
        [Category("Input")]
        public Input TriggerInput { get; set; }

        /// <summary>
        /// Event Mode 
        /// </summary>
        [Category("Options")]
        public EventMode EventMode { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Input is a flags value. With None, no monitor would start and the trigger could
            // never fire.
            if (TriggerInput == Input.None)
                metadata.AddValidationError($"At least one Input must be set in Trigger Input property");

            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// The class constructor
        /// </summary>
        public SystemTrigger()
        {
            // By default the trigger listens to both keyboard and mouse.
            TriggerInput = Input.Keyboard | Input.Mouse;
        }

        #region Protected members

        #region Monitor
        Monitor _monitor;

        /// <summary>
        /// Starts the mouse and keyboard monitors as selected
        /// </summary>
        protected override void StartMonitor(NativeActivityContext context)
        {
            // A new Monitor is created on each start; StopMonitor disposes it and clears the
            // field.
            _monitor = new Monitor();
            if (TriggerInput.HasFlag(Input.Mouse))
            {
                // The handler is attached before monitoring starts, so the first event already has
                // a receiver.
                _monitor.Mouse += Monitor_Triggered;
                _monitor.MonitorAnyMouse(EventMode);
            }
            if (TriggerInput.HasFlag(Input.Keyboard))
            {
                _monitor.Keyboard += Monitor_Triggered;
                _monitor.MonitorAnyKey(EventMode);
            }
        }

        /// <summary>
        /// The monitor event handler
        /// </summary>
        private void Monitor_Triggered(EventInfo pEventInfo)
        {
            // Both inputs feed this handler, which forwards the event position and the full event
            // info.
            Event_Trigger(pEventInfo.Position, pEventInfo);
        }

        /// <summary>
        /// Stops the monitor if needed
        /// </summary>
        protected override void StopMonitor(ActivityContext context)
        {
            // The null check makes a repeated Stop, or a Stop without a Start, do nothing.
            if (_monitor != null)
            {
                _monitor.StopMonitoring();
                _monitor.Dispose();
                _monitor = null;
            }
        }
        #endregion

        #endregion
    }
}
