/*
 * Builds the local library source that points at a project's objects folder. GetLocalSourceForPath
 * gets that folder from GetProjectLibrayPath and wraps it in a writable, visible source with a
 * localized title.
 */
using System;
using System.IO;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.LocalizationResources;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public static class ObjectBrowserPaths
    {
        public static LibrarySourceModel GetLocalSourceForPath(string path)
        {
            // Each call makes a new Guid, so two calls for one path give different ids.
            return new LibrarySourceModel
            {
                Id = Guid.NewGuid().ToString(),
                FolderPath = GetProjectLibrayPath(path),
                DisplayName = Resources.ObjectBrowserProjectUIDescriptorsNodeTitle,
                Name = Resources.ObjectBrowserProjectUIDescriptorsNodeTitle,
                ReadOnly = false,
                IsVisible = true
            };
        }

        public static string GetProjectLibrayPath(string projectPath)
        {
            // For example, C:\Proj becomes C:\Proj\.objects.
            return Path.Combine(projectPath, ObjectBrowserPackConstants.ProjectObjectsSourceFolder);
        }
    }
}
