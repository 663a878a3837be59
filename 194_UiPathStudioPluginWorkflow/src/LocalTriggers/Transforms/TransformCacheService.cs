/*
 * Keeps the result of the most recent trigger transform and hands it back when a later request has
 * the same inputs. The key is an int hash over the paths and write times of the starting and other
 * workflows plus the project folder, expression language and output path. Editing any input file
 * changes its write time and so misses the cache.
 */
using System;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Workflow.Shared.Triggers;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Transforms
{
    public class TransformCacheService : ITransformCacheService
    {
        /// <summary>
        /// Holds a single entry; each store overwrites the previous one.
        /// </summary>
        private (int argsHash, TransformResult result) _lastTransformResult;
        private readonly IFileSystem _fileSystem;

        public TransformCacheService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void StoreInCache(TransformArgs args, TransformResult transformResult)
        {
            _lastTransformResult = (CalculateArgsHash(args), transformResult);
        }

        private int CalculateArgsHash(TransformArgs args)
        {
            try
            {
                // Classic 17/31 combination: the first step gives 17 * 31 + the path's hash = 527
                // + that hash, and each later value is folded in the same way, so input order
                // changes the result.
                var hash = 17;
                var filePath = _fileSystem.Path.Combine(args.ProjectDirectory, args.StartingWorkflow.RelativePath);
                hash = hash * 31 + filePath.GetHashCode();
                hash = hash * 31 + _fileSystem.File.GetLastWriteTime(filePath).GetHashCode();
                // A null OtherWorkflows list, or any failing lookup, lands in the catch below.
                foreach (var otherWorkflow in args.OtherWorkflows)
                {
                    hash = hash * 31 + otherWorkflow.GetHashCode();
                    hash = hash * 31 + _fileSystem.File.GetLastWriteTime(otherWorkflow).GetHashCode();
                }

                hash = hash * 31 + args.ProjectDirectory.GetHashCode();
                hash = hash * 31 + args.ExpressionLanguage.GetHashCode();
                hash = hash * 31 + args.GeneratedWorkflowPath.GetHashCode();

                return hash;
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e, "Unable to calculate trigger transformation hash");
                // return a random hash
                return args.GetHashCode();
            }
        }
        
        public bool TryGetFromCache(TransformArgs args, out TransformResult transformResult)
        {
            var argsHash = CalculateArgsHash(args);
            if (argsHash == _lastTransformResult.argsHash)
            {
                transformResult = _lastTransformResult.result;
                return true;
            }

            transformResult = null;
            return false;
        }
    }
}
