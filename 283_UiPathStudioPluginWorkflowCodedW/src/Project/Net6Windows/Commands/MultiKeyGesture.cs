using System;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

/// <summary>
/// A chord of keys, such as Ctrl+K, C: the first key is pressed with the modifiers, the next ones
/// follow it (with or without the modifiers held), each within a second of the one before.
/// </summary>
public class MultiKeyGesture : KeyGesture
{
    private static readonly TimeSpan MaximumDelayBetweenKeyPresses = TimeSpan.FromSeconds(1);

    private readonly Key[] _keys;
    private int _currentKeyIndex;
    private DateTime _lastKeyPress;

    public MultiKeyGesture(Key[] keys, ModifierKeys modifiers)
        : this(keys, modifiers, string.Empty)
    {
    }

    public MultiKeyGesture(Key[] keys, ModifierKeys modifiers, string displayString)
        : base(keys?.Length > 0 ? keys[0] : throw new ArgumentException("A chord needs at least one key.", nameof(keys)), modifiers, displayString ?? string.Empty)
    {
        _keys = keys;
    }

    /// <summary>
    /// True when the key completes the chord. A key that goes on with the chord is handled (so no
    /// other binding takes it); any other key starts the chord over.
    /// </summary>
    public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
    {
        if (!(inputEventArgs is KeyEventArgs args) || args.IsRepeat)
        {
            return false;
        }

        var key = args.Key == Key.System ? args.SystemKey : args.Key;
        if (IsModifierKey(key))
        {
            return false;
        }

        if (_currentKeyIndex != 0 && DateTime.Now - _lastKeyPress > MaximumDelayBetweenKeyPresses)
        {
            _currentKeyIndex = 0;
        }

        if (_currentKeyIndex == 0)
        {
            if (key != _keys[0] || args.KeyboardDevice.Modifiers != Modifiers)
            {
                return false;
            }
        }
        else if (key != _keys[_currentKeyIndex])
        {
            _currentKeyIndex = 0;
            return false;
        }

        _lastKeyPress = DateTime.Now;
        _currentKeyIndex++;
        if (_currentKeyIndex < _keys.Length)
        {
            args.Handled = true;
            return false;
        }

        _currentKeyIndex = 0;
        return true;
    }

    private static bool IsModifierKey(Key key) =>
        key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftAlt || key == Key.RightAlt
        || key == Key.LeftShift || key == Key.RightShift || key == Key.LWin || key == Key.RWin;
}
