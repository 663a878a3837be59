/*
 * Restores the packages that a given IProject references and writes the outcome back to that
 * project. Unlike the reload operations, it works on a project passed in, skips license
 * validation, and makes a single Restore pass with no retry loop. A protocol failure is shown to
 * the user. A failure raised from System.IO.Compression starts a search of local file feeds to
 * name one that returns errors. Afterwards it warns about any dependency cycle involving a package
 * named like the project, then stores the computed references and all restored packages on the
 * project.
 */
namespace UiPath.Studio.Core.Services.Packaging
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Abstractions;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using UiPath.PackageExplorer.Core.Models.Interfaces;
    using UiPath.PackageExplorer.Core.Services;
    using UiPath.Shared;
    using UiPath.Studio.Contracts;
    using UiPath.Studio.Contracts.Desktop;
    using UiPath.Studio.Contracts.Desktop.MVVM;
    using UiPath.Studio.Contracts.Logs;
    using UiPath.Studio.Contracts.Packaging;
    using UiPath.Studio.Core.CommonServices.Packaging;
    using UiPath.PackageExplorer.Core.Services.Interfaces;
    using UiPath.Studio.Contracts.Interfaces;
    using UiPath.Studio.Core.LocalizationResources;

    internal class PackageOperationRestore : PackageOperationBase
    {
        /// <summary>
        /// This factory is called only when a bad feed is suspected. A null index skips the feed
        /// check.
        /// </summary>
        private readonly Func<ISearchServiceIndex> _getSearchServiceIndex;

        public PackageOperationRestore(
            IPackageInstaller packageManager,
            IFeedService feedService,
            IOutputLoggerService outputLoggerService,
            IFileSystem fileSystem,
            IDispatcherService dispatcherService,
            IBusyService busyService,
            IPackagesLicensesValidator packagesLicensesValidator,
            IProject project,
            IMessageBoxService messageBoxService,
            IPackageDependenciesService packageDependenciesService,
            Func<ISearchServiceIndex> searchServiceIndex,
            Analytics.Contracts.ITelemetryProvider telemetryProvider)
            : base(new ProjectPackageOperationBehavior(project), packageManager, outputLoggerService, feedService, fileSystem, busyService, dispatcherService, messageBoxService, packagesLicensesValidator, packageDependenciesService, telemetryProvider)
        {
            Project = project;
            _getSearchServiceIndex = searchServiceIndex;
            _context.RequestedPackages = project.ReferencedPackages;
        }

        public IProject Project { get; }

        public async Task Execute(CancellationToken cancellationToken)
        {
            // This stays null unless the compression catch sets it, and that is the only thing
            // that triggers the feed check below.
            string badFeedMessageFormat = default;

            try
            {
                await Restore(_context, cancellationToken);
            }
            catch (global::NuGet.Protocol.Core.Types.FatalProtocolException e)
            {
                e.Trace();
                // The error is shown and execution continues, so the references below are still
                // written from whatever the context holds.
                _messageBoxService.ShowError(e.Message);
            }
            catch (InvalidDataException e) when (e.Source == "System.IO.Compression")
            {
                // The filter only matches InvalidDataException raised from System.IO.Compression.
                // Any other InvalidDataException propagates.
                badFeedMessageFormat = ExceptionMessages.RestoreBadFeedInvalidPackages;
                e.Trace(nameof(PackageOperationRestore));
            }

            if (badFeedMessageFormat != null)
            {
                // The requested packages are passed as a fresh list for the search loop.
                await NotifyPossibleBadFeed(cancellationToken, _context.RequestedPackages.ToList(), badFeedMessageFormat);
            }

            // This runs after both caught error paths, so the conflict warning and the writes
            // below happen even when Restore threw one of those exceptions.
            await CheckProjectNameConflict(_context);

            // The result comes from the inherited GetResult, since this class does not override
            // it.
            var result = GetResult(_context.RequestedPackages, _context.RestoredRequestedPackages);

            Project.SetReferences(result);
            Project.SetInstalledPackages(_context.AllRestoredPackages);
        }

        protected override Task<bool> ValidatePackagesLicensesAsync(IEnumerable<UiPath.NuGet.Package> packages,
            CancellationToken ct)
        {
            // Always reports success, so license checks never block a restore.
            return Task.FromResult(true);
        }

        private async Task CheckProjectNameConflict(PackageOperationContext result)
        {
            // Finds the first cycle conflict whose affected packages include an Id equal to the
            // project's display name. A null Conflicts collection yields null, and no warning is
            // shown.
            var projectNameConflict = result.Conflicts?
                .FirstOrDefault(c => c.IsCycle && c.AffectedPackages.Any(p => string.Equals(p.Id, Project.DisplayName, Comparison)));

            if (projectNameConflict != null)
            {
                // The warning is shown through the dispatcher service rather than directly.
                await _dispatcherService.InvokeAsync(() =>
                {
                    _messageBoxService.ShowWarning(string.Format(strings.ProjectNameDependencyConflictWarning, Project.DisplayName));
                });
            }
        }

        private async Task NotifyPossibleBadFeed(CancellationToken ct, IReadOnlyCollection<ProjectPackage> packages, string userMessageFormat)
        {
            try
            {
                var searchServiceIndex = _getSearchServiceIndex.Invoke();
                if (searchServiceIndex == null)
                {
                    return;
                }

                foreach (var feed in EnumerateFeeds())
                {
                    // Only feeds whose source has the file scheme are searched. A source that is
                    // not an absolute URI makes the Uri constructor throw, and the outer catch
                    // traces that and ends the check.
                    if (new Uri(feed.Source).Scheme != Uri.UriSchemeFile)
                    {
                        continue;
                    }

                    var searchService = searchServiceIndex.GetSearchService(feed);

                    foreach (var packageMeta in packages)
                    {
                        // Each package Id is searched on this feed. Only the result's error flag
                        // and message are used afterwards.
                        var searchResult = await searchService.SearchAsync(packageMeta.Id, true, 0, 1, ct);

                        if (searchResult.HasError)
                        {
                            // The feed name fills the format's first placeholder.
                            var userMessage = string.Format(userMessageFormat, feed.Name);

                            _messageBoxService
                                .Error(userMessage)
                                .WithDetails(searchResult.ErrorMessage)
                                .Show();

                            _outputLoggerService.Log(new LogEventArgs(DateTime.Now, searchResult.ErrorMessage, UiPath.Models.LogLevel.Error));
                            // The check stops at the first failing feed and package, so at most
                            // one error box is shown.
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure during the check is only traced and does not reach the caller.
                e.Trace(nameof(NotifyPossibleBadFeed));
            }
        }
    }
}
