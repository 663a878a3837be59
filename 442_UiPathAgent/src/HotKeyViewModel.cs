/*
 * Wraps a GlobalHotKey for display, turning it into text such as Ctrl+Shift+F5 and raising change
 * notification for that text when the key is replaced. The comparer treats two hot keys as equal
 * when their names match, so set operations merge entries by name whatever their keys or
 * modifiers.
 */
using UiPath.Agent.Services;
using UiPath.Agent.Utilities;
using System.Text;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;

namespace UiPath.Agent
{
    internal class HotKeyEqualityComparerByName : IEqualityComparer<GlobalHotKey>
    {
        public bool Equals(GlobalHotKey firstHotKey, GlobalHotKey secondHotKey)
        {
            // Only Name is compared; a null argument throws on the member access.
            return firstHotKey.Name == secondHotKey.Name;
        }

        public int GetHashCode(GlobalHotKey hotKey)
        {
            return hotKey.Name.GetHashCode();
        }
    }

    public class HotKeyViewModel: ObservableObject
    {
        private GlobalHotKey _hotKey;

        public HotKeyViewModel(GlobalHotKey hotKey)
        {
            _hotKey = hotKey;
        }

        public HotKeyViewModel(string name)
        {
            _hotKey = GlobalHotKey.CreateEmpty(name);
        }

        public GlobalHotKey HotKey
        {
            get => _hotKey;
            set
            {
                // The notification goes only to HotKeyString, not to HotKey itself.
                if (value != _hotKey)
                {
                    _hotKey = value;
                    OnPropertyChanged("HotKeyString");
                }
            }
        }

        public override string ToString()
        {
            return _hotKey.Name;
        }

        public string HotKeyString
        {
            get
            {
                // An empty hot key shows as an empty string, so a cleared slot displays nothing.
                if (!_hotKey.IsEmpty())
                    return GenerateShortcutText(_hotKey);

                return "";
            }
        }
        /// <summary>
        /// Builds the prefix in the fixed order Ctrl, Shift, Alt, then adds the key's name from
        /// Win32Wrapper; for example, Control and Alt together give the prefix Ctrl+Alt+ before the
        /// key name.
        /// </summary>
        private string GenerateShortcutText(GlobalHotKey hotKey)
        {
            var sb = new StringBuilder();
            if ((hotKey.ModifierKeys & ModifierKeys.Control) != 0)
            {
                sb.Append("Ctrl+");
            }

            if ((hotKey.ModifierKeys & ModifierKeys.Shift) != 0)
            {
                sb.Append("Shift+");
            }

            if ((hotKey.ModifierKeys & ModifierKeys.Alt) != 0)
            {
                sb.Append("Alt+");
            }

            if (!hotKey.IsEmpty())
            {
                sb.Append(Win32Wrapper.GetStringFromKey(hotKey.Key));
            }

            return sb.ToString();
        }
    }
}
