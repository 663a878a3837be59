/*
 * Gives new terminal tabs their working directory and keeps their layout as a JSON list of
 * TerminalTabState in TerminalTabs.json, with all file access going through the injected
 * IFileService. Instances come only from the two factories. A project supplies its own root and
 * local data directory, while a solution uses its path as the root and a ".local" folder inside
 * it. LoadTabs and SaveTabs catch every exception and only trace a warning, so a missing,
 * unreadable or malformed file loads as an empty list and a failed save is not reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Solutions;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Terminal;

namespace UiPath.Studio.Shell.Terminal;

/// <summary>
/// The terminal's working context: a project or a solution, whose directory is the cwd for new tabs.
/// Carries the per-context tab layout, stored in the context's local data directory.
/// </summary>
public sealed class TerminalWorkspace
{
    private const string TabLayoutFileName = "TerminalTabs.json";

    /// <summary>
    /// Saves write camel-case names, and case-insensitive matching lets loads also accept other
    /// casings of the same names.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
    };

    private readonly string _localDataDirectory;
    private readonly IFileService _fileService;

    private TerminalWorkspace(string rootDirectory, string localDataDirectory, IFileService fileService)
    {
        RootDirectory = rootDirectory;
        _localDataDirectory = localDataDirectory;
        _fileService = fileService;
    }

    public static TerminalWorkspace ForProject(IProject project, IFileService fileService)
        => new TerminalWorkspace(project.Directory, project.LocalDataDirectory, fileService);

    public static TerminalWorkspace ForSolution(SolutionModel solution, IFileService fileService)
        => new TerminalWorkspace(solution.Path, Path.Combine(solution.Path, ".local"), fileService);

    /// <summary>The new-tab cwd and the root the tab host resolves member directories against.</summary>
    public string RootDirectory { get; }

    public IReadOnlyList<TerminalTabState> LoadTabs()
    {
        try
        {
            var file = TabLayoutFilePath;
            if (_fileService.FileExists(file))
                return JsonSerializer.Deserialize<List<TerminalTabState>>(_fileService.ReadAllText(file), JsonOptions) ?? new();
        }
        catch (Exception e)
        {
            Trace.TraceWarning($"[Terminal] Failed to load tab layout: {e}");
        }
        return new List<TerminalTabState>();
    }

    public void SaveTabs(IReadOnlyList<TerminalTabState> tabs)
    {
        try
        {
            // The directory is created if needed and marked hidden on every save, before the file
            // is written into it.
            _fileService.EnforceDirectory(_localDataDirectory);
            _fileService.SetDirectoryAttributes(_localDataDirectory, FileAttributes.Hidden);
            _fileService.WriteAllText(TabLayoutFilePath, JsonSerializer.Serialize(tabs, JsonOptions));
        }
        catch (Exception e)
        {
            Trace.TraceWarning($"[Terminal] Failed to persist tab layout: {e}");
        }
    }

    private string TabLayoutFilePath => Path.Combine(_localDataDirectory, TabLayoutFileName);
}
