/*
 * Cut, copy, paste, undo and help commands for the designer; each pairs a CanX check with an
 * XExecute, and CanEditChanged signals that the checks may have changed.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IDesignerCommandsService
    {
        bool CanCut();
        bool CanCopy();
        bool CanPaste();
        bool CanUndo();

        void CutExecute();
        void CopyExecute();
        void PasteExecute();
        void UndoExecute();

        event EventHandler CanEditChanged;

        bool CanOpenHelp();
        void OpenHelpExecute();
    }
}
