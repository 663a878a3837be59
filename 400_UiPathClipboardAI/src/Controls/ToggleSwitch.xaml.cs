/*
 * Holds the bindable settings of an on/off switch control as dependency properties: texts for each
 * state, a tooltip, the checked state, enablement, an auto-apply flag and a command. Each CLR
 * property only wraps GetValue and SetValue, so bindings and styles go through the property
 * system, not through the wrappers. Pressing Space runs the command with the current checked
 * state.
 */
namespace UiPath.ClipboardAI.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


/// <summary>
/// Interaction logic for ToggleSwitch.xaml
/// </summary>
public partial class ToggleSwitch : UserControl
{
    public ToggleSwitch()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The state labels default to Yes and No when nothing sets them.
    /// </summary>
    public static readonly DependencyProperty CheckedTextProperty = DependencyProperty.Register(nameof(CheckedText), typeof(string), typeof(ToggleSwitch), new PropertyMetadata("Yes"));
    public static readonly DependencyProperty UncheckedTextProperty = DependencyProperty.Register(nameof(UncheckedText), typeof(string), typeof(ToggleSwitch), new PropertyMetadata("No"));
    public static readonly DependencyProperty TooltipProperty = DependencyProperty.Register(nameof(Tooltip), typeof(string), typeof(ToggleSwitch));

    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ToggleSwitch));

    /// <summary>
    /// Defaults are unchecked, enabled and auto-apply on; none of these registrations has a change
    /// callback, so setting them runs no code in this class.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(ToggleSwitch), new PropertyMetadata(false));

    public static readonly DependencyProperty IsControlEnabledProperty = DependencyProperty.Register(nameof(IsControlEnabled), typeof(bool), typeof(ToggleSwitch), new PropertyMetadata(true));
    public static readonly DependencyProperty AutoApplyChangesProperty = DependencyProperty.Register(nameof(AutoApplyChanges), typeof(bool), typeof(ToggleSwitch), new PropertyMetadata(true));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public string CheckedText
    {
        get => (string)GetValue(CheckedTextProperty);
        set => SetValue(CheckedTextProperty, value);
    }

    public string UncheckedText
    {
        get => (string)GetValue(UncheckedTextProperty);
        set => SetValue(UncheckedTextProperty, value);
    }

    public string Tooltip
    {
        get => (string)GetValue(TooltipProperty);
        set => SetValue(TooltipProperty, value);
    }

    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    public bool IsControlEnabled
    {
        get => (bool)GetValue(IsControlEnabledProperty);
        set => SetValue(IsControlEnabledProperty, value);
    }

    public bool AutoApplyChanges
    {
        get => (bool)GetValue(AutoApplyChangesProperty);
        set => SetValue(AutoApplyChangesProperty, value);
    }

    /// <summary>
    /// Passes IsChecked as it stands when Space is pressed, and nothing here changes it, so any
    /// toggling is left to the command or to bindings. Marking the event handled stops the key from
    /// travelling on to nested elements, so their own Space handling does not run. Other keys pass
    /// through untouched.
    /// </summary>
    protected void ToggleSwitchPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Space)
        {
            Command.Execute(IsChecked);
            e.Handled = true;
        }
    }
}
