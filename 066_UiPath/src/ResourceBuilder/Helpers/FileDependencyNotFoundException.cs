/*
 * Exception raised when file dependencies cannot be resolved; its message lists each missing one
 * as Kind:FileName, and it also keeps every file the solution definition offers so they can be
 * compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Helpers;

public class FileDependencyNotFoundException : Exception
{
    public ResourceFileDependency[] FileDependencies { get; }
    public List<string> AvailableFiles { get; }


    public FileDependencyNotFoundException(List<ResourceFileDependency> fileDependencies, SolutionDefinition solutionDefinition, ISolutionContext? context = null)
        : base($"Missing file dependencies: {string.Join(", ", fileDependencies.Select(f => $"{f.Kind}:{f.FileName}"))}")
    {
        FileDependencies = [.. fileDependencies];

        // Sorted case-insensitively, so the list of available files comes out in the same order
        // whatever the order of solutionDefinition.Files.
        AvailableFiles = solutionDefinition.Files.Select(f => $"{f.Kind}:{f.Name}").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
    }
}
