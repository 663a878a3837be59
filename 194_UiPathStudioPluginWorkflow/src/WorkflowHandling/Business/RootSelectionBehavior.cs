/*
 * Adjusts the designer selection around the workflow root. Execute subscribes to selection changes
 * of the root item's editing context. When the only selected item is an ActivityBuilder, the
 * selection moves to its Implementation. When several items are selected, the root sequence is
 * dropped from the selection. Dispose removes the subscription once.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Extensions;
using Selection = System.Activities.Presentation.View.Selection;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    internal sealed class RootSelectionBehavior : IDesignerInitializationBehavior, IDisposable
    {
        public void Execute(IDesignerOwner designerOwner, object contextObject)
        {
            // If there is no root model item, no subscription is made and Dispose has nothing to
            // undo.
            _editingContext = designerOwner.GetRootModelItem()?.GetEditingContext();

            if (_editingContext != null)
            {
                Selection.Subscribe(_editingContext, OnSelection);
            }
        }

        private void OnSelection(Selection item)
        {
            var selection = item.SelectedObjects.ToArray();

            if (!HandleSingleItemSelection(selection))
            {
                HandleMultipleItemSelection(selection);
            }
        }

        private bool HandleSingleItemSelection(ModelItem[] selection)
        {
            // Returning false passes selections of zero or of two or more items to the
            // multiple-item handler, which in turn ignores anything under two.
            if (selection.Length != 1)
            {
                return false;
            }
            
            var selectedItem = selection[0];

            if (selectedItem.ItemType == typeof(ActivityBuilder))
            {
                var implementation = selectedItem.Properties[nameof(ActivityBuilder.Implementation)].Value;
                if (implementation != null)
                {
                    // Toggling the builder off and its Implementation on moves the selection to
                    // the workflow body. Without an Implementation the selection stays as it is.
                    Selection.Toggle(_editingContext, selectedItem);
                    Selection.Toggle(_editingContext, implementation);
                }
            }

            return true;
        }

        private bool HandleMultipleItemSelection(ModelItem[] selection)
        {
            if (selection.Length < 2)
            {
                return false;
            }

            // Only the first item recognized as a root sequence is removed from the selection.
            var sequence = selection.FirstOrDefault(t => t.IsRootSequence());
            if (sequence != null)
            {
                Selection.Toggle(_editingContext, sequence);
            }

            return true;
        }

        public void Dispose()
        {
            // Repeated Dispose calls return here, so the handler is unsubscribed only once.
            if (_disposed)
            {
                return;
            }

            if (_editingContext != null)
            {
                Selection.Unsubscribe(_editingContext, OnSelection);
            }

            _disposed = true;
        }

        private bool _disposed;
        private EditingContext _editingContext;
    }
}
