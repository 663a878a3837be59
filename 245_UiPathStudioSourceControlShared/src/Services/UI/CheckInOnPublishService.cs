/*
 * Provides a pre-publish validation step that can enforce check-in. When governance requires it,
 * the step shows the check-in dialog through the configured behavior. It then fails the publish if
 * any file being published still has pending changes or is unversioned. Cancelling the dialog
 * yields a null result, while having nothing to commit counts as passing.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    internal class CheckInOnPublishService<TSourceControl> : ICheckInOnPublishService,IBeforePublishValidationStep where TSourceControl : ISourceControlProvider
    {
        /// <summary>
        /// The provider and the unversioned-files service are held as factories, so each validation
        /// run resolves them when GetChanges executes rather than at construction.
        /// </summary>
        private readonly System.Func<IUnversionedFilesService> _unversionedFilesService;
        private readonly System.Func<TSourceControl> _sourceControlProvider;
        private readonly ICheckInOnPublishBehavior _checkInBehavior;
        private readonly ISourceControlGovernanceService _sourceControlGovernanceService;

        public CheckInOnPublishService( ICheckInOnPublishBehavior checkInUiService, 
            System.Func<TSourceControl> sourceControlProvider, 
            System.Func<IUnversionedFilesService> unversionedFilesService, 
            ISourceControlGovernanceService sourceControlGovernanceService)
        {
            _checkInBehavior = checkInUiService;
            _sourceControlProvider = sourceControlProvider;
            _unversionedFilesService = unversionedFilesService;
            _sourceControlGovernanceService = sourceControlGovernanceService;
        }

        public bool HasUI => true;

        public string DisplayName => strings.EnforceCheckInOnPublishLabel;

        public async Task<IBeforePublishValidationResult> Execute(IBeforePublishValidationArgs args)
        {
            // When the governance setting is off, publishing proceeds without showing any dialog.
            if (!_sourceControlGovernanceService.CheckInBeforePublish.Value)
            {
                return new BeforePublishValidationResult { Result = true } ;
            }
            try
            {
                await _checkInBehavior.ShowCheckInDialog(args.Header);
            }
            catch (OperationCanceledException)
            {
                // A null Result is a third state, separate from success and failure, and marks
                // that the user cancelled the dialog.
                return new BeforePublishValidationResult { Result = null};
            }
            catch (NoChangesException)
            {
                // no changes = no problem
                return new BeforePublishValidationResult { Result = true };
            }
            

            // This runs after the dialog, so it only sees changes the user left unchecked-in.
            var pendingChanges = await GetChanges();

            if (pendingChanges.Count > 0)
            {
                var files = args.Files.Value;
                // Intersect uses exact string equality on full paths. For example, pending
                // {a.xaml, b.xaml} and published {b.xaml, c.xaml} produce an error listing only
                // b.xaml.
                var errorFilesExcluded = pendingChanges.Intersect(files).ToList();
                if (errorFilesExcluded.Count > 0)
                {
                    var error = string.Format(Resources.PublishCheckInError, strings.EnforceCheckInOnPublishLabel);
                    var sb = new StringBuilder();
                    sb.AppendLine(Resources.PublishCheckInErrorDetails);
                    errorFilesExcluded.ForEach((f) => sb.AppendLine(f));
                    return new BeforePublishValidationResult {Error = error, ErrorDetails = sb.ToString()};
                }
            }

            return new BeforePublishValidationResult { Result = true };
        }

        private async Task<IReadOnlyCollection<string>> GetChanges()
        {
            var filesWithChanges = await _sourceControlProvider().GetChangesAsync();
            var unversionedFiles = await _unversionedFilesService().GetUnversionedFiles();

            // Union removes duplicates, so a path reported both as changed and as unversioned is
            // listed once.
            return filesWithChanges.Select(s => s.LocalItemPath).Union(unversionedFiles.Select(s => s.FullName)).ToList();
        }
    }
}
