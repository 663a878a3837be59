/*
 * Holds one named hotkey binding, a key plus modifiers; a binding whose key is Key.None counts as
 * unassigned.
 */
using System.Windows.Input;

namespace UiPath.Agent.Services
{
    public class GlobalHotKey
    {
        public Key Key { get; set; }
        public ModifierKeys ModifierKeys { get; set; }
        public string Name { get; set; }

        public GlobalHotKey(string name, Key key, ModifierKeys modifierKeys)
        {
            Name = name;
            Key = key;
            ModifierKeys = modifierKeys;
        }

        public bool IsEmpty()
        {
            // Only the key decides emptiness, so a binding with modifiers but Key.None is still
            // empty.
            return Key == Key.None;
        }

        public static GlobalHotKey CreateEmpty(string name)
        {
            // Keeps the name, so an unbound hotkey can still be stored and found by name.
            return new GlobalHotKey(name, Key.None, ModifierKeys.None);
        }
    }
}
