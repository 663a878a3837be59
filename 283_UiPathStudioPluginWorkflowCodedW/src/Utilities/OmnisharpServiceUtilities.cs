/*
 * Works out which file references to add to or remove from a workspace project so that it matches
 * a new list of assembly paths. References are matched by exact FilePath strings. The lookup sets
 * are built eagerly, so editing the workspace while the results are enumerated does not change
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities
{
    public static class OmnisharpServiceUtilities
    {
        /// <summary>
        /// Returns a pair of lazy sequences: the references to add, then the references to remove.
        /// </summary>
        public static (IEnumerable<PortableExecutableReference>, IEnumerable<PortableExecutableReference>)
            GetDiffAssemblyReferences(
                IEnumerable<PortableExecutableReference> omnisharpReferences,
                IEnumerable<string> projectReferencesPaths,
                IEnumerable<PortableExecutableReference> currentProjectMetadataReferences)
        {
            var omnisharpAssembliesPaths = omnisharpReferences.Select(a => a.FilePath).ToImmutableHashSet();
            var projectReferencesPath = projectReferencesPaths.ToImmutableHashSet();
            var currentProjectMetadataReferencesPaths = currentProjectMetadataReferences.Select(mr => mr.FilePath).ToImmutableHashSet();

            // A new path is added only when neither the reference baseline nor the project's
            // current references contain it. For example, with new paths {a, b}, baseline {a} and
            // current {a}, only b is added. CreateFromFile runs again each time the sequence is
            // enumerated.
            var assembliesToAdd = projectReferencesPaths
                .Where(p => !omnisharpAssembliesPaths.Contains(p))
                .Where(mr => !currentProjectMetadataReferencesPaths.Contains(mr))
                .Select(p => MetadataReference.CreateFromFile(p))
                ;

            // A baseline reference is removed when its path is no longer wanted and the project
            // still holds it. For example, with baseline {a, c}, new {a, b} and current {a, c}, c
            // is removed; if current lacked c, nothing would be removed.
            var assembliesToRemove = omnisharpReferences
                .Where(p => !projectReferencesPaths.Contains(p.FilePath))
                .Where(p => currentProjectMetadataReferencesPaths.Contains(p.FilePath))
                ;

            return (assembliesToAdd, assembliesToRemove);
        }
    }
}
