/*
 * Defines the bindable surface of a tutorial hint: title, message, labels and commands for help,
 * previous and next, plus a close command. Every property is a plain dependency property with no
 * default or callback, so unset strings and commands read as null. On load, if nothing supplied a
 * close command, the control binds it to CloseCommand on its own DataContext, so the hint can pick
 * one up from whatever DataContext it inherits without extra markup.
 */
namespace UiPath.ClipboardAI.Controls.Tutorial;

using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using UiPath.ClipboardAI.Themes.Apollo.Controls;

internal partial class TutorialHint
{
    public TutorialHint()
    {
        // Loaded is subscribed after the XAML is built, and the handler is never removed, so it
        // runs on each load.
        this.InitializeComponent();

        this.Loaded += this.OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // A non-null command from any source, whether set locally, by a style or through a
        // binding, is left alone. If the fallback binding resolves to null, the next Loaded simply
        // sets the same binding again.
        if (this.CloseCommand is null)
        {
            // Source = this makes the path start at the control itself, so the binding tracks
            // later DataContext changes and follows DataContext into its CloseCommand property.
            this.SetBinding(
                CloseCommandProperty,
                new Binding("DataContext.CloseCommand") { Source = this });
        }
    }

    public static readonly DependencyProperty CloseCommandProperty =
            DependencyProperty.Register(nameof(CloseCommand), typeof(ICommand), typeof(TutorialHint));

    public ICommand CloseCommand
    {
        get => (ICommand)this.GetValue(CloseCommandProperty);
        set => this.SetValue(CloseCommandProperty, value);
    }

    public static readonly DependencyProperty HelpCommandProperty =
    DependencyProperty.Register(nameof(HelpCommand), typeof(ICommand), typeof(TutorialHint));

    public ICommand HelpCommand
    {
        get => (ICommand)this.GetValue(HelpCommandProperty);
        set => this.SetValue(HelpCommandProperty, value);
    }

    /// <summary>
    /// Typed object, unlike the other properties here, so it accepts a value of any type.
    /// </summary>
    public static readonly DependencyProperty HelpCommandParameterProperty =
    DependencyProperty.Register(nameof(HelpCommandParameter), typeof(object), typeof(TutorialHint));

    public object HelpCommandParameter
    {
        get => (object)this.GetValue(HelpCommandParameterProperty);
        set => this.SetValue(HelpCommandParameterProperty, value);
    }

    public static readonly DependencyProperty PreviousCommandProperty =
    DependencyProperty.Register(nameof(PreviousCommand), typeof(ICommand), typeof(TutorialHint));

    public ICommand PreviousCommand
    {
        get => (ICommand)this.GetValue(PreviousCommandProperty);
        set => this.SetValue(PreviousCommandProperty, value);
    }

    public static readonly DependencyProperty NextCommandProperty =
    DependencyProperty.Register(nameof(NextCommand), typeof(ICommand), typeof(TutorialHint));

    public ICommand NextCommand
    {
        get => (ICommand)this.GetValue(NextCommandProperty);
        set => this.SetValue(NextCommandProperty, value);
    }

    public static readonly DependencyProperty HelpLabelProperty =
        DependencyProperty.Register(nameof(HelpLabel), typeof(string), typeof(TutorialHint));

    public string HelpLabel
    {
        get => (string)this.GetValue(HelpLabelProperty);
        set => this.SetValue(HelpLabelProperty, value);
    }

    public static readonly DependencyProperty PreviousLabelProperty =
    DependencyProperty.Register(nameof(PreviousLabel), typeof(string), typeof(TutorialHint));

    public string PreviousLabel
    {
        get => (string)this.GetValue(PreviousLabelProperty);
        set => this.SetValue(PreviousLabelProperty, value);
    }

    public static readonly DependencyProperty NextLabelProperty =
    DependencyProperty.Register(nameof(NextLabel), typeof(string), typeof(TutorialHint));

    public string NextLabel
    {
        get => (string)this.GetValue(NextLabelProperty);
        set => this.SetValue(NextLabelProperty, value);
    }

    public static readonly DependencyProperty MessageProperty =
        DependencyProperty.Register(nameof(Message), typeof(string), typeof(TutorialHint));

    public string Message
    {
        get => (string)this.GetValue(MessageProperty);
        set => this.SetValue(MessageProperty, value);
    }

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(TutorialHint));

    public string Title
    {
        get => (string)this.GetValue(TitleProperty);
        set => this.SetValue(TitleProperty, value);
    }
}
