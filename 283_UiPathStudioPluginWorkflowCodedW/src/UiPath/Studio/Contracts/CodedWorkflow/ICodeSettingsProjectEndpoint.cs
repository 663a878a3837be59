using System;
using System.Threading.Tasks;
using UiPath.Shared;

namespace UiPath.Studio.Contracts.CodedWorkflow
{
    /// <summary>
    /// The project process's copy of the code editor's settings: the shell sends new ones through UpdateSettings,
    /// and CodeEditorSettingsChanged tells the editors to apply them.
    /// </summary>
    public interface ICodeSettingsProjectEndpoint
    {
        CodeEditorSettings CodeEditorSettings { get; }

        event AsyncEventHandler<EventArgs> CodeEditorSettingsChanged;

        Task UpdateSettings(CodeEditorSettings codeEditorSettings);
    }
}
