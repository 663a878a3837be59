/*
 * Bindable contract holding a prompt, a file path and a target line, with change notifications.
 */
using System.ComponentModel;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;

public interface ICodeGenerationViewModel : INotifyPropertyChanged
{
    string PromptText { get; set; }
    string FilePath { get; set; }
    int TargetLine { get; set; }
}
