using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.Shared.Views;

/// <summary>
/// A prompt box: the user types into its rich text box and submits with its button or a key. The template's parts are
/// PART_TextBox (RichTextBox), PART_SubmitButton (Button) and PART_LoadingIndicator; a derived prompt reads the text and
/// decides what a submit does.
/// </summary>
[TemplatePart(Name = "PART_TextBox", Type = typeof(RichTextBox))]
[TemplatePart(Name = "PART_SubmitButton", Type = typeof(Button))]
[TemplatePart(Name = "PART_LoadingIndicator", Type = typeof(FrameworkElement))]
public abstract class GenericPrompt : Control
{
    protected RichTextBox _part_TextBox;
    protected Button _part_SubmitButton;
    protected FrameworkElement _part_LoadingIndicator;

    protected GenericPrompt()
    {
        Template = CreateDefaultTemplate();
    }

    /// <summary>The text that the user has typed.</summary>
    public string CurrentPrompt => _part_TextBox == null ? string.Empty : GetPrompt();

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        if (_part_TextBox != null)
        {
            _part_TextBox.PreviewKeyDown -= OnKeyDown;
        }

        if (_part_SubmitButton != null)
        {
            _part_SubmitButton.Click -= OnSubmit;
        }

        _part_TextBox = GetTemplateChild("PART_TextBox") as RichTextBox;
        _part_SubmitButton = GetTemplateChild("PART_SubmitButton") as Button;
        _part_LoadingIndicator = GetTemplateChild("PART_LoadingIndicator") as FrameworkElement;

        if (_part_TextBox != null)
        {
            _part_TextBox.PreviewKeyDown += OnKeyDown;
        }

        if (_part_SubmitButton != null)
        {
            _part_SubmitButton.Click += OnSubmit;
        }
    }

    protected abstract string GetPrompt();

    protected abstract void OnSubmit(object sender, RoutedEventArgs e);

    protected abstract void OnKeyDown(object sender, KeyEventArgs e);

    /// <summary>The plainest template: the text box with the submit button beside it, and the loading text under them.</summary>
    private static ControlTemplate CreateDefaultTemplate()
    {
        var panel = new FrameworkElementFactory(typeof(DockPanel));

        var loading = new FrameworkElementFactory(typeof(TextBlock), "PART_LoadingIndicator");
        loading.SetValue(DockPanel.DockProperty, Dock.Bottom);
        loading.SetValue(TextBlock.TextProperty, "...");
        loading.SetValue(VisibilityProperty, Visibility.Collapsed);
        panel.AppendChild(loading);

        var button = new FrameworkElementFactory(typeof(Button), "PART_SubmitButton");
        button.SetValue(DockPanel.DockProperty, Dock.Right);
        button.SetValue(ContentControl.ContentProperty, "\u27A4");
        panel.AppendChild(button);

        var textBox = new FrameworkElementFactory(typeof(RichTextBox), "PART_TextBox");
        textBox.SetValue(System.Windows.Controls.Primitives.TextBoxBase.AcceptsReturnProperty, false);
        panel.AppendChild(textBox);

        return new ControlTemplate(typeof(GenericPrompt)) { VisualTree = panel };
    }
}
