/*
 * Bundles the nine services that the file-system project item behaviors need into one object, so a
 * subclass passes a single argument to the base constructor instead of nine. The constructor
 * stores each argument as given, with no null checks or defaults. The base class then copies every
 * property into its own fields once, when it is constructed. Each property is read-only, so the
 * bundle cannot change after it is built.
 */
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shell.Services.Interfaces;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal class FileSystemProjectItemBehaviorServices
    {
        public FileSystemProjectItemBehaviorServices(IShellDialogService shellDialogService, ICommandFactory commandFactory, IDispatcherService dispatcherService, IAppLauncherService appLauncherService,
            IMessageBoxService messageBoxService, IBusyService busyService, IExtendedFileSystem extendedFileSystem, 
            IFileSystemProjectItemRenameBehavior renameBehavior, IFileSystemProjectItemDeleteBehavior deleteBehavior)
        {
            ShellDialogService = shellDialogService;
            CommandFactory = commandFactory;
            DispatcherService = dispatcherService;
            AppLauncherService = appLauncherService;
            MessageBoxService = messageBoxService;
            BusyService = busyService;
            ExtendedFileSystem = extendedFileSystem;
            RenameBehavior = renameBehavior;
            DeleteBehavior = deleteBehavior;
        }

        public IShellDialogService ShellDialogService { get; }

        public ICommandFactory CommandFactory { get; }

        public IDispatcherService DispatcherService { get; }

        public IAppLauncherService AppLauncherService { get; }

        public IMessageBoxService MessageBoxService { get; }

        public IBusyService BusyService { get; }

        public IExtendedFileSystem ExtendedFileSystem { get; }

        /// <summary>
        /// Besides performing the operations, the rename and delete behaviors also supply the
        /// CanExecute checks for the base class's rename and delete commands.
        /// </summary>
        public IFileSystemProjectItemRenameBehavior RenameBehavior { get; }

        public IFileSystemProjectItemDeleteBehavior DeleteBehavior { get; }
    }
}
