// Plain stand-in for the input monitor of the native UI automation library (global mouse and
// keyboard hooks, a device-level service that is not here): it keeps what it was asked to watch
// and raises no events, since this machine has no input devices to hook.
using System;
using System.Collections.Generic;
using System.Drawing;
using UiPath.Core.Activities;

namespace UiPath.Core
{
    /// <summary>A mouse or keyboard event that a monitor intercepted.</summary>
    [Serializable]
    public class EventInfo
    {
        /// <summary>Screen point of the event.</summary>
        public Point Position { get; set; }

        /// <summary>The element that the event went to.</summary>
        public UiElement TargetNode { get; set; }

        /// <summary>Whether the event went on to its target at once or waited for the handler.</summary>
        public EventMode Forward { get; set; }

        /// <summary>Whether a blocked event is sent again once handled.</summary>
        public bool ReplayEvent { get; set; }

        /// <summary>Sends the event again; with no input devices here there is nothing to send it to.</summary>
        public void Replay()
        {
            throw new NotSupportedException("Input events can't be replayed on this machine.");
        }
    }

    /// <summary>Watches mouse and keyboard input and reports it through its events.</summary>
    public class Monitor : IDisposable
    {
        public delegate void MouseEventHandler(EventInfo eventInfo);

        public delegate void KeyboardEventHandler(EventInfo eventInfo);

        public event MouseEventHandler Mouse;

        public event KeyboardEventHandler Keyboard;

        readonly List<string> _watched = new List<string>();

        /// <summary>What is being watched, one line each.</summary>
        public IReadOnlyList<string> Watched { get { return _watched; } }

        public void MonitorClick(MouseButton button, MonitoringKeyModifiers modifiers, EventMode mode)
        {
            Watch($"click {button} {modifiers} {mode}");
        }

        public void MonitorClick(MouseButton button, KeyModifiers modifiers, EventType type, Selector selector, bool includeChildren, Region clippingRegion)
        {
            Watch($"click {button} {modifiers} {type} on {Required(selector)}");
        }

        public void MonitorClickOnImage(MouseButton button, KeyModifiers modifiers, EventType type, Selector selector, bool includeChildren, Region clippingRegion, Image image, double accuracy)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }
            Watch($"click {button} {modifiers} {type} on an image in {Required(selector)}");
        }

        public void MonitorHotkey(string key, MonitoringKeyModifiers modifiers, bool useWindowsHotKey, EventMode mode)
        {
            Watch($"hotkey {modifiers}+{key} {mode}");
        }

        public void MonitorHotkey(string key, KeyModifiers modifiers, EventType type, Selector selector, bool includeChildren)
        {
            Watch($"key {modifiers}+{key} {type} on {Required(selector)}");
        }

        public void MonitorAnyMouse(EventMode mode)
        {
            Watch($"any mouse {mode}");
        }

        public void MonitorAnyKey(EventMode mode)
        {
            Watch($"any key {mode}");
        }

        public void StopMonitoring()
        {
            _watched.Clear();
        }

        public void Dispose()
        {
            StopMonitoring();
            Mouse = null;
            Keyboard = null;
        }

        void Watch(string what)
        {
            _watched.Add(what);
        }

        static string Required(Selector selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }
            return selector.ToString();
        }
    }
}
