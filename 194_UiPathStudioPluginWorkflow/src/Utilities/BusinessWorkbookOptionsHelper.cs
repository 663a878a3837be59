using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    /// <summary>
    /// The workbook options that a new business project starts with, and the workspace files and
    /// language that its chosen workbook implies.
    /// </summary>
    public static class BusinessWorkbookOptionsHelper
    {
        public const string DefaultWorkbookLanguage = "en";

        /// <summary>
        /// The option names that a workbook's data source carries: the properties that
        /// BusinessWorkbookOptions.GetProperty answers for.
        /// </summary>
        private static readonly string[] s_dataSourceProperties =
        {
            nameof(BusinessWorkbookOptions.FilePath),
            nameof(BusinessWorkbookOptions.AccessPassword),
            nameof(BusinessWorkbookOptions.OpenExcelAtRuntime),
            nameof(BusinessWorkbookOptions.AutoSave),
            nameof(BusinessWorkbookOptions.CreateNewFile),
            nameof(BusinessWorkbookOptions.EditPassword),
            nameof(BusinessWorkbookOptions.IsReadOnly),
            nameof(BusinessWorkbookOptions.IsWorkspace),
        };

        /// <summary>
        /// A new project's workbook is created when missing, saved automatically, and opened in
        /// Excel only when the user asks for it.
        /// </summary>
        public static BusinessWorkbookOptions GetDefaultOptions() => new BusinessWorkbookOptions
        {
            AutoSave = true,
            OpenExcelAtRuntime = false,
            CreateNewFile = true,
            IsWorkspace = true,
        };

        /// <summary>
        /// The language of a workspace workbook is the culture that its file name ends with
        /// ("Workspace.fr.xlsx" is "fr"); a name without one is in the default language.
        /// </summary>
        public static string GetWorkbookLanguage(string filePath)
        {
            var culture = GetCultureSuffix(filePath);
            return culture ?? DefaultWorkbookLanguage;
        }

        /// <summary>
        /// The workbook's options by name, as the expression menus hand them on as a data source.
        /// </summary>
        public static Dictionary<string, object> ToDictionary(this BusinessWorkbookOptions options)
        {
            return options == null
                ? new Dictionary<string, object>()
                : s_dataSourceProperties.ToDictionary(name => name, options.GetProperty);
        }

        /// <summary>
        /// A template ships its workspace workbook once per language; the project keeps the one
        /// chosen and deletes the other language variants of the same workbook from its folder.
        /// </summary>
        public static void DeleteUnusedWorkspaceFiles(string folder, string keptFilePath, IFileSystem fileSystem)
        {
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(keptFilePath) || !fileSystem.Directory.Exists(folder))
            {
                return;
            }

            var keptFullPath = fileSystem.Path.GetFullPath(fileSystem.Path.IsPathRooted(keptFilePath) ? keptFilePath : fileSystem.Path.Combine(folder, keptFilePath));
            var keptBaseName = GetNameWithoutCulture(keptFullPath, fileSystem);
            var extension = fileSystem.Path.GetExtension(keptFullPath);

            foreach (var file in fileSystem.Directory.GetFiles(folder, "*" + extension))
            {
                if (string.Equals(fileSystem.Path.GetFullPath(file), keptFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (string.Equals(GetNameWithoutCulture(file, fileSystem), keptBaseName, StringComparison.OrdinalIgnoreCase))
                {
                    fileSystem.File.Delete(file);
                }
            }
        }

        private static string GetNameWithoutCulture(string filePath, IFileSystem fileSystem)
        {
            var name = fileSystem.Path.GetFileNameWithoutExtension(filePath);
            return GetCultureSuffix(filePath) is { } culture ? name.Substring(0, name.Length - culture.Length - 1) : name;
        }

        private static string GetCultureSuffix(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return null;
            }

            var name = System.IO.Path.GetFileNameWithoutExtension(filePath);
            var dot = name.LastIndexOf('.');
            if (dot <= 0 || dot == name.Length - 1)
            {
                return null;
            }

            var suffix = name.Substring(dot + 1);
            try
            {
                return CultureInfo.GetCultureInfo(suffix).Name.Length > 0 ? suffix : null;
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
