/*
 * Runs a check-in from the UI. A lazily built command first collects the provider's local changes
 * plus one entry per unversioned file. It passes them to the args factory, widens the chosen
 * changes with their related changes, and hands the result to the source-control provider under a
 * busy indicator. The command is enabled only while the provider reports itself initialized. The
 * previous check-in's args are held across the provider call, so their commit message can fill in
 * an empty message on the next run.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.Services.Core;
using UiPath.Models;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class BaseCheckInUiService<TSourceControl, TCheckInArgsFactory> : ICheckInUiService<TCheckInArgsFactory>
        where TSourceControl : ISourceControlProvider
        where TCheckInArgsFactory : ICheckInArgsFactory
    {
        /// <summary>
        /// Built on the first read of CheckInCommand and reused on every later read.
        /// </summary>
        protected TaskCommand<ICheckInCommandArgs> _checkInCommand;
        protected readonly TSourceControl _sourceControl;

        protected TSourceControl SourceControl => _sourceControl;
        private readonly IBusyService _busyService;
        private readonly ICommandFactory _commandFactory;
        private readonly IControlDescriptionFactory _controlDescriptionFactory;
        private readonly IOutputLoggerService _outputLoggerService;
        private readonly IRelatedChangesService _relatedChangesService;
        private readonly IUnversionedFilesService _unversionedFilesService;
        /// <summary>
        /// Set just before the provider call and reset at the end of a normal CheckInAsync run. It
        /// is still non-null on the next call only if the previous check-in threw before that
        /// reset.
        /// </summary>
        private ICheckInArgs _lastCheckInArgs;

        public BaseCheckInUiService(
            TSourceControl sourceControl,
            TCheckInArgsFactory checkInArgsFactory,
            IBusyService busyService,
            ICommandFactory commandFactory,
            IRelatedChangesService relatedChangesService,
            IUnversionedFilesService unversionedFilesService,
            IControlDescriptionFactory controlDescriptionFactory,
            IOutputLoggerService outputLoggerService)
        {
            _sourceControl = sourceControl;
            CheckInArgsFactory = checkInArgsFactory;
            _busyService = busyService;
            _commandFactory = commandFactory;
            _relatedChangesService = relatedChangesService;
            _unversionedFilesService = unversionedFilesService;
            _controlDescriptionFactory = controlDescriptionFactory;
            _outputLoggerService = outputLoggerService;
        }

        public TCheckInArgsFactory CheckInArgsFactory { get; }

        /// <summary>
        /// Lazy creation: the first access builds the command through the factory, and later
        /// accesses return the same instance, so its can-execute state stays tied to one object.
        /// </summary>
        public TaskCommand<ICheckInCommandArgs> CheckInCommand
            => _checkInCommand ?? (_checkInCommand = _commandFactory.CreateTaskCommand<ICheckInCommandArgs>(
                async param => await CheckInAsync(param),
                param => CheckInCommandCanExecute()
            ));

        /// <summary>
        /// The optional args become the command parameter passed to CheckInAsync when the control
        /// is invoked.
        /// </summary>
        public virtual ActionControlDescription CreateCheckInControl(ICheckInCommandArgs args = null)
            => _controlDescriptionFactory.CreateCommandDescription(
                Resources.CheckInLauncher,
                CheckInCommand,
                args,
                "CheckInIcon"
            );

        /// <summary>
        /// Any exception from IsInitialized is traced and treated as "not initialized", so the
        /// command is disabled rather than failing.
        /// </summary>
        protected virtual bool CheckInCommandCanExecute()
        {
            try
            {
                return _sourceControl.IsInitialized();
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            return false;
        }

        protected void Log(string message)
        {
            _outputLoggerService.Log(new LogEventArgs(DateTime.Now, message, LogLevel.Information));
        }

        /// <summary>
        /// Changes are collected before the factory runs so that it sees the full list. A null
        /// result from the factory skips the check-in and the success log.
        /// </summary>
        public virtual async Task CheckInAsync(ICheckInCommandArgs args)
        {
            var allChanges = (await GetAllChanges()).ToArray();
            args = ApplyLastArgs(args);
            var checkInArgs = CheckInArgsFactory.Create(allChanges, args);

            if (checkInArgs is not null)
            {
                _lastCheckInArgs = checkInArgs;
                await CheckInSelectedChanges(allChanges, checkInArgs);
                Log(Resources.CheckInSuccessMessage);
            }

            // Reached whether or not a check-in ran, but not when an exception propagates. In that
            // case the stored args survive for ApplyLastArgs.
            _lastCheckInArgs = null;
        }

        /// <summary>
        /// Only fills in a missing message, and only when a previous check-in left its args behind.
        /// Example: a run with message "Fix" threw, and the next call passes null. A new
        /// CheckInCommandArgs is returned with CommitMessage "Fix". A caller's non-empty message is
        /// always kept, and the caller's object is copied rather than changed.
        /// </summary>
        private ICheckInCommandArgs ApplyLastArgs(ICheckInCommandArgs args)
        {
            if (_lastCheckInArgs is not null)
            {
                if (string.IsNullOrEmpty(args?.CommitMessage))
                {
                    var copiedArgs = new CheckInCommandArgs();

                    if (args is not null)
                    {
                        copiedArgs.CopyFrom(args);
                    }

                    copiedArgs.CommitMessage = _lastCheckInArgs.CommitMessage;
                    args = copiedArgs;
                }
            }

            return args;
        }

        private async Task CheckInSelectedChanges(IChange[] allChanges, ICheckInArgs checkInArgs)
        {
            // The service combines the selected changes with related ones from the full list. If
            // the combined set is empty, the provider is never called.
            var sanitizedChanges = _relatedChangesService.WithRelatedChanges(allChanges, checkInArgs.SelectedChanges);

            if (!sanitizedChanges.Any())
            {
                return;
            }

            await ExecuteCheckIn(checkInArgs, sanitizedChanges);
        }

        /// <summary>
        /// The using block ends the busy indicator even when the provider's check-in throws.
        /// </summary>
        protected virtual async Task ExecuteCheckIn(ICheckInArgs commitArgs, IChange[] sanitizedChanges)
        {
            using (_busyService.Begin(Resources.CheckingInBusyMessage))
            {
                await _sourceControl.CheckInAsync(sanitizedChanges, commitArgs.CommitMessage);
            }
        }

        /// <summary>
        /// Asks for the working folder's item status with refreshCache set, then fetches the local
        /// changes. Unversioned files are wrapped as UnversionedFileChange by full path and
        /// appended after the provider's changes.
        /// </summary>
        private async Task<IChange[]> GetAllChanges()
        {
            var currentStatuses = await _sourceControl.GetItemStatusAsync(_sourceControl.WorkingFolder, refreshCache: true);
            var nonVersionedChanges = (await _unversionedFilesService.GetUnversionedFiles()).Select(
                f => new UnversionedFileChange(f.FullName));
            var localChanges = await _sourceControl.GetChangesAsync();
            var allChanges = localChanges.Concat(nonVersionedChanges).ToArray();
            return allChanges;
        }
    }
}
