/*
 * Shows dialogs for dependency problems found during a package operation and writes the user's
 * answer back onto the shared PackageOperationContext. HandleConflicts checks cycles first, then
 * downgrades, then ordinary conflicts. Each handler builds a details text from the conflicts and
 * shows a message box. On an error or a refusal, it fills RefusedPackages with the implicated
 * requested packages that are not already referenced, and clears ContinueInstallation. Accepting a
 * downgrade instead rewrites requested versions and sets Retry so the caller can run resolution
 * again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Core.CommonServices.Packaging.Interfaces;
using UiPath.Studio.Core.LocalizationResources;
using UiPath.Studio.Core.Services.Packaging;

namespace UiPath.Studio.Core.CommonServices.Packaging
{
    public class PackageConflictsUiService
    {
        public const StringComparison Comparison = StringComparison.InvariantCultureIgnoreCase;
        private readonly IPackageOperationBehavior _behavior;
        private readonly IMessageBoxService _messageBoxService;

        public readonly StringComparer Comparer = StringComparer.InvariantCultureIgnoreCase;
        /// <summary>
        /// Built once from the current UI culture when the type is initialized and used to join
        /// package lists; later culture changes are not picked up.
        /// </summary>
        private static string ListSeparatorWithSpace = $"{CultureInfo.CurrentUICulture.TextInfo.ListSeparator} ";

        public PackageConflictsUiService(IPackageOperationBehavior behavior, IMessageBoxService messageBoxService)
        {
            _behavior = behavior;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Returns false when the caller should stop this pass: for any cycle, or when the
        /// downgrade dialog leaves ContinueInstallation false or Retry true. The conflict case
        /// always returns true, so its outcome travels only through ContinueInstallation and
        /// RefusedPackages.
        /// </summary>
        public bool HandleConflicts(PackageOperationContext context)
        {
            if (context.Conflicts.Any(c => c.IsCycle))
            {
                HandleNugetCycles(context);
                return false;
            }

            if (context.Conflicts.Any(c => c.IsDowngrade))
            {
                HandleNuGetDowngrade(context);
                // Stopping here keeps the conflict dialog from appearing in the same pass as a
                // declined or version-rewriting downgrade answer; an accepted downgrade that
                // rewrote nothing falls through.
                if (!context.ContinueInstallation || context.Retry)
                    return false;
            }

            if (context.Conflicts.Any(c => c.IsConflict))
            {
                HandleNuGetConflicts(context);
            }

            return true;
        }

        private void HandleNuGetConflicts(PackageOperationContext context)
        {
            // Show yields a nullable bool, so both No and a dismissed dialog (null) count as
            // refusal.
            if (_messageBoxService
                    .Warning(strings.Dependency_Conflict_Warning, strings.Dependency_Conflict_Title)
                    .WithDetails(GetConflictDetails(context.Conflicts)).WithButtonSet(MessageBoxButton.YesNo).WithDefaultResult(MessageBoxResult.Yes)
                    .Show() != true)
            {
                // Collects both sides of every conflict, the affected packages and the causing
                // package, and keeps only those that _behavior classes as external.
                var affected = context.Conflicts.SelectMany(co => co.AffectedPackages).Union(context.Conflicts.Select(co => co.CausingPackage))
                    .Where(_behavior.IsExternalPackage).Distinct();
                // A requested package is refused only if its id matches an affected id
                // case-insensitively and it is not already in ReferencedPackages. For example,
                // requested A and B that both appear in a conflict, where B is already referenced,
                // yields RefusedPackages = [A].
                context.RefusedPackages = context.RequestedPackages.Where(pp => affected.Any(af => string.Equals(af.Id, pp.Id, StringComparison.InvariantCultureIgnoreCase))
                                                                                && !_behavior.ReferencedPackages.Any(rp => string.Equals(pp.Id, rp.Id, StringComparison.InvariantCultureIgnoreCase))
                                                                                ).ToList();
                context.ContinueInstallation = false;
            }
        }

        private void HandleNugetCycles(PackageOperationContext context)
        {
            // Lazy query, evaluated again by GetCycleDetails and by the refusal filter below.
            var cycles = context.Conflicts.Where(c => c.IsCycle);
            _messageBoxService.Error(strings.Dependency_Conflict_Error, strings.Dependency_Conflict_Title)
                .WithDetails(GetCycleDetails(cycles)).WithButtonSet(MessageBoxButton.OK).Show();
            // Cycles are never offered as a choice. Matching requested packages are refused
            // outright, using only the affected packages, with no external-package filter and
            // without the causing package.
            context.RefusedPackages = context.RequestedPackages
                .Where(ir => cycles.Any(c => c.AffectedPackages.Any(ap => string.Equals(ap.Id, ir.Id, StringComparison.InvariantCultureIgnoreCase))) &&
                             !_behavior.ReferencedPackages.Any(rp => string.Equals(ir.Id, rp.Id, StringComparison.InvariantCultureIgnoreCase))).ToList();
            context.ContinueInstallation = false;
        }

        private void HandleNuGetDowngrade(PackageOperationContext context)
        {
            var result = _messageBoxService
                .Warning(strings.Dependency_Downgrade_Warning, strings.Dependency_Downgrade_Title)
                .WithDetails(GetDowngradeDetails(context.Conflicts)).WithButtonSet(MessageBoxButton.YesNo).WithDefaultResult(MessageBoxResult.Yes)
                .Show();
            if (result != true)
            {
                var affected = context.Conflicts.SelectMany(co => co.AffectedPackages).Union(context.Conflicts.Select(co => co.CausingPackage))
                    .Where(_behavior.IsExternalPackage).Distinct();
                context.RefusedPackages = context.RequestedPackages.Where(pp => affected.Any(af => string.Equals(af.Id, pp.Id, StringComparison.InvariantCultureIgnoreCase))
                                                                                && !_behavior.ReferencedPackages.Any(rp => string.Equals(pp.Id, rp.Id, StringComparison.InvariantCultureIgnoreCase))
                                                                                ).ToList();
                context.ContinueInstallation = false;
                // Cleared so that declining cannot leave an earlier retry request in place.
                context.Retry = false;
            }
            else
            {
                // On acceptance, each conflict whose causing package is also requested and listed
                // among its own affected packages copies that affected entry's version onto the
                // request. For example, requested X 2.0 with affected X 1.5 becomes X 1.5, and
                // Retry is set.
                foreach (var conflict in context.Conflicts)
                {
                    var requestedPackage = context.RequestedPackages.FirstOrDefault(p => string.Equals(p.Id, conflict.CausingPackage.Id, StringComparison.InvariantCultureIgnoreCase));
                    if (requestedPackage != null)
                    {
                        var affectedPackage = conflict.AffectedPackages.FirstOrDefault(p => string.Equals(p.Id, conflict.CausingPackage.Id, StringComparison.InvariantCultureIgnoreCase));
                        if (affectedPackage != null)
                        {
                            requestedPackage.Version = affectedPackage.Version;
                            context.Retry = true;
                        }
                    }
                }
            }
        }

        private string GetConflictDetails(IEnumerable<PackageConflict> conflicts)
        {
            var details = new StringBuilder();
            var idx = 1;
            foreach (var conflict in conflicts)
            {
                details.AppendFormat(strings.Dependency_Conflict_ListHeader, idx, conflict.CausingPackage.Id);
                details.AppendLine();
                details.AppendFormat(strings.Dependency_Conflict_ListHeader_Cousin);
                details.AppendLine();
                var affected = conflict.AffectedPackages.Where(_behavior.IsExternalPackage);
                // When some affected packages are not external, the conflict involves the current
                // project and only the external ids are listed. Otherwise every affected package
                // is external and the two-row "between themselves" text names the causing package.
                if (affected.Count() != conflict.AffectedPackages.Count())
                {
                    details.AppendFormat(strings.Dependency_Conflict_WithCurrentProject, string.Join(ListSeparatorWithSpace, affected.Select(pp => pp.Id)));
                }
                else
                {
                    details.AppendFormat(strings.Dependency_Conflict_BetweenThemselves_Row1, string.Join(ListSeparatorWithSpace, affected.Select(pp => pp.Id)), conflict.CausingPackage.Id);
                    details.AppendLine();
                    details.AppendFormat(strings.Dependency_Conflict_BetweenThemselves_Row2, conflict.CausingPackage.Id);
                }

                details.AppendLine();
                idx++;
            }

            // Adds a trailing blank line after the last entry to separate the details block.
            details.AppendLine();
            return details.ToString();
        }

        private string GetCycleDetails(IEnumerable<PackageConflict> cycles)
        {
            var details = new StringBuilder();
            var idx = 1;
            foreach (var cycle in cycles)
            {
                details.AppendFormat(strings.Dependency_Cycle_ListHeader, idx);
                details.AppendLine();
                // Affected packages are treated as a cycle in order and printed as consecutive
                // pairs. The walk starts from list.First, so at least one affected package is
                // required.
                var list = new LinkedList<ProjectPackage>(cycle.AffectedPackages);
                var node = list.First;
                while (node.Next != null)
                {
                    details.AppendFormat(strings.Dependency_Cycle_DependsOn, _behavior.FormatPackageName(node.Value), _behavior.FormatPackageName(node.Next.Value));
                    details.Append(ListSeparatorWithSpace);
                    node = node.Next;
                }
                // Closes the loop by pairing the last package with the first; for A, B, C this
                // gives pairs A–B, B–C, C–A, and a single package is paired with itself.
                details.AppendFormat(strings.Dependency_Cycle_DependsOn, _behavior.FormatPackageName(node.Value), _behavior.FormatPackageName(list.First.Value));

                details.AppendLine();
                idx++;
            }

            return details.ToString();
        }

        private string GetDowngradeDetails(IEnumerable<PackageConflict> conflicts)
        {
            var details = new StringBuilder();
            var idx = 1;
            foreach (var conflict in conflicts)
            {
                details.AppendFormat(Studio.Core.LocalizationResources.strings.Dependency_Conflict_ListHeader, idx, conflict.CausingPackage.Id);
                details.AppendLine();
                details.AppendFormat(Studio.Core.LocalizationResources.strings.Dependency_Conflict_ListHeader_Downgrade);
                details.AppendLine();
                // Conflicts with fewer than two affected packages still get their header lines,
                // but no message and no idx increment, so the next entry reuses the same number.
                if (conflict.AffectedPackages.Count() >= 2)
                {
                    var causingPackage = conflict.AffectedPackages.ElementAt(0);
                    var conflictingPackage = conflict.AffectedPackages.Last();
                    // The message combines the causing package's id and version with the first
                    // affected package's id and the last affected package's version.
                    var message = string.Format(Studio.Core.LocalizationResources.strings.Dependency_Downgrade_Message, conflict.CausingPackage.Id, conflict.CausingPackage.Version, causingPackage.Id, conflictingPackage.Version);
                    details.AppendLine(message);
                    details.AppendLine();
                    idx++;
                }
            }

            details.AppendLine();
            return details.ToString();
        }
    }
}
