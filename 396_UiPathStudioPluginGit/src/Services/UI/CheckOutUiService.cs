/*
 * Drives the Git clone flow: it reads the stored GitSettings, prefills a clone dialog view model
 * with the last used repository URI and parent folder, and shows the dialog. On confirmation it
 * clones the repository inside a busy scope, using an authentication session that carries any
 * login the dialog returned. It then writes the URI and the parent of the chosen folder back to
 * the same settings object, and opens the project if the target directory exists. The overridden
 * properties give the base checkout UI its icon key and clone button texts.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.Plugin.Git.ViewModels;
using UiPath.Studio.SourceControl.Shared.Extensions;
using UiPath.Studio.SourceControl.Shared.Services.UI;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class CheckOutUiService : BaseCheckOutUiService<IGitSourceControl>
	{
		private readonly IAuthenticationService _authenticationService;
		private readonly IBusyService _busyService;
		private readonly Func<CloneDialogViewModel> _checkoutDialogFactory;
		private readonly ICloneService _cloneService;
		private readonly IGitDialogService _dialogService;
		private readonly IPathConstants _pathConstants;
		private readonly ISettingsService _settingsService;

        public CheckOutUiService(
            IGitSourceControl sourceControl,
            Func<CloneDialogViewModel> checkoutDialogFactory,
            ICloneService cloneService,
            IAuthenticationService authenticationService,
            IGitDialogService dialogService,
            ICommandFactory commandFactory,
            IProjectService projectService,
            IApplicationStateService applicationStateService,
            IApplicationCommands applicationCommands,
            IMessageBoxService messageBoxService,
            IResourceIconsService resourceIconsService,
            IFileSystem fileSystem,
            IBusyService busyService,
            IPathConstants pathConstants,
            ISettingsService settingsService) : base(sourceControl, commandFactory, projectService, applicationStateService, applicationCommands, messageBoxService, resourceIconsService, fileSystem)
        {
            _checkoutDialogFactory = checkoutDialogFactory;
            _cloneService = cloneService;
            _authenticationService = authenticationService;
            _dialogService = dialogService;
            _busyService = busyService;
            _pathConstants = pathConstants;
            _settingsService = settingsService;
        }

        protected override string IconKey => "GitOpenRepositoryIcon";
        
        protected override string OpenProjectButtonDescription => Resources.CloneDescription;

        protected override string OpenProjectButtonLabel => Resources.Clone;

        protected override string OpenProjectButtonTitle => Resources.CloneButtonTitle;

        protected override async Task CheckOut_ExecuteInternal()
        {
            // The same settings object prefills the dialog and is later changed and stored by
            // SaveSettings.
            var settings = _settingsService.GetSettingObject<GitSettings>(null);
            CloneDialogViewModel vm = _checkoutDialogFactory();
            // When no parent folder has been stored yet, the dialog starts in the default project
            // folder.
            vm.CheckoutDirGenerator.SetInitialDirectory(settings.LastCheckOutDirectoryParent ?? _pathConstants.DefaultProjectFolder);
            vm.RepositoryText = settings.LastCheckOutUri;
            vm.Title = GetCheckOutDialogTitle();
            ICloneDialogResult result = _dialogService.ShowCloneDialog(vm);
            // A null result and a false or null DialogResult both count as cancel, so nothing is
            // cloned, saved or opened.
            if (result?.DialogResult != true)
            {
                return;
            }

            using (_busyService.Begin(string.Format(UiPath.Studio.SourceControl.Shared.LocalizationResources.Resources.CheckingOut, vm.RepositoryUri)))
            {
                IAuthenticationSession session = _authenticationService.CreateSession();
                // Without a login from the dialog, the session is used exactly as CreateSession
                // returned it.
                if (result.Login != null)
                {
                    session.PushLogin(result.Login);
                }

                await _cloneService.Checkout(result.RepositoryUri, result.CheckOutDir, session);
            }

            // This is reached only if Checkout completes without throwing, so a failed clone
            // neither updates settings nor opens a project.
            SaveSettings(settings, vm);
            // The project is opened only when the checkout folder exists after the clone.
            if (_fileSystem.Directory.Exists(result.CheckOutDir))
            {
                await OpenProjectAfterCheckOut(result.CheckOutDir);
            }
        }

        protected override string GetCheckOutDialogTitle()
        {
            return Resources.CloneDescription;
        }

        /// <summary>
        /// Values are taken from the view model's text and folder fields rather than from the
        /// dialog result object.
        /// </summary>
        private void SaveSettings(GitSettings settings, CloneDialogViewModel vm)
        {
            settings.LastCheckOutUri = vm.RepositoryText;
            // The parent of the checkout folder, not the folder itself, is stored, and
            // CheckOut_ExecuteInternal uses it as the next dialog's starting directory.
            settings.LastCheckOutDirectoryParent = _fileSystem.TryGetDirectoryParent(vm.CheckOutDir);
            _settingsService.SetSettingObject(settings, null);
        }
    }
}
