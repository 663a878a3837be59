using System;
using System.Windows.Input;

namespace UiPath.Shared.Recorder.Contracts
{
    /// <summary>
    /// A key pressed or released during a selection, with the modifiers held; a handler that acts on it
    /// sets Handled.
    /// </summary>
    internal class KeyboardInputEventArgs : EventArgs
    {
        public KeyboardInputEventArgs(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Key Key { get; }

        public ModifierKeys Modifiers { get; }

        public bool Handled { get; set; }
    }
}
