/*
 * Holds the local state of a project linked to the web: the last server snapshot, the file hashes
 * and folders recorded at the last upload, and the tracked file list.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace UiPath.Studio.Shell.WebProjects.Models;

public sealed class WebProject
{
    public string BaseUrl { get; set; }
    public ProjectDto Snapshot { get; set; }

    public Dictionary<string, string> OriginalFilesHash { get; set; }

    public IReadOnlyCollection<string> OriginalFolders { get; set; }

    public IReadOnlyCollection<string> StudioWebFiles { get; set; }

    public string SapContextTenantKey { get; set; }

    /// <summary>
    /// LockKey and LocalProjectPath are marked with the System.Text.Json JsonIgnore attribute, so
    /// that serializer skips them.
    /// </summary>
    [JsonIgnore]
    public string LockKey { get; set; }

    [JsonIgnore]
    public string LocalProjectPath { get; set; }

    /// <summary>
    /// Null when no snapshot has been stored.
    /// </summary>
    [JsonIgnore]
    public string ProjectId => Snapshot?.Id;
}


/// <summary>
/// Event args for when the active workflow project changes.
/// </summary>
public sealed class WebProjectChangedEventArgs : EventArgs
{
    public bool IsWebProject => WebProject != null;

    public WebProject WebProject { get; set; }

    public string ProjectPath { get; set; }
}
