/*
 * Combines an application-and-version editor with a screen editor, so that a new app, its version
 * and a screen under that version are created in one flow. Save stores the app and version first
 * and only then points the screen's parent reference at the version, because the version's
 * reference comes back from its own save. Cancel goes the other way, undoing the screen before the
 * app. When the screen editor raises its indicate event while the app is still new, the app is
 * saved early and flagged as such, so the screen has a parent before it is indicated.
 */
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class AddAppAndScreenViewModel : NotifyPropertyChangedImpl, IObjectEditor
    {
        public IEditAppAndVersionViewModel EditAppAndVersionViewModel { get; }
        public IEditScreenViewModel EditScreenViewModel { get; }

        public AddAppAndScreenViewModel(
            IEditAppAndVersionViewModel editAppAndVersionViewModel, 
            IEditScreenViewModel editScreenViewModel)
        {
            EditAppAndVersionViewModel = editAppAndVersionViewModel;
            EditScreenViewModel = editScreenViewModel;

            if (EditScreenViewModel != null)
            {
                EditScreenViewModel.OnIndicate += EditScreenViewModel_OnIndicate;
            }
        }

        private async Task EditScreenViewModel_OnIndicate()
        {
            // If the application is new when indicating a screen, save it before returning
            var appVm = EditAppAndVersionViewModel;
            if (appVm.IsNew)
            {
                await appVm.Save();

                appVm.SavedOnIndicate = true;

                // The screen's parent is the version, not the application, so the reference comes
                // from Version after the save has replaced it.
                EditScreenViewModel.Model.ParentRef = appVm.Version.Reference;
            }
        }

        public async Task Save()
        {
            await EditAppAndVersionViewModel.Save();
            EditScreenViewModel.Model.ParentRef = EditAppAndVersionViewModel.Version.Reference;
            await EditScreenViewModel.Save();
        }

        public async Task Cancel()
        {
            await EditScreenViewModel.Cancel();
            await EditAppAndVersionViewModel.Cancel();
        }

        public Task<bool> Initialize() => Task.FromResult(true);

        public void OnPageChanged()
        {
            // Passes the selection chosen on the application page to the screen editor each time
            // the page changes.
            EditScreenViewModel.SetSelectionName(EditAppAndVersionViewModel.Model.SelectionName);
        }

        public void Focus(TreeNodeViewModel<INodeModel> item)
        {
            EditScreenViewModel.Focus(item);
        }
    }
}
