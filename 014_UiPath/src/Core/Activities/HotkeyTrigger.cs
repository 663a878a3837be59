using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Monitors the specified key binding for a specific object
    /// </summary>
    public class HotkeyTrigger : TriggerActivity
    {
        Monitor _monitor;

        /// <summary>
        /// Gets or sets the key combination to trigger on
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the type of the key event. The options are Up or Down. The default value Up is used, if this is not set.
        /// </summary>
        [Category("Options")]
        public EventMode EventMode { get; set; }

        /// <summary>
        /// Gets or sets the key modifier. By default No modifier is set.
        /// </summary>
        [Category("Options")]
        public MonitoringKeyModifiers KeyModifiers { get; set; }

        /// <summary>
        /// Gets or sets if a Windows key combination should be used to mute other programs that use 
        /// the combination. By default this is false.
        /// Windows key combinations are available only for key modifier only scenarios (i.e. when
        /// Shift, Win, Alt or Control IS pressed and no other key is pressed in combination)
        /// using one of F1-F12, Insert or a digit key combination 
        /// (Insert cannot be combined with Win or Control).
        /// </summary>
        [Category("Options")]
        public bool UseWindowsHotKey { get; set; }

        public HotkeyTrigger()
        {
            // Key-up is the default event mode.
            this.EventMode = EventMode.Up;
        }

        protected override void StartMonitor(NativeActivityContext context)
        {
            // A new monitor is created on each start, and the handler is attached before
            // monitoring begins.
            _monitor = new Monitor();
            _monitor.Keyboard += new Monitor.KeyboardEventHandler(Monitor_Keyboard);
            _monitor.MonitorHotkey(this.Key, this.KeyModifiers, this.UseWindowsHotKey, this.EventMode);
        }

        private void Monitor_Keyboard(EventInfo pEventInfo)
        {
            Event_Trigger(pEventInfo.Position, pEventInfo);
        }

        protected override void StopMonitor(ActivityContext context)
        {
            // The null check makes repeated stops harmless; the field is cleared after disposal.
            if (_monitor != null)
            {
                _monitor.StopMonitoring();
                _monitor.Dispose();
                _monitor = null;
            }
        }
    }
}
