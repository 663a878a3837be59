/*
 * Opens files for editing from the command line on a provider that is both a central-repository
 * provider and supports item access. Each listed file is trimmed, joined to the resolved working
 * directory and resolved through the case-sensitive path service, then accessed and edited one at
 * a time. Files whose access does not succeed are skipped. Access is ended again when the edit
 * reports no change, or returns null while the file is not checked out.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.CLI.Interfaces;
using UiPath.Studio.SourceControl.Shared.Extensions;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.Shared.Interfaces;
using System.Linq;

namespace UiPath.Studio.SourceControl.Shared.CLI
{
    public class CommandLineEditOperation<TSourceControl>
        where TSourceControl : ICentralRepositorySourceControlProvider,
                               IEditItemAccess
    {
        #region Instantiation

        public CommandLineEditOperation(
            TSourceControl sourceControl,
            IWorkingDirectoryArgumentUtilities workingDirectoryUtilities,
            ICaseSensitivePathService caseSensitivePathService,
            System.IO.Abstractions.IFileSystem fileSystem)
        {
            _sourceControl = sourceControl;
            _workingDirectoryUtilities = workingDirectoryUtilities;
            _caseSensitivePathService = caseSensitivePathService;
            _fileSystem = fileSystem;
        }

        #endregion

        #region Fields

        private readonly ICaseSensitivePathService _caseSensitivePathService;
        private readonly System.IO.Abstractions.IFileSystem _fileSystem;
        private readonly TSourceControl _sourceControl;
        private readonly IWorkingDirectoryArgumentUtilities _workingDirectoryUtilities;

        #endregion

        #region Methods

        public async Task Execute<TEditArguments>(TEditArguments args)
            where TEditArguments : IWorkingDirectoryArgument, IFilesArgument
        {
            var workingDirectory = _workingDirectoryUtilities.ResolveWorkingDirectory(args);
            // Select is deferred, so each path is resolved only when the loop below reaches it.
            var files = args.Files.Select(f => _caseSensitivePathService.Resolve(_fileSystem.Path.Combine(workingDirectory, f.Trim())));

            foreach (var file in files)
            {
                var beginAccessResult = await _sourceControl.BeginAccess(file, true);
                if (beginAccessResult != BeginAccessResult.Successful)
                {
                    // A failed access skips the file without reporting anything, and the loop
                    // moves on to the next file.
                    continue;
                }

                var result = await _sourceControl.Edit(file, true);
                // Ending access here releases files the edit left untouched; any other non-null
                // status keeps access open.
                if (result == Contracts.Interfaces.Status.NoChange
                    || result == null && !_sourceControl.IsFileCheckedOut(file))
                {
                    await _sourceControl.EndAccess(file);
                }
            }
        }

        #endregion
    }
}
