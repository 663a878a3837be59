/*
 * Defines the bindable surface of a tutorial message box: a title with an optional icon, message
 * text, an OK label and command, a close command, and an optional checkbox with its text, checked
 * and loading states. All are dependency properties registered without metadata, so the flags
 * start false and the strings and commands start null. On load the control binds CloseCommand to
 * its DataContext's CloseCommand unless a close command is already present.
 */
namespace UiPath.ClipboardAI.Controls.Tutorial;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using UiPath.ClipboardAI.Themes.Apollo.Controls;
internal partial class TutorialMessage
{
    public TutorialMessage()
    {
        InitializeComponent();

        // Subscribed after InitializeComponent; the handler stays attached, so the check below
        // runs on every Loaded.
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // A non-null close command, from XAML, a style or a resolved binding, wins; only a null
        // value triggers the fallback binding, and a fallback that still resolves to null is set
        // again on the next load.
        if  (CloseCommand is null)
        {
            // The path starts at this control through Source = this, so it follows DataContext as
            // it changes, including a DataContext inherited from a parent.
            SetBinding(
                CloseCommandProperty,
                new Binding("DataContext.CloseCommand") { Source = this });
        }
    }

    public static readonly DependencyProperty EnableCheckboxProperty =
        DependencyProperty.Register(nameof(EnableCheckbox), typeof(bool), typeof(TutorialMessage));

    public bool EnableCheckbox
    {
        get => (bool)GetValue(EnableCheckboxProperty);
        set => SetValue(EnableCheckboxProperty, (bool)value);
    }

    public static readonly DependencyProperty CheckboxTextProperty =
        DependencyProperty.Register(nameof(CheckboxText), typeof(string), typeof(TutorialMessage));

    public string CheckboxText
    {
        get => (string)GetValue(CheckboxTextProperty);
        set => SetValue(CheckboxTextProperty, (string)value);
    }

    /// <summary>
    /// Starts false, as bool properties registered without metadata default to false; nothing here
    /// ties it to EnableCheckbox, so it keeps its value whatever EnableCheckbox holds.
    /// </summary>
    public static readonly DependencyProperty IsCheckboxCheckedProperty =
        DependencyProperty.Register(nameof(IsCheckboxChecked), typeof(bool), typeof(TutorialMessage));

    public bool IsCheckboxChecked
    {
        get => (bool)GetValue(IsCheckboxCheckedProperty);
        set => SetValue(IsCheckboxCheckedProperty, (bool)value);
    }

    public static readonly DependencyProperty IsCheckboxLoadingProperty =
        DependencyProperty.Register(nameof(IsCheckboxLoading), typeof(bool), typeof(TutorialMessage));

    public bool IsCheckboxLoading
    {
        get => (bool)GetValue(IsCheckboxLoadingProperty);
        set => SetValue(IsCheckboxLoadingProperty, (bool)value);
    }

    public static readonly DependencyProperty EnableTitleIconProperty =
        DependencyProperty.Register(nameof(EnableTitleIcon), typeof(bool), typeof(TutorialMessage));

    public bool EnableTitleIcon
    {
        get => (bool)GetValue(EnableTitleIconProperty);
        set => SetValue(EnableTitleIconProperty, (bool)value);
    }

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(TutorialMessage));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, (string)value);
    }

    public static readonly DependencyProperty MessageProperty =
        DependencyProperty.Register(nameof(Message), typeof(string), typeof(TutorialMessage));

    public string Message
    {
        get => (string)GetValue(MessageProperty);
        set => SetValue(MessageProperty, (string)value);
    }

    public static readonly DependencyProperty OkLabelProperty =
        DependencyProperty.Register(nameof(OkLabel), typeof(string), typeof(TutorialMessage));

    public string OkLabel
    {
        get => (string)GetValue(OkLabelProperty);
        set => SetValue(OkLabelProperty, (string)value);
    }

    public static readonly DependencyProperty OkCommandProperty =
        DependencyProperty.Register(nameof(OkCommand), typeof(ICommand), typeof(TutorialMessage));

    public ICommand OkCommand
    {
        get => (ICommand)GetValue(OkCommandProperty);
        set => SetValue(OkCommandProperty, (ICommand)value);
    }

    public static readonly DependencyProperty CloseCommandProperty =
            DependencyProperty.Register(nameof(CloseCommand), typeof(ICommand), typeof(TutorialMessage));

    public ICommand CloseCommand
    {
        get => (ICommand)GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, (ICommand)value);
    }

}
