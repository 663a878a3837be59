/*
 * Runs a source control check-in from the command line. It resolves the working directory, checks
 * that the provider is configured, and opens the working folder. It then hands the requested
 * files, trimmed and joined to the working directory, to the check-in UI service's args factory,
 * and executes its check-in command with the commit message. The working folder is closed whether
 * or not the check-in failed, and a failure is rethrown only after closing. On success the
 * resolved directory is stored in the execution context under "Directory", which
 * BaseSourceControlCommandLineHandler reads back to fill an empty working directory.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.CLI.Interfaces;
using UiPath.Studio.SourceControl.Shared.Extensions;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.CLI
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class CommandLineCheckInOperation<TSourceControl>
        where TSourceControl : ISourceControlProvider
    {
        #region Fields

        private readonly ICheckInUiService<IFileListCheckInArgsFactory> _checkInUiService;
        private readonly System.IO.Abstractions.IFileSystem _fileSystem;
        private readonly TSourceControl _sourceControl;
        private readonly IWorkingDirectoryArgumentUtilities _workingDirectoryUtilities;

        #endregion

        #region Instantiation

        public CommandLineCheckInOperation(
            TSourceControl sourceControl,
            ICheckInUiService<IFileListCheckInArgsFactory> checkInUiService,
            IWorkingDirectoryArgumentUtilities workingDirectoryUtilities,
            System.IO.Abstractions.IFileSystem fileSystem)
        {
            _sourceControl = sourceControl;
            _checkInUiService = checkInUiService;
            _fileSystem = fileSystem;
            _workingDirectoryUtilities = workingDirectoryUtilities;
        }

        #endregion

        public async Task Execute<TCheckInArguments>(
            TCheckInArguments args,
            ICommandLineExecutionContext executionContext)
            where TCheckInArguments : IWorkingDirectoryArgument, IOptionalFilesArgument, ICommitMessage
        {
            var workingDirectory = _workingDirectoryUtilities.ResolveWorkingDirectory(args);
            // Called before the try block, so anything it throws skips the close step below.
            _sourceControl.ThrowIfNotConfigured(workingDirectory);
            Exception exception = null;

            try
            {
                await _sourceControl.SetWorkingFolder(workingDirectory);
                // With no files the factory gets null rather than an empty array; for example "
                // a.txt " with working directory c:\repo becomes c:\repo\a.txt.
                _checkInUiService.CheckInArgsFactory.Files = args.Files?
                    .Select(f => f.Trim())
                    .Select(f => _fileSystem.Path.Combine(workingDirectory, f))
                    .ToArray();
                    
                // Only the commit message goes in the command args; the file list reaches the
                // command through the args factory set above.
                await _checkInUiService.CheckInCommand.ExecuteAsync(new CheckInCommandArgs
                                    {
                                        CommitMessage = args.CommitMessage
                                    });
            }
            catch (Exception e)
            {
                // Held rather than thrown so the working folder below is still closed.
                exception = e;
            }

            if (_sourceControl is ICentralRepositorySourceControlProvider centralSourceControl)
            {
                // Central-repository providers close with clearLocks set to false, so the locks
                // taken for editing stay after a command-line run.
                await centralSourceControl.CloseWorkingFolder(clearLocks: false);
            }
            else
            {
                await _sourceControl.CloseWorkingFolder();
            }

            if (exception != null)
            {
                // Rethrows the original exception while keeping its original stack trace.
                ExceptionDispatchInfo.Capture(exception).Throw();
            }

            // Not reached after a failure, so a failed check-in leaves the stored directory
            // unchanged.
            executionContext.SetValue("Directory", workingDirectory);
        }
    }
}
