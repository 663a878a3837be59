/*
 * Contract for copying web projects locally: finding the default projects folder, copying to a
 * copy model's location, copying a directory with optional local-data filtering, and deleting
 * local-only files given the tracked local and received file lists.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.Shared;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services;

internal interface ICopyWebProjectService
{
    string GetDefaultProjectsFolder();
    Task CopyAsync(string source, IProjectCopyModel projectCopyModel);
    Task CopyDirectoryAsync(string source, string destination, bool filterOutLocalData);
    Task DeleteLocalOnlyFilesAsync(IEnumerable<string> trackedLocalFiles, IEnumerable<string> receivedFiles);
}
