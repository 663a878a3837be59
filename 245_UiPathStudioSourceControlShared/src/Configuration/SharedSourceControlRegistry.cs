/*
 * Registers shared source control services, view models and tree items with the service locator.
 * Register only proceeds for the Console, Development, Business and StudioPro profiles, adding the
 * window factory and dialog service for them. For any other profile it returns false without
 * registering anything. RegisterGeneric separately binds provider-specific UI services and view
 * models to a concrete provider type. Most types are registered as transient, two as singletons,
 * and the rest use the locator's default lifetime.
 */
using JetBrains.Annotations;

using UiPath.Studio.App.Desktop.Browser.Models;
using UiPath.Studio.App.Desktop.Browser.ViewModels;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Credentials;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.Services.Core;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using UiPath.Studio.SourceControl.Shared.ViewModels.Authentication;
using UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree;
using UiPath.Studio.SourceControl.Shared.ViewModels.StatusBarItems;
using System;

using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.CLI;
using UiPath.Studio.SourceControl.Shared.CLI.Interfaces;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.Services;

namespace UiPath.Studio.SourceControl.Shared.Configuration
{
    /// <summary>
    /// Marks the class for JetBrains analysis as used even though no code here constructs it
    /// directly.
    /// </summary>
    [UsedImplicitly]
    public class SharedSourceControlRegistry : IStudioPluginServiceRegistry
    {
        /// <summary>
        /// Virtual so a derived registry can call it and then add its own provider-specific
        /// registrations.
        /// </summary>
        public virtual bool Register(IServiceLocator serviceLocator, IProfile currentProfile)
        {
            switch (currentProfile.ProfileKey)
            {
                // The cases fall through, so all four profiles get the same window factory and
                // dialog service registrations.
                case nameof(AppProfile.Console):
                case nameof(AppProfile.Development):
                case nameof(AppProfile.Business):
                case nameof(AppProfile.StudioPro):
                    serviceLocator.RegisterType<ISourceControlWindowFactory, SourceControlWindowFactory>();
                    serviceLocator.RegisterType<ISourceControlDialogService, SourceControlDialogService>();
                    break;

                default:
                    // Returning here skips every registration below, so an unmatched profile
                    // leaves the locator untouched.
                    return false;
            }

            // Transient registrations create a new instance on each resolve, so dialogs and tree
            // items do not share state between uses.
            serviceLocator.RegisterType<CredentialsDialogModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<RepoBrowserDialogViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<CommitDialogViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<UndoDialogViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<HistoryDialogViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<BrowserViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<FolderItem>(RegistrationType.Transient);
            serviceLocator.RegisterType<FileItem>(RegistrationType.Transient);
            serviceLocator.RegisterType<FileViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<FolderViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<TreeNodeViewModel<FolderItem>>(RegistrationType.Transient);
            serviceLocator.RegisterType<UriCheckOutDialogViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ShowUriCheckoutOptions>(RegistrationType.Transient);

            serviceLocator.RegisterType<IRelatedChangesService, RelatedChangesService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IControlDescriptionFactory, ControlDescriptionFactory>(RegistrationType.Transient);
            serviceLocator.RegisterType<BaseSourceControlUiDependencies>(RegistrationType.Transient);
            // Like the two window services above and IFolderOrganizer below, this is registered
            // with no lifetime argument and gets the locator's default lifetime.
            serviceLocator.RegisterType<IAcceptCertificateUiService, AcceptCertificateUiService>();
            // The same DialogCheckInArgsFactory type is bound to two interfaces; being transient,
            // each resolve of either one yields a separate instance.
            serviceLocator.RegisterType<ICheckInArgsFactory, DialogCheckInArgsFactory>(RegistrationType.Transient);
            serviceLocator.RegisterType<IDialogCheckInArgsFactory, DialogCheckInArgsFactory>(RegistrationType.Transient);
            // This is the factory type whose Files list the command-line check-in fills before
            // running the check-in command.
            serviceLocator.RegisterType<IFileListCheckInArgsFactory, FileListCheckInArgsFactory>(RegistrationType.Transient);
            // The command-line check-in and edit operations take these two services to resolve
            // their working directory and file paths.
            serviceLocator.RegisterType<IWorkingDirectoryArgumentUtilities, WorkingDirectoryArgumentUtilities>(RegistrationType.Transient);
            serviceLocator.RegisterType<ICaseSensitivePathService, CaseSensitivePathService>(RegistrationType.Transient);
            serviceLocator.RegisterType<ICredentialsManagerService, CredentialsManagerService>(RegistrationType.Transient);
            serviceLocator.RegisterType<ICheckoutDirGenerator, CheckoutDirGenerator>(RegistrationType.Transient);
            serviceLocator.RegisterType<BasicAuthenticationViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<SshPemRsaAuthenticationViewModel>(RegistrationType.Transient);

            serviceLocator.RegisterType<IFolderOrganizer, FolderOrganizer>();

            return true;
        }

        /// <summary>
        /// Call this method from derived classes for registering source control specific components.
        /// </summary>
        public void RegisterGeneric<TSourceControl>(IServiceLocator serviceLocator, IProfile currentProfile)
            where TSourceControl : ISourceControlProvider
        {
            // The file-list check-in service is transient while the dialog one uses the default
            // lifetime, so each resolve of the file-list service creates a new instance.
            serviceLocator.RegisterType<ICheckInUiService<IFileListCheckInArgsFactory>, BaseCheckInUiService<TSourceControl, IFileListCheckInArgsFactory>>(RegistrationType.Transient);
            serviceLocator.RegisterType<ICheckInUiService<IDialogCheckInArgsFactory>, BaseCheckInUiService<TSourceControl, IDialogCheckInArgsFactory>>();
            serviceLocator.RegisterType<IGetLatestUiService, BaseGetLatestUiService<TSourceControl>>();
            serviceLocator.RegisterType<IUndoUiService, BaseUndoUiService<TSourceControl>>();
            serviceLocator.RegisterType<IUnversionedFilesService, UnversionedFilesService<TSourceControl>>();
            serviceLocator.RegisterType<IShowChangesUiService, BaseShowChangesUiService<TSourceControl>>();
            serviceLocator.RegisterType<ISourceControlStatusBarService, SourceControlStatusBarService<TSourceControl>>();
            serviceLocator.RegisterType<ICheckInOnPublishService, CheckInOnPublishService<TSourceControl>>(RegistrationType.Transient);
            // These two view models are singletons, so all consumers share one working-directory
            // instance and one changes-count instance.
            serviceLocator.RegisterType<SourceControlWorkingDirectoryViewModel<TSourceControl>>(RegistrationType.Singleton);
            serviceLocator.RegisterType<SourceControlChangesNumberViewModel<TSourceControl>>(RegistrationType.Singleton);
            // Unlike the rest of this method, these three registrations do not depend on
            // TSourceControl.
            serviceLocator.RegisterType<IChangesTreeViewModel, ChangesTreeViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ChangesDialogViewModelServices>();
            serviceLocator.RegisterType<IStatusIconService, StatusIconService>();
        }
    }
}
