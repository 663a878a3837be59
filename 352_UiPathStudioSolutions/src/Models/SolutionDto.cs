/*
 * Describes a solution document: an optional version string, plus project and resource arrays that
 * start empty instead of null.
 */
using System;

namespace UiPath.Studio.Solutions.Models;

public class SolutionDto
{
    public string? DocVersion { get; set; }
    public SolutionProjectDto[] Projects { get; set; } = Array.Empty<SolutionProjectDto>();
    public SolutionResourceDto[] Resources { get; set; } = Array.Empty<SolutionResourceDto>();
}
