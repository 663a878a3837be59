/*
 * Registers the Git plugin's services and view models with Studio's service locator. Register
 * first lets the shared source-control registry run, then checks Git prerequisites, then registers
 * the shared generic services for IGitSourceControl, and only then binds each plugin interface to
 * its implementation. Per-use objects are registered Transient: the LibGit2Sharp repository,
 * repository config, sessions, authentication sessions, the commands wrapper, item status, undo
 * and dialog view models. All other registrations use the locator's default registration type. The
 * boolean result tells the caller whether the Git bindings were added.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.Services;
using UiPath.Studio.Plugin.Git.Services.Core;
using UiPath.Studio.Plugin.Git.Services.UI;
using UiPath.Studio.Plugin.Git.ViewModels;
using UiPath.Studio.Plugin.Git.ViewModels.StatusBarItems;
using UiPath.Studio.Plugin.Git.Wrappers;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Configuration;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels.StatusBarItems;
using IGetChangesService = UiPath.Studio.Plugin.Git.Interfaces.Core.IGetChangesService;
using IRepository = LibGit2Sharp.IRepository;
using Repository = LibGit2Sharp.Repository;

namespace UiPath.Studio.Plugin.Git.Configuration
{
	/// <summary>
	/// Extends the shared source-control registry with Git-specific bindings.
	/// </summary>
	public class GitServiceRegistry: SharedSourceControlRegistry
	{
		/// <summary>
		/// Returns false without adding any Git binding when either the base registration or the
		/// prerequisite check fails; returns true only after every binding below has been added.
		/// </summary>
		public override bool Register(IServiceLocator serviceLocator, IProfile profile)
		{
			// The base call runs first; if it declines, nothing Git-specific is registered.
			if (!base.Register(serviceLocator, profile))
			{
				return false;
			}

			// Checked after the base registration, so on failure the base call has already run and
			// nothing here undoes it before false is returned.
			if (!Prerequisites.AreMet())
			{
				return false;
			}

			// Registers the shared services specialised for IGitSourceControl ahead of the
			// plugin's own bindings.
			base.RegisterGeneric<IGitSourceControl>(serviceLocator, profile);

			serviceLocator.RegisterType<IGitSourceControl, GitSourceControl>();

			serviceLocator.RegisterType<IRepositoryInit, RepositoryInit>();
			// IRepository and Repository are aliased to the LibGit2Sharp types, so this binds the
			// library's repository class, registered as Transient rather than the default.
			serviceLocator.RegisterType<IRepository, Repository>(RegistrationType.Transient);
			serviceLocator.RegisterType<IRepositoryConfig, RepositoryConfig>(RegistrationType.Transient);

			serviceLocator.RegisterType<IGitUiService, GitUiService>();
			serviceLocator.RegisterType<IGitDialogService, GitDialogService>();

			// Sessions are Transient, unlike the default registrations of the services around
			// them.
			serviceLocator.RegisterType<IGitSession, GitSession>(RegistrationType.Transient);

			serviceLocator.RegisterType<ISignatureUiService, SignatureUiService>();

			serviceLocator.RegisterType<IDisconnectService, DisconnectService>();

			serviceLocator.RegisterType<ICloneService, CloneService>();

			// ExportItemService is bound under both the Git-specific and the shared export
			// interface; these are two separate registrations, so whether they share an instance
			// is up to the locator.
			serviceLocator.RegisterType<IGitExportItemService, ExportItemService>();

			serviceLocator.RegisterType<IExportItemService, ExportItemService>();

			serviceLocator.RegisterType<IAuthenticationService, AuthenticationService>();
			// The service that creates sessions and the session type are registered separately;
			// the session resolves to UiAuthenticationSession and is Transient.
			serviceLocator.RegisterType<IAuthenticationSession, UiAuthenticationSession>(RegistrationType.Transient);

			serviceLocator.RegisterType<IManageRemotesService, ManageRemotesService>();

			serviceLocator.RegisterType<ITrackingReferenceService, TrackingReferenceService>();
			serviceLocator.RegisterType<IEnsureTrackingReferenceWizard, EnsureTrackingReferenceWizard>();

			serviceLocator.RegisterType<IEnsureNoChangesWizard, EnsureNoChangesWizard>();

			serviceLocator.RegisterType<IEnsureActiveBranchWizard, EnsureActiveBranchWizard>();

			serviceLocator.RegisterType<IRepositoryAttributesService, RepositoryAttributesService>();

			serviceLocator.RegisterType<IExecuteWithCurrentDirectoryService, ExecuteWithCurrentDirectoryService>();

			serviceLocator.RegisterType<IUnversionedFilesService, GitUnversionedFilesService>();

			serviceLocator.RegisterType<ICommandsWrapper, CommandsWrapper>(RegistrationType.Transient);

			serviceLocator.RegisterType<ICheckoutBranchService, CheckoutBranchService>();

			serviceLocator.RegisterType<ICommitService, CommitService>();
			
			serviceLocator.RegisterType<ICheckInOnPublishBehavior, GitCheckInOnPublishBehavior>();

			serviceLocator.RegisterType<IPullService, PullService>();

			serviceLocator.RegisterType<IPushService, PushService>();

			serviceLocator.RegisterType<IContainsItemService, ContainsItemService>();
			// IGetChangesService resolves to the plugin's Core interface through the using alias
			// at the top of the file.
			serviceLocator.RegisterType<IGetChangesService, GetChangesService>();
			// Item status and undo services are Transient, while the changes and containment
			// services beside them use the default registration.
			serviceLocator.RegisterType<IItemStatusService, ItemStatusService>(RegistrationType.Transient);

			serviceLocator.RegisterType<IUndoService, UndoService>(RegistrationType.Transient);

			serviceLocator.RegisterType<IAddProjectUiService, AddProjectUiService>();
			serviceLocator.RegisterType<ICheckOutUiService, CheckOutUiService>();
			serviceLocator.RegisterType<IDisconnectProjectUiService, DisconnectProjectUiService>();

			serviceLocator.RegisterType<ICommitUiService, CommitUiService>();

			serviceLocator.RegisterType<IPushUiService, PushUiService>();

			serviceLocator.RegisterType<IPullUiService, PullUiService>();

			serviceLocator.RegisterType<IRebaseService, RebaseService>();
			serviceLocator.RegisterType<IRebaseUiService, RebaseUiService>();
            
            serviceLocator.RegisterType<IMergeService, MergeService>();
			serviceLocator.RegisterType<IMergeUiService, MergeUiService>();

			serviceLocator.RegisterType<IAbortService, AbortService>();
			serviceLocator.RegisterType<IResetService, ResetService>();
			serviceLocator.RegisterType<IAbortUiService, AbortUiService>();

			serviceLocator.RegisterType<IConflictsUiService, ConflictsUiService>();

			serviceLocator.RegisterType<IManageBranchesService, ManageBranchesService>();

            serviceLocator.RegisterType<ICompareCommitsService, CompareCommitsService>();

			serviceLocator.RegisterType<IRepositoryStatusService, RepositoryStatusService>();
			serviceLocator.RegisterType<IAccessForbiddenHintService, AccessForbiddenHintService>();
			serviceLocator.RegisterType<IHistoryItemsProvider, HistoryItemsProvider>();
			serviceLocator.RegisterType<IShowHistoryUiService, ShowHistoryUiService>();
			serviceLocator.RegisterType<INotifyOverwriteConflictsService, NotifyOverwriteConflictsService>();

			serviceLocator.RegisterType<IGitStatusBarService, GitStatusBarService>();

			serviceLocator.RegisterType<ICopyProjectUiService, CopyProjectUiService>();

			serviceLocator.RegisterType<ISshKeyService, SshKeyService>();

			serviceLocator.RegisterType<IGitPathConstants, GitPathConstants>();
			// Binds the shared changes-count view model, closed over IGitSourceControl, to the Git
			// implementation.
			serviceLocator.RegisterType<SourceControlChangesNumberViewModel<IGitSourceControl>, GitChangesNumberViewModel>();
			// Concrete view models are registered under their own type; these status-bar ones use
			// the default registration, while the dialog ones below are Transient.
			serviceLocator.RegisterType<GitBranchesItemViewModel>();
			serviceLocator.RegisterType<GitUnpushedCommitsViewModel>();
			serviceLocator.RegisterType<SignatureDialogViewModel>(RegistrationType.Transient);
			serviceLocator.RegisterType<RemotesManagerViewModel>(RegistrationType.Transient);
			serviceLocator.RegisterType<GitCommitDialogViewModel>(RegistrationType.Transient);
			serviceLocator.RegisterType<CloneDialogViewModel>(RegistrationType.Transient);
			serviceLocator.RegisterType<HttpsCloneViewModel>(RegistrationType.Transient);
			serviceLocator.RegisterType<SshCloneViewModel>(RegistrationType.Transient);

			serviceLocator.RegisterType<IStatusIconService, GitStatusIconService>();
			serviceLocator.RegisterType<IDiffFileInUseCheckService, DiffFileInUseCheckService>();

			// Reached only when both the base registration and the prerequisite check succeeded.
			return true;
		}
	}
}
