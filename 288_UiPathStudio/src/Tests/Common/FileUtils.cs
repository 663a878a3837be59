/*
 * File helpers for tests that work on the real disk: deleting folders, writing files under a
 * project directory, and locating files beside the test assembly.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using UiPath.Studio.App.FileSystem;

namespace UiPath.Studio.Tests.Common
{
    public static class FileUtils
    {
        private static readonly FileSystem _fileSystem = new FileSystem();

        public static void DeleteFolderIfExists(string folder)
        {
            // Any exception during the check or the deletion is swallowed, so a locked or partly
            // deleted folder does not fail the caller.
            try
            {
                if (Directory.Exists(folder))
                {
                    _fileSystem.DirectoryInfo.New(folder).DeleteWithReadOnlyContent();
                }
            }
            catch (System.Exception)
            {
            }
        }

        public static string CreateNewFile(string projectDir, string relativePath, string contents)
        {
            string filePath = Path.Combine(projectDir, relativePath);
            // Missing parent folders are created first, and an existing file at the path is
            // overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, contents);
            return filePath;
        }

        public static string GetAssemblyDirectory(Assembly assembly)
        {
            string codeBase = assembly.CodeBase;
            var uri = new UriBuilder(codeBase);
            // Unescaping turns percent-encoded characters such as %20 back into spaces.
            string path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path);
        }


        public static string ResolveRelativePathToAssembly(string relativePath) => Path.Combine(GetAssemblyCodeBaseLocalPath(), relativePath);
        public static string GetAssemblyCodeBaseLocalPath() => Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        /// <summary>
        /// The first two characters are dropped, so .\data.json reads data.json in the assembly
        /// folder. A path shorter than two characters throws.
        /// </summary>
        public static string ReadFileContentFromCodeBasePath(string relativeFilePath) => File.ReadAllText(Path.Combine(GetAssemblyCodeBaseLocalPath(), relativeFilePath.Substring(2)));
    }
}
