/*
 * Keeps the root sequence of a designer from being deleted, cut, copied or restructured. Execute
 * attaches a preview CanExecute handler to the designer owner. When one of the listed commands is
 * queried while the selection holds the root sequence, the handler reports it as not executable.
 * Dispose detaches that handler.
 */
using System;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    internal sealed class PreventRootSequenceDeleteBehavior : IDesignerInitializationBehavior, IDisposable
    {
        private bool _disposed;
        /// <summary>
        /// Only one owner is tracked: SetOwner moves the handler from the previous owner to the new
        /// one, so running Execute for a second designer stops protecting the first.
        /// </summary>
        private IDesignerOwner _designerOwner;

        public PreventRootSequenceDeleteBehavior()
        {
        }

        public void Execute(IDesignerOwner designerOwner, object contextObject)
        {
            // subscribe to events
            SetOwner(designerOwner);
        }

        private void OnPreview(object sender, CanExecuteRoutedEventArgs e)
        {
            var cmd = e.Command;

            if (_designerOwner == null)
            {
                return;
            }

            if (ShouldDisableCommand(cmd))
            {
                var items = _designerOwner.GetSelectedItems();
                if (IsRootSequenceSelected(items))
                {
                    e.CanExecute = false;
                    // Marking the preview event handled ends the query here, so the command stays
                    // disabled.
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// A null selection counts as no root; a single root sequence anywhere in the selection is
        /// enough to block the command.
        /// </summary>
        private bool IsRootSequenceSelected(IEnumerable<ModelItem> items )
        {
            if(items == null)
            {
                return false;
            }

            foreach (var item in items)
            {
                if (item.IsRootSequence())
                {
                    return true;
                }
            }
            return false;
        }

        private static bool ShouldDisableCommand(ICommand cmd)
        {
            var disableCommandsList = new ICommand[]
            {
                ApplicationCommands.Delete,
                DesignerView.CutCommand,
                DesignerView.CopyCommand,
                DesignerCommands.DisableActivityCommand,
                DesignerCommands.RemoveSequenceCommand,
                DesignerCommands.RunToCommand,
                DesignerCommands.SurroundWithTryCommand,
                DesignerCommands.RemoveUnusedVariablesCommand,
                DesignerCommands.ExtractAsWorkflowCommand
            };

            // Contains uses the commands' default equality, which is reference identity here, so
            // only these exact command objects are blocked.
            return disableCommandsList.Contains(cmd);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            SetOwner(null);
            _disposed = true;
        }
        /// <summary>
        /// Failures to remove or add the handler are traced and ignored, so the owner still changes
        /// even when detaching fails.
        /// </summary>
        private void SetOwner(IDesignerOwner newOwner)
        {
            if (_designerOwner != null)
            {
                try
                {
                    _designerOwner.RemovePreviewCanExecuteHandler(OnPreview);
                }
                catch (Exception e)
                {
                    ExceptionMethods.Trace(e);
                }
            }

            _designerOwner = newOwner;

            if (_designerOwner != null)
            {
                try
                {
                    _designerOwner.AddPreviewCanExecuteHandler(OnPreview);
                }
                catch (Exception e)
                {
                    ExceptionMethods.Trace(e);
                }
            }
        }
    }
}
