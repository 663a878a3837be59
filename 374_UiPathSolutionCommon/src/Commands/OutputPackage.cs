/*
 * Describes a package by its required id and path, optional tags, and a dependency list that
 * starts empty rather than null.
 */
using System.Collections.Generic;

namespace UiPath.Solution.Common.Commands;

public class OutputPackage
{
    public required string Id { get; set; }
    public string[]? Tags { get; set; }
    public required string Path { get; set; }
    public List<OutputDependency> Dependencies { get; set; } = [];
}
