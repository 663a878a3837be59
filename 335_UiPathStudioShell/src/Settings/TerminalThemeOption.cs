using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shell.LocalizationResources;

namespace UiPath.Studio.Shell.Settings
{
    /// <summary>
    /// One row of the "Theme" combo: the stored preference plus its user-visible label.
    /// The label is resolved through a getter so it follows the language selected in the same
    /// settings session instead of being baked at page-construction time.
    /// </summary>
    public sealed class TerminalThemeOption
    {
        private readonly Func<string> _displayName;

        public TerminalThemeOption(TerminalThemePreference value, Func<string> displayName)
        {
            Value = value;
            _displayName = displayName;
        }

        public TerminalThemePreference Value { get; }
        /// <summary>
        /// The delegate is called on every read, so the label reflects the current language each
        /// time.
        /// </summary>
        public string DisplayName => _displayName();

        public override string ToString() => DisplayName;

        // Stable identity independent of the label text, so a language switch doesn't look like a
        // different option to the ComboBox's SelectedItem matcher.
        public override bool Equals(object obj) => obj is TerminalThemeOption other && other.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }
}
