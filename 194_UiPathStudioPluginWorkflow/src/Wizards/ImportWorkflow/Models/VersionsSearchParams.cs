/*
 * Holds the package id, prerelease choice and target framework for a package version search; the
 * feed is always null.
 */
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.Shared;
using UiPath.Studio.App.PackageExplorer;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;

internal sealed class VersionsSearchParams : ISearchVersionsInfo
{
    public IFeedCore Feed => null;
    public string PackageId { get; set; }
    public bool IsPrereleaseIncluded { get; set; }
    public TargetFramework? TargetFramework { get; set; }
}
