/*
 * Moves object-browser nodes through the clipboard. A copy stores three entries in one DataObject:
 * the copied ObjectModels, their LibrarySourceModel and the copy-children flag. Paste and CanPaste
 * read them back through GetClipboardData, which succeeds only when a tree item is selected and
 * all three entries are present. The paste itself is handed to the tree view model's CopyObjects,
 * with the selected item as the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectTreeCopyPasteHandler : IObjectTreeCopyPasteHandler
    {
        /// <summary>
        /// Format keys are the types' full names; they match the formats DataObject.SetData(object)
        /// stores under, so reads find the values that copy wrote.
        /// </summary>
        private static readonly string ObjectModelArrayType = typeof(ObjectModel[]).ToString();
        private static readonly string LibrarySourceModelType = typeof(LibrarySourceModel).ToString();
        private static readonly string BoolType = typeof(bool).ToString();

        private readonly IObjectTreeViewModel _viewModel;
        private readonly IRetriableClipboard _retriableClipboard;

        public ObjectTreeCopyPasteHandler(IObjectTreeViewModel viewModel, IRetriableClipboard retriableClipboard)
        {
            _viewModel = viewModel;
            _retriableClipboard = retriableClipboard;
        }

        public void HandleCopy(IEnumerable<object> data)
        {
            HandleCopyWithOptions(data, true);
        }

        public void HandleCopyWithOptions(IEnumerable<object> data, bool copyChilds)
        {
            if (data == null)
                return;

            // Items that are not object nodes, or whose model is not an ObjectNodeModel, are
            // dropped silently instead of failing the copy.
            var objectsToCopy = data
                .Select(item => (item as ObjectNodeViewModel)?.Model)
                .Select(item => (item as ObjectNodeModel)?.GetObjectModel())
                .Where(item => item != null)
                .ToArray();

            // The source comes from the first item only; if that item is not an object node, the
            // source is null and nothing is copied.
            var source = data.Select(item => (item as ObjectNodeViewModel)?.ObjectNodeModel?.Source).FirstOrDefault();

            // If there are no usable objects or no source, the clipboard is left untouched.
            if (objectsToCopy.Count() != 0 && source != null)
            {
                var dataObject = new DataObject();
                dataObject.SetData(objectsToCopy);
                dataObject.SetData(source);
                dataObject.SetData(copyChilds);

                _retriableClipboard.SetDataObject(dataObject);
            }
        }

        public bool CanCopy()
        {
            var selectedItem = _viewModel.SelectedItem as IObjectBrowserNodeViewModel;

            return selectedItem?.CanCopyObject() == true;
        }

        public async Task<bool> HandlePaste()
        {
            if (GetClipboardData(out var pastedObjects, out var sourceObject, out var copyChilds))
            {
                await OnCopyObjects(pastedObjects, sourceObject, copyChilds);

                return true;
            }

            return false;
        }

        public bool CanPaste()
        {
            // Every pasted object must be accepted by the selected target; one refusal disables
            // paste.
            if (GetClipboardData(out var pastedObjects, out var sourceObject, out _))
            {
                var targetItem = _viewModel.SelectedItem as IObjectBrowserNodeViewModel;

                if (targetItem != null)
                    return pastedObjects.All(obj => targetItem.CanAcceptObject(obj, sourceObject));
            }

            return false;
        }

        private bool GetClipboardData(out ObjectModel[] pastedObjects, out LibrarySourceModel sourceObject, out bool copyChilds)
        {
            pastedObjects = null;
            sourceObject = null;
            copyChilds = false;

            // A selection is needed before the clipboard is read at all, so with nothing selected,
            // both paste paths return false.
            if (_viewModel.SelectedItem == null) return false;

            var dataObject = _retriableClipboard.GetDataObject();

            if (dataObject == null) return false;

            // All three entries must be present; content placed by other applications, or a
            // partial copy, is treated as nothing to paste.
            if (dataObject.GetDataPresent(ObjectModelArrayType) && dataObject.GetDataPresent(LibrarySourceModelType) && dataObject.GetDataPresent(BoolType))
            {
                pastedObjects = dataObject.GetData(ObjectModelArrayType) as ObjectModel[];
                sourceObject = dataObject.GetData(LibrarySourceModelType) as LibrarySourceModel;
                copyChilds = (bool)dataObject.GetData(BoolType);
                return true;
            }

            return false;
        }

        private async Task OnCopyObjects(ObjectModel[] pastedObjects, LibrarySourceModel sourceObject, bool copyChilds)
        {
            await _viewModel.CopyObjects(pastedObjects, sourceObject, _viewModel.SelectedItem as IObjectBrowserNodeViewModel, copyChilds);
        }

        /// <summary>
        /// Lets a container create one handler for each tree view model.
        /// </summary>
        public delegate IObjectTreeCopyPasteHandler Factory(IObjectTreeViewModel viewModel);
    }
}
