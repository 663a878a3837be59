/*
 * Holds the prompt's question text with change notification. Clear raises ClearPrompt for
 * subscribers to act on; it does not reset Question itself.
 */
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.ViewModels;

public class DocumentationSearchPromptViewModel : NotifyPropertyChangedImpl
{
    private string _question;

    public event EventHandler ClearPrompt;

    public string Question
    {
        get => _question;
        set
        {
            _question = value;
            OnPropertyChanged();
        }
    }

    public void Clear()
    {
        ClearPrompt?.Invoke(this, EventArgs.Empty);
    }
}
