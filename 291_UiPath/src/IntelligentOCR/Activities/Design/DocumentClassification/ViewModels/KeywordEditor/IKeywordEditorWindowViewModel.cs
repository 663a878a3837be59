using System.Windows.Input;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.KeywordEditor
{
    /// <summary>
    /// What the keyword editor window binds to: the edited keywords and its save and cancel commands.
    /// </summary>
    internal interface IKeywordEditorWindowViewModel
    {
        KeywordEditorViewModel Data { get; }

        ICommand SaveCommand { get; }

        ICommand CancelCommand { get; }
    }
}
