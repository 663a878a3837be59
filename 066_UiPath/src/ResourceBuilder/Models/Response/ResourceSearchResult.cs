/*
 * One page of search results: a list of solution resources and a list of FolderResources entries,
 * both starting empty, plus optional string tokens for the next and previous pages.
 */
using System.Collections.Generic;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Internal;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Models.Response;

public class ResourceSearchResult
{
    public List<SolutionResource> SolutionResources { get; set; } = new List<SolutionResource>();
    public List<FolderResources> AvailableResources { get; set; } = new List<FolderResources>();
    public string? NextPage { get; set; }
    public string? PreviousPage { get; set; }
}
