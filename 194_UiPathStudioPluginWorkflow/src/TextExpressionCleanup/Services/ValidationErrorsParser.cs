/*
 * Reads workflow validation errors to tell whether a project has missing-type errors, and turns
 * those errors into per-workflow lists of missing reference names. GetProjectCleanupFixes lists
 * every workflow file of the project, then replaces entries with fixes built from the errors. It
 * chooses the VB or C# parsing path by the project's expression language. Reference names are
 * taken from single-quoted segments of each error description and cut at the first comma.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Models;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services
{
    internal class ValidationErrorsParser : IValidationErrorsParser
    {
        public bool HasMigrationErrors(ValidationOperationResult validationResult)
        {
            // A null result or null error list becomes a null sequence, which the overload below
            // treats as having no errors.
            return HasMigrationErrors(validationResult?.Errors?.Select(e => e.Description));
        }

        public bool HasMigrationErrors(IEnumerable<string> errors)
        {
            if (errors is not { } || !errors.Any())
            {
                return false;
            }

            // Returns true as soon as any description contains any missing-type id as a substring;
            // the order of ids only affects how soon it stops.
            foreach (string errorId in AnalyzerIds.MissingTypesErrorIds)
            {
                if (errors.Any(e => e.Contains(errorId)))
                {
                    return true;
                }
            }

            return false;
        }

        public IReadOnlyCollection<WorkflowCleanupFix> GetProjectCleanupFixes(IWorkflowProjectModel project, ValidationOperationResult validationResult)
        {
            // Every workflow starts with an empty fix, so files without matching errors still
            // appear in the returned list; ToDictionary requires the file paths to be distinct.
            var result = project
                .GetAllWorkflowFiles()
                .ToDictionary(
                    w => w,
                    w => new WorkflowCleanupFix { WorkflowFilePath = w });

            if (validationResult?.Errors is { })
            {
                var workflowsFixesFromValidationErrors = project.ExpressionLanguage == ExpressionLanguage.VB
                    ? GetVbCleanupFixes(validationResult)
                    : GetCsCleanupFixes(validationResult);

                // The indexer replaces the default entry, or adds a new one when an error names a
                // file that is not in the project's list.
                workflowsFixesFromValidationErrors.ForEach(f => result[f.WorkflowFilePath] = f);
            }
            
            return result.Values.ToList();
        }

        private static IReadOnlyCollection<WorkflowCleanupFix> GetVbCleanupFixes(ValidationOperationResult validationResult)
        {
            // Each matching error is copied and tagged with the id it matched, so
            // GetVbMissingReference knows which quoted segment to read.
            IEnumerable<ValidationError> forwardedTypeMissingErrors = validationResult.Errors
                .Where(e => e.Description.Contains(AnalyzerIds.VbTypeMissingReferenceErrorId))
                .Select(e => new ValidationError(e) { ErrorId = AnalyzerIds.VbTypeMissingReferenceErrorId });

            IEnumerable<ValidationError> typeMissingFromAssemblyErrors = validationResult.Errors
                .Where(e => e.Description.Contains(AnalyzerIds.VbTypeMissingFromAssemblyErrorId))
                .Select(e => new ValidationError(e) { ErrorId = AnalyzerIds.VbTypeMissingFromAssemblyErrorId });

            // Both error kinds are grouped per file; null names are dropped, and a name repeated
            // within one file is kept once.
            return forwardedTypeMissingErrors
                .Union(typeMissingFromAssemblyErrors)
                .GroupBy(e => e.FilePath)
                .Select(g => new WorkflowCleanupFix
                {
                    WorkflowFilePath = g.Key,
                    ReferencesNames = g
                        .Select(v => GetVbMissingReference(v))
                        .Where(r => r != null)
                        .Distinct()
                        .ToList()
                }).ToList();
        }

        private class ValidationError
        {
            public ValidationError(ErrorSource Error)
            {
                Description = Error.Description;
                FilePath = Error.File;
            }

            public string ErrorId { get; set; }
            
            public string FilePath { get; set; }
            
            public string Description { get; set; }
        }

        private static string GetVbMissingReference(ValidationError error)
        {
            if (error.ErrorId == AnalyzerIds.VbTypeMissingReferenceErrorId)
            {
                return GetVbMissingReference(error.Description);
            }

            if (error.ErrorId == AnalyzerIds.VbTypeMissingFromAssemblyErrorId)
            {
                return GetVbForwardedReference(error.Description);
            }

            return null;
        }

        private static string GetVbForwardedReference(string errorDescription)
        {
            // After splitting on apostrophes, index 5 is the third quoted text: "x 'A' y 'B' z
            // 'Asm, Culture=neutral' w" gives "Asm, Culture=neutral", and the part before the
            // comma is "Asm". Fewer than six parts means there is no third quoted text, so null is
            // returned.
            string[] descriptionParts = errorDescription.Split('\'');
            if (descriptionParts.Count() < 6)
            {
                return null;
            }

            return descriptionParts[5].Split(',').FirstOrDefault();
        }

        private static string GetVbMissingReference(string errorDescription)
        {
            // Index 1 is the first quoted text; a description with no apostrophe splits into one
            // part and returns null.
            string[] descriptionParts = errorDescription.Split('\'');
            if (descriptionParts.Count() < 2)
            {
                return null;
            }

            return descriptionParts[1].Split(',').FirstOrDefault();
        }

        /// <summary>
        /// Unlike the VB path, only one error id is matched here, and names are not deduplicated
        /// within a file.
        /// </summary>
        private static IReadOnlyCollection<WorkflowCleanupFix> GetCsCleanupFixes(ValidationOperationResult validationResult)
        {
            return validationResult.Errors
                .Where(e => e.Description.Contains(AnalyzerIds.CsTypeMissingReferenceErrorId))
                .GroupBy(e => e.File)
                .Select(g => new WorkflowCleanupFix
                {
                    WorkflowFilePath = g.Key,
                    ReferencesNames = g
                        .Select(v => GetCsMissingReference(v))
                        .Where(r => r != null)
                        .ToList()
                })
                .Distinct()
                .ToList();
        }

        private static string GetCsMissingReference(ErrorSource e)
        {
            // Index 3 is the second quoted text: "x 'A' y 'Asm, Culture=neutral'" gives "Asm";
            // fewer than four parts returns null.
            string[] descriptionParts = e.Description.Split('\'');
            if (descriptionParts.Length < 4)
            {
                return null;
            }
            return descriptionParts[3].Split(',').FirstOrDefault();
        }
    }
}
