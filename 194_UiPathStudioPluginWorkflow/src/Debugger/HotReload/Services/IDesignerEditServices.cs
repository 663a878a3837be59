using System;

namespace UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Services;

/// <summary>
/// The designer's undo buffer: told when an edit adds an undo entry, and undoing the last one.
/// </summary>
internal interface IUndoEngine
{
    event EventHandler UndoRedoBufferChanged;

    void Undo();
}

/// <summary>
/// The result of the designer's last validation of its workflow.
/// </summary>
internal interface IWorkflowDesignerValidationService
{
    bool HasValidationErrors();
}
