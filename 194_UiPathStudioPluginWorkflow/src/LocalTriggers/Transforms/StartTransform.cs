using System;
using System.Activities;
using System.Activities.Presentation.ViewState;
using System.Activities.Statements;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared.Extensions;
using UiPath.Studio.Workflow.Shared.Triggers;
using UiPath.WorkflowProcessor.Common.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Transforms
{
    public class StartTransform : IStartTransform
    {
        private readonly IBranchTransform _branchTransform;
        private readonly IFileSystem _fileSystem;
        private readonly IParallelTransform _parallelTransform;
        private readonly IRefactoringsService _refactoringsService;
        private readonly ITemplatedWorkflowWriter _wfSerializer;
        private readonly ITriggerWorkflowLoaderService _triggerWorkflowLoaderService;
        private readonly Studio.Plugin.Workflow.Shared.Triggers.ITriggerEnumerationService _triggerEnumerationService;
        private readonly ITransformCacheService _transformCacheService;

        public StartTransform(IFileSystem fileSystem, IBranchTransform branchTransform, IParallelTransform parallelTransform,
            IRefactoringsService refactoringsService, ITemplatedWorkflowWriter wfSerializer, ITriggerWorkflowLoaderService triggerWorkflowLoaderService, Studio.Plugin.Workflow.Shared.Triggers.ITriggerEnumerationService triggerEnumerationService, ITransformCacheService transformCacheService)
        {
            _refactoringsService = refactoringsService;
            _wfSerializer = wfSerializer;
            _triggerWorkflowLoaderService = triggerWorkflowLoaderService;
            _triggerEnumerationService = triggerEnumerationService;
            _transformCacheService = transformCacheService;
            _fileSystem = fileSystem;
            _branchTransform = branchTransform;
            _parallelTransform = parallelTransform;
        }

        /// <summary>
        /// Returns null, and caches nothing, when the workflow has neither a StartTriggers activity
        /// nor loose triggers and the database lists no start triggers; the order of checks gives a
        /// StartTriggers activity priority over loose triggers.
        /// </summary>
        public async Task<TransformResult> Transform(TransformArgs args)
        {
            if (_transformCacheService.TryGetFromCache(args, out var cachedResult))
            {
                return cachedResult;
            }
            
            // Throws InvalidOperationException when there is more than one StartTriggers activity
            // or its parent is not a Sequence, before any file is written.
            ParseStartTriggersActivity(args.StartingWorkflow.DynamicActivity, out var startTriggersActivity, out var parentSequence, out var hasTriggersWithoutTriggerScope);
            
            args.CancellationToken.ThrowIfCancellationRequested();

            TransformResult result = null;
            
            if (startTriggersActivity != null)
            {
                result = GenerateBigParallel(args);
            }
            else if (hasTriggersWithoutTriggerScope)
            {
                result = GenerateSingleWorkflow(args, parentSequence);
            }
            else
            {
                // Only reached when the starting workflow itself holds no triggers; any start
                // trigger found project-wide still leads to the parallel layout.
                var allStartTriggers = await _triggerEnumerationService.GetAllStartTriggersUsingDatabase();
                if (allStartTriggers.Any())
                {
                    result = GenerateBigParallel(args);
                }
            }

            if (result != null)
            {
                _transformCacheService.StoreInCache(args, result);
            }
            return result;
        }

        /// <summary>
        /// Edits the starting workflow in place: the Sequence that held the loose triggers ends up
        /// holding only the branch activity, and the whole root is written out, so the result asks
        /// for the starting workflow to be replaced.
        /// </summary>
        private TransformResult GenerateSingleWorkflow(TransformArgs args, Sequence parentSequence)
        {
            var branchActivity = _branchTransform.Transform(args.StartingWorkflow, args, true);

            // The branch is prepared before it is attached and the root afterwards, so the root is
            // prepared with the new child already in its tree.
            _triggerWorkflowLoaderService.PrepareForUpdate(branchActivity);
            parentSequence.ReplaceAllChildren(branchActivity);
            _triggerWorkflowLoaderService.PrepareForUpdate(args.StartingWorkflow.DynamicActivity);

            // Adds a Boolean StopTriggersVariable to that Sequence, defaulting to false in the
            // project's expression language.
            parentSequence.Variables.Add(
                "false".ToVariableWithDefaultValue<bool>("StopTriggersVariable", args.ExpressionLanguage));

            WriteAsReadOnlyFile(args.GeneratedWorkflowPath, args.StartingWorkflow.DynamicActivity.WrapInsideActivityBuilder(parentSequence));

            return new TransformResult
            {
                ReplaceStartingWorkflow = true,
                GeneratedWorkflowAbsolutePath = args.GeneratedWorkflowPath
            };
        }
        
        private void WriteAsReadOnlyFile(string generatedWorkflowPath, ActivityBuilder activityBuilder)
        {
            // If there already is a read-only file remove the read-only mode since the serializer fails to write to the file
            if (_fileSystem.File.Exists(generatedWorkflowPath) && (_fileSystem.File.GetAttributes(generatedWorkflowPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // Clears only the ReadOnly bit and keeps the file's other attributes.
                _fileSystem.File.SetAttributes(generatedWorkflowPath, _fileSystem.File.GetAttributes(generatedWorkflowPath) & ~FileAttributes.ReadOnly);
            }

            _wfSerializer.WriteToFile(generatedWorkflowPath, activityBuilder, new List<System.Reflection.Assembly>());
            // This sets ReadOnly as the file's only attribute, replacing any others rather than
            // adding the flag to them.
            _fileSystem.File.SetAttributes(generatedWorkflowPath, FileAttributes.ReadOnly);
        }

        /// <summary>
        /// Unlike the single-workflow path, the starting workflow is not replaced; the parallel
        /// activity becomes the body of the generated workflow. Cancellation is checked after each
        /// costly step, so a cancel stops the work before the file is written.
        /// </summary>
        private TransformResult GenerateBigParallel(TransformArgs args)
        {
            var transformedActivity = _parallelTransform.Transform(args);
            args.CancellationToken.ThrowIfCancellationRequested();

            _triggerWorkflowLoaderService.PrepareForUpdate(transformedActivity);
            args.CancellationToken.ThrowIfCancellationRequested(); 
            _triggerWorkflowLoaderService.PrepareForUpdate(args.StartingWorkflow.DynamicActivity);
            args.CancellationToken.ThrowIfCancellationRequested();

            WriteAsReadOnlyFile(args.GeneratedWorkflowPath, args.StartingWorkflow.DynamicActivity.WrapInsideActivityBuilder(transformedActivity));
            
            return new TransformResult
            {
                ReplaceStartingWorkflow = false,
                GeneratedWorkflowAbsolutePath = args.GeneratedWorkflowPath
            };
        }

        /// <summary>
        /// Each entry from GetAllActivitiesWithParent is used as a pair: Item1 is the parent and
        /// Item2 the activity. A trigger counts as loose when its parent is not a trigger scope,
        /// for example a trigger placed directly inside a Sequence.
        /// </summary>
        private void ParseStartTriggersActivity(DynamicActivity processedActivity, out Activity startTriggersActivity, out Sequence parentSequence, out bool hasTriggersWithoutTriggerScope)
        {
            parentSequence = null;
            var allActivitiesWithParent = processedActivity.GetAllActivitiesWithParent(true).ToList();
            hasTriggersWithoutTriggerScope = allActivitiesWithParent.Any(a => a.Item2.IsTriggerActivity(_refactoringsService) && !a.Item1.IsTriggerScopeActivity(_refactoringsService));

            var allStartTriggersActivities = allActivitiesWithParent.Where(d => d.Item2.IsStartTriggersActivity(_refactoringsService))
                .ToList();
            
            if (!allStartTriggersActivities.Any())
            {
                startTriggersActivity = null;
                if (hasTriggersWithoutTriggerScope)
                {
                    // if there are triggers without trigger scope already the parent scope is used
                    parentSequence = allActivitiesWithParent.Select(a => a.Item2).FirstOrDefault(a => a is Sequence) as Sequence ?? new Sequence();
                }

                return;
            }

            // Duplicates are rejected with a specific message before Single() is called below.
            if (allStartTriggersActivities.Count > 1)
            {
                throw new InvalidOperationException("Only one StartTriggers activity is allowed in the project.");
            }

            startTriggersActivity = allStartTriggersActivities.Single().Item2;

            parentSequence = allStartTriggersActivities.Single().Item1 as Sequence;
            if (parentSequence == null)
            {
                throw new InvalidOperationException(
                    "Start triggers activity must be child of a Sequence activity");
            }
        }
    }
}
