/*
 * Runs a fixed sequence to clean a workflow's expression imports and assembly references. Clean
 * stores the path, gets an ActivityBuilder from the subclass and records its current namespaces
 * and references. It then fetches the workflow model from the database and asks the analyzer which
 * assemblies are used and which namespaces are unavailable. With a result, it clears the Visual
 * Basic settings, rewrites references and namespaces, and calls SaveWorkflow once if anything
 * changed. These steps share state through instance fields, so one instance should serve one Clean
 * call at a time.
 */
using Microsoft.VisualBasic.Activities;
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Shared;
using UiPath.Workflow.Operations;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.CodeAnalysis;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services
{
    internal abstract class CleanupWorkflow : ICleanupWorkflow
    {
        protected string _workflowFilePath;
        protected ActivityBuilder _activityBuilder;

        private readonly IWorkflowReferencesAnalyzer _workflowReferencesAnalyzer;
        private readonly IProjectReferencedAssembliesResolver _projectReferencedAssembliesResolver;
        private readonly IDataBaseAdapter _databaseQueryService;

        private IList<string> _initialNamespaces = Array.Empty<string>();
        private IList<AssemblyReference> _initialReferences = Array.Empty<AssemblyReference>();
        private IReadOnlyCollection<string> _missingReferences = Array.Empty<string>();
        /// <summary>
        /// Namespaces that every rewritten import list keeps; they are added back when missing.
        /// </summary>
        private static readonly HashSet<string> _enforcedNamespaces = new()
        {
            "System",
            "System.Linq",
            "System.Collections.Generic",
            "System.Collections.ObjectModel",
        };
        /// <summary>
        /// Assembly names unioned into every newly computed reference list.
        /// </summary>
        private static readonly HashSet<string> _enforcedReferences = new() {"System.Linq", "System.ObjectModel", "System.ComponentModel.TypeConverter"};

        protected CleanupWorkflow(IWorkflowReferencesAnalyzer workflowReferencesAnalyzer,
            IProjectReferencedAssembliesResolver projectReferencedAssembliesResolver, IDataBaseAdapter databaseQueryService)
        {
            _workflowReferencesAnalyzer = workflowReferencesAnalyzer;
            _projectReferencedAssembliesResolver = projectReferencedAssembliesResolver;
            _databaseQueryService = databaseQueryService;
        }

        protected abstract ActivityBuilder GetActivityBuilder();

        /// <summary>
        /// Returns null when no builder is loaded, when analysis is cancelled or returns null, or
        /// on any exception, which is traced and swallowed. Otherwise it applies the result and
        /// returns it.
        /// </summary>
        public async Task<ReferencesAnalyzeResult> Clean(string workflowFilePath, IReadOnlyCollection<string> missingReferences, CancellationToken cancellationToken)
        {
            try
            {
                _workflowFilePath = workflowFilePath;
                _activityBuilder = GetActivityBuilder();

                if (_activityBuilder is null)
                {
                    return null;
                }

                _initialNamespaces = TextExpressionHelper.GetNamespacesForImplementation((object) _activityBuilder);
                _initialReferences = TextExpressionHelper.GetReferencesForImplementation((object) _activityBuilder);
                _missingReferences = missingReferences;

                var cleanupResult = await AnalyzeAssembliesReferences(cancellationToken);
                if (cleanupResult is not null)
                {
                    Clean(cleanupResult);
                }

                return cleanupResult;
            }
            catch (Exception ex)
            {
                ex.Trace();
                return null;
            }
        }

        private void Clean(ReferencesAnalyzeResult cleanupResult)
        {
            var hasUpdatedVBSetting = UpdateVisualBasicSettings();
            var hasUpdatedRefs = UpdateAssemblyReferences(cleanupResult.UsedAssembliesReferences);
            var hasUpdatedNamespaces = UpdateNamespaces(cleanupResult.UnavailableNamespaces);

            // All three updates run before this check, so every edit lands in a single save.
            if (hasUpdatedRefs || hasUpdatedNamespaces || hasUpdatedVBSetting)
            {
                SaveWorkflow();
            }
        }

        private bool UpdateVisualBasicSettings()
        {
            // Removes existing VB settings and reports true only when there were settings to
            // remove.
            if(VisualBasic.GetSettings(_activityBuilder) is null)
            {
                return false;
            }

            VisualBasic.SetSettings(_activityBuilder, null);
            return true;
        }

        private bool UpdateAssemblyReferences(IEnumerable<string> referencedAssembliesNames)
        {
            // References are compared by simple name, sorted, so version or culture differences
            // alone never count as a change.
            var usedAssembliesNames = _initialReferences
                .Select(r => r.AssemblyName.Name).Distinct().OrderBy(n => n);

            // Builds the new list from the valid project assemblies among the current names, the
            // analyzer's used names, the missing references and the enforced names, deduplicated
            // and sorted. Example: current {A} with A valid and analyzer {B} gives {A, B,
            // System.ComponentModel.TypeConverter, System.Linq, System.ObjectModel}.
            referencedAssembliesNames = _projectReferencedAssembliesResolver
                .GetValidAssemblies(usedAssembliesNames)
                .Select(a => a.GetName().Name ?? string.Empty)
                .Union(referencedAssembliesNames)
                .Union(_missingReferences)
                .Union(_enforcedReferences)
                .Distinct()
                .OrderBy(n => n);

            if (usedAssembliesNames.SequenceEqual(referencedAssembliesNames))
            {
                return false;
            }

            // Names that AssemblyName cannot parse are dropped rather than failing the whole
            // update.
            var newReferences = referencedAssembliesNames.Select(n =>
            {
                try
                {
                    return new AssemblyReference {AssemblyName = new AssemblyName(n)};
                }
                catch
                {
                    return null;
                }
            }).Where(r => r is not null).ToList();

            TextExpressionHelper.SetReferencesForImplementation((object) _activityBuilder, newReferences);

            return true;
        }

        protected virtual bool UpdateNamespaces(IEnumerable<string> notAvailableNamespaces)
        {
            // Skips only when all enforced namespaces are already present and nothing is
            // unavailable. Except runs last, so an enforced namespace reported as unavailable is
            // still removed. Example: initial {X} with unavailable {X} becomes the four enforced
            // namespaces.
            if (!_enforcedNamespaces.Except(_initialNamespaces).Any() &&
                !notAvailableNamespaces.Any())
            {
                return false;
            }

            var namespaces = _initialNamespaces.Union(_enforcedNamespaces)
                .Distinct()
                .Except(notAvailableNamespaces)
                .OrderBy(n => n)
                .ToList();

            TextExpressionHelper.SetNamespacesForImplementation((object) _activityBuilder, namespaces);

            return true;
        }

        protected abstract void SaveWorkflow();

        private async Task<ReferencesAnalyzeResult> AnalyzeAssembliesReferences(CancellationToken cancellationToken)
        {
            // When the lookup yields no model, a new WorkflowModel carrying only the initial
            // namespaces is analyzed instead.
            var (success, workflowModels) = await _databaseQueryService.TryGetWorkflowModels(new[] {_workflowFilePath}, cancellationToken);
            var workflowModel = workflowModels?.FirstOrDefault() 
                                ?? new WorkflowModel {ImportedNamespaces = _initialNamespaces.ToList()};

            // Checked after the awaited query, so a cancellation that arrives during it stops
            // before assembly resolution.
            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // Candidates are the full names of current references that have an AssemblyName, plus
            // the missing references passed to Clean.
            var allCandidateReferences = _initialReferences.Where(a => a.AssemblyName != null).Select(a => a.AssemblyName.FullName)
                .Union(_missingReferences)
                .Distinct();

            var assemblies = await _projectReferencedAssembliesResolver.GetReferencedAssemblies(allCandidateReferences);
            return await _workflowReferencesAnalyzer.AnalyzeReferencedAssemblies(workflowModel, assemblies, cancellationToken);
        }
    }
}
