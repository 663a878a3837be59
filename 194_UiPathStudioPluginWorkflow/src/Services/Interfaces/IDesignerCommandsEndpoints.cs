using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The shell-side IPC endpoint of the designer commands: the project process tells the shell
    /// that the edit state changed.
    /// </summary>
    public interface IDesignerCommandsShellEndpoint
    {
        Task<Void> OnCanEditChanged();
    }

    /// <summary>
    /// The project-side IPC endpoint of the designer commands: asynchronous counterparts of the
    /// designer command service's queries and actions.
    /// </summary>
    public interface IDesignerCommandsProjectEndpoint
    {
        Task<bool> CanCopy();
        Task<bool> CanCut();
        Task<bool> CanPaste();
        Task<bool> CanUndo();
        Task<bool> CanRedo();
        Task<bool> CanOpenHelp();

        Task CopyExecute();
        Task CutExecute();
        Task PasteExecute();
        Task UndoExecute();
        Task RedoExecute();
        Task OpenHelpExecute();
    }

    /// <summary>
    /// The designer commands as the shell uses them when the designer runs in the project process.
    /// </summary>
    public interface IDesignerCommandsShellService
    {
        event EventHandler CanEditChanged;

        Task<bool> CanCopy();
        Task<bool> CanCut();
        Task<bool> CanPaste();
        Task<bool> CanUndo();
        Task<bool> CanRedo();
        Task<bool> CanOpenHelp();

        Task CopyExecute();
        Task CutExecute();
        Task PasteExecute();
        Task UndoExecute();
        Task RedoExecute();
        Task OpenHelpExecute();
    }
}
