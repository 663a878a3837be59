/*
 * Builds the add and edit view models for object browser nodes. The public entry points resolve
 * the node's model and pick the parent or edited model. For adds, a new ObjectModel with a default
 * unique name is created, and GetViewModel then dispatches on its Type to one of five injected
 * factories. Adding an App attaches a "1.0.0" version model, so it always gets the combined
 * app-and-version view model. AddAppAndScreen chains an App add and a Screen add whose parent is
 * the new app's version.
 */
using System;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserDialogViewModelFactory : IObjectBrowserDialogViewModelFactory
    {
        private readonly EditElementViewModel.Factory _editElementViewModelFactory;
        private readonly EditAppViewModel.Factory _editAppViewModelFactory;
        private readonly EditAppAndVersionViewModel.Factory _editAppAndVersionViewModelFactory;
        private readonly EditAppVersionViewModel.Factory _editAppVersionViewModelFactory;
        private readonly EditScreenViewModel.Factory _editScreenViewModelFactory;
        private readonly IObjectBrowserShellService _browserService;

        public ObjectBrowserDialogViewModelFactory(
            EditElementViewModel.Factory editElementViewModelFactory,
            EditAppViewModel.Factory editAppViewModelFactory,
            EditAppAndVersionViewModel.Factory editAppAndVersionViewModelFactory,
            EditAppVersionViewModel.Factory editAppVersionViewModelFactory,
            EditScreenViewModel.Factory editScreenViewModelFactory,
            IObjectBrowserShellService browserService
            )
        {
            _editElementViewModelFactory = editElementViewModelFactory;
            _editAppViewModelFactory = editAppViewModelFactory;
            _editAppAndVersionViewModelFactory = editAppAndVersionViewModelFactory;
            _editAppVersionViewModelFactory = editAppVersionViewModelFactory;
            _editScreenViewModelFactory = editScreenViewModelFactory;
            _browserService = browserService;
        }

        /// <summary>
        /// An unresolved node throws. When adding a Screen under an application view model that has
        /// a selected version, that version becomes the parent instead of the app itself.
        /// </summary>
        public EditObjectViewModelBase? GetAddViewModel(TreeNodeViewModel<INodeModel> parent, string type)
        {
            var (result, node) = parent.GetObjectNodeModel();

            if (!result)
            {
                throw new NotSupportedException();
            }

            var parentModel = node.GetObjectModel();

            if (type == "Screen" && parent is IApplicationViewModel appViewModel &&  appViewModel.SelectedVersion != null)
            {
                parentModel = appViewModel.SelectedVersion.GetObjectModel();
            }

            return GetAddViewModel(type, parentModel, node.Source);
        }

        public EditObjectViewModelBase? GetEditViewModel(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();

            if (!result)
            {
                throw new NotImplementedException();
            }

            // An app view model with ShowAllVersions false is edited together with its selected
            // version, which routes GetViewModel to the combined app-and-version factory. Any
            // other node is edited on its own.
            if (item is IApplicationViewModel { ShowAllVersions: false } appViewModel)
            {
                return GetViewModel(node.GetObjectModel(), node.Source, appViewModel.SelectedVersion.GetObjectModel());
            }

            return GetViewModel(node.GetObjectModel(), node.Source);
        }

        public AddAppAndScreenViewModel GetAddAppAndScreenViewModel(TreeNodeViewModel<INodeModel> parent)
        {
            var (result, node) = parent.GetObjectNodeModel();

            // Only valid on "Library" nodes; any other node throws.
            if (!result || node.Type != "Library")
            {
                throw new NotImplementedException();
            }

            // Adding "App" always supplies a version model, so GetViewModel returns the combined
            // app-and-version view model, which is what this cast expects.
            var newAppVm = GetAddViewModel(parent, "App") as EditAppAndVersionViewModel;
            
            // The Screen's parent is the new app's version model, so its default name is checked
            // against that version's reference.
            var screenVm = GetAddViewModel("Screen", newAppVm.Version, node.Source);

            return new AddAppAndScreenViewModel(newAppVm, screenVm as IEditScreenViewModel);
        }

        private EditObjectViewModelBase GetAddViewModel(string type, ObjectModel parent, LibrarySourceModel? source)
        {
            // The new object links to its parent by reference and inherits the parent's
            // SelectionName. Its name is chosen so it does not collide with siblings under that
            // parent.
            var model = new ObjectModel
            {
                Type = type,
                ParentRef = parent.Reference,
                Name = GetDefaultDisplayName(type, parent.Reference, source),
                SelectionName = parent.SelectionName
            };

            if (type == "App")
            {
                // The initial version gets a fixed "1.0.0" name and no ParentRef. It is handed to
                // the combined App factory alongside the app model.
                var version = new ObjectModel
                {
                    Type = "AppVersion",
                    Name = "1.0.0"
                };
                return GetViewModel(model, source, version);
            }

            return GetViewModel(model, source);
        }

        private EditObjectViewModelBase GetViewModel(ObjectModel model, LibrarySourceModel? source, ObjectModel? version = null)
        {
            // The guarded App case handles apps without a version, and the later unguarded App
            // case handles apps with one. Every type not listed, such as "Element", falls through
            // to the element factory.
            switch (model.Type)
            {
                case "App" when version == null:
                    {
                        return _editAppViewModelFactory.Invoke(model, source);
                    }

                case "AppVersion":
                    {
                        return _editAppVersionViewModelFactory.Invoke(model, source);
                    }

                case "Screen":
                    {
                        return _editScreenViewModelFactory.Invoke(model, source);
                    }

                case "App":
                    {
                        return _editAppAndVersionViewModelFactory.Invoke(model, version, source);
                    }

                default:
                    {
                        return _editElementViewModelFactory.Invoke(model, source);
                    }
            }
        }

        /// <summary>
        /// A candidate counts as taken when NameExists returns non-null for the same source and
        /// parent. AppVersion names come from the version helper; other types use the localized
        /// format filled with the type's display name.
        /// </summary>
        private string GetDefaultDisplayName(string type, string? parentRef, LibrarySourceModel? source)
        {
            if (type == "AppVersion")
            {
                return DefaultNameHelper.GetDefaultVersion(
                    version => _browserService.NameExists(source, version.ToString(), parentRef) != null);
            }

            return DefaultNameHelper.GetDefaultName(
                    string.Format(Resources.ObjectBrowser_DefaultNewElementFormat, Utils.GetDisplayName(type)),
                    name => _browserService.NameExists(source, name, parentRef) != null);
        }
    }
}
