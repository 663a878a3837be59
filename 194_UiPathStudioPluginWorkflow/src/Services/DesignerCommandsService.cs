/*
 * Wraps the workflow designer's cut, copy, paste, undo and help commands so callers can query and
 * run them, always with a null parameter. The CanExecuteChanged notifications of copy, cut and
 * paste are merged into a single CanEditChanged event.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Shared;
using System.Activities.Presentation.View;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class DesignerCommandsService : MarshalByRefServiceBase, IDesignerCommandsService
    {
        public event EventHandler CanEditChanged;

        /// <summary>
        /// Taken from static members of DesignerView and DesignerCommands when the instance is
        /// created.
        /// </summary>
        private ICommand CutCommand = DesignerView.CutCommand;
        private ICommand CopyCommand = DesignerView.CopyCommand;
        private ICommand PasteCommand = DesignerView.PasteCommand;
        private ICommand OpenHelpCommand = DesignerCommands.HelpCommand;
        private ICommand UndoCommand = DesignerView.UndoCommand;
        /// <summary>
        /// Only copy, cut and paste are subscribed, so changes to undo or help availability never
        /// raise CanEditChanged.
        /// </summary>
        public DesignerCommandsService()
        {
            CopyCommand.CanExecuteChanged += EditCommands_CanExecuteChanged;
            CutCommand.CanExecuteChanged += EditCommands_CanExecuteChanged;
            PasteCommand.CanExecuteChanged += EditCommands_CanExecuteChanged;
        }

        private void EditCommands_CanExecuteChanged(object sender, EventArgs e)
        {
            // Raised with null event data, whichever of the three commands changed.
            CanEditChanged?.Invoke(this, null);
        }

        public bool CanCopy()
        {
            var result = CopyCommand.CanExecute(null);
            return result;
        }

        public bool CanCut()
        {
            var result = CutCommand.CanExecute(null);
            return result;
        }

        public bool CanPaste()
        {
            var result = PasteCommand.CanExecute(null);
            return result;
        }

        public bool CanUndo()
        {
            var result = UndoCommand.CanExecute(null);
            return result;
        }

        /// <summary>
        /// Copy and cut also raise CanEditChanged themselves right after executing, in addition to
        /// any CanExecuteChanged the command raises.
        /// </summary>
        public void CopyExecute()
        {
            CopyCommand.Execute(null);
            CanEditChanged?.Invoke(this, null);
        }

        public void CutExecute()
        {
            CutCommand.Execute(null);
            CanEditChanged?.Invoke(this, null);
        }

        public void PasteExecute()
        {
            // Paste and undo raise nothing here, so callers learn of changes only through the
            // commands' CanExecuteChanged.
            PasteCommand.Execute(null);
        }

        public void UndoExecute()
        {
            UndoCommand.Execute(null);
        }

        public bool CanOpenHelp()
        {
            var canExecute = OpenHelpCommand.CanExecute(null);
            return canExecute;
        }

        public void OpenHelpExecute()
        {
            OpenHelpCommand.Execute(null);
        }
    }
}
