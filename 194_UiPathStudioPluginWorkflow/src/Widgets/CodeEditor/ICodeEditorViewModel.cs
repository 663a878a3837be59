/*
 * Bindable, disposable view model for a code editor. It holds the code, the language id and the
 * read-only state, and exposes display text about the edited activity property, with flags telling
 * whether the name and description exist. Saving is available through a command or an awaitable
 * Save, and RequestClose asks the view to close.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

/// <summary>
/// MVVM contract for the code editor.
/// </summary>
public interface ICodeEditorViewModel : System.ComponentModel.INotifyPropertyChanged, IDisposable
{
    string Code { get; set; }
    string LanguageId { get; set; }
    bool IsReadOnly { get; set; }
    string Placeholder { get; }
    string ActivityDisplayName { get; }
    string PropertyDisplayName { get; }
    bool IsPropertyDisplayNameAvailable { get; }
    string PropertyDescription { get; }
    bool IsPropertyDescriptionAvailable { get; }
    ICommandBase SaveCommand { get; }
    event EventHandler RequestClose;
    Task Save();
}
