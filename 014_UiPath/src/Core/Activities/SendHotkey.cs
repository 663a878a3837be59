using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Sends a keyboard shortcut to a UI element: the modifiers are pressed, the key is typed (a special key by its name
    /// when SpecialKey is set) and the modifiers are released in reverse order.
    /// </summary>
    public class SendHotkey : BaseTypeInto
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Key { get; set; }

        [Category("Input")]
        public KeyModifiers KeyModifiers { get; set; }

        [Category("Input")]
        public bool SpecialKey { get; set; }

        protected override string GetText(AsyncCodeActivityContext context)
        {
            return BuildHotkeyText(Key.Get(context), KeyModifiers, SpecialKey);
        }

        /// <summary>The typing markup of the shortcut, e.g. "[d(ctrl)][d(shift)]s[u(shift)][u(ctrl)]".</summary>
        public static string BuildHotkeyText(string key, KeyModifiers modifiers, bool specialKey)
        {
            var names = new List<string>();
            foreach (KeyModifiers modifier in new[] { KeyModifiers.Alt, KeyModifiers.Ctrl, KeyModifiers.Shift, KeyModifiers.Win })
            {
                if (modifier != KeyModifiers.None && modifiers.HasFlag(modifier))
                {
                    names.Add(modifier.ToString().ToLowerInvariant());
                }
            }
            var text = string.Empty;
            foreach (var name in names)
            {
                text += "[d(" + name + ")]";
            }
            text += specialKey ? "[k(" + key + ")]" : key;
            names.Reverse();
            foreach (var name in names)
            {
                text += "[u(" + name + ")]";
            }
            return text;
        }
    }
}
