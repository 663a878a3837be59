/*
 * A WPF prompt control built on GenericPrompt, whose template supplies a rich text box, a submit
 * button and a loading indicator. On submit, whether by the button or by Enter/Return, it copies
 * the typed text into the DocumentationSearchPromptViewModel's Question and then raises
 * SubmitEvent, so handlers read the current text. The view model can empty the text box through
 * its ClearPrompt event. The control subscribes to that event when the template is applied and
 * again whenever the data context changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shared.Views;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Views;

using Validation = System.Windows.Controls.Validation;

[TemplatePart(Name = "PART_TextBox", Type = typeof(RichTextBox))]
[TemplatePart(Name = "PART_SubmitButton", Type = typeof(Button))]
[TemplatePart(Name = "PART_LoadingIndicator", Type = typeof(FrameworkElement))]
public sealed class DocumentationSearchAutopilotPrompt : GenericPrompt
{
    public event EventHandler SubmitEvent;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Passing null removes the error template from the text box, so no validation adornment is
        // drawn around it.
        Validation.SetErrorTemplate(_part_TextBox, null);

        if (DataContext is DocumentationSearchPromptViewModel viewModel)
        {
            viewModel.ClearPrompt += ClearPrompt;
        }

        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is DocumentationSearchPromptViewModel viewModel)
        {
            viewModel.ClearPrompt += ClearPrompt;
        }
    }

    private void ClearPrompt(object sender, EventArgs e)
    {
        _part_TextBox.Document.Blocks.Clear();
    }

    protected override string GetPrompt()
    {
        // Takes the plain text of the whole document, from its start to its end, without
        // formatting.
        return new TextRange(_part_TextBox.Document.ContentStart, _part_TextBox.Document.ContentEnd).Text;
    }

    protected override void OnSubmit(object sender, RoutedEventArgs e)
    {
        GetCurrentPrompt();

        SubmitEvent?.Invoke(this, e);
    }

    protected override void OnKeyDown(object sender, KeyEventArgs e)
    {
        // invoke submition on Enter and Ctrl + Enter
        if (e.Key is Key.Enter or Key.Return)
        {
            GetCurrentPrompt();

            e.Handled = true;
            SubmitEvent.Invoke(this, e);
        }
    }

    private void GetCurrentPrompt()
    {
        if (DataContext is DocumentationSearchPromptViewModel viewModel)
        {
            // CurrentPrompt comes from GenericPrompt. When the data context is not this view model
            // type, nothing is stored, but both callers still raise SubmitEvent.
            viewModel.Question = CurrentPrompt;
        }
    }
}
